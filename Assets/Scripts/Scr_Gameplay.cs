/*
 * Draws the chess board and turns mouse clicks into moves for Scr_ChessEngine. Start builds 64 3D
 * piece objects, and Update raycasts the mouse against square colliders. A clicked square goes to
 * the engine directly, or online as a Photon RPC that every client runs. The engine reports back
 * through string methods (SetSquareTextureString, ShowPromote, EndGame, SetLogText), which redraw
 * squares, open the promotion chooser or announce results. isEndGamePopup is shared state: any
 * nonzero value blocks clicks and view or side switching, and 23 means the promotion chooser.
 * gox/goy keep the last clicked square so that later calls act on it.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Scr_Gameplay : MonoBehaviour
{
	public Texture[] textures_pieces;
	public GUIStyle style_square;
	public Texture backLogTexture;
	public GUIStyle btnSwitchView_Style;
	public Texture color1Texture;
	public Texture chessTextTexture;
	public GUIStyle btnSwitchSide_Style;
	public Texture backBoardTexture;
	public GameObject board3D;
	public Mesh[] piecesMeshes;
	public Material[] piecesMaterials;
	public GameObject squareRollover;
	public GameObject squareSelected;
	public Texture popupBackTexture;
	public GUIStyle textPopupStyle;
	/// <summary>
	/// Holds the last encoded string for each square, indexed i + 8*j, so that RemakeTable can
	/// replay the whole board after a view switch.
	/// </summary>
	private string[] square_info;
	private Texture[] square_texture;
	private string mesagesText = string.Empty;
	private string logText = string.Empty;
	private string promoteText = "Promote to QUEEN";
	public bool whitePlay = true;
	private string playSideText = "You play with White";
	/// <summary>
	/// OnGUI shows a message popup with an OK button for codes 1, 2, 3, 4 and 9, and the promotion
	/// chooser for 23; 0 means no popup.
	/// </summary>
	private int isEndGamePopup;
	private bool isView3D = true;
	private GameObject[] pieces3D;
	private Vector2 scrollPosition;
	private int x2D_board = 76;
	private int y2D_board = 94;
	private int squareSize_2D_board = 50;
	/// <summary>
	/// Square last passed to CanPawnPromote; BtnPromotePress and ShowPromote reuse it.
	/// </summary>
	private int gox;
	private int goy;
	public GameObject _BBGameControl;
	public bool isIntroScene;
	public bool isOnlineGame;
	public bool isOnLineButAlone;
	public PhotonView _photonView;
	/// <summary>
	/// "W" means White is to move. Online, Update lets only the master client act on "W" and only
	/// the other client act otherwise; it is also forwarded to _BBGameControl on checkmate and
	/// check.
	/// </summary>
	public string currentHasToMove = string.Empty;
	public virtual void Start()
	{
		_photonView = GetComponent<PhotonView>();
		if (_photonView)
		{
			Debug.Log("_photonView ******* GOT *******");
		}
		else
		{
			Debug.Log("_photonView ******* NOT GOT FAIL*******");
		}
		_BBGameControl = GameObject.Find("_BBGameControl");
		square_info = new string[64];
		square_texture = new Texture[64];
		int i;
		int j;
		for (i = 0; i < 8; i++)
		{
			for (j = 0; j < 8; j++)
			{
				// Every square starts with textures_pieces[2].
				SetSquareTexture(i, j, 2);
			}
		}
		////////// CREATE 3D BOARD /////////
		int pcount = 0;
		pieces3D = new GameObject[64];
		for (i = 0; i < 8; i++)
		{
			for (j = 0; j < 8; j++)
			{
				// pcount equals 8*i + j, and x comes from j, so Set3DPiece's n = i + 8*j treats i
				// as the column. For example, pcount 10 gives i=1, j=2, placed at x -0.15 and z
				// 0.25.
				pieces3D[pcount] = new GameObject("p" + pcount, typeof(MeshFilter), typeof(MeshRenderer));
				pieces3D[pcount].transform.position = new Vector3(-0.35f + (j * 0.1f), 0, 0.35f - (i * 0.1f));
				Vector3 vector = pieces3D[pcount].transform.localEulerAngles;
				vector.x = 270;
				pieces3D[pcount].transform.localEulerAngles = vector;
				pcount++;
			}
		}
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		StartCoroutine(cscript.NewGame());
	}
	public virtual void Update()
	{
		if (isIntroScene)
		{
			return;
		}
		if (isView3D)
		{
			bool is3dselect = false;
			int x2d = 0;
			int y2d = 0;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = default(RaycastHit);
			// 256 is 1 << 8, so the ray only hits colliders on layer 8.
			int layerMask = 256;
			if (Physics.Raycast(ray, out hit, 100, layerMask))
			{
				// Square colliders are named by tile number 0–63. For example, "19" gives column 3
				// and row 2.
				int tilenum = UnityBuiltins.parseInt(hit.collider.gameObject.name);
				x2d = tilenum % 8;
				y2d = tilenum / 8;
				is3dselect = true;
				squareRollover.transform.position = new Vector3(-0.35f + (x2d * 0.1f), 0.0001f, 0.35f - (y2d * 0.1f));
				squareRollover.renderer.enabled = true;
			}
			else
			{
				squareRollover.renderer.enabled = false;
			}
			if (Input.GetMouseButtonUp(0))
			{
				// A release is ignored while either Alt key is held.
				if (is3dselect && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt))
				{
					// Online, the click only counts when this client's role (master or not)
					// matches the side to move; otherwise it falls through to the invalid-touch
					// message.
					if (isOnlineGame)
					{
						if (currentHasToMove == "W")
						{
							if (PhotonNetwork.isMasterClient)
							{
								ReleaseSquareButton(x2d, y2d);
								return;
							}
						}
						else if (!PhotonNetwork.isMasterClient)
						{
							ReleaseSquareButton(x2d, y2d);
							return;
						}
						_BBGameControl.SendMessage("addMessageInfo", "INVALID TOUCH...");
					}
					else
					{
						ReleaseSquareButton(x2d, y2d);
					}
				}
			}
		}
		else
		{
			squareRollover.renderer.enabled = false;
		}
	}
	public virtual void OnGUI()
	{
		GUI.Label(new Rect(616, 480, 210, 20), mesagesText);
		// Code 23 is left out here because the promotion chooser below draws its own popup.
		if (isEndGamePopup != 0 && isEndGamePopup != 23)
		{
			GUI.DrawTexture(new Rect(140, 124, 256, 128), popupBackTexture);
			if (isEndGamePopup == 1)
			{
				GUI.Label(new Rect(140, 152, 256, 20), "End Game by Checkmate", textPopupStyle);
				GUI.Label(new Rect(140, 172, 256, 20), "You Lost", textPopupStyle);
			}
			if (isEndGamePopup == 2)
			{
				GUI.Label(new Rect(140, 152, 256, 20), "End Game by Checkmate", textPopupStyle);
				GUI.Label(new Rect(140, 172, 256, 20), "You Won", textPopupStyle);
			}
			if (isEndGamePopup == 3)
			{
				GUI.Label(new Rect(140, 152, 256, 20), "End Game by Stalemate", textPopupStyle);
			}
			// The in-check popup is only shown offline.
			if (isEndGamePopup == 4 && !isOnlineGame)
			{
				GUI.Label(new Rect(140, 152, 256, 20), "You are in check!", textPopupStyle);
			}
			if (isEndGamePopup == 9)
			{
				GUI.Label(new Rect(140, 152, 256, 20), "End Game by Draw", textPopupStyle);
			}
			if (GUI.Button(new Rect(218, 207, 100, 20), "OK"))
			{
				PopupOkBtnPress();
			}
		}
		if (isEndGamePopup == 23)
		{
			GUI.DrawTexture(new Rect(140, 124, 256, 128), popupBackTexture);
			GUI.Label(new Rect(140, 152, 256, 20), "Promote to:", textPopupStyle);
			GUILayout.BeginArea(new Rect(160, 200, 216, 25));
			GUILayout.BeginHorizontal();
			// promote_val takes 3 for Queen, 0 for Knight, 1 for Bishop and 2 for Rook.
			if (GUILayout.Button("Queen"))
			{
				BtnPromotePress(3);
			}
			if (GUILayout.Button("Knight"))
			{
				BtnPromotePress(0);
			}
			if (GUILayout.Button("Bishop"))
			{
				BtnPromotePress(1);
			}
			if (GUILayout.Button("Rook"))
			{
				BtnPromotePress(2);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
	public virtual void PopupOkBtnPress()
	{
		isEndGamePopup = 0;
	}
	public virtual void SwitchViewsPress()
	{
		if (isEndGamePopup != 0)
		{
			return;
		}
		int i = 0;
		isView3D = !isView3D;
		ShowHide3D_Board(isView3D);
		// Finds square colliders by their numeric names "0" to "63" and hides them in 2D, which
		// also leaves them unrendered while the 3D pieces are off.
		for (i = 0; i < 64; i++)
		{
			GameObject.Find(string.Empty + i).renderer.enabled = isView3D;
		}
		squareRollover.renderer.enabled = false;
		squareSelected.renderer.enabled = false;
		// Re-sends each stored square string so that the newly chosen view is drawn.
		RemakeTable();
	}
	public virtual void ShowHide3D_Board(bool visible)
	{
		board3D.renderer.enabled = visible;
		for (int i = 0; i < pieces3D.Length; i++)
		{
			pieces3D[i].renderer.enabled = visible;
		}
	}
	public virtual void RestartGameBtnPress()
	{
		isEndGamePopup = 0;
		mesagesText = string.Empty;
		logText = string.Empty;
		_BBGameControl.SendMessage("addMessageInfo", "CLEAN");
		_BBGameControl.SendMessage("addMessageInfo", "Game Started WHITE Move");
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		StartCoroutine(cscript.NewGame());
	}
	public virtual void BtnPromotePress(object v)
	{
		isEndGamePopup = 0;
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		// Uses the square saved by the last ReleaseSquareButton or RPCCanPawnPromote.
		cscript.promote_val(v, gox, goy);
	}
	public virtual void SwitchSidePress()
	{
		if (isEndGamePopup != 0)
		{
			return;
		}
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		// The side the user takes gets argument 0 and the other side gets 1, in both branches.
		if (whitePlay)
		{
			whitePlay = false;
			playSideText = "You play with Black";
			StartCoroutine(cscript.PlayBlack(0));
			StartCoroutine(cscript.PlayWhite(1));
		}
		else
		{
			whitePlay = true;
			playSideText = "You play with White";
			StartCoroutine(cscript.PlayWhite(0));
			StartCoroutine(cscript.PlayBlack(1));
		}
	}
	/// <summary>
	/// Handles the engine's reply to CanPawnPromote. "0" makes the move at gox/goy, "1" opens the
	/// promotion chooser, and "6" reports an invalid move; any other value does nothing.
	/// </summary>
	public virtual void ShowPromote(string v)
	{
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		if (v == "0")
		{
			cscript.HumanMove(gox, goy);
		}
		if (v == "1")
		{
			isEndGamePopup = 23;
		}
		if (v == "6")
		{
			_BBGameControl.SendMessage("addMessageInfo", "INVALID MOVE!");
		}
	}
	public virtual void ReleaseSquareButton(object xv, object yv)
	{
		if (isEndGamePopup != 0)
		{
			return;
		}
		if (isOnlineGame)
		{
			// PhotonTargets.All includes the sender, so every client, this one too, runs
			// CanPawnPromote with the same square.
			_photonView.RPC("RPCCanPawnPromote", PhotonTargets.All, new object[] { xv, yv });
		}
		else
		{
			Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
			// gox/goy are kept so that a later promotion choice or HumanMove call refers to this square.
			gox = System.Convert.ToInt32(xv, System.Globalization.CultureInfo.InvariantCulture);
			goy = System.Convert.ToInt32(yv, System.Globalization.CultureInfo.InvariantCulture);
			cscript.CanPawnPromote(gox, goy);
		}
	}
	[RPC]
	public virtual void RPCCanPawnPromote(int xv, int yv)
	{
		Scr_ChessEngine cscript = GetComponent<Scr_ChessEngine>();
		gox = xv;
		goy = yv;
		cscript.CanPawnPromote(xv, yv);
	}
	/// <summary>
	/// Result codes: "c1"/"c2" checkmate lost or won, "s1"/"s2" stalemate, "1"/"2" check, "draw".
	/// Offline, only "2" raises the check alert. An open popup makes the call return early.
	/// </summary>
	public virtual void EndGame(string s)
	{
		if (isEndGamePopup != 0)
		{
			return;
		}
		Debug.Log("[GAMEPlay][EndGame] result : " + s + " currentHasToMove : " + currentHasToMove);
		if (!isOnlineGame)
		{
			if (s == "c1")
			{
				EtceteraAndroid.showAlert("Chees Game Info", "End Game by Checkmate : You Lost!", "OK");
			}
			if (s == "c2")
			{
				EtceteraAndroid.showAlert("Chees Game Info", "End Game by Checkmate : You Won!", "OK");
			}
		}
		else
		{
			if (s == "c1" || s == "c2")
			{
				if (isOnlineGame)
				{
					// Online checkmate is handed to _BBGameControl with the side to move instead
					// of showing an alert.
					_BBGameControl.SendMessage("gestEndGame", currentHasToMove);
				}
			}
		}
		if (s == "s1" || s == "s2")
		{
			if (isOnlineGame)
			{
				_BBGameControl.SendMessage("endForStalemate");
			}
			else
			{
				EtceteraAndroid.showAlert("Chees Game Info", "End Game by Stalemate!", "OK");
			}
		}
		if (isOnlineGame)
		{
			if (s == "2" || s == "1")
			{
				_BBGameControl.SendMessage("gestSottoScacco", currentHasToMove);
			}
		}
		else
		{
			if (s == "2")
			{
				EtceteraAndroid.showAlert("Chees Game Info", "You are in check!", "OK");
			}
		}
		if (s == "draw")
		{
			if (isOnlineGame)
			{
				_BBGameControl.SendMessage("endForDraw");
			}
			else
			{
				EtceteraAndroid.showAlert("Chees Game Info", "End Game by Draw!", "OK");
			}
		}
	}
	public virtual void SetMesagesText(string s)
	{
		mesagesText = s;
	}
	public virtual void SetLogText(string s)
	{
		logText = s;
		_BBGameControl.SendMessage("addMessageInfo", s);
		// The scroll offset grows with the text length, so the log stays near its end. For
		// example, 40 characters give y = 400.
		scrollPosition = new Vector2(0, 10f * logText.Length);
	}
	public virtual void SetSquareTextureString(string s)
	{
		// s holds a one-digit column, a one-digit row, then the piece code. For example, "35"
		// followed by a code stores it at index 3 + 8*5 = 43.
		int i = UnityBuiltins.parseInt(s.Substring(0, 1));
		int j = UnityBuiltins.parseInt(s.Substring(1, 1));
		string cod = s.Substring(2, s.Length - 2);
		square_info[i + (8 * j)] = s;
		if (isView3D)
		{
			Set3DPiece(i, j, cod);
		}
		else
		{
			int index = 0;
			// Keeps the last texture whose name matches cod; with no match, texture 0 is used.
			for (int k = 0; k < textures_pieces.Length; k++)
			{
				if (textures_pieces[k].name == cod)
				{
					index = k;
				}
			}
			SetSquareTexture(i, j, index);
		}
	}
	public virtual void RemakeTable()
	{
		for (int i = 0; i < 64; i++)
		{
			SetSquareTextureString(square_info[i]);
		}
	}
	public virtual void SetSquareTexture(int i, int j, int k)
	{
		square_texture[i + (8 * j)] = textures_pieces[k];
	}
	public virtual void Set3DSquareSelectedNull()
	{
		squareSelected.renderer.enabled = false;
	}
	public virtual void Set3DPiece(int i, int j, string cod)
	{
		int n = i + (8 * j);
		// Codes "w" and "b" alone hide the piece, leaving the square empty.
		if (cod == "w")
		{
			pieces3D[n].renderer.enabled = false;
		}
		else if (cod == "b")
		{
			pieces3D[n].renderer.enabled = false;
		}
		else
		{
			int typep = 0;
			int typen = 0;
			// A leading "s" marks the selected square, and the highlight is moved onto it.
			if (cod.Substring(0, 1) == "s")
			{
				squareSelected.transform.position = new Vector3(-0.35f + (i * 0.1f), 0.0001f, 0.35f - (j * 0.1f));
				squareSelected.renderer.enabled = true;
			}
			// The second-to-last character gives the colour: "w" uses material 3, "b" material 4,
			// anything else material 0.
			if (cod.Substring(cod.Length - 2, 1) == "w")
			{
				typep = 3;
			}
			if (cod.Substring(cod.Length - 2, 1) == "b")
			{
				typep = 4;
			}
			pieces3D[n].renderer.material = piecesMaterials[typep];
			// The last digit minus one picks the mesh. For example, digit 2 gives mesh 1, which is
			// turned 180 degrees about y when black.
			typen = UnityBuiltins.parseInt(cod.Substring(cod.Length - 1, 1)) - 1;
			if (typen == 1 && typep == 4)
			{
				Vector3 vector = pieces3D[n].transform.localEulerAngles;
				vector.y = 180;
				pieces3D[n].transform.localEulerAngles = vector;
			}
			else
			{
				Vector3 vector = pieces3D[n].transform.localEulerAngles;
				vector.y = 0;
				pieces3D[n].transform.localEulerAngles = vector;
			}
			pieces3D[n].GetComponent<MeshFilter>().mesh = piecesMeshes[typen];
			pieces3D[n].renderer.enabled = true;
		}
	}
}
