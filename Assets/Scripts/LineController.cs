using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of the figure, from a dot to the next one. It keeps the checkpoints DotController lays
/// along it and the share of it that is drawn. Dots are matched by position, so a stacked copy of
/// an end dot counts as that end.
/// </summary>
public class LineController : MonoBehaviour
{
	public GameObject arrowObj;

	public DotController from, to;
	public List<Vector3> io = new List<Vector3>();
	public int pathIdx;

	private EdgeCollider2D edge;
	private float _progress;

	/// <summary>
	/// A fully drawn line stops answering the pointer, so a segment the figure passes twice offers
	/// its undrawn copy.
	/// </summary>
	public float progress
	{
		get { return _progress; }
		set
		{
			_progress = value;
			edge.enabled = value != 1f;
		}
	}

	void Awake()
	{
		edge = GetComponent<EdgeCollider2D>();
	}

	public void Init(DotController _from, DotController _to)
	{
		from = _from;
		to = _to;
	}

	public void ResetIO()
	{
		io.Clear();
	}

	public void AddIO(Vector3 p)
	{
		io.Add(p);
	}

	/// <summary>
	/// A path starting at the from end runs forward, one starting at the to end runs inverse. A dot
	/// at neither end gets a path with no ends.
	/// </summary>
	public Path2 ApplyPath(DotController dot)
	{
		if (dot.transform.position == from.transform.position)
		{
			return new Path2(this, from, to, false);
		}
		if (dot.transform.position == to.transform.position)
		{
			return new Path2(this, from, to, true);
		}
		return new Path2(this, null, null, false);
	}

	public DotController GetPair(DotController dot)
	{
		return dot.transform.position == from.transform.position ? to : from;
	}

	public bool AnySameDot(DotController dot)
	{
		return dot.transform.position == from.transform.position || dot.transform.position == to.transform.position;
	}

	public void DrawArrow(bool active)
	{
		arrowObj.SetActive(active);
		if (active)
		{
			// The arrow sits halfway along the line and points from its from end to its to end.
			Vector3 a = GetPos(0.45f), b = GetPos(0.55f);
			arrowObj.transform.position = new Vector3(b.x, b.y, -1f);
			arrowObj.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg);
		}
	}

	/// <summary>
	/// The point at share t of the line's length from its from end, between checkpoints.
	/// </summary>
	public Vector3 GetPos(float t)
	{
		float rest = Mathf.Clamp01(t) * Length();
		for (int i = 0; i + 1 < io.Count; i++)
		{
			float len = Vector3.Distance(io[i], io[i + 1]);
			if (rest <= len && len > 0)
			{
				return Vector3.Lerp(io[i], io[i + 1], rest / len);
			}
			rest -= len;
		}
		return io[io.Count - 1];
	}

	/// <summary>
	/// Share of the line (0 at from, 1 at to) at the point nearest p in the XY plane, and that
	/// point's distance from p.
	/// </summary>
	public float ShareNear(Vector3 p, out float dist)
	{
		float walked = 0f, at = 0f;
		dist = float.MaxValue;
		for (int i = 0; i + 1 < io.Count; i++)
		{
			float ax = io[i].x, ay = io[i].y;
			float dx = io[i + 1].x - ax, dy = io[i + 1].y - ay;
			float len = Mathf.Sqrt(dx * dx + dy * dy);
			float t = len > 0 ? Mathf.Clamp01(((p.x - ax) * dx + (p.y - ay) * dy) / (len * len)) : 0f;
			float ex = ax + dx * t - p.x, ey = ay + dy * t - p.y;
			float d = Mathf.Sqrt(ex * ex + ey * ey);
			if (d < dist)
			{
				dist = d;
				at = walked + len * t;
			}
			walked += len;
		}
		return walked > 0 ? at / walked : 0f;
	}

	float Length()
	{
		float len = 0f;
		for (int i = 0; i + 1 < io.Count; i++)
		{
			len += Vector3.Distance(io[i], io[i + 1]);
		}
		return len;
	}
}
