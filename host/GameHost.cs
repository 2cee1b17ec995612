/*
 * Runs the game headless from standard input. Start resets the engine, registers the prefabs and
 * the first scene, then steps frames until a Loading request has built the Director and the main
 * scene has built the Board, plus one more frame. Main then hands each input line to Command,
 * which parses it, drives the pointer, keys, buttons or game calls, steps frames, and prints one
 * state line. The pointer position, camera and board are shared across commands, so a drag
 * continues from the last down or drag point. Input ends with quit, or Main sends quit itself when
 * input runs out.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds what the scene and prefab files would hold (blank
/// placeholders for art, "" in public strings as Unity serialises them), runs the frames, delivers
/// the pointer and keys, and forwards button taps, one command a line.
/// </summary>
public static class GameHost
{
	/// <summary>
	/// Null until BuildMain runs; Step builds the main scene while it is null, and Start loops
	/// until it is set.
	/// </summary>
	public static Board board;
	static Camera cam;
	/// <summary>
	/// World position of the pointer, kept between commands so drag starts and up releases where
	/// the last command left it.
	/// </summary>
	static Vector3 pointer;

	/// <summary>
	/// The position is set after parenting, so x, y and z are relative to the parent; with no
	/// parent they are world coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Child<T>(string name, Transform parent) where T : Component, new()
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// The tap goes to the handler object, whose OnClick compares item.name, so the name must match
	/// what that handler checks, such as "btnYes".
	/// </summary>
	static GameObject Button(string name, Transform parent, GameObject handler, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<tk2dUIItem>().target = handler;
		return go;
	}

	/// <summary>
	/// A prefab is built inactive, so that Awake waits for its copies.
	/// </summary>
	static GameObject Prefab(string path)
	{
		// The object is named after the last path part, e.g. "obj/Dot" gives "Dot"; a path without
		// '/' keeps its whole text, since LastIndexOf returns -1.
		GameObject go = Obj(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(false);
		return go;
	}

	static void RegisterPrefabs()
	{
		GameObject dot = Prefab("obj/Dot");
		DotController dc = dot.AddComponent<DotController>();
		dot.AddComponent<SphereCollider>().radius = 1.2f;
		dc.nailRenderer = Child<SpriteRenderer>("nail", dot.transform);
		dc.RoadMaterial = new Material("Road");
		dc.WhiteMaterial = new Material("White");
		dc.DashMaterial = new Material("Dash");
		dc.WhiteDashMaterial = new Material("WhiteDash");
		GameObject dialA = Obj("dialA", dot.transform), dialB = Obj("dialB", dot.transform);
		foreach (GameObject dial in new[] { dialA, dialB })
		{
			dial.AddComponent<MeshRenderer>();
			dial.AddComponent<SphereCollider>().radius = 1f;
		}
		dc.dialA = dialA.transform;
		dc.dialB = dialB.transform;
		dc.txtA = Child<TextMesh>("txtA", dialA.transform);
		dc.txtB = Child<TextMesh>("txtB", dialB.transform);
		dc.dialAObj = Obj("holdA", dialA.transform);
		dc.dialBObj = Obj("holdB", dialB.transform);
		dc.vlineObj = Obj("vline", dot.transform);
		dc.txtIdx = Child<TextMesh>("txtIdx", dot.transform);
		dc.txtLink = Child<TextMesh>("txtLink", dot.transform);
		dc.crossObj = Obj("cross", dot.transform);
		// The registered path is the one the game loads by, as CoinThrowControl does with
		// "obj/WaveCoin".
		Resources.Register("obj/Dot", dot);

		// DotController lays the edge collider's points 1.2 up and left of the drawn line, so the
		// prefab sits 1.2 down and right to put the collider on the line. The collider is thin: a
		// pointer off the line finds the nearest line by its checkpoints (Board.BringLineControlNear).
		GameObject line = Prefab("obj/Line");
		line.transform.position = new Vector3(1.2f, -1.2f, 0f);
		line.AddComponent<LineRenderer>();
		line.AddComponent<EdgeCollider2D>().edgeRadius = 0.1f;
		GameObject arrow = Obj("arrow", line.transform);
		arrow.AddComponent<SpriteRenderer>();
		// Hidden until LineController.DrawArrow(true) shows it.
		arrow.SetActive(false);
		line.AddComponent<LineController>().arrowObj = arrow;
		Resources.Register("obj/Line", line);

		GameObject wave = Prefab("obj/Wave");
		wave.AddComponent<SpriteRenderer>();
		wave.AddComponent<WaveControl>();
		Resources.Register("obj/Wave", wave);
		GameObject dust = Prefab("obj/UndoDust");
		// The SpriteRenderer added here is the one handed to DestroyLater.
		dust.AddComponent<DestroyLater>().sr = dust.AddComponent<SpriteRenderer>();
		Resources.Register("obj/UndoDust", dust);
		// An empty object: only its name is registered.
		Resources.Register("obj/TrackPath", Prefab("obj/TrackPath"));
		GameObject coin = Prefab("obj/CoinThrow");
		coin.AddComponent<SpriteRenderer>();
		coin.AddComponent<CoinThrowControl>();
		Resources.Register("obj/CoinThrow", coin);
		GameObject waveCoin = Prefab("obj/WaveCoin");
		waveCoin.AddComponent<SpriteRenderer>();
		waveCoin.AddComponent<WaveCoinControl>();
		Resources.Register("obj/WaveCoin", waveCoin);
	}

	static void BuildLoading()
	{
		GameObject go = Obj("Director");
		go.SetActive(false);
		// The Director object stays inactive while its fields are filled, so its Awake runs after
		// they are set.
		Director director = go.AddComponent<Director>();
		director.cam = Obj("UICamera").AddComponent<tk2dCamera>();
		director.bgCams = new[] { Obj("BgCamera").AddComponent<tk2dCamera>() };
		// Five sprites, "nail0" to "nail4".
		director.nailSprites = Enumerable.Range(0, 5).Select(i => new Sprite("nail" + i)).ToArray();
		director.negativeSprite = new Sprite("negative");
		go.SetActive(true);
	}

	/// <summary>
	/// Each popup starts inactive; its name must equal the one the handlers pass to
	/// Scene.ClosePopup and the one Scene.TopPopup reports, since the click command matches buttons
	/// by it.
	/// </summary>
	static GameObject Popup(string name)
	{
		GameObject go = Obj(name, null, 0, 0, -20);
		go.SetActive(false);
		return go;
	}

	static void BuildMain()
	{
		// Press turns the pointer into screen coordinates through this camera.
		cam = Obj("MainCamera", null, 0, 0, -10).AddComponent<Camera>();
		GameObject go = Obj("Board");
		// Kept inactive while its fields are filled, as with the Director.
		go.SetActive(false);
		board = go.AddComponent<Board>();
		board.cam = cam;
		board.belowPreventTr = Obj("belowPrevent", null, 0, -18).transform;
		board.txtTag = Child<TextMesh>("txtTag", null);
		board.txtAnchorInfo = Child<TextMesh>("txtAnchorInfo", null);
		board.txtMode = Child<TextMesh>("txtMode", null);
		board.eraserObj = Obj("eraser");
		board.chalkObj = Obj("chalk");
		board.handObj = Obj("hand");
		board.glowCircleTr = Obj("glowCircle").transform;
		board.playUI = Obj("playUI").transform;
		board.editorUI = Obj("editorUI").transform;
		board.editorUI.localScale = Vector3.zero;
		string[] editorButtons = { "btnNew", "btnSave", "btnLoad", "btnEdit", "btnDel", "btnAdd" };
		for (int i = 0; i < editorButtons.Length; i++)
		{
			// Six buttons in a row 6 apart at y 27, btnNew at x -15 through btnAdd at x 15; they
			// carry a collider but no tk2dUIItem, so the click command does not find them.
			Obj(editorButtons[i], board.editorUI, -15 + 6 * i, 27).AddComponent<SphereCollider>().radius = 1.5f;
		}
		board.folderName = board.fileName = board.tag = string.Empty;
		go.SetActive(true);

		// Prints the pack and level, lists the dots, and reports the stage start.
		Board.onRaiseStage = (prev, level) =>
		{
			Data.Pack2 pack = PackageSceneHandler.GetCurrentPack;
			Console.WriteLine("level: " + pack.name + " " + level + " (from " + prev + ")");
			PrintDots();
			Director.StartStageEvent(Director.selectPackIdx, pack.name, level);
		};
		// Both branches pass board.levelIdx + 1, e.g. 3 after level 2; only a regular pack also
		// passes its index.
		Board.onClearStage = () =>
		{
			Console.WriteLine("clear: level " + board.levelIdx);
			Director.EndStageEvent(true);
			if (PackageSceneHandler.onPlayPurchasePack)
			{
				Director.OnClearLevel(board.levelIdx + 1);
			}
			else
			{
				Director.OnClearLevel(Director.selectPackIdx, board.levelIdx + 1);
			}
		};

		GameObject unlock = Popup("UnlockPopup");
		UnlockPopupHandler unlockHandler = unlock.AddComponent<UnlockPopupHandler>();
		unlockHandler.txtPrice = Child<TMPro.TextMeshPro>("txtPrice", unlock.transform);
		unlockHandler.txtTitle = Child<TMPro.TextMeshPro>("txtTitle", unlock.transform);
		Button("btnClose", unlock.transform, unlock);
		Button("btnUnlock", unlock.transform, unlock);

		GameObject spin = Popup("DailySpinPopup");
		DailySpinPopupHandler spinHandler = spin.AddComponent<DailySpinPopupHandler>();
		spinHandler.btnCloseObj = Button("btnClose", spin.transform, spin);
		spinHandler.backLigthObj = Obj("backLight", spin.transform);
		spinHandler.onSelectObj = Obj("onSelect", spin.transform);
		spinHandler.coinFrom = Obj("coinFrom", spin.transform, 0, 2).transform;
		spinHandler.coinTo = Obj("coinTo", spin.transform, 10, 22).transform;
		spinHandler.txtSpin = Child<TMPro.TextMeshPro>("txtSpin", spin.transform);
		spinHandler.buttons = new[] { Button("btnAd", spin.transform, spin), Button("btnSpin", spin.transform, spin) };
		spinHandler.wheelTr = Obj("wheel", spin.transform).transform;
		// Seven coin slots and seven labels, children of the wheel so they move with it.
		spinHandler.coinDummies = Enumerable.Range(0, 7).Select(i => Child<SpriteRenderer>("coin" + i, spinHandler.wheelTr)).ToArray();
		spinHandler.textCoins = Enumerable.Range(0, 7).Select(i => Child<TMPro.TextMeshPro>("txtCoin" + i, spinHandler.wheelTr)).ToArray();

		GameObject rate = Popup("RatePopup");
		rate.AddComponent<RatePopupHandler>().txtQuestion = Child<TMPro.TextMeshPro>("txtQuestion", rate.transform);
		Button("btnYes", rate.transform, rate);
		Button("btnNo", rate.transform, rate);

		GameObject store = Popup("StorePopup");
		store.AddComponent<StorePopupHandler>();
		Button("btnClose", store.transform, store);

		// Each toggle is activated before Apply, which gets the stored Director setting so the
		// toggle shows it at once.
		foreach (string name in new[] { "btnSound", "btnNoti" })
		{
			GameObject toggle = Obj(name, null, name == "btnSound" ? -10 : 10, -22);
			toggle.SetActive(false);
			toggle.AddComponent<SpriteRenderer>();
			toggle.AddComponent<tk2dUIItem>();
			toggle.AddComponent<Toggler>().dialTr = Obj("dial", toggle.transform).transform;
			toggle.SetActive(true);
			toggle.GetComponent<Toggler>().Apply(name == "btnSound" ? Director.Sound : Director.Noti);
		}
	}

	/// <summary>
	/// Runs a frame and builds a scene when the game asks for one.
	/// </summary>
	static void Step()
	{
		// One frame, then any scene the game asked for during it.
		Engine.Step();
		if (Application.requestedLevel == "Loading")
		{
			// The request is cleared first, so Loading is built once.
			Application.requestedLevel = null;
			BuildLoading();
		}
		// Board being set keeps the main scene from being built twice.
		if (Scene.Current == "MainScene" && board == null)
		{
			BuildMain();
		}
	}

	/// <summary>
	/// From the first scene to the game scene, ready for commands.
	/// </summary>
	public static void Start()
	{
		// Engine and scene state are reset, and board is cleared, so a repeated Start builds
		// everything anew.
		Engine.Reset();
		Scene.Reset();
		board = null;
		// Prefabs are registered before the first scene runs, so the frames below can already load
		// them.
		RegisterPrefabs();
		Obj("EmptyScene").AddComponent<EmptyScene>();
		for (int i = 0; board == null; i++)
		{
			// After 101 frames without the main scene, start-up gives up.
			if (i > 100)
			{
				throw new InvalidOperationException("the game scene was never asked for");
			}
			Step();
		}
		// One more frame, so the new board has run once before the first command.
		Step();
	}

	static string Num(float f)
	{
		// Invariant culture, up to two decimals: 1.234 gives "1.23", 2 gives "2".
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static float F(string s)
	{
		// Invariant culture, so "0.5" parses the same on every machine.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Press(bool down, bool held, bool up)
	{
		Input.mousePosition = cam.WorldToScreenPoint(pointer);
		Input.SetMouse(down, held, up);
		Step();
	}

	/// <summary>
	/// Objects without a receiver for the message are skipped without error.
	/// </summary>
	static void SendToAll(string message, object arg)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Runs one command line and prints the state after it; false once the game has quit.
	/// </summary>
	public static bool Command(string line)
	{
		// Text from '#' on is ignored; splitting on null separates at any whitespace and drops
		// empty words.
		int hash = line.IndexOf('#');
		string[] a = (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// A blank or comment-only line prints nothing, not even a state line.
		if (a.Length == 0)
		{
			return true;
		}
		Console.WriteLine("> " + string.Join(" ", a));
		try
		{
			switch (a[0])
			{
				case "pack":
					Director.selectPackIdx = int.Parse(a[1]);
					// A second word "bought" picks packs2; anything else picks packs.
					PackageSceneHandler.onPlayPurchasePack = a.Length > 2 && a[2] == "bought";
					break;
				case "play":
					board.levelIdx = int.Parse(a[1]);
					// Init resets the board for the level, then one frame runs.
					board.Init();
					Step();
					break;
				case "editor":
					board.EditorMode();
					Step();
					break;
				case "down":
					pointer = new Vector3(F(a[1]), F(a[2]), 0);
					Press(true, true, false);
					break;
				case "drag":
					Vector3 target = new Vector3(F(a[1]), F(a[2]), 0);
					// The drag is cut into frames of at most 0.5 units: a distance of 2.2 gives
					// ceil(4.4) = 5 frames, each with the button held; zero distance still gives
					// one frame.
					int steps = Mathf.Max(1, (int)Math.Ceiling(Vector3.Distance(pointer, target) / 0.5f));
					Vector3 start = pointer;
					for (int i = 1; i <= steps; i++)
					{
						pointer = Vector3.Lerp(start, target, i / (float)steps);
						Press(false, true, false);
					}
					break;
				case "up":
					Press(false, false, true);
					break;
				case "key":
					Input.SetKeyUp(a[1]);
					// Escape also goes to Scene.OnBackKey before the frame.
					if (a[1] == "escape")
					{
						Scene.OnBackKey();
					}
					Step();
					break;
				case "click":
					// An open popup covers everything under it.
					tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().First(b => b.name == a[1]
						&& (Scene.TopPopup == null || (b.transform.parent != null && b.transform.parent.name == Scene.TopPopup)));
					item.Click();
					Step();
					break;
				case "popup":
					string popup = a[1];
					// The optional third word indexes packs, never packs2; the close callback
					// prints the result, or "-" for null.
					object param = a.Length > 2 ? DataContainer<Data.Root>.Data.packs[int.Parse(a[2])] : null;
					Scene.ShowPopup(popup, param, result => Console.WriteLine("closed: " + popup + " " + (result ?? "-")));
					Step();
					break;
				case "hint":
					// The third argument is true only for the literal word "true".
					board.HintProgress(int.Parse(a[1]), int.Parse(a[2]), a[3] == "true", () => Console.WriteLine("hint done"));
					Step();
					break;
				case "tutorial":
					board.TutorialProgress(() => Console.WriteLine("tutorial done"));
					Step();
					break;
				case "rate":
					Director.Instance.TryRatePopup(() => Console.WriteLine("rate done"));
					Step();
					break;
				case "coins":
					// No frame runs here; the state line shows the new coin count.
					Director.Instance.GainCoin(int.Parse(a[1]));
					break;
				case "wait":
					// Frames = seconds / deltaTime, rounded: 1 second at a deltaTime of 0.02 gives
					// 50 frames.
					for (int i = (int)Math.Round(F(a[1]) / Time.deltaTime); i > 0; i--)
					{
						Step();
					}
					break;
				case "status":
					Console.WriteLine("status: daily=" + Director.IsDailyRewardCondition() + " reward=" + BlockAlarm.IsValidDailyReward()
						+ " lastOpened=" + Director.GetLastOpened + " video=" + Director.HasVideoAd
						+ " sound=" + Director.Sound + " noti=" + Director.Noti);
					foreach (string alarm in PriveLio.Alarm.Scheduled)
					{
						Console.WriteLine("alarm: " + alarm);
					}
					break;
				case "pause":
					SendToAll("OnApplicationPause", true);
					break;
				case "quit":
					// PlayerPrefs are saved and false returned before PrintState, so quitting
					// prints no state line.
					SendToAll("OnApplicationQuit", null);
					PlayerPrefs.Save();
					return false;
				default:
					// Unknown commands return before the state line.
					Console.WriteLine("unknown command: " + a[0]);
					return true;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
		}
		PrintState();
		return true;
	}

	static void PrintDots()
	{
		// Each dot as uniqueIdx(x,y), e.g. " 3(1.5,-2)".
		Console.WriteLine("dots:" + string.Concat(board.dotController.Select(d =>
			" " + d.uniqueIdx + "(" + Num(d.transform.position.x) + "," + Num(d.transform.position.y) + ")")));
	}

	/// <summary>
	/// In the editor the dots are printed too, since that is what it changes.
	/// </summary>
	static void PrintState()
	{
		if (board.Mode != MODE.PLAY)
		{
			PrintDots();
		}
		// Lines are gathered through each dot's lines; one counts as drawn only at progress
		// exactly 1.
		var lines = board.dotController.SelectMany(d => d.lines).Select(l => l.GetComponent<LineController>()).ToList();
		// A "b" prefix marks a bought pack, e.g. "b2".
		string pack = (PackageSceneHandler.onPlayPurchasePack ? "b" : "") + Director.selectPackIdx;
		Console.WriteLine("state: pack=" + pack + " level=" + board.levelIdx + " drawn=" + lines.Count(l => l.progress == 1f) + "/" + lines.Count
			+ " clear=" + (board.clearLock ? "yes" : "no") + " coins=" + Director.CoinCount + " popup=" + (Scene.TopPopup ?? "-"));
	}

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Command(line))
			{
				return;
			}
		}
		// When input runs out without quit, quit is sent here so PlayerPrefs are still saved.
		Command("quit");
	}
}
