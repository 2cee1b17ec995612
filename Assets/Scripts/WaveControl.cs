using UnityEngine;

/// <summary>
/// Pulse at a dot: takes the colour, grows and fades out, then removes itself. Type 1 is the red
/// warning, type 0 the ordinary pulse.
/// </summary>
public class WaveControl : MonoBehaviour
{
	private SpriteRenderer spriteRenderer;
	private Vector3 baseScale = Vector3.one;
	private Color color = Color.yellow;
	private float duration = 0.5f;
	private float maxScale = 2f;
	private float elapsed;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		baseScale = transform.localScale;
	}

	public void Init(Color color, int type)
	{
		this.color = color;
		// The warning swells a little larger and lasts a little longer.
		duration = type == 1 ? 0.7f : 0.5f;
		maxScale = type == 1 ? 2.5f : 2f;
		elapsed = 0f;
		Apply(0f);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = Mathf.Min(elapsed / duration, 1f);
		Apply(t);

		if (t >= 1f)
		{
			Destroy(gameObject);
		}
	}

	void Apply(float t)
	{
		transform.localScale = baseScale * Mathf.Lerp(1f, maxScale, t);
		spriteRenderer.color = new Color(color.r, color.g, color.b, color.a * (1f - t));
	}
}
