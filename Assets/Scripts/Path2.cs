using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One way of drawing a line: from its from end (inverse false) or from its to end (inverse true).
/// from and to are always the line's own ends; both are null when the path does not touch the line.
/// </summary>
public class Path2
{
	public LineController lineController;
	public DotController from, to;
	public bool inverse;
	public bool onErase;

	public Path2(LineController _lineController, DotController _from, DotController _to, bool _inverse)
	{
		lineController = _lineController;
		from = _from;
		to = _to;
		inverse = _inverse;
	}

	public float progress
	{
		get { return lineController.progress; }
		set { lineController.progress = value; }
	}

	public DotController GetDestDot
	{
		get { return inverse ? from : to; }
	}

	public float DistFrom(Vector3 p)
	{
		float dist;
		lineController.ShareNear(p, out dist);
		return dist;
	}

	/// <summary>
	/// Progress becomes the share from the path's start to the point nearest p (kept as set when
	/// complete). While erasing, the drawn part is the rest, from p to the far end.
	/// </summary>
	public void DrawLineProgress(Vector3 p, bool complete = false)
	{
		if (from == null || to == null)
		{
			return;
		}

		if (!complete)
		{
			float dist;
			float share = lineController.ShareNear(p, out dist);
			float fromStart = inverse ? 1f - share : share;
			progress = onErase ? 1f - fromStart : fromStart;
		}

		// The drawn part in the line's own terms, 0 at from and 1 at to.
		bool atFrom = inverse == onErase;
		float a = atFrom ? 0f : 1f - progress;
		float b = atFrom ? progress : 1f;

		List<GradientColorKey> colors = new List<GradientColorKey>();
		List<GradientAlphaKey> alphas = new List<GradientAlphaKey>();
		System.Action<Color, float> key = (c, t) =>
		{
			colors.Add(new GradientColorKey(c, t));
			alphas.Add(new GradientAlphaKey(c.a, t));
		};
		if (a > 0f)
		{
			key(Board.IDLE_COLOR, 0f);
			key(Board.IDLE_COLOR, a);
		}
		if (b > a)
		{
			key(Board.STROKE_COLOR, Mathf.Min(a + 0.001f, b));
			key(Board.STROKE_COLOR, b);
		}
		if (b < 1f)
		{
			key(Board.IDLE_COLOR, Mathf.Min(b + 0.001f, 1f));
			key(Board.IDLE_COLOR, 1f);
		}

		Gradient gradient = new Gradient();
		gradient.SetKeys(colors.ToArray(), alphas.ToArray());
		from.InvalidateLine(to, gradient);
	}
}
