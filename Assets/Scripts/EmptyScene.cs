/*
 * Shows the handheld activity spinner, then asynchronously loads the "Loading" scene.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour {


	void Start () {
		Handheld.StartActivityIndicator ();
		Application.LoadLevelAsync ("Loading");
	}

}
