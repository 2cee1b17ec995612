/*
 * Drives a dot-and-line tracing puzzle and its level editor from one MonoBehaviour singleton.
 * Levels come either from the current pack's binary data through Conv2Level or from JSON text
 * resources. Load turns a level into a chain of DotController objects joined by lines, with
 * forbidden and dual-way index sets attached. In PLAY mode, Update passes mouse input to
 * POnDownButton, POnHoldButton and POnUpButton, which grow a Path2 along a line from the current
 * dot and record finished lines in hashVisit, listVisit and dotVisit until every line reaches
 * progress 1 and the stage clears. Undo, hint and tutorial coroutines replay or rewind that same
 * state, while in the other modes the editor handlers and key commands add, drag, stack and curve
 * dots, and ExportLevel writes the result back as JSON.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Data;

public class Board : MonoBehaviour
{
    /// <summary>
    /// Touches whose world y is below this transform's y are ignored by POnDownButton and
    /// POnHoldButton, so input only counts on the area above it.
    /// </summary>
    public Transform belowPreventTr;
    public static Color BG_COLOR = new Color(0.0235f, 0.2078f, 0.1529f);
    public static Color STROKE_COLOR { get { return Color.white; } }
    public static Color IDLE_COLOR = Color.clear;
    /// <summary>
    /// Short delay before the first wave pulse after fromDot changes to a different dot. Update
    /// spawns the pulse once genFromDotTick has counted down past zero.
    /// </summary>
    public const float AWAIT_TICK = 0.05f;
    /// <summary>
    /// Multiplier on the tutorial hand's lerp rate, so the hand moves at half the speed the hint
    /// chalk uses for the same line.
    /// </summary>
    public const float TUTORIAL_SPEED = 0.5f;
    public TextMesh txtTag;
    public TextMesh txtAnchorInfo;
    /// <summary>
    /// Update counts this down toward zero each frame. While it is above zero, the tutorial loops
    /// and the undo erase loop end early.
    /// </summary>
    public float leaveTick;
    /// <summary>
    /// Stroke steps, stage changes and button releases each destroy this object whenever it is set.
    /// </summary>
    public Transform trackingPathTr;
    private GameObject resUndoDustObj;
    private GameObject resTrackPathObj;
    public GameObject eraserObj;
    public const float Y_OFFSET = -1.5f;

    public GameObject chalkObj;
    public GameObject handObj;
    public int packIdx;

    /// <summary>
    /// Reads the editor UI's x scale, which the Mode setter switches between zero and one. As long
    /// as only that setter scales the transform, this is true exactly when the mode is not PLAY.
    /// </summary>
    public static bool IsEditorStatus { get { return Instance.editorUI.localScale.x != 0; } }

    /// <summary>
    /// Repeat interval, in seconds, of the wave pulse shown at the current dot while a stroke is in
    /// progress. It is also used as the re-arm value after a release.
    /// </summary>
    public const float SELECTING_TICK = 1;

    public WoodBurner woodBurner;

    /// <summary>
    /// Reads the clear count from the current pack's record on every access; nothing is cached.
    /// </summary>
    public int lastOpen { get { return PackageSceneHandler.GetCurrentPack.record.clearCount; } }
    /// <summary>
    /// Invoked when the last line of a stage is completed, both from DoClearProcess and from the
    /// inline clear branch in POnHoldButton.
    /// </summary>
    public static System.Action onClearStage;
    /// <summary>
    /// Invoked by AddStage with the level index before and after each stage load. The two values
    /// are equal when the stage is reloaded or a step is rolled back.
    /// </summary>
    public static System.Action<int, int> onRaiseStage;

    /// <summary>
    /// Awake assigns this only while it is still null, so the first Board to wake keeps the
    /// reference.
    /// </summary>
    public static Board Instance;
    /// <summary>
    /// Static flag that is true while a hint animation runs. Update then stops passing mouse input
    /// to the play handlers, and a second hint request only reports completion.
    /// </summary>
    public static bool onHint = false;
    public const float GUIDE_SPEED = 0.50f;
    /// <summary>
    /// The undo erase advances its lerp parameter by deltaTime times 3 per frame, so erasing one
    /// line takes about a third of a second.
    /// </summary>
    public const float UNDO_SPEED = 3f;
    /// <summary>
    /// When a partly drawn line passes 0.7 progress, POnHoldButton completes it to the destination
    /// dot, so the finger need not land exactly on the dot.
    /// </summary>
    public const float COMPLETE_LINE_ASSIST = 0.7f;
    /// <summary>
    /// When the pointer is farther than this, in world units, from the current path,
    /// BringLineControlNear keeps returning that path's line instead of searching for the nearest
    /// one.
    /// </summary>
    public const float CHANGE_ENABLE_DIST = 7f;

    public Transform glowCircleTr;
    /// <summary>
    /// Setting the mode also rescales the two UI roots so only one is visible, and sets the
    /// camera's orthographic size: 25 in PLAY mode and 30 in the editor modes.
    /// </summary>
    public MODE Mode
    {
        get { return mode; }
        set
        {
            mode = value;
            txtMode.text = "mode : " + mode.ToString();

            if (mode == MODE.PLAY)
            {
                editorUI.localScale = Vector3.zero;
                playUI.localScale = Vector3.one;
                cam.orthographicSize = 25f;

            }
            else
            {
                cam.orthographicSize = 30f;
                editorUI.localScale = Vector3.one;
                playUI.localScale = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Static backing field, so every Board instance reads and writes one shared mode.
    /// </summary>
    private static MODE mode;

    public Transform playUI;
    public Transform editorUI;
    public TextMesh txtMode;

    /// <summary>
    /// Dot indices that the editor keys d, f, b and v act on. Clicking a line in EDIT mode,
    /// clicking a dial, or adding a dot updates them.
    /// </summary>
    public int num1, num2;
    public string folderName;
    public string fileName;

    /// <summary>
    /// This field hides the inherited Component.tag property, so Board.tag refers to the level tag
    /// read by Load and written by ExportLevel.
    /// </summary>
    public string tag;

    /// <summary>
    /// Indices of dots whose line may not be drawn in the inverse direction. The list keeps order
    /// for export, the hash serves lookups during play, and the editor updates both together.
    /// </summary>
    public List<int> forbiddenList;
    /// <summary>
    /// Indices of dots marked dual-way. As with forbiddenList, the list is what gets exported and
    /// the hash is what the editor markers read.
    /// </summary>
    public List<int> dualWayList;
    public HashSet<int> forbiddenHash;
    public HashSet<int> dualWayHash;
    /// <summary>
    /// Editor axis locks. holdX zeroes the y part of a dot drag and holdY zeroes the x part.
    /// dialHoldX and dialHoldY pin a dragged dial's x or y to the other dial of the same dot.
    /// </summary>
    public bool holdX, holdY;
    public bool dialHoldX, dialHoldY;

    /// <summary>
    /// Dot that CheckBlockCondition found to be a dead end. Its wave pulse turns red, and every dot
    /// at its position stays in emergency state until an undo clears it.
    /// </summary>
    public DotController warningDot;

    /// <summary>
    /// Every dot in chain order. After Load, each dot's uniqueIdx equals its list index, and
    /// MakeBezier joins each dot to the one that follows it.
    /// </summary>
    public List<DotController> dotController;
    /// <summary>
    /// Mirrors dotController for constant-time membership tests when clicking dots in ADD mode.
    /// </summary>
    private HashSet<DotController> dotControllerHash;

    public Camera cam;
    private GameObject resDotObj;
    private GameObject resLineObj;
    private GameObject resWaveObj;

    /// <summary>
    /// In EDIT mode, select1 is the dot being dragged or the dot whose dial is moving. The key
    /// commands set both fields briefly and clear them again.
    /// </summary>
    public DotController select1;
    public DotController select2;
    private string clearPhase;

    /// <summary>
    /// hashVisit holds completed lines for fast lookup. listVisit holds the same lines in drawing
    /// order, which undo needs.
    /// </summary>
    private HashSet<LineController> hashVisit;
    public List<LineController> listVisit;
    /// <summary>
    /// Dots reached, in stroke order. Once a line is drawn this list normally holds one more entry
    /// than listVisit, because the starting dot comes first.
    /// </summary>
    public List<DotController> dotVisit;

    void Start()
    {
    }

    /// <summary>
    /// The resDotObj check means the prefabs are loaded only once per component, but the dot lists
    /// are created fresh on every Awake.
    /// </summary>
    void Awake()
    {
        if (resDotObj == null)
        {
            resUndoDustObj = Resources.Load("obj/UndoDust") as GameObject;
            resDotObj = Resources.Load("obj/Dot") as GameObject;
            resLineObj = Resources.Load("obj/Line") as GameObject;
            resWaveObj = Resources.Load("obj/Wave") as GameObject;
            resTrackPathObj = Resources.Load("obj/TrackPath") as GameObject;
        }
        if (Instance == null)
        {
            Instance = GetComponent<Board>();
        }
        dotController = new List<DotController>();
        dotControllerHash = new HashSet<DotController>();
    }

    /// <summary>
    /// Resets play state before switching the mode. AddStage(0) then reloads the current level
    /// without stepping levelIdx.
    /// </summary>
    public void PlayMode()
    {
        InitPlay();
        Mode = MODE.PLAY;
        AddStage(0);
    }

    /// <summary>
    /// The mode is switched before Load runs, so IsEditorStatus is already true and Load passes
    /// false to RemoveDupp.
    /// </summary>
    public void EditorMode()
    {
        Mode = MODE.ADD;
        Load();
    }

    public void Init()
    {
        PlayMode();
    }

    /// <summary>
    /// Calls Remove on each dot before destroying its object. The forbidden and dual-way pairs are
    /// cleared only when the list exists and has entries, so a null list stays null.
    /// </summary>
    public void New()
    {
        for (int i = 0; i < dotController.Count; i++)
        {
            dotController[i].Remove();
            GameObject.Destroy(dotController[i].gameObject);
        }

        if (dualWayList != null && dualWayList.Count > 0)
        {
            dualWayList.Clear();
            dualWayHash.Clear();
        }
        if (forbiddenList != null && forbiddenList.Count > 0)
        {
            forbiddenList.Clear();
            forbiddenHash.Clear();
        }
        dotController.Clear();
        dotControllerHash.Clear();
    }

    /// <summary>
    /// One-based level number. Load reads pack entry levelIdx - 1 and AddStage keeps the value at 1
    /// or above.
    /// </summary>
    public int levelIdx
    {
        get
        {
            return _levelIdx;
        }
        set
        {
            _levelIdx = value;
        }
    }
    private int _levelIdx;
    private Vector3 firstPos;
    private LineController selectLineController;
    /// <summary>
    /// Rebuilds the whole board from a level. The order is: clear old dots, read the level, rebuild
    /// the index sets, spawn dots and straight lines, then apply curves, dual-way markers and
    /// forbidden arrows in later passes that need every dot to exist already.
    /// </summary>
    private void Load(bool byIdx = false)
    {
        New();
        // Defaults the file name. With byIdx the name is rebuilt from levelIdx, so level 4 reads
        // "dummy4".
        if (fileName == string.Empty)
        {
            fileName = "dummy1";
        }

        if (byIdx)
        {
            fileName = "dummy" + levelIdx;
        }

        TextAsset textAsset = null;
        Level l;
        // Outside the level editor, the level comes from the current pack's array and is converted
        // to the JSON-side Level type.
        if (!Director.Instance.editorLevel)
        {
            l = Conv2Level(PackageSceneHandler.GetCurrentPack.levels[levelIdx - 1]);
            InvalidateAnchor();
        }
        else
        {
            // Editor levels are JSON text assets under folderName. If the first lookup fails,
            // folderName is switched to the current pack's name, and that change persists for
            // later loads and exports.
            TextAsset testLevel = Resources.Load(folderName + "/" + fileName) as TextAsset;
            if (testLevel == null)
            {
                string packName = PackageSceneHandler.GetCurrentPack.name;
                folderName = packName;
            }

            textAsset = Resources.Load(folderName + "/" + fileName) as TextAsset;
            l = JsonFx.Json.JsonReader.Deserialize<Level>(textAsset.text);
        }

        clearPhase = l.tag;
        tag = clearPhase;

        // Nulling the list first means a level without dual-way entries leaves it null, which the
        // rest of the class treats as having no dual-way dots.
        dualWayList = null;

        if (l.dualWay != null && l.dualWay.Length > 0)
        {
            dualWayList = new List<int>(l.dualWay);
            dualWayHash = new HashSet<int>();
            for (int i = 0; i < dualWayList.Count; i++)
            {
                dualWayHash.Add(dualWayList[i]);
            }
        }

        forbiddenList = null;
        if (l.forbidden != null && l.forbidden.Length > 0)
        {
            forbiddenList = new List<int>(l.forbidden);
            forbiddenHash = new HashSet<int>();
            for (int i = 0; i < forbiddenList.Count; i++)
            {
                forbiddenHash.Add(forbiddenList[i]);
            }
        }

        // Label text and the static anchor offsets come from the level, so every DotController
        // sees the same offsets after this point.
        txtTag.text = "tag : " + tag;
        DotController.offsetx = l.offsetx;
        DotController.offsety = l.offsety;

        InvalidateAnchor();

        // Picks one of five colour slots by level, e.g. level 7 gives 7 % 5 = 2.
        int colorIdx = levelIdx % 5;
        // Passes true in PLAY mode and false in the editor, because IsEditorStatus follows the
        // editor UI scale.
        l.RemoveDupp((!IsEditorStatus));

        // Spawns one dot per coordinate pair at z -2. Since uniqueIdx is taken from the list count
        // before Add, the indices run 0, 1, 2 in spawn order.
        for (int i = 0; i < l.x.Length; i++)
        {
            Vector3 p = new Vector3(l.x[i], l.y[i], -2);

            GameObject go = GameObject.Instantiate(resDotObj);
            go.transform.parent = transform;
            go.transform.position = new Vector3(p.x, p.y, -2);

            DotController dc = go.GetComponent<DotController>();
            dc.Init(p, colorIdx);
            dc.uniqueIdx = dotController.Count;

            dc.txtIdx.text = dc.uniqueIdx.ToString();
            // Stacks the index label downward every three dots, so the labels of stacked dots do
            // not overlap. For example, index 7 gives (int)(7 / 3f) = 2, which places it 1.4 units
            // lower.
            dc.txtIdx.transform.localPosition = new Vector3(0, -(int)(dc.uniqueIdx / 3f) * 0.7f, -2.1f);
            dotController.Add(dc);
            dotControllerHash.Add(dc);
            // After each new dot, MakeBezier joins the previous dot to it, first with IsBG true
            // and then false. For the first dot nothing happens because the count is only 1.
            MakeBezier(true);
            MakeBezier(false);
        }

        // This second pass needs every dot to exist, because curve and dual-way setup refers to
        // the next dot by index.
        for (int i = 0; i < l.x.Length; i++)
        {
            if (dualWayList != null && dualWayList.Count > 0 && dualWayList.IndexOf(i) >= 0)
            {
                dotController[i].OnSetDualWayEditor(true);
            }

            // isBezier[i-1] marks the segment from dot i-1 to dot i as curved. The dial positions
            // are restored first, then the connection is made once with IsBG true and once with
            // IsBG false, as MakeBezier does for straight lines.
            if (i > 0 && l.isBezier[i - 1])
            {
                dotController[i - 1].dialA.position = new Vector3(l.bezierax[i - 1], l.bezieray[i - 1], -2);
                dotController[i - 1].dialB.position = new Vector3(l.bezierbx[i - 1], l.bezierby[i - 1], -2);
                dotController[i - 1].IsBG = true;
                dotController[i - 1].OnActiveBezierConnect(dotController[i], true);
                dotController[i - 1].IsBG = false;
                dotController[i - 1].OnActiveBezierConnect(dotController[i], true);
            }
        }

        // Dots with no line, such as the last one in the chain, are skipped. A forbidden dot gets
        // an arrow drawn on its first line.
        for (int i = 0; i < dotController.Count; i++)
        {
            if (dotController[i].lines.Count == 0)
            {
                continue;
            }

            if (forbiddenList != null && forbiddenList.Count > 0 && forbiddenList.IndexOf(i) >= 0)
            {
                dotController[i].lines[0].GetComponent<LineController>().DrawArrow(true);
            }
        }
    }

    /// <summary>
    /// Returns the index of another dot whose first line joins the same two positions in either
    /// direction, or -1 if there is none. For example, dot 2 from (0,0) to (3,0) and dot 7 from
    /// (3,0) to (0,0) give 7. Unity's Vector3 == compares approximately, so tiny position drift
    /// still matches.
    /// </summary>
    private int FindAnyWay(int unique)
    {
        // The dot asked about must own a line; a dot without one (the last in the chain) has no
        // segment and is skipped.
        Vector3 dPos = dotController[unique].transform.position;
        Vector3 tPos = dotController[unique].lines[0].GetComponent<LineController>().to.transform.position;
        for (int i = 0; i < dotController.Count; i++)
        {
            if (i == unique || dotController[i].lines.Count == 0)
            {
                continue;
            }
            Vector3 td = dotController[i].transform.position;
            Vector3 tt = dotController[i].lines[0].GetComponent<LineController>().to.transform.position;
            if ((dPos == td && tPos == tt) ||
                (dPos == tt && tPos == td))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Shows the current static anchor offsets. It is called after every load, export and arrow-key
    /// change.
    /// </summary>
    private void InvalidateAnchor()
    {
        txtAnchorInfo.text = "anchor : x " + DotController.offsetx + ",y " + DotController.offsety;
    }

    /// <summary>
    /// Copies the seven per-dot arrays element by element, sized by x.Length. The other six arrays
    /// in _level must be at least that long.
    /// </summary>
    public static Level Conv2Level(Level2 _level)
    {
        Level l = new Level();
        int length = _level.x.Length;
        l.x = new int[length];
        l.y = new int[length];
        l.isBezier = new bool[length];
        l.bezierax = new float[length];
        l.bezieray = new float[length];
        l.bezierbx = new float[length];
        l.bezierby = new float[length];
        for (int i = 0; i < length; i++)
        {
            l.x[i] = _level.x[i];
            l.y[i] = _level.y[i];
            l.isBezier[i] = _level.isBezier[i];
            l.bezierax[i] = _level.bezierax[i];
            l.bezieray[i] = _level.bezieray[i];
            l.bezierbx[i] = _level.bezierbx[i];
            l.bezierby[i] = _level.bezierby[i];
        }
        l.offsetx = _level.offsetx;
        l.offsety = _level.offsety;
        l.tag = _level.tag;
        // Arrays are reference types, so forbidden and dualWay are shared with the source level
        // rather than copied.
        l.forbidden = _level.forbidden;
        l.dualWay = _level.dualWay;

        return l;
    }

    /// <summary>
    /// Clears play progress and warning state and switches the dots to their play look. It must run
    /// after Load, because it walks the dots that Load created.
    /// </summary>
    void InitPlay()
    {
        warningDot = null;
        clearLock = false;
        hashVisit = new HashSet<LineController>();
        listVisit = new List<LineController>();
        dotVisit = new List<DotController>();
        for (int i = 0; i < dotController.Count; i++)
        {
            dotController[i].HideDials();
            dotController[i].txtIdx.text = string.Empty;
            dotController[i].txtLink.text = string.Empty;
            dotController[i].ActiveDemos(true);
            dotController[i].vlineObj.SetActive(false);
        }
    }

    /// <summary>
    /// When a hint is already running, onDone is called at once and no coroutine starts.
    /// </summary>
    public void HintProgress(int step, int addstep, bool skipDraw, System.Action onDone)
    {
        if (onHint)
        {
            if (onDone != null) onDone();
            return;
        }
        StartCoroutine(CoHintProgress(step, addstep, skipDraw, onDone));
    }

    public void TutorialProgress(System.Action onDone)
    {
        StartCoroutine(CoTutorialProgress(onDone));
    }

    /// <summary>
    /// Moves the hand along the first line of every dot except the last, one io sample pair at a
    /// time. The whole chain repeats until leaveTick rises above zero, and the coroutine stops as
    /// soon as clearLock is set.
    /// </summary>
    IEnumerator CoTutorialProgress(System.Action onDone)
    {
        int cnt = dotController.Count;
        handObj.SetActive(true);

        do
        {
            DotController from = null;
            for (int i = 0; i < cnt - 1; i++)
            {
                from = dotController[i];

                Vector3 p = from.transform.position;
                p.z -= 5;
                handObj.transform.position = p;

                LineController fromLc = from.lines[0].GetComponent<LineController>();

                float tick = 0f;

                for (int j = 0; j < fromLc.io.Count - 1; j++)
                {
                    // Per-frame progress is deltaTime × (150 / io.Count) × 0.5. For example, 30
                    // samples give 2.5 per second, so each sample step takes 0.4 s, and lines with
                    // more samples move at the same overall pace.
                    float speed = 150f / fromLc.io.Count;
                    Vector3 fromIo = fromLc.io[j];
                    Vector3 toIo = fromLc.io[j + 1];
                    tick = 0;

                    do
                    {
                        tick += Time.deltaTime * speed * TUTORIAL_SPEED;
                        Vector3 pp = Vector3.Lerp(fromIo, toIo, tick);
                        handObj.transform.position = new Vector3(pp.x, pp.y, p.z);
                        // A stage clear ends the tutorial mid-stroke, hiding the hand and
                        // reporting completion exactly once.
                        if (clearLock)
                        {
                            handObj.SetActive(false);
                            if (onDone != null) onDone();
                            yield break;
                        }
                        yield return null;

                    } while (tick < 1f && leaveTick <= 0);
                }
            }

        } while (leaveTick <= 0);
        handObj.SetActive(false);
        if (onDone != null) onDone();
    }

    /// <summary>
    /// Draws the first lines of the chain as if the player had traced them, filling hashVisit,
    /// listVisit and dotVisit the same way POnHoldButton does. It then checks for a clear. onHint
    /// blocks player input for the whole run.
    /// </summary>
    IEnumerator CoHintProgress(int step, int addstep, bool skip, System.Action onDone)
    {
        // Re-entry is treated as cancelling: completion is reported and the flag is reset.
        if (onHint)
        {
            if (onDone != null) onDone();
            onHint = false;
            yield break;
        }
        onHint = true;
        chalkObj.SetActive(true);
        int cnt = Mathf.Min(step, dotController.Count);
        int startpoint = 0;
        if (addstep > 0)
        {
            cnt = Mathf.Min(step + addstep * 3, dotController.Count);
            startpoint = step + addstep * 3 - 3;
        }

        for (int i = 0; i < cnt - 1; i++)
        {
            DotController from = dotController[i];

            Vector3 p = from.transform.position;
            p.z -= 5;
            chalkObj.transform.position = p;

            LineController fromLc = from.lines[0].GetComponent<LineController>();
            // Assigning path runs the setter, which can first redraw the previous unfinished path
            // to the last visited dot.
            path = fromLc.ApplyPath(from);
            float tick = 0f;

            for (int j = 0; j < fromLc.io.Count - 1; j++)
            {
                float speed = 150f / fromLc.io.Count;
                Vector3 fromIo = fromLc.io[j];
                Vector3 toIo = fromLc.io[j + 1];
                tick = 0f;

                // && binds tighter than ||, so skip alone makes every line instant. Starting at
                // 0.99 and never yielding finishes each segment within the current frame.
                if (startpoint > 0 && i < startpoint - 1 || skip)
                {
                    tick = 0.99f;
                }

                do
                {
                    tick += Time.deltaTime * speed;
                    Vector3 pp = Vector3.Lerp(fromIo, toIo, tick);
                    chalkObj.transform.position = new Vector3(pp.x, pp.y, p.z);
                    path.DrawLineProgress(chalkObj.transform.position);

                    if (startpoint > 0 && i < startpoint - 1 || skip)
                    {
                    }
                    else
                    {
                        yield return null;
                    }

                } while (tick < 1f);
            }
            // Records the line and dot just as a player stroke would, so undo can later rewind
            // hinted lines too.
            hashVisit.Add(fromLc);
            listVisit.Add(fromLc);

            Director.LoadWavFile("11_dot_connect");

            dotVisit.Add(from);
            if (trackingPathTr != null)
            {
                GameObject.Destroy(trackingPathTr.gameObject);
            }
        }

        chalkObj.SetActive(false);
        // The final dot is the far end of the last recorded line. Making it fromDot lets the
        // player continue from there. This needs at least one line to have been drawn, i.e. cnt of
        // 2 or more.
        DotController last = listVisit[listVisit.Count - 1].to;
        dotVisit.Add(last);
        fromDot = last;
        path = null;
        if (AllClearCondition())
        {
            DoClearProcess();
        }
        onHint = false;
        if (onDone != null) onDone();
    }

    /// <summary>
    /// Steps levelIdx by the sign of val (negative goes back, zero reloads, positive goes forward),
    /// checks that the level exists, and then reloads and resets play state.
    /// </summary>
    public void AddStage(int val)
    {
        int prevLevel = levelIdx;
        chalkObj.SetActive(false);
        // The chalk is hidden before this check, so a stage change requested during undo still
        // hides the hint chalk but changes nothing else.
        if (onUndo)
        {
            return;
        }

        if (val < 0)
        {
            levelIdx--;
        }
        else if (val > 0)
        {
            levelIdx++;
        }
        // levelIdx never goes below 1 from stage stepping.
        if (levelIdx < 1)
        {
            levelIdx = 1;
        }

        // Editor levels are probed as "dummy" + levelIdx, first under folderName and then under
        // the pack name. A missing file steps levelIdx back by one before loading.
        if (Director.Instance.editorLevel)
        {
            TextAsset textAsset = null;

            if (folderName == string.Empty)
            {
                textAsset = Resources.Load("dummy" + levelIdx) as TextAsset;
            }
            else
            {
                textAsset = Resources.Load(folderName + "/dummy" + levelIdx) as TextAsset;

                if (textAsset == null)
                {
                    folderName = PackageSceneHandler.GetCurrentPack.name;
                    textAsset = Resources.Load(folderName + "/dummy" + levelIdx) as TextAsset;
                }
            }

            if (textAsset == null)
            {
                Debug.LogError("request not found at level at resource/text" + levelIdx);
                levelIdx--;
            }
        }
        else
        {
            // Pack levels are zero-based, so levelIdx - 1 must be a valid array index. Past the
            // end, the index is stepped back once.
            if (levelIdx - 1 >= PackageSceneHandler.GetCurrentPack.levels.Length)
            {
                Debug.LogError("request not found at level at bin file" + levelIdx);
                levelIdx--;
            }
        }

        // Load must come before InitPlay, because InitPlay resets the dots that Load creates.
        // Setting Mode afterwards hides the editor UI.
        Load(true);
        InitPlay();

        Mode = MODE.PLAY;
        onRaiseStage(prevLevel, levelIdx);
        if (trackingPathTr != null)
        {
            GameObject.Destroy(trackingPathTr.gameObject);
        }
    }

    /// <summary>
    /// Returns true when no line touching the last visited dot's position is still at progress 0,
    /// i.e. the stroke cannot continue from there. An empty visit list returns false.
    /// </summary>
    private bool CheckBlockCondition()
    {
        if (dotVisit.Count <= 0)
        {
            return false;
        }

        DotController dc = dotVisit[dotVisit.Count - 1];
        if (dc == null)
        {
            return false;
        }

        Vector3 dp = dc.transform.position;

        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController line = dotController[i].lines[j].GetComponent<LineController>();
                // Comparing positions rather than dot objects also catches lines that belong to
                // other dots stacked at the same spot.
                if (line.from.transform.position == dp || line.to.transform.position == dp)
                {
                    if (line.progress == 0)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Numbers every line in list order, which is what BringTo and ConnectTo look up, and returns
    /// the line count.
    /// </summary>
    private int NamingPaths()
    {
        int lineCount = 0;
        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController lc = dotController[i].lines[j].GetComponent<LineController>();
                lc.pathIdx = lineCount++;
            }
        }
        // Dots that share a 2D coordinate get one shared pathIdx, in first-seen order. For
        // example, dots at (0,0), (1,0), (0,0) get 0, 1, 0.
        List<Vector2> listCoord = new List<Vector2>();
        HashSet<Vector2> hashCoord = new HashSet<Vector2>();
        for (int i = 0; i < dotController.Count; i++)
        {
            Vector2 vec = dotController[i].GetVec2;
            if (!hashCoord.Contains(vec))
            {
                hashCoord.Add(vec);
                listCoord.Add(vec);
            }
            int index = listCoord.IndexOf(vec);
            dotController[i].pathIdx = index;
        }
        return lineCount;
    }

    /// <summary>
    /// Linear search over every line for the given pathIdx. Returns null when none matches.
    /// </summary>
    private LineController BringTo(int idx)
    {
        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController line = dotController[i].lines[j].GetComponent<LineController>();
                if (line.pathIdx == idx)
                {
                    return line;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Lists the pathIdx of every other line that shares an endpoint position with line idx. A line
    /// touching both ends is added only once, because the four position tests share one if.
    /// </summary>
    private List<int> ConnectTo(int idx)
    {
        List<int> listIdx = new List<int>();
        LineController target = BringTo(idx);
        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController line = dotController[i].lines[j].GetComponent<LineController>();
                if (line.pathIdx == target.pathIdx)
                {
                    continue;
                }
                if (target.from.transform.position == line.from.transform.position ||
                    target.from.transform.position == line.to.transform.position ||
                    target.to.transform.position == line.from.transform.position ||
                    target.to.transform.position == line.to.transform.position)
                {
                    listIdx.Add(line.pathIdx);
                }
            }
        }
        return listIdx;
    }

    /// <summary>
    /// Builds the line adjacency lists from NamingPaths and ConnectTo and logs them as text. It
    /// then constructs EulerCycle3 from them and discards the object, returning a fixed label.
    /// </summary>
    public string GetScoring()
    {
        int lineCount = NamingPaths();
        List<List<int>> listByLine = new List<List<int>>();

        for (int i = 0; i < lineCount; i++)
        {
            listByLine.Add(new List<int>());
        }

        string p = "** path **" + lineCount;
        for (int i = 0; i < lineCount; i++)
        {
            p = p + "\n" + i + ":";
            List<int> ilist = ConnectTo(i);
            for (int j = 0; j < ilist.Count; j++)
            {
                p = p + "," + ilist[j];
            }
            listByLine[i] = ilist;
        }

        Debug.LogError(p);
        new EulerCycle3(listByLine, lineCount);
        return "**** solve list ****";
    }

    /// <summary>
    /// Spawns a wave effect under the board at z -5, in front of the dots at z -2.
    /// </summary>
    GameObject GenWaveObj(Vector3 p)
    {
        GameObject go = GameObject.Instantiate(resWaveObj);
        go.transform.parent = transform;
        p.z = -5f;
        go.transform.position = new Vector3(p.x, p.y, p.z);
        return go;
    }

    void Update()
    {
        if (genFromDotTick > 0)
        {
            genFromDotTick -= Time.deltaTime;

            // A pulse fires only when the countdown crosses zero with a current dot and no
            // forbidden-direction cooldown. It is red with argument 1 when that dot is the warning
            // dot and the stage is not cleared, and yellow with 0 otherwise.
            if (genFromDotTick <= 0 && fromDot != null && antiwayTick <= 0f)
            {
                GameObject go = GenWaveObj(fromDot.transform.position);
                WaveControl wc = go.GetComponent<WaveControl>();

                if (warningDot == fromDot && !clearLock)
                {
                    wc.Init(Color.red, 1);
                }
                else
                {
                    wc.Init(Color.yellow, 0);
                }

                // Pulses keep repeating every SELECTING_TICK while any dot is visited. Otherwise
                // the countdown stays at or below zero and pulsing stops.
                if (dotVisit.Count > 0)
                {
                    genFromDotTick = SELECTING_TICK;
                }
            }
        }

        if (leaveTick > 0)
        {
            leaveTick -= Time.deltaTime;
        }

        // During the undo animation all key and mouse input is ignored, but the pulse and leave
        // timers above still advance.
        if (onUndo)
        {
            return;
        }

        if (mode == MODE.PLAY)
        {
            // Play debug keys: z undoes, q, w and e load the previous, same or next stage, and t
            // logs the path scoring.
            if (Input.GetKeyUp("z"))
            {
                ActUndo();
            }
            if (Input.GetKeyUp("q"))
            {
                AddStage(-1);
            }
            else if (Input.GetKeyUp("w"))
            {
                AddStage(0);
            }
            else if (Input.GetKeyUp("e"))
            {
                AddStage(1);
            }
            else if (Input.GetKeyUp("t"))
            {
                Debug.LogError("score : " + GetScoring()); 
            }

            // The store popup and hint animations block only mouse input. The keys above still
            // work.
            if (StorePopupHandler.iShow)
                return;

            if (onHint)
                return;

            if (Input.GetMouseButtonDown(0))
            {
                POnDownButton(Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                POnHoldButton(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                POnUpButton(Input.mousePosition);
            }
        }
        else if (mode != MODE.PLAY)
        {
            // Arrow keys shift the static anchor offsets by one per press and refresh the label.
            if (Input.GetKeyUp("left"))
            {
                DotController.offsetx--;
                InvalidateAnchor();
            }
            if (Input.GetKeyUp("right"))
            {
                DotController.offsetx++;
                InvalidateAnchor();
            }
            if (Input.GetKeyUp("up"))
            {
                DotController.offsety++;
                InvalidateAnchor();
            }
            if (Input.GetKeyUp("down"))
            {
                DotController.offsety--;
                InvalidateAnchor();
            }

            // Switches straight to play and reloads the current level, discarding unsaved editor
            // changes on the board.
            if (Input.GetKeyUp("p"))
            {
                Mode = MODE.PLAY;
                InitPlay();
                AddStage(0);
            }

            // d connects dot num1 to num2 through OnActiveBezierConnect, and f resets the curve
            // between them. Both return at once, so no mouse handling runs that frame.
            if (Input.GetKeyUp("d"))
            {
                select1 = dotController[num1];
                select2 = dotController[num2];
                select1.OnActiveBezierConnect(select2, false);
                select1 = null;
                select2 = null;
                return;
            }
            else if (Input.GetKeyUp("f"))
            {
                select1 = dotController[num1];
                select2 = dotController[num2];
                select1.ResetBezier(select2);
                select1 = null;
                select2 = null;
                return;
            }
            else if (Input.GetKeyUp("b"))
            {
                // b toggles dual-way on dot num1 together with its reverse twin from FindAnyWay,
                // keeping list and hash in step, then refreshes every dot's marker.
                select1 = dotController[num1];
                if (dualWayList == null || dualWayList.Count == 0)
                {
                    dualWayList = new List<int>();
                    dualWayHash = new HashSet<int>();
                    if (!dualWayHash.Contains(select1.uniqueIdx))
                    {
                        dualWayList.Add(select1.uniqueIdx);
                        dualWayHash.Add(select1.uniqueIdx);
                    }
                    int o = FindAnyWay(select1.uniqueIdx);
                    Debug.LogError(select1.uniqueIdx + "->" + o);
                    if (o != -1 && !dualWayHash.Contains(o))
                    {
                        dualWayList.Add(o);
                        dualWayHash.Add(o);
                    }
                    InvalidateDualWayEditor();
                }
                else
                {
                    int idx = dualWayList.IndexOf(select1.uniqueIdx);
                    if (idx == -1)
                    {
                        dualWayList.Add(select1.uniqueIdx);
                        dualWayHash.Add(select1.uniqueIdx);
                        int o = FindAnyWay(select1.uniqueIdx);
                        if (o != -1 && !dualWayList.Contains(o))
                        {
                            dualWayList.Add(o);
                            dualWayHash.Add(o);
                        }
                    }
                    else
                    {
                        // Removing also drops the twin when present. When FindAnyWay returns -1,
                        // the Contains test is false and nothing more is removed.
                        dualWayList.Remove(select1.uniqueIdx);
                        dualWayHash.Remove(select1.uniqueIdx);
                        int o = FindAnyWay(select1.uniqueIdx);
                        if (dualWayList.Contains(o))
                        {
                            dualWayList.Remove(o);
                            dualWayHash.Remove(o);
                        }
                    }
                    InvalidateDualWayEditor();
                }
            }
            // v toggles forbidden on dot num1 and shows or hides the arrow on its first line. That
            // dot must own a line.
            if (Input.GetKeyUp("v"))
            {
                select1 = dotController[num1];

                if (forbiddenList == null || forbiddenList.Count == 0)
                {
                    forbiddenList = new List<int>();
                    forbiddenHash = new HashSet<int>();

                    select1.lines[0].GetComponent<LineController>().DrawArrow(true);
                    forbiddenHash.Add(select1.uniqueIdx);
                    forbiddenList.Add(select1.uniqueIdx);
                }
                else
                {
                    int idx = forbiddenList.IndexOf(select1.uniqueIdx);
                    // Passes true when the dot is being added and false when it is being removed,
                    // so the arrow follows membership.
                    select1.lines[0].GetComponent<LineController>().DrawArrow(idx == -1);

                    if (idx == -1)
                    {
                        Debug.LogError("on add : " + select1.uniqueIdx);
                        forbiddenList.Add(select1.uniqueIdx);
                        forbiddenHash.Add(select1.uniqueIdx);
                    }
                    else
                    {
                        Debug.LogError("on removal : " + select1.uniqueIdx);
                        forbiddenList.Remove(select1.uniqueIdx);
                        forbiddenHash.Remove(select1.uniqueIdx);
                    }
                }
            }

            // Editor mouse input goes to the editor handlers, not the play handlers.
            if (Input.GetMouseButtonDown(0))
            {
                OnDownButton(Input.mousePosition);
            }
            else if (Input.GetMouseButton(0))
            {
                OnHoldButton(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnUpButton(Input.mousePosition);
            }
        }
    }

    /// <summary>
    /// Sets each dot's dual-way marker from dualWayHash by list index, so it relies on uniqueIdx
    /// matching the list position.
    /// </summary>
    private void InvalidateDualWayEditor()
    {
        if (dualWayList == null)
        {
            return;
        }
        for (int i = 0; i < dotController.Count; i++)
        {
            DotController dc = dotController[i];
            if (dualWayHash.Contains(i))
            {
                dc.OnSetDualWayEditor(true);
            }
            else
            {
                dc.OnSetDualWayEditor(false);
            }
        }
    }

    private Path2 path
    {
        get
        {
            return _path;
        }
        set
        {
            // When switching away from a different, unfinished path while a dot is visited, the
            // old path is first drawn to the last visited dot's position. Assigning null takes
            // this branch too.
            if ((_path != value) && _path != null && _path.progress < 1 && dotVisit.Count > 0)
            {
                _path.DrawLineProgress(dotVisit[dotVisit.Count - 1].transform.position);
            }
            _path = value;
        }
    }
    private Path2 _path;
    private bool onUndo;
    private GameObject undoEffectObj;

    /// <summary>
    /// Setting fromDot also drives the pulse timer and trims dotVisit, so the order of assignments
    /// in the input handlers matters.
    /// </summary>
    private DotController fromDot
    {
        get
        {
            return _fromDot;
        }
        set
        {
            // After a clear, setting null fires one last yellow pulse at the old dot and zeroes
            // the timer, so Update spawns no more pulses.
            if (clearLock && value == null && _fromDot != null)
            {
                GameObject go = GenWaveObj(_fromDot.transform.position);
                WaveControl wc = go.GetComponent<WaveControl>();
                wc.Init(Color.yellow, 0);
                genFromDotTick = 0;
                _fromDot = null;
                return;
            }

            // Releasing with a single visited dot forgets that start entirely. With more visits,
            // the current dot is kept and only the timer is re-armed, so the next touch continues
            // the stroke from it.
            if (value == null && dotVisit.Count == 1)
            {
                dotVisit.RemoveAt(dotVisit.Count - 1);
            }
            else if (value == null && dotVisit.Count > 0)
            {
                genFromDotTick = SELECTING_TICK;
                return;
            }

            // A change of dot shows a pulse after AWAIT_TICK, while re-selecting the same dot
            // waits the full SELECTING_TICK.
            if (dotVisit.Count >= 0)
            {
                if (_fromDot != value)
                {
                    genFromDotTick = AWAIT_TICK;
                }
                else
                {
                    genFromDotTick = SELECTING_TICK;
                }
            }
            _fromDot = value;
        }
    }
    /// <summary>
    /// InvalidateDotParticle writes this directly to avoid the setter's side effects.
    /// </summary>
    public DotController _fromDot;
    private float genFromDotTick;

    public bool clearLock;

    private DotController toDot;
    /// <summary>
    /// Cooldown after a forbidden-direction attempt. While positive, POnHoldButton keeps releasing
    /// the path and Update spawns no pulses.
    /// </summary>
    private float antiwayTick;

    /// <summary>
    /// Undoes the last line when one is recorded and no undo is running. The rest of the state is
    /// cleaned up in the completion callback, after CoUndo has rewound the line.
    /// </summary>
    public void ActUndo()
    {
        chalkObj.SetActive(false);

        if (listVisit.Count > 0 && dotVisit.Count > 0 && !onUndo)
        {
            onUndo = true;
            StartCoroutine(CoUndo(delegate
            {
                // Emergency state was set on every dot at the warning position, so it is cleared
                // the same way.
                if (warningDot != null)
                {
                    for (int i = 0; i < dotController.Count; i++)
                    {
                        if (dotController[i].transform.position == warningDot.transform.position)
                        {
                            dotController[i].SetEmergency(false);
                        }
                    }
                }
                warningDot = null;
                // With only the start dot left, it is dropped and the timer is set negative, so
                // Update stops pulsing until a new dot is touched.
                if (dotVisit.Count == 1)
                {
                    dotVisit.Remove(dotVisit[0]);
                    genFromDotTick = -1;
                }
                else
                {
                    InvalidateDotParticle();
                }
                onUndo = false;
            }));
        }
        else if (!onUndo && listVisit.Count == 1)
        {
            // Reached when one line is recorded but no dot is, or when nothing is drawn but
            // exactly one line is listed; the stage is then reloaded instead.
            AddStage(0);
        }
    }

    /// <summary>
    /// Erases the last recorded line from the last visited dot back toward the other end, moving a
    /// dust effect along it, and then removes the line and the dot from the visit lists.
    /// </summary>
    IEnumerator CoUndo(System.Action onDone)
    {
        LineController lc = listVisit[listVisit.Count - 1];
        DotController lastDot = dotVisit[dotVisit.Count - 1];
        path = lc.ApplyPath(lastDot);
        // The opposite end is where the stroke came from, so the lerp runs from the last dot back
        // to it.
        DotController oppo = lc.GetPair(lastDot);
        Vector3 fromVec = oppo.transform.position;
        Vector3 toVec = lastDot.transform.position;
        float dt = 0f;

        // Only one dust effect is current. The previous one is told to hide before a new one takes
        // its place.
        if (undoEffectObj != null)
        {
            undoEffectObj.GetComponent<DestroyLater>().HideSprite();
        }
        var go = GameObject.Instantiate(resUndoDustObj);
        go.transform.parent = transform;
        undoEffectObj = go;
        path.onErase = true;
        do
        {
            dt += Time.deltaTime * UNDO_SPEED;
            Vector3 p = Vector3.Lerp(toVec, fromVec, dt);
            path.DrawLineProgress(p);
            {
                Vector3 p3;
                // Inverse paths run along the line backwards, so the dust samples the line at 1 -
                // dt; forward paths sample at dt. Both are clamped to [0, 1].
                if (path.inverse)
                {
                    p3 = lc.GetPos(Mathf.Max(0f, 1f - dt));
                }
                else
                {
                    p3 = lc.GetPos(Mathf.Min(dt, 1f));
                }
                p3.z -= 5;
                undoEffectObj.transform.position = p3;
                yield return null;
            }
        } while (dt < 1f && leaveTick <= 0);
        // The loop also ends early when leaveTick goes positive. The line is still removed in
        // full, because ReleasePath resets its progress to 0.
        path.onErase = false;
        hashVisit.Remove(lc);
        listVisit.Remove(lc);
        ReleasePath();
        dotVisit.RemoveAt(dotVisit.Count - 1);
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Needs at least two visits. It then points the current dot at the last visited one without
    /// the setter's trimming, and restarts pulses.
    /// </summary>
    private void InvalidateDotParticle()
    {
        if (dotVisit.Count > 1)
        {
            _fromDot = dotVisit[dotVisit.Count - 1];
            genFromDotTick = SELECTING_TICK;
        }
    }

    /// <summary>
    /// Returns true when no dot is visited, or when dc is the last visited dot itself, since only
    /// an index difference of zero is accepted.
    /// </summary>
    private bool CanBeNextDotController(DotController dc)
    {
        DotController prevDot = null;
        if (dotVisit.Count > 0)
        {
            prevDot = dotVisit[dotVisit.Count - 1];
        }
        else
        {
            return true;
        }

        int idxPrev = dotController.IndexOf(prevDot);
        int idxCurr = dotController.IndexOf(dc);

        if (Mathf.Abs(idxPrev - idxCurr) == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when every line's progress is exactly 1. A board with no lines also returns true.
    /// </summary>
    private bool AllClearCondition()
    {
        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController line = dotController[i].lines[j].GetComponent<LineController>();
                if (line.progress != 1f)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Starts or resumes a stroke at a touched dot. A dot is added to dotVisit only when it differs
    /// from the last one, so re-touching the current dot adds no duplicate.
    /// </summary>
    public void POnDownButton(Vector3 pos)
    {
        if (clearLock)
        {
            return;
        }

        if (trackingPathTr != null)
        {
            GameObject.Destroy(trackingPathTr.gameObject);
        }

        // Touches below the blocking transform are ignored entirely, before any raycast.
        if (cam.ScreenToWorldPoint(pos).y < belowPreventTr.transform.position.y)
        {
            return;
        }

        Ray ray3d = cam.ScreenPointToRay(pos);
        RaycastHit hit3d;
        if (Physics.Raycast(ray3d, out hit3d, 100f))
        {
            GameObject go = hit3d.collider.gameObject;

            DotController td = go.GetComponent<DotController>();

            if (td != null)
            {
                if (CanBeNextDotController(td))
                {
                    fromDot = td;
                    if (dotVisit.Count == 0 || (dotVisit.Count > 0 && dotVisit[dotVisit.Count - 1] != fromDot))
                    {
                        if (trackingPathTr != null)
                        {
                            GameObject.Destroy(trackingPathTr.gameObject);
                        }
                        dotVisit.Add(fromDot);
                        Director.LoadWavFile("11_dot_connect");

                        if (trackingPathTr != null)
                        {
                            GameObject.Destroy(trackingPathTr.gameObject);
                        }
                    }
                }
                else
                {
                    // Touching any other dot runs the null branch of the fromDot setter, which can
                    // forget a lone start dot.
                    fromDot = null;
                }
            }
        }
    }

    public void ShowLaser(Vector3 p)
    {
    }

    /// <summary>
    /// Locks input before clearing fromDot, so the setter takes its clear branch and fires the
    /// final pulse.
    /// </summary>
    void DoClearProcess()
    {
        clearLock = true;
        fromDot = null;
        path = null;

        Director.LoadWavFile("4_complete");
        onClearStage();
    }

    /// <summary>
    /// Handles a drag during play. It first completes the path if the finger has reached its far
    /// dot, then chooses a line under or near the pointer, then draws or auto-completes the path.
    /// Forbidden-direction rules and dead-end warnings are checked along the way.
    /// </summary>
    public void POnHoldButton(Vector3 pos)
    {
        if (clearLock)
        {
            return;
        }

        onHoldButton = true;

        Ray ray3d = cam.ScreenPointToRay(pos);
        RaycastHit hit3d;

        if (cam.ScreenToWorldPoint(pos).y < belowPreventTr.transform.position.y)
        {
            return;
        }

        DotController srcDc = null;
        if (Physics.Raycast(ray3d, out hit3d, 100))
        {
            GameObject go = hit3d.collider.gameObject;

            srcDc = go.GetComponent<DotController>();
            // With no current dot, a touched dot becomes the start. The fallback to the last
            // visited dot only runs with a non-empty list, because CanBeNextDotController returns
            // true on an empty one.
            if (fromDot == null && srcDc != null)
            {
                if (CanBeNextDotController(srcDc))
                {
                    fromDot = srcDc;
                    if (dotVisit.Count == 0 || (dotVisit.Count > 0 && dotVisit[dotVisit.Count - 1] != fromDot))
                    {
                        dotVisit.Add(fromDot);
                    }
                }
                else if (fromDot == null)
                {
                    fromDot = dotVisit[dotVisit.Count - 1];
                }
            }

            if (srcDc != null && path != null)
            {
                Vector3 dPos = srcDc.transform.position;
                if (path.from == null || path.to == null)
                {
                    return;
                }
                Vector3 fPos = path.from.transform.position;
                Vector3 tPos = path.to.transform.position;
                // ReleasePath rewinds an inverse path to its to end, so inverse paths start at to
                // and end at from. These conditions therefore mean the finger is on the
                // destination dot.
                bool condition1 = dPos == fPos && path.inverse;
                bool condition2 = dPos == tPos && !path.inverse;

                // A path running inverse whose from dot is in forbiddenHash may not be completed
                // by touching its end.
                bool forbiddenCond = forbiddenHash != null && path != null && path.inverse && path.from != null && forbiddenHash.Contains(path.from.uniqueIdx);

                if (!forbiddenCond)
                {
                    if (condition1 || condition2)
                    {
                        // Completion makes the reached dot current, records the line, and appends
                        // the dot. Clearing path afterwards finds progress 1, so the setter
                        // redraws nothing.
                        path.progress = 1f;
                        path.DrawLineProgress(cam.ScreenToWorldPoint(pos), true);
                        fromDot = srcDc;
                        hashVisit.Add(path.lineController);
                        listVisit.Add(path.lineController);

                        Director.LoadWavFile("11_dot_connect");

                        dotVisit.Add(fromDot);

                        if (trackingPathTr != null)
                        {
                            GameObject.Destroy(trackingPathTr.gameObject);
                        }

                        path = null;

                        // This repeats DoClearProcess inline. clearLock is set before fromDot is
                        // cleared so the final pulse fires.
                        if (AllClearCondition())
                        {
                            chalkObj.SetActive(false);
                            Director.LoadWavFile("4_complete");
                            clearLock = true;
                            fromDot = null;
                            path = null;
                            onClearStage();
                            return;
                        }

                        // After each completed line, a dead end marks the current dot as the
                        // warning dot and puts every dot at that position into emergency state.
                        bool warnBlock = CheckBlockCondition();
                        if (warnBlock && dotVisit.Count > 0)
                        {
                            warningDot = dotVisit[dotVisit.Count - 1];
                            if (warningDot != null)
                            {
                                Director.LoadWavFile("7_warning");
                                for (int i = 0; i < dotController.Count; i++)
                                {
                                    if (dotController[i].transform.position == warningDot.transform.position)
                                    {
                                        dotController[i].SetEmergency(true);
                                    }
                                }
                            }
                        }
                    }
                }

                // The finger back on the path's starting dot drops the path. The setter then
                // redraws it to the last visited dot.
                if (path != null && ((dPos == tPos && path.inverse) || (dPos == fPos && !path.inverse)))
                {
                    path = null;
                }
            }
        }
        // A zero-direction 2D raycast returns the collider at the pointer itself, if any.
        RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(pos), Vector2.zero);

        GameObject lnTarget = null;
        if (hit.collider == null)
        {
            lnTarget = BringLineControlNear(cam.ScreenToWorldPoint(pos));
            if (lnTarget == null)
            {
                return;
            }
            if (fromDot != null)
            {
                LineController lc = lnTarget.GetComponent<LineController>();
                // While the nearest line does not touch the current dot, the current path keeps
                // following the pointer instead of switching.
                if (path != null && path.lineController != lc && !lc.AnySameDot(fromDot))
                {
                    path.DrawLineProgress(cam.ScreenToWorldPoint(pos));
                    return;
                }
                Path2 tp = lc.ApplyPath(fromDot);
                if (tp == null)
                {
                    return;
                }

                // A line already drawn cannot be started again. Each line counts once per stroke.
                if (hashVisit.Contains(tp.lineController))
                {
                    return;
                }

                path = tp;

                if (path != null)
                {
                    path.DrawLineProgress(cam.ScreenToWorldPoint(pos));
                }
            }
        }

        if (path != null)
        {
            float progress = path.progress;

            // A forbidden inverse path is never drawn. The first attempt shows a red pulse at its
            // from dot and starts a half-second cooldown, and further frames within the cooldown
            // just release it again.
            bool forbiddenCond = forbiddenHash != null && path != null && path.inverse && path.from != null && forbiddenHash.Contains(path.from.uniqueIdx);
            bool assistedCond = progress > COMPLETE_LINE_ASSIST;

            if (forbiddenCond)
            {
                if (antiwayTick > 0)
                {
                    antiwayTick -= Time.deltaTime;

                    if (path != null)
                    {
                        ReleasePath();
                    }
                    return;
                }

                GameObject go = GenWaveObj(path.from.transform.position);
                WaveControl wc = go.GetComponent<WaveControl>();
                wc.Init(Color.red, 1);

                ReleasePath();

                antiwayTick = 0.5f;
            }
            else if (assistedCond && (!forbiddenCond))
            {
                // Past COMPLETE_LINE_ASSIST, the line snaps to progress 1 and the stroke moves to
                // the path's destination dot, recorded exactly like a manual completion.
                path.progress = 1f;
                path.DrawLineProgress(cam.ScreenToWorldPoint(pos), true);
                ShowLaser(cam.ScreenToWorldPoint(pos));
                fromDot = path.GetDestDot;
                hashVisit.Add(path.lineController);
                listVisit.Add(path.lineController);

                Director.LoadWavFile("11_dot_connect");

                dotVisit.Add(fromDot);
                if (trackingPathTr != null)
                {
                    GameObject.Destroy(trackingPathTr.gameObject);
                }

                path = null;

                if (AllClearCondition())
                {
                    chalkObj.SetActive(false);
                    DoClearProcess();
                    return;
                }

                bool warnBlock = CheckBlockCondition();
                if (warnBlock && dotVisit.Count > 0)
                {
                    warningDot = dotVisit[dotVisit.Count - 1];
                    if (warningDot != null)
                    {
                        Director.LoadWavFile("7_warning");
                        for (int i = 0; i < dotController.Count; i++)
                        {
                            if (dotController[i].transform.position == warningDot.transform.position)
                            {
                                dotController[i].SetEmergency(true);
                            }
                        }
                    }
                }
                return;
            }
        }

        // A line under the pointer, or the nearest one, becomes the path when nothing is drawn
        // yet. A different unfinished line that touches the current dot replaces the current path.
        if (hit.collider != null || lnTarget != null)
        {
            GameObject go = null;
            if (hit.collider == null)
            {
                go = lnTarget;
            }
            else
            {
                go = hit.collider.gameObject;
            }
            LineController lc = go.GetComponent<LineController>();
            if (lc != null && fromDot != null)
            {
                if (path == null)
                {
                    Path2 tp = lc.ApplyPath(fromDot);
                    if (tp.from == null || tp.to == null)
                    {
                        return;
                    }
                    if (hashVisit.Contains(tp.lineController))
                    {
                        path = null;
                        return;
                    }
                    path = tp;
                }
                else if (path.lineController != lc && (lc.progress != 1) && fromDot != null && lc != null)
                {
                    if (lc.from == fromDot || lc.to == fromDot)
                    {
                        ReleasePath();
                        path = lc.ApplyPath(fromDot);
                    }
                }

                if (path == null || path.from == null || path.to == null)
                {
                    path = null;
                    return;
                }

                // Unlike the checks above, this one ignores direction, so any path starting at a
                // forbidden dot is kept but not extended here.
                bool forbiddenCond = forbiddenHash != null && path != null && path.from != null && forbiddenHash.Contains(path.from.uniqueIdx);
                if (!forbiddenCond)
                {
                    path.DrawLineProgress(cam.ScreenToWorldPoint(pos));
                }
            }
        }
        else if (fromDot != null && path != null)
        {
            // With no line found, the current path still follows the pointer.
            path.DrawLineProgress(cam.ScreenToWorldPoint(pos));
        }
    }

    /// <summary>
    /// Resets the path to progress 0 and draws it back to its starting end (to when inverse, from
    /// otherwise), then clears it. When that end is missing, it returns with path still set.
    /// </summary>
    private void ReleasePath()
    {
        if (path == null)
        {
            return;
        }
        path.progress = 0f;
        if (path.inverse)
        {
            if (path.to == null)
            {
                return;
            }

            path.DrawLineProgress(path.to.transform.position);
        }
        else
        {
            if (path.from == null)
            {
                return;
            }
            path.DrawLineProgress(path.from.transform.position);
        }
        path = null;
    }

    /// <summary>
    /// Releasing the button drops an unfinished path. The fromDot setter then keeps the current dot
    /// when more than one is visited, so the next touch resumes there.
    /// </summary>
    public void POnUpButton(Vector3 pos)
    {
        if (clearLock)
        {
            return;
        }
        onHoldButton = false;
        if (path != null)
        {
            if (path.progress < 1f)
            {
                ReleasePath();
            }
            fromDot = null;
        }
        else
        {
            path = null;
            fromDot = null;
        }
        fromDot = null;
        if (trackingPathTr != null)
        {
            GameObject.Destroy(trackingPathTr.gameObject);
        }
    }

    /// <summary>
    /// Returns the line with an io sample point closest to p in the xy plane, within 100 units.
    /// While the pointer is more than CHANGE_ENABLE_DIST from the current path, the current line is
    /// kept instead.
    /// </summary>
    private GameObject BringLineControlNear(Vector3 p)
    {
        if (path != null && path.DistFrom(p) > CHANGE_ENABLE_DIST && path.lineController != null)
        {
            return path.lineController.gameObject;
        }
        // Depth is ignored on both sides, so lines at different z still compare by their xy
        // distance.
        p.z = 0f;
        float dist = 100f;
        LineController lc = null;
        for (int i = 0; i < dotController.Count; i++)
        {
            for (int j = 0; j < dotController[i].lines.Count; j++)
            {
                LineController line = dotController[i].lines[j].GetComponent<LineController>();
                for (int k = 0; k < line.io.Count; k++)
                {
                    Vector3 m = line.io[k];
                    m.z = 0f;
                    float t = Vector3.Distance(m, p);
                    if (t < dist)
                    {
                        lc = line;
                        dist = t;
                    }
                }
            }
        }

        if (lc == null)
        {
            return null;
        }

        return lc.gameObject;
    }

    /// <summary>
    /// Editor click. It picks a line's endpoints, adds or stacks dots in ADD mode, selects dots or
    /// dials for dragging in EDIT mode, and runs the named editor buttons.
    /// </summary>
    public void OnDownButton(Vector3 pos)
    {
        select1 = null;
        select2 = null;

        RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(pos), Vector2.zero);
        if (hit.collider != null && Mode == MODE.EDIT)
        {
            LineController lc = hit.collider.gameObject.GetComponent<LineController>();
            if (lc != null)
            {
                DotController srcDc = lc.from;
                DotController dstDc = lc.to;
                // num1 gets the smaller endpoint index and num2 the other, e.g. endpoints 5 and 3
                // give num1 3 and num2 5 + 3 - 3 = 5.
                num1 = Mathf.Min(srcDc.uniqueIdx, dstDc.uniqueIdx);
                num2 = srcDc.uniqueIdx + dstDc.uniqueIdx - num1;
            }
        }

        Ray ray = cam.ScreenPointToRay(pos);
        RaycastHit hit2;
        if (Physics.Raycast(ray, out hit2, 100f))
        {
            GameObject go = hit2.collider.gameObject;

            string nn = go.name;
            DotController td = go.GetComponent<DotController>();

            if (td != null)
            {
                if (Mode == MODE.ADD)
                {
                    // Clicking an existing dot in ADD mode stacks a new dot at the same spot. The
                    // old dot's link label gains "*" plus its index, and the new dot is joined
                    // from the previous last dot, so the chain can pass through one point twice.
                    if (dotControllerHash.Contains(td))
                    {
                        GameObject inIt = GameObject.Instantiate(resDotObj);
                        inIt.transform.parent = transform;
                        inIt.transform.position = td.transform.position;

                        DotController inTd = inIt.GetComponent<DotController>();
                        td.txtLink.text = td.txtLink.text + "*" + td.txtIdx.text;
                        td.txtIdx.text = string.Empty;

                        inTd.Init(td.transform.position, -1);
                        inTd.uniqueIdx = dotController.Count;
                        inTd.txtIdx.text = "d" + inTd.uniqueIdx;
                        dotController.Add(inTd);
                        dotControllerHash.Add(inTd);
                        num1 = dotController.Count - 2;
                        num2 = dotController.Count - 1;
                        MakeBezier(true);
                    }
                }
                else if (Mode == MODE.EDIT)
                {
                    select1 = td;
                    select2 = null;
                    firstPos = cam.ScreenToWorldPoint(pos);
                }
            }
            else
            {
                if (clearLock)
                {
                    return;
                }
                if (nn == "btnNew")
                {
                    New();
                    return;
                }

                if (nn == "btnSave")
                {
                    ExportLevel();
                    return;
                }

                if (nn == "btnLoad")
                {
                    Load();
                    return;
                }
                if (nn == "btnEdit")
                {
                    Mode = MODE.EDIT;
                    select1 = null;
                    select2 = null;
                    return;
                }
                // Deletes the last dot in the chain and calls Remove on the dot that is now last.
                if (nn == "btnDel")
                {
                    DotController last = dotController[dotController.Count - 1];
                    dotController.Remove(last);
                    dotControllerHash.Remove(last);

                    GameObject.Destroy(last.gameObject);
                    if (dotController.Count > 0)
                    {
                        dotController[dotController.Count - 1].Remove();
                    }
                    select1 = null;
                    select2 = null;
                    return;
                }

                if (nn == "btnAdd")
                {
                    Mode = MODE.ADD;
                    select1 = null;
                    select2 = null;
                    return;
                }

                // Dial drags store which dial is moving and select its dot. The pair indices
                // become that dot and its first fellow.
                if (nn == "dialA")
                {
                    onEditingDial = "dialA";
                    select1 = go.transform.parent.GetComponent<DotController>();
                    select2 = null;
                    firstPos = cam.ScreenToWorldPoint(pos);
                    num1 = select1.uniqueIdx;
                    num2 = select1.fellows[0].uniqueIdx;
                }
                else if (nn == "dialB")
                {
                    onEditingDial = "dialB";
                    select1 = go.transform.parent.GetComponent<DotController>();
                    select2 = null;
                    firstPos = cam.ScreenToWorldPoint(pos);
                    num1 = select1.uniqueIdx;
                    num2 = select1.fellows[0].uniqueIdx;
                }
            }
        }
        else
        {
            // A click on empty space in ADD mode appends a new dot, snapped to whole units when
            // onGrid is set, and joins it from the previous last dot.
            if (Mode == MODE.ADD)
            {
                Vector3 p = cam.ScreenToWorldPoint(pos);
                GameObject go = GameObject.Instantiate(resDotObj);
                go.transform.parent = transform;
                go.transform.position = new Vector3(p.x, p.y, -2f);

                if (onGrid)
                {
                    go.transform.position = CenterizeVector(new Vector3(p.x, p.y, -2));
                }

                DotController td = go.GetComponent<DotController>();
                td.Init(p, -1);
                td.uniqueIdx = dotController.Count;

                td.txtIdx.text = td.uniqueIdx.ToString();
                dotController.Add(td);
                dotControllerHash.Add(td);
                num1 = dotController.Count - 2;
                num2 = dotController.Count - 1;
                td.IsBG = true;
                MakeBezier(true);
            }
        }
    }

    /// <summary>
    /// During a drag in EDIT mode, a dial moves when one is being edited; otherwise the selected
    /// dot and its stacked twins move.
    /// </summary>
    public void OnHoldButton(Vector3 pos)
    {
        if (Mode == MODE.EDIT)
        {
            if (onEditingDial != string.Empty && select1 != null)
            {
                MoveDials(pos);
            }
            else if (select1 != null)
            {
                MoveLines(pos, true);
            }
        }
    }

    /// <summary>
    /// Moves the selected dot together with every dot within 0.02 units of it, so stacked dots stay
    /// together. On release, every consecutive line in the chain is redrawn.
    /// </summary>
    void MoveLines(Vector3 pos, bool onHold = false)
    {
        if (select1 == null)
        {
            return;
        }

        List<DotController> stacked = new List<DotController>();
        foreach (var dot in dotController)
        {
            float dist = Vector3.Distance(select1.transform.position, dot.transform.position);
            if (dist < 0.02f)
            {
                stacked.Add(dot);
            }
        }

        releasePos = cam.ScreenToWorldPoint(pos);
        diff = releasePos - firstPos;

        // holdX keeps the drag horizontal and holdY keeps it vertical, by zeroing the other
        // component of the pointer delta.
        if (holdX)
        {
            diff.y = 0;
        }
        if (holdY)
        {
            diff.x = 0;
        }

        foreach (var dot in stacked)
        {
            Vector3 pc = dot.transform.position + new Vector3(diff.x, diff.y, 0);
            if (onGrid)
            {
                pc = CenterizeVector(pc);
            }
            dot.Init(pc, -1);
            // During a hold the reference point moves with the dot, so the next frame's delta is
            // measured from the new position rather than from the drag start.
            if (onHold)
            {
                firstPos = pc;
            }
            dot.InvalidatePosition();
        }
        if (!onHold)
        {
            for (int i = 0; i < dotController.Count - 1; i++)
            {
                DotController s = dotController[i];
                DotController t = dotController[i + 1];
                s.IsBG = true;
                s.InvalidateLine(t);
                s.IsBG = false;
            }
        }
    }

    /// <summary>
    /// Moves dial A or dial B by the pointer delta, applying the axis locks and snapping, then
    /// redraws the segment from the selected dot to the next one. On release it also clears the
    /// selection.
    /// </summary>
    void MoveDials(Vector3 pos, bool lastRelease = false)
    {
        releasePos = cam.ScreenToWorldPoint(pos);
        diff = releasePos - firstPos;
        Vector3 moving;
        if (onEditingDial == "dialA")
        {
            Vector3 p = select1.dialA.transform.position;

            // dialHoldX copies dial B's x into dial A, so only y moves; dialHoldY copies B's y
            // instead. The dialB branch mirrors this using dial A.
            if (dialHoldX)
            {
                moving = new Vector3(select1.dialB.transform.position.x, p.y + diff.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialA.transform.position = moving;
            }
            else if (dialHoldY)
            {
                moving = new Vector3(p.x + diff.x, select1.dialB.transform.position.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialA.transform.position = moving;
            }
            else
            {
                moving = new Vector3(p.x + diff.x, p.y + diff.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialA.transform.position = moving;
            }
            firstPos = moving;
        }
        else if (onEditingDial == "dialB")
        {
            Vector3 p = select1.dialB.transform.position;
            if (dialHoldX)
            {
                moving = new Vector3(select1.dialA.transform.position.x, p.y + diff.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialB.transform.position = moving;
            }
            else if (dialHoldY)
            {
                moving = new Vector3(p.x + diff.x, select1.dialA.transform.position.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialB.transform.position = moving;
            }
            else
            {
                moving = new Vector3(p.x + diff.x, p.y + diff.y, p.z);
                if (onDialGrid)
                {
                    moving = CenterizeVector(moving);
                }
                select1.dialB.transform.position = moving;
            }
            firstPos = moving;
        }
        else return;

        // The dial shapes the segment to the dot after the selected one, so that dot's index is
        // needed for the redraw.
        int idx = dotController.IndexOf(select1);
        if (lastRelease)
        {
            // On release, the last dot has no following segment, so only the selection is cleared.
            if ((idx + 1) >= dotController.Count)
            {
                select1 = null;
                onEditingDial = string.Empty;
                return;
            }
            select1.IsBG = true;
            select1.InvalidateLine(dotController[idx + 1]);
            select1 = null;
            onEditingDial = string.Empty;
        }
        else
        {
            select1.IsBG = true;
            select1.InvalidateLine(dotController[idx + 1]);
            select1.IsBG = false;
        }
    }

    private bool onHoldButton;
    private Vector3 releasePos;
    private Vector3 diff;


    /// <summary>
    /// Finishes a dial or dot drag in EDIT mode with its release variant, which redraws lines, then
    /// always clears the selection.
    /// </summary>
    public void OnUpButton(Vector3 pos)
    {
        if (Mode == MODE.EDIT && select1 != null)
        {
            if (onEditingDial != string.Empty)
            {
                MoveDials(pos, true);
            }
            else
            {
                MoveLines(pos);
            }
        }
        select1 = null;
    }

    /// <summary>
    /// Snapping switches for dot positions and dial positions, both used through CenterizeVector.
    /// </summary>
    public bool onGrid = true;
    public bool onDialGrid = true;
    /// <summary>
    /// Rounds x and y to whole units, keeping z. Only a positive fractional part above 0.5 rounds
    /// up, so 3.7 becomes 4 and 3.5 becomes 3. Any other value is truncated toward zero, so -3.7
    /// becomes -3.
    /// </summary>
    private Vector3 CenterizeVector(Vector3 p)
    {
        float diffx, diffy;

        diffx = p.x - (int)p.x;
        diffy = p.y - (int)p.y;

        if (diffx > 0.5f)
        {
            diffx = (int)(p.x) + 1;
        }
        else
        {
            diffx = (int)(p.x);
        }

        if (diffy > 0.5f)
        {
            diffy = (int)(p.y) + 1;
        }
        else
        {
            diffy = (int)(p.y);
        }

        return new Vector3(diffx, diffy, p.z);
    }

    string onEditingDial = string.Empty;
    /// <summary>
    /// Joins the second-to-last dot to the last one, with IsBG set according to drawBg during the
    /// redraw and always reset to false afterwards. Nothing is drawn while the chain has fewer than
    /// two dots.
    /// </summary>
    private void MakeBezier(bool drawBg)
    {
        if (dotController.Count > 1)
        {
            DotController from = dotController[dotController.Count - 2];
            DotController to = dotController[dotController.Count - 1];

            if (drawBg)
            {
                from.IsBG = true;
                from.InvalidateLine(to);
            }
            else
            {
                from.IsBG = false;
                from.InvalidateLine(to);
            }
            from.IsBG = false;
        }
    }

    /// <summary>
    /// Serialises the current chain to a Level and writes it as JSON. The path is relative to the
    /// process working directory, under Assets/Resources.
    /// </summary>
    public void ExportLevel()
    {
        int cnt = dotController.Count;
        Level l = new Level(cnt);

        for (int i = 0; i < dotController.Count; i++)
        {
            // Coordinates are truncated to int, so a dot at 3.9 is saved as 3. Curve dials keep
            // their float positions and are written only for dots with a curve connection.
            l.x[i] = (int)(dotController[i].X);
            l.y[i] = (int)(dotController[i].Y);
            l.isBezier[i] = dotController[i].onBezierConnect;
            if (l.isBezier[i])
            {
                l.bezierax[i] = dotController[i].dialA.transform.position.x;
                l.bezieray[i] = dotController[i].dialA.transform.position.y;
                l.bezierbx[i] = dotController[i].dialB.transform.position.x;
                l.bezierby[i] = dotController[i].dialB.transform.position.y;
            }
        }
        l.offsetx = DotController.offsetx;
        l.offsety = DotController.offsety;
        l.tag = tag;

        // Empty forbidden or dual-way sets are saved as null, which Load treats as no entries.
        if (forbiddenList != null && forbiddenList.Count > 0)
        {
            l.forbidden = forbiddenList.ToArray();
        }
        else
        {
            l.forbidden = null;
        }

        if (dualWayList != null && dualWayList.Count > 0)
        {
            l.dualWay = dualWayList.ToArray();
        }
        else
        {
            l.dualWay = null;
        }

        InvalidateAnchor();
        if (fileName == string.Empty)
        {
            fileName = "dummy1";
        }

        // Duplicates are removed with false, the same argument Load uses in the editor.
        l.RemoveDupp(false);
        if (folderName != string.Empty)
        {
            System.IO.File.WriteAllText("Assets/Resources/" + folderName + "/" + fileName + ".txt", JsonFx.Json.JsonWriter.Serialize(l));
        }
        else
        {
            System.IO.File.WriteAllText("Assets/Resources/" + fileName + ".txt", JsonFx.Json.JsonWriter.Serialize(l));
        }
    }
}
