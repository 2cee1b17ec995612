/*
 * Represents one dot on the board and draws the lines from it to other dots. InvalidateLine either
 * builds a line from the prefab through CreateLine or goes straight to InvalidateLineInner.
 * InvalidateLineInner colours, sizes and textures the renderer, then fills its 100 points and its
 * edge collider along either a straight segment or a cubic Bezier shaped by the two dials. The
 * IsBG flag switches every step between the single background line in demos and the foreground
 * lines in lines, where lines[i] is drawn toward fellows[i]. Awake must run before Init or any
 * line call, because it creates the collections and loads the prefab.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DotController : MonoBehaviour
{
	public bool dualWay = false;
	public static float offsetx;
	public static float offsety;
	public const float BG_LINE_WIDTH_CONST = 0.5f;
	public const float LINE_WIDTH_CONST = 1.1f;
	public SpriteRenderer nailRenderer;
	public bool IsBG = false;
	public Material RoadMaterial;
	public Material WhiteMaterial;
	public Material DashMaterial;
	public Material WhiteDashMaterial;
	/// <summary>
	/// Every ninth sampled vertex (0, 9, …, 99) is passed to the line's LineController through
	/// AddIO, so each redraw gives 12 samples.
	/// </summary>
	public const float RESOLUTION_MOD = 9.0f;
	public const float MIN_APPROACH = 0.3f;
	public const float MAX_APPROACH = 0.7f;

	public int pathIdx, uniqueIdx, idx;
	public bool onBezierConnect = false;
	public Transform dialA, dialB;
	public TextMesh txtA, txtB;
	public GameObject vlineObj;

	public GameObject dialAObj, dialBObj;

	

	/// <summary>
	/// Scratch colours: InvalidateLineInner overwrites both before every use.
	/// </summary>
	private Color lineColor = Board.IDLE_COLOR,
	lineColorTo = Board.STROKE_COLOR;
    /// <summary>
    /// Used as both the renderer vertex count and the collider point count, so the curve parameter
    /// steps by 1/99.
    /// </summary>
    const int VERTEX_COUNT = 100;

	public TextMesh txtIdx, txtLink;
	public List<LineRenderer> demos;
	private GameObject resLineObj;
	public List<LineRenderer> lines;
	/// <summary>
	/// The hash sets mirror lines and fellows for fast membership tests; CreateLine adds to all
	/// four together, which keeps list indices aligned.
	/// </summary>
	public HashSet<LineRenderer> lineHash;
	public List<DotController> fellows;
	public HashSet<DotController> fellowsHash;

	/// <summary>
	/// Index into Director.Instance.nailSprites; Init turns -1 into 0.
	/// </summary>
	private int nail = -1;

	public float X = 0, Y = 0;
	public float from = 0, to = 0;

	public SHAPE_TYPE Shape_Type;

	public GameObject crossObj;

	public bool onHold
	{
		set
		{
			vlineObj.SetActive(value);
		}
	}

	/// <summary>
	/// Only the first background and first foreground line change material here; the other
	/// foreground lines pick up dashing on their next InvalidateLineInner, which reads dualWay.
	/// </summary>
	public void OnSetDualWayEditor(bool active)
	{
		if (demos != null && demos.Count > 0) {

			if (active) {
				demos [0].material = WhiteDashMaterial;
			} else {
				demos [0].material = WhiteMaterial;
			}
			demos [0].textureMode = LineTextureMode.Tile;

		}
		if (lines != null && lines.Count > 0) {

			if (active) {
				lines [0].material = DashMaterial;
			} else {
				lines [0].material = RoadMaterial;
			}

		}
		dualWay = active;
	}
	public bool onHoldA
    {
        get
        {
			return dialAObj.activeSelf;
        }
        set
        {
            dialAObj.SetActive(value);
        }
    }

    public bool onHoldB
    {
        get
        {
			return dialBObj.activeSelf;
        }
        set
        {
            dialBObj.SetActive(value);
        }
    }

	public Vector2 GetVec2
	{
		get
		{
			return new Vector2 (X, Y);
		}
	}
	private void Start()
	{
	}
		
	/// <summary>
	/// Red and green always sum to 1, blue falls in [0.5, 1] and alpha is 0.3; for example r = 0.2
	/// gives (0.2, 0.8, b, 0.3).
	/// </summary>
	private Color GenRandomColor()
	{
		float r = UnityEngine.Random.Range (0.0f, 1.0f);
		float g = 1.0f - r;
		float b = UnityEngine.Random.Range (0.5f, 1.0f);
		return new Color (r, g, b, MIN_APPROACH);
	}
	public void SetEmergency(bool active)
	{
		// Restores the sprite chosen by Init when deactivated.
		nailRenderer.sprite = active? Director.Instance.negativeSprite: Director.Instance.nailSprites [nail];
	}
    /// <summary>
    /// The first call enlarges the dials, labels them with uniqueIdx and gives both one random
    /// tint. Unless outset is set, it also places them a third and two thirds along the segment.
    /// Later calls only redraw.
    /// </summary>
    public void OnActiveBezierConnect(DotController dc, bool outset=false)
    {
        if (!onBezierConnect)
        {
            onBezierConnect = true;
            
			dialA.transform.localScale = Vector3.one * 1.5f;
			dialB.transform.localScale = Vector3.one * 1.5f;
			txtA.text = uniqueIdx.ToString ();
			txtB.text = uniqueIdx.ToString ();
			Color color = GenRandomColor ();
			dialA.GetComponent<MeshRenderer> ().material.SetColor ("_Color", color);
			dialB.GetComponent<MeshRenderer> ().material.SetColor ("_Color", color);
            if (!outset)
            {
                Vector3 posA = transform.position;
                Vector3 posB = dc.transform.position;
                // For A at (0,0) and B at (3,6), the dials land at (1,2) and (2,4), both at z = 3.
                Vector3 posDialA = posA + (posB - posA) / 3;
                posDialA.z = 3.0f;
                Vector3 posDialB = posA + (posB - posA) * 2.0f / 3;
                posDialB.z = 3.0f;
                dialA.transform.position = posDialA;
                dialB.transform.position = posDialB;
            }

			InvalidateLineInner(dc);
        }
        else
        {
            InvalidateLineInner(dc);
        }
    }

    /// <summary>
    /// With IsBG raised during the redraw, the straight path goes onto demos[0], so a background
    /// line must already exist. The dials are then hidden.
    /// </summary>
    public void ResetBezier(DotController dc)
    {
        onBezierConnect = false;
        IsBG = true;
		InvalidateLineInner(dc);
        IsBG = false;
		dialA.transform.localScale = Vector3.zero;
		dialB.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// Destroys every line object and empties all five collections. The dot itself stays alive.
    /// </summary>
    public void Remove()
    {
		dialA.transform.localScale = Vector3.zero;
		dialB.transform.localScale = Vector3.zero;
		for (int i = 0; i < lines.Count; ++i)
		{

			GameObject.Destroy (lines[i].gameObject);
		}
		for (int i = 0; i < demos.Count; ++i)
		{
			if (demos [i] != null) {

				GameObject.Destroy (demos[i].gameObject);
			}
		}
		demos.Clear ();
		lines.Clear ();
		lineHash.Clear ();
		fellows.Clear ();
		fellowsHash.Clear ();
    }
	void Awake()
	{
		lines = new List<LineRenderer> ();
		demos = new List<LineRenderer> ();
		lineHash = new HashSet<LineRenderer> ();
		fellows = new List<DotController> ();
		fellowsHash = new HashSet<DotController> ();
		
		// Loaded once; CreateLine instantiates a copy for each new line.
		resLineObj = Resources.Load ("obj/Line") as GameObject;
		{
			onHoldA = false;
			onHoldB = false;
			dialA.transform.localScale = Vector3.zero;
			dialB.transform.localScale = Vector3.zero;
		}
	}
	/// <summary>
	/// Stores the position only; the transform moves when InvalidatePosition is called.
	/// </summary>
	public void Init(Vector3 p, int _nail=-1)
	{	
		X = p.x;
		Y = p.y;
		if (_nail != -1) {
			nail = _nail;
		} else {
			nail = 0;
		}
		nailRenderer.sprite = Director.Instance.nailSprites [nail];
	}

	
	public void InvalidatePosition()
	{
		transform.position = new Vector3 (X, Y, -2);
	}
	public void ShowDials()
	{
		dialA.transform.localScale = Vector3.one;
		dialB.transform.localScale = Vector3.one;

	}
	public void HideDials()
	{
		dialA.transform.localScale = Vector3.zero;
		dialB.transform.localScale = Vector3.zero;
	}
    public float activeBlink = 0;
	/// <summary>
	/// Pulse effect: the scale equals 1 plus the remaining time, e.g. activeBlink 0.5 gives 1.5,
	/// and snaps back to 1 at zero.
	/// </summary>
	void Update () {

		if (activeBlink > 0) {
			activeBlink -= Time.deltaTime;
			if (activeBlink <= 0) {
				transform.localScale = Vector3.one;
			} else {
				transform.localScale = (activeBlink + 1) * Vector3.one;
			}

		}

	}

	/// <summary>
	/// The first call for a neighbour creates its line (in background mode, the dot's one
	/// background line). Later calls only redraw it, optionally with a gradient.
	/// </summary>
	public void InvalidateLine(DotController to, Gradient gr = null)
	{
		if (IsBG ? demos.Count == 0 : !fellowsHash.Contains (to))
		{
			CreateLine (to);
		}
		else
		{
			InvalidateLineInner (to, gr);
		}
	}

	/// <summary>
	/// Parents the new line to this dot. A background line is pushed to z = 1. A foreground line is
	/// appended to all four collections in step, so that fellows.IndexOf finds its renderer later.
	/// The line is drawn at once.
	/// </summary>
	void CreateLine(DotController dc)
	{
		GameObject resLine = GameObject.Instantiate (resLineObj);
		LineController lc = resLine.GetComponent<LineController> ();
		lc.Init (this, dc);
		LineRenderer lineRenderer = resLine.GetComponent<LineRenderer> ();
			

		lineRenderer.transform.parent = transform;
		Vector3 newpos = resLine.transform.position;

		if (IsBG) {
			resLine.transform.position = new Vector3 (newpos.x, newpos.y, 1.0f);
			demos.Add (lineRenderer);
		} else {
			lines.Add (lineRenderer);
			lineHash.Add (lineRenderer);
			fellows.Add (dc);
			fellowsHash.Add (dc);
		}
			
		InvalidateLineInner (dc);
		resLine.name = "Line(" + uniqueIdx + ")->(" + dc.uniqueIdx + ")(igbg:" + IsBG + ")";
		dc.gameObject.name = "Dot" + dc.uniqueIdx;

	}

	void InvalidateLineInner(DotController dc, Gradient gr = null)
	{
		// The result is -1 when dc is not a fellow; background drawing ignores seq and always uses
		// demos[0].
		int seq = fellows.IndexOf (dc); 
		if (gr != null) {
			if (IsBG) {
				demos [0].colorGradient = gr;
			} else {
				lines [seq].colorGradient = gr;
			}
		} else {
			if (IsBG) {

				// In editor mode the grey values are computed but not applied, because SetColors
				// runs only outside the editor.
				if (Board.IsEditorStatus)
				{
					lineColor = Color.grey;
					lineColorTo = Color.grey;
				}
				else
				{
					lineColor = Board.BG_COLOR;
					lineColorTo = Board.BG_COLOR;
				}

				if (!Board.IsEditorStatus)
				{
					demos [0].SetColors (lineColor, lineColorTo);
					demos [0].useWorldSpace = true;
				}
			} else {
				lineColor = Board.IDLE_COLOR;
				lineColorTo = Board.IDLE_COLOR;
				if (lines != null && seq>=0 && seq<lines.Count) {
					lines [seq].SetColors (lineColor, lineColorTo);
					lines [seq].useWorldSpace = true;
				}
			}
		}




		// Stays null for a foreground call whose neighbour has no line.
		LineController lc = null;
		if (IsBG) {
			lc = demos [0].GetComponent<LineController> ();
		} else {
			if (seq >= 0 && lines.Count > seq) {
				lc = lines [seq].GetComponent<LineController> ();
			}
		}
			
		if (IsBG) {
			demos [0].SetWidth (BG_LINE_WIDTH_CONST, BG_LINE_WIDTH_CONST);
			demos [0].SetVertexCount (VERTEX_COUNT);
		} else {
			if (seq >= 0 && seq < lines.Count) {
				lines [seq].SetWidth (LINE_WIDTH_CONST, LINE_WIDTH_CONST);
				lines [seq].SetVertexCount (VERTEX_COUNT);
			}
		}

		if (IsBG) {
			if (dualWay) {
				demos [0].material = WhiteDashMaterial;
			} else {
				demos [0].material = WhiteMaterial;
			}
			demos [0].textureMode = LineTextureMode.Tile;
		} else {
			if (seq >= 0 && seq < lines.Count) {
				if (dualWay) {
					lines [seq].material = DashMaterial;
				} else {
					lines [seq].material = RoadMaterial;
				}
				lines [seq].textureMode = LineTextureMode.Tile;
			}
		}

		var ec = IsBG ? demos[0].GetComponent<EdgeCollider2D>() : 
			(seq>=0 && seq<lines.Count ?  lines[seq].GetComponent<EdgeCollider2D>() : null);
		// Collider points are built in vertices2D and assigned back once the loop ends.
		ec.points = new Vector2[VERTEX_COUNT];
		var vertices2D = ec.points;

		Vector3 startPos = transform.position;
		Vector3 endPos = dc.transform.position;

		// Background lines sit at z = 1 and foreground lines at z = 0, both for the endpoints and
		// for every sampled point.
		if (IsBG) {
			startPos.z = 1;
			endPos.z = 1;
		} else {
			startPos.z = 0;
			endPos.z = 0;
		}

		// Clears the previous samples before this redraw adds new ones.
		lc.ResetIO ();

		if (onBezierConnect) {
			for (int i = 0; i < VERTEX_COUNT; ++i) {
				// Runs from 0 to 1 inclusive; i = 99 gives exactly 1, so the last vertex reaches
				// dc.
				float delta = i / (float)(VERTEX_COUNT - 1);
				Vector3 vlBezier = GetPointOnBezierCurve (startPos, dialA.transform.position, dialB.transform.position, endPos, delta);

				if (IsBG) {
					vlBezier.z = 1.0f;
					demos [0].SetPosition (i, vlBezier);
				} else {
					
					vlBezier.z = 0;
					lines [seq].SetPosition (i, vlBezier);
				}


				// The (-1.2, 1.2) shift applies only to the collider, not to the rendered line.
				vertices2D [i] = new Vector2 (vlBezier.x, vlBezier.y) + new Vector2(-1.2f, 1.2f);
		
				// On the Bezier path only foreground lines are sampled; the straight path below
				// also samples background lines.
				if (!IsBG && i%RESOLUTION_MOD==0)
				{
					lc.AddIO (vlBezier);
				}
			}
		} else {
			for (int i = 0; i < VERTEX_COUNT; ++i) {
				float delta = i / (float)(VERTEX_COUNT - 1);

				Vector3 vl = Vector3.Lerp (startPos, endPos, delta);

				if (IsBG) {
					vl.z = 1.0f;
					demos [0].SetPosition (i, vl);
				} else {
					vl.z = 0;
					lines [seq].SetPosition (i, vl);
				}
				vertices2D [i] = new Vector2 (vl.x, vl.y) + new Vector2(-1.2f, 1.2f);
				if (i%RESOLUTION_MOD==0)
				{
					lc.AddIO (vl);
				}
			}
		}

		ec.points = vertices2D;

		// Background lines keep their collider points, but the collider is switched off.
		if (IsBG) {
			ec.enabled = false;
		}
	}

	/// <summary>
	/// Skips entries that have already been destroyed and are null.
	/// </summary>
	public void ActiveDemos(bool active)
	{
		for (int i = 0; i < demos.Count; ++i)
		{
			if (demos [i] != null) {
				demos [i].gameObject.SetActive (active);
			}
		}

	}
    /// <summary>
    /// Cubic Bezier through p0 and p3, with p1 and p2 pulling the curve; t = 0 returns p0, t = 1
    /// returns p3, and t = 0.5 returns (p0 + 3p1 + 3p2 + p3) / 8.
    /// </summary>
    public static Vector3 GetPointOnBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        var oneMinusT = 1f - t;
        var tt = t * t;
        var oneMinusTOneMinusT = oneMinusT * oneMinusT;
        var ttt = tt * t;
        var oneMinusTOneMinusTOneMinusT = oneMinusTOneMinusT * oneMinusT;

        // B(t) = P0 * (1-t) ^ 3 + 3 * P1 * t * (1-t) ^ 2 + 3 * P2 * t ^ 2 * (1-t) + P3 * t ^ 3.
        var bt = (oneMinusTOneMinusTOneMinusT * p0) + (3 * oneMinusTOneMinusT * t * p1) + (3 * oneMinusT * tt * p2) + (ttt * p3);
        return bt;
    }
}
