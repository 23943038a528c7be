// The host's part of Unity, for the example: builds the game's five scenes from code, with the objects, tags and
// fields that their scene files would hold, and turns typed commands into what a player or the device does.
using System;
using System.Linq;
using UnityEngine;

public class Host
{
	/// <summary>
	/// Each simulated frame advances the game by a tenth of a second, so wait 2 runs 20 frames.
	/// </summary>
	const float FrameTime = 0.1f;
	static readonly string[] PieceNames = { "pawn", "knight", "bishop", "rook", "queen", "king" };
	/// <summary>
	/// The SCORE_SERVER_URL environment variable, when set, overrides the local default; both the
	/// score post and the ranking scene read it.
	/// </summary>
	static string ScoreUrl { get { return Environment.GetEnvironmentVariable("SCORE_SERVER_URL") ?? "http://127.0.0.1:8090/"; } }
	/// <summary>
	/// Set by pause and cleared by resume; while it is set, Frames runs nothing, so the game stands
	/// still.
	/// </summary>
	bool paused;

	public static void Main()
	{
		Host host = new Host();
		string line;
		// Reads one command per line until input ends or the line is quit.
		while ((line = Console.ReadLine()) != null && line != "quit")
		{
			// Echoes piped commands so a transcript shows each command above its output.
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			// A command that throws prints a note, and the loop goes on to the next line.
			try { host.Execute(line); }
			catch (Exception e) { Console.WriteLine("(cannot do that now: " + e.Message + ")"); }
		}
	}

	public Host()
	{
		// Clears static state held by the engine and the stubs before anything is built.
		Engine.Reset();
		PhotonNetwork.reset();
		GoogleIAB.reset();
		// The order fixes the level indices, so LoadLevel(0) below builds the intro; Build
		// receives each level's name.
		Engine.levels = new[] { "intro", "scene_H_to_CPU", "scene_H_to_H", "scene_muktiplayer", "scene_ranking" };
		Engine.buildScene = Build;
		Application.LoadLevel(0);
		// Six frames give the intro's start-up code time to run before the first command.
		Frames(6);
	}

	public void Execute(string line)
	{
		// Splitting into at most two parts keeps spaces inside the argument: other open full gives
		// the word other and the rest open full.
		string[] words = line.Trim().Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "tap":
				GameObject button = GameObject.Find(rest);
				if (button) Engine.Later(() => button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
				else Console.WriteLine("(nothing to tap named " + rest + ")");
				break;
			case "square":
				int n = int.Parse(rest);
				// Tile n is column n % 8 and row n / 8, mapped to the x and z that Board gives
				// that square's collider: tile 0 is at (-0.35, 0.35) and tile 63 at (0.35, -0.35).
				Input.mousePosition = new Vector3(-0.35f + n % 8 * 0.1f, 0.35f - n / 8 * 0.1f, 0);
				// The release is held for exactly one frame so it counts as one tap.
				Input.mouseUp = true;
				Frames(1);
				Input.mouseUp = false;
				break;
			case "gui":
				GUI.pressed = rest;
				Frames(1);
				GUI.pressed = null;
				break;
			case "key":
				KeyCode key = Enum.Parse<KeyCode>(rest);
				Input.keys[key] = false;
				Frames(1);
				Input.keys[key] = true;
				Frames(1);
				Input.keys.Clear();
				break;
			case "type":
				// No frames run here; the five at the end let the game read the finished text.
				TouchScreenKeyboard.current.text = rest;
				TouchScreenKeyboard.current.done = true;
				break;
			case "alert":
				EtceteraAndroid.answerAlert(rest == "cancel");
				break;
			case "wait":
				// Seconds become frames and round to even on a tie: wait 1.25 gives 12.5 and runs
				// 12 frames. Wait returns before the usual five frames.
				Frames((int)Math.Round(float.Parse(rest) / FrameTime));
				return;
			case "pause":
				// Paused is set before the broadcast and the command returns at once, so no frames
				// run until resume.
				paused = true;
				Engine.Broadcast("OnApplicationPause", true);
				return;
			case "resume":
				// Cleared before the broadcast so that the five frames after it run.
				paused = false;
				Engine.Broadcast("OnApplicationPause", false);
				break;
			case "show":
				Show();
				return;
			case "other":
				Other(rest);
				break;
			case "":
				return;
			default:
				Console.WriteLine("(unknown command: " + line + ")");
				return;
		}
		// Most commands end with five frames so queued messages and coroutines settle before the
		// next command is read.
		Frames(5);
	}

	void Frames(int count)
	{
		// Checks paused before each frame, so none run while the game is paused.
		for (int i = 0; i < count && !paused; i++) Engine.Frame(FrameTime);
	}

	// The other player of an online match, played through the Photon stand-in as their own client would.
	void Other(string command)
	{
		string[] words = command.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "open":
				// With full, a guest is also seated, so the room holds 2 of 2 players and JoinRoom
				// refuses it; otherwise the room holds only the other player.
				PhotonNetwork.OtherOpensRoom(rest == "full" ? "Full Room" : "Other Room", "[AND]Other", "PlayerPrefab", rest == "full");
				break;
			case "join":
				PhotonNetwork.OtherJoins("[AND]Other", "PlayerPrefab");
				PhotonNetwork.OtherRPC("_BBGameControl", "setNoCPU", true);
				break;
			case "square":
				int n = int.Parse(rest);
				// Parsed as (currentHasToMove == W) == other is master: the master client plays
				// White, so with White to move only a master other may touch.
				bool otherMoves = GameObject.Find("DummyGamePlay").GetComponent<Scr_Gameplay>().currentHasToMove == "W" == PhotonNetwork.other.isMasterClient;
				// Tile n goes out as column and row; for example, tile 52 is sent as (4, 6).
				if (otherMoves) PhotonNetwork.OtherRPC("DummyGamePlay", "RPCCanPawnPromote", n % 8, n / 8);
				else Console.WriteLine("(other) INVALID TOUCH...");
				break;
			case "chat":
				PhotonNetwork.OtherRPC("_BBGameControl", "SendChatMessage", rest);
				break;
			case "leave":
				PhotonNetwork.OtherLeaves();
				break;
		}
	}

	// The 3D board as a player sees it: a letter a piece, upper case for White.
	void Show()
	{
		for (int y = 0; y < 8; y++)
		{
			// Row y 0 is rank 8, matching the engine's square layout.
			string row = (8 - y) + " ";
			for (int x = 0; x < 8; x++)
			{
				GameObject piece = GameObject.Find("p" + (x + 8 * y));
				char c = '.';
				// A piece whose renderer is off counts as an empty square.
				if (piece && piece.renderer.enabled)
				{
					// The mesh name's place in PieceNames picks the letter: knight is index 1, so
					// it prints N.
					c = "PNBRQK"[Array.IndexOf(PieceNames, piece.GetComponent<MeshFilter>().mesh.name)];
					// Black pieces carry the material named black, so they print lower case.
					if (piece.renderer.material.name == "black") c = char.ToLower(c);
				}
				row += c;
			}
			Console.WriteLine(row);
		}
		Console.WriteLine("  abcdefgh");
	}

	static void Build(string level)
	{
		// Both offline scenes fall to the last branch; only scene_H_to_H turns the CPU off.
		if (level == "intro") Intro();
		else if (level == "scene_muktiplayer") Online();
		else if (level == "scene_ranking") Ranking();
		else Offline(level == "scene_H_to_H");
	}

	static void Intro()
	{
		// One control object carries the start script, the billing listener and both country
		// components; the next lines link them by field.
		GameObject control = Obj("_BBGameControl", null, typeof(BBGotCommandAtStart), typeof(GoogleIABEventListener), typeof(getCountryCode), typeof(CountryDetection));
		BBGotCommandAtStart start = control.GetComponent<BBGotCommandAtStart>();
		start._GoogleIABEventListener = control.GetComponent<GoogleIABEventListener>();
		control.GetComponent<getCountryCode>().countryDetection = control.GetComponent<CountryDetection>();
		start.ADMobGameObj = Obj("ADMob", null, typeof(AdBanner));
		// The ad object starts inactive, so AdBanner's OnEnable log appears only once something
		// activates it.
		start.ADMobGameObj.SetActive(false);
		Button("NGuiBaseButtonPLAY", null, control, "gotClikOnNGUI");
		Button("NGuiBaseButtonRANKING", null, control, "gotClikOnNGUI");
		Button("NGuiBaseButtonHELP", null, control, "gotClikOnNGUI");
		start.buttonBuyFullVersion = Button("NGuiBaseButtonBUYFULL", null, control, "gotClikOnNGUI");
		start.groupCheckBox = Obj("groupCheckBox", null);
		foreach (string type in new[] { "H_CPU", "H_H", "_ONLINE" })
		{
			// Trim drops the underscore only from the object name: _ONLINE gives CheckboxONLINE
			// but calls OnActivateChoose_ONLINE.
			Checkbox box = Obj("Checkbox" + type.Trim('_'), start.groupCheckBox, typeof(Checkbox)).GetComponent<Checkbox>();
			box.target = control;
			box.functionName = "OnActivateChoose" + type;
		}
		start.groupHelpLabel = Obj("groupHelpLabel", null);
		start.scrittaGameObj = Obj("scritta", start.groupHelpLabel);
		foreach (string piece in new[] { "KING", "QUEEN", "BISHOP", "CAVALLO", "TORRE", "PAWN" }) Button("NGuiBUTT_" + piece, start.groupHelpLabel, control, "gotClikOnNGUI");
		Board(false).isIntroScene = true;
	}

	static void Offline(bool noCpu)
	{
		GameObject control = Obj("_BBGameControl", null, typeof(BBGameControl), typeof(BBGetScreenShoot));
		BBGameControl game = control.GetComponent<BBGameControl>();
		// The no-CPU flag goes both to the control script here and to the board's engine below.
		game.isNOCPU = noCpu;
		game.localCameraFront = MainCamera("CameraFront", null, true);
		game.localCameraOver = MainCamera("CameraOver", null, false);
		game.localCameraFrontBLACK = MainCamera("CameraFrontBLACK", null, false);
		game.localCameraOverBLACK = MainCamera("CameraOverBLACK", null, false);
		GameLabels(null);
		foreach (string name in new[] { "NGuiBaseButtonChangeCamera", "NGuiBaseButtonHOME", "NGuiBaseButtonRESTART" }) Button(name, null, control, "gotClikOnNGUI");
		Scr_Gameplay board = Board(false);
		board.GetComponent<Scr_ChessEngine>().isNOCPU = noCpu;
		Button("NGuiButtonSwitchView", null, board.gameObject, "SwitchViewsPress");
		Button("NGuiButtonSwitchSide", null, board.gameObject, "SwitchSidePress");
	}

	static void Online()
	{
		GameObject control = Obj("_BBGameControl", null, typeof(BBGameControlMP), typeof(MultiplayerChat), typeof(PhotonView), typeof(AudioSource), typeof(BBPostScore));
		// Points the score post at the host's server in place of the default URL.
		control.GetComponent<BBPostScore>().PostScoreUrl = ScoreUrl;
		BBGameControlMP mp = control.GetComponent<BBGameControlMP>();
		GameObject lobby = mp.completaNGUIInterfacciaRooms = Obj("NGUIInterfacciaRooms", null);
		mp._GridRoot = Obj("GridRooms", lobby, typeof(UIGrid));
		Button("NGuiButtonCreateRoom", lobby, control, "gotCreateRoomButton");
		Button("NGuiButtonHomeLobby", lobby, control, "gotHomeButton");
		foreach (string name in new[] { "UILabelMessage", "UILabelPlayerName", "UILabelRoomName" }) Obj(name, lobby, typeof(UILabel));
		GameObject item = Obj("RoomButton", null, typeof(BBSetButtonRoomInfo), typeof(UIButtonMessage));
		// Both room-list templates carry the roomButton tag.
		item.tag = "roomButton";
		item.GetComponent<UIButtonMessage>().functionName = "gotClicFromRoomButton";
		BBSetButtonRoomInfo info = item.GetComponent<BBSetButtonRoomInfo>();
		info._uil_roomName = Obj("UILabelRoomName", item, typeof(UILabel)).GetComponent<UILabel>();
		info._uil_playerNum = Obj("UILabelPlayersNum", item, typeof(UILabel)).GetComponent<UILabel>();
		Obj("UISlicedSprite", item, typeof(UISlicedSprite));
		mp._itemRoomButton = Engine.Asset(item);
		mp._itemRoomButtonNORooms = Engine.Asset(Obj("NoRoomsItem", null));
		mp._itemRoomButtonNORooms.tag = "roomButton";
		GameObject hud = Obj("HUD", null);
		Obj("UILabelTIME", hud, typeof(UILabel));
		GameLabels(hud);
		GameObject view = mp.NGuiGameView = Obj("NGuiGameView", null);
		Obj("UILabelPlayerWHITE", view, typeof(UILabel));
		Obj("UILabelPlayerBLACK", view, typeof(UILabel));
		foreach (string name in new[] { "NGuiBaseButtonChangeCamera", "NGuiBaseButtonHOME", "NGuiBaseButtonCHAT", "NGuiBaseButtonSCREENSHOOT" }) Button(name, view, control, "gotClikOnNGUI");
		mp._NGuiBaseButtonRESTART = Button("NGuiBaseButtonRESTART", view, control, "gotClikOnNGUI");
		// The game view, the popup and, below, the online board all start inactive.
		view.SetActive(false);
		mp.POPUpCompleteWindows = Obj("POPUpCompleteWindows", null);
		mp._POPUpLabelInfo = Obj("POPUpLabelInfo", mp.POPUpCompleteWindows, typeof(UILabel)).GetComponent<UILabel>();
		mp.popUPButton_OK = Button("ButtonPopUp_OK", mp.POPUpCompleteWindows, control, "gotClikOnNGUI");
		mp.POPUpCompleteWindows.SetActive(false);
		mp.cameraGroup = Obj("CameraGroup", null);
		mp.CameraFrontWHITE = MainCamera("CameraFrontWHITE", mp.cameraGroup, false);
		mp.CameraOverWITE = MainCamera("CameraOverWHITE", mp.cameraGroup, false);
		mp.CameraFronBLACK = MainCamera("CameraFrontBLACK", mp.cameraGroup, false);
		mp.CameraOverBLACK = MainCamera("CameraOverBLACK", mp.cameraGroup, false);
		mp.cameraGameViewAndPopUP = Obj("CameraGameViewAndPopUP", null, typeof(Camera)).GetComponent<Camera>();
		mp.spawnPointWHITE = Obj("spawnPointWHITE", null);
		mp.spawnPointBLACK = Obj("spawnPointBLACK", null);
		mp.DummyGamePlay = Board(true).gameObject;
		mp.DummyGamePlay.SetActive(false);
		GameObject player = Obj("PlayerPrefab", null, typeof(PhotonView), typeof(BBNetworkPlayerControl));
		Obj("Sphere", player);
		mp.playerPrefab = Engine.Asset(player).transform;
		Resources.prefabs["PlayerPrefab"] = player;
	}

	static void Ranking()
	{
		BBFinalScore score = Obj("BBFinalScore", null, typeof(BBFinalScore)).GetComponent<BBFinalScore>();
		// Reads rankings from the same ScoreUrl that Online posts scores to.
		score.GetHighscoreUrl = ScoreUrl;
		score.NGuiRankingView = Obj("NGuiRankingView", null);
		score.NGUItableRoot = Obj("Table", score.NGuiRankingView, typeof(UITable));
		GameObject item = Obj("RankingItem", null);
		Obj("LabelValue", item, typeof(UILabel));
		Obj("img", item, typeof(UITexture));
		score.NGUItableItem = Engine.Asset(item);
		Button("BBNguiButtonRanking", null, score.gameObject, "gotButtonClik");
		Button("BBButtonCLOSE", null, score.gameObject, "gotButtonClik");
	}

	// The board that Scr_Gameplay drives: blank placeholder meshes, materials and textures named for what they stand
	// for, and 64 square colliders on layer 8 named by their tile number, where Scr_Gameplay places them.
	static Scr_Gameplay Board(bool online)
	{
		GameObject o = Obj("DummyGamePlay", null, typeof(Scr_Gameplay), typeof(Scr_ChessEngine));
		// The online board needs a PhotonView, since the other player's moves arrive as RPCs run
		// on DummyGamePlay.
		if (online) o.AddComponent<PhotonView>();
		Scr_Gameplay g = o.GetComponent<Scr_Gameplay>();
		g.isOnlineGame = online;
		g.board3D = Obj("board3D", null, typeof(MeshRenderer));
		g.squareRollover = Obj("squareRollover", null, typeof(MeshRenderer));
		g.squareSelected = Obj("squareSelected", null, typeof(MeshRenderer));
		// Mesh names follow PieceNames, which Show relies on to turn a mesh back into a letter.
		g.piecesMeshes = PieceNames.Select(n => new Mesh { name = n }).ToArray();
		g.piecesMaterials = new[] { "board", "light", "dark", "white", "black" }.Select(n => new Material { name = n }).ToArray();
		// Two selection states, two square colours and 13 piece codes (none, w1 to w6, b1 to b6)
		// give 52 textures. Names look like sbw5: selected, b square, white queen. This is the
		// same code that Scr_ChessEngine.SendSquare builds after the two coordinate digits.
		g.textures_pieces = (from selected in new[] { "", "s" }
							 from square in new[] { "w", "b" }
							 from piece in new[] { "" }.Concat(from c in "wb" from d in "123456" select "" + c + d)
							 select (Texture)new Texture2D(2, 2) { name = selected + square + piece }).ToArray();
		g.popupBackTexture = new Texture2D(2, 2) { name = "popupBack" };
		for (int n = 0; n < 64; n++)
		{
			GameObject square = Obj("" + n, null, typeof(BoxCollider), typeof(MeshRenderer));
			square.layer = 8;
			// Tile 63 sits at (0.35, 0, -0.35), and each square is 0.1 wide: the same grid the
			// square command's mouse positions use.
			square.transform.position = new Vector3(-0.35f + n % 8 * 0.1f, 0, 0.35f - n / 8 * 0.1f);
			square.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.01f, 0.1f);
		}
		return g;
	}

	static void GameLabels(GameObject parent)
	{
		Obj("UILabelWhoMove", parent, typeof(UILabel)).transform.localPosition = new Vector3(0, 200, 0);
		Obj("UILabelWhoMoveBASSO", parent, typeof(UILabel)).transform.localPosition = new Vector3(0, -200, 0);
		Obj("TextListInfoGame", parent, typeof(UITextList));
	}

	static GameObject MainCamera(string name, GameObject parent, bool active)
	{
		GameObject camera = Obj(name, parent, typeof(Camera));
		// Every camera gets the MainCamera tag, whether active or not.
		camera.tag = "MainCamera";
		camera.SetActive(active);
		return camera;
	}

	static GameObject Button(string name, GameObject parent, GameObject target, string functionName)
	{
		// Clicks reach the target's functionName through UIButtonMessage, which sends the button
		// object along.
		UIButtonMessage button = Obj(name, parent, typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		button.target = target;
		button.functionName = functionName;
		return button.gameObject;
	}

	static GameObject Obj(string name, GameObject parent, params Type[] types)
	{
		GameObject o = new GameObject(name, types);
		// A null parent leaves the object at the root.
		if (parent) o.transform.parent = parent.transform;
		return o;
	}
}

// An NGUI checkbox of the intro's game types: a tick sends its function true.
public class Checkbox : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	void OnClick() { target.SendMessage(functionName, true); }
}

// The ad banner that AdMob shows while the ad object is active.
public class AdBanner : MonoBehaviour
{
	void OnEnable() { Debug.Log("[AdMob] banner shown"); }
}
