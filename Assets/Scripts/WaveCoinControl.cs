using UnityEngine;

public class WaveCoinControl : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{}
	
	// Update is called once per frame
	void Update () 
	{}

	public void Init()
	{
		// Removes this object one second after Init.
		Invoke("DestroyLater", 1f);
	}

	void DestroyLater()
	{
		Destroy(gameObject);
	}
}
