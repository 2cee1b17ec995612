using UnityEngine;

/// <summary>
/// A coin flying from the wheel to the coin counter; on arrival it credits its amount, starts the
/// coin wave there, calls onDone and removes itself.
/// </summary>
public class CoinThrowControl : MonoBehaviour
{
	public float speed = 1f;
	public int amount;

	private Vector3 from;
	private Vector3 to;
	private System.Action onDone;
	private float progress;
	private bool flying;

	public void Init(Vector3 from, Vector3 to, System.Action onDone)
	{
		this.from = from;
		this.to = to;
		this.onDone = onDone;
		progress = 0f;
		flying = true;
		transform.position = from;
	}

	void Update()
	{
		if (!flying)
		{
			return;
		}

		// The flight takes 1 / speed seconds whatever the distance, so coins land in the order
		// they were thrown and the one thrown last lands last.
		progress += Time.deltaTime * speed;
		if (progress < 1f)
		{
			transform.position = Vector3.Lerp(from, to, progress);
			return;
		}

		flying = false;
		transform.position = to;
		Director.Instance.GainCoin(amount);

		GameObject wave = (GameObject)Instantiate(Resources.Load("obj/WaveCoin"));
		wave.transform.parent = transform.parent;
		wave.transform.position = to;
		wave.GetComponent<WaveCoinControl>().Init();

		if (onDone != null)
		{
			onDone();
		}
		Destroy(gameObject);
	}
}
