using UnityEngine;
using System.Collections;

public class BBGameControlMP : Photon.MonoBehaviour
{	

	public enum MatchState
	{
		waitingForFirstPlayer,
		waitingForSecondPlayer,
		gotTwoPlayers,
		canMoveWHITE,
		canMoveBLACK
	}

	public MatchState _matchState = MatchState.waitingForFirstPlayer;

	
	RoomInfo[] allRooms;
	public GameObject _GridRoot;
	public GameObject _itemRoomButton;
	public GameObject _itemRoomButtonNORooms;
	
	public UILabel UILabelMessageInfo;
	public UILabel UILabelPlayerName;
	public UILabel UILabelRoomName;
	
	public GameObject NGUILabelInfo;

	public GameObject DummyGamePlay;
	public GameObject NGuiGameView;

	public bool isRoomUpdateFreezed = false;
	
	public bool isTesting = false;
	
	public GameObject completaNGUIInterfacciaRooms;
	
	public GameObject CameraFrontWHITE;
	public GameObject CameraOverWITE;

	public GameObject CameraFronBLACK;
	public GameObject CameraOverBLACK;
	
	public GameObject cameraGroup;

	public Camera cameraGameViewAndPopUP;

	public UITextList _infoList;
	public UILabel _whoMoveLabel;
	private Vector3 _whoMoveLabelTramsformBasePos;
	private Vector3 _whoMoveLabelTramsformBASSOPos;

	public bool isNOCPU = false; 

	public GameObject spawnPointWHITE;
	public GameObject spawnPointBLACK;
	
	public Transform playerPrefab;

	public GameObject PlayerIstanceWHITE;
	public GameObject PlayerIstanceBLACK;

	public GameObject _NGuiBaseButtonRESTART;
	private UILabel _NGuiLabelTIME;

	private int currentSecond;
	public int maxSecondToMove = 30;


	public GameObject POPUpCompleteWindows;
	public UILabel _POPUpLabelInfo;
	public GameObject popUPButton_OK;

	private string roomName= "myRoom";
	private string playerName = string.Empty;

	private string prefix = "???";
	
	private bool canPlayGame =  true;
	public int pingLimit = 300;

	private bool popUpWindowExitOnClose = true;




	string localPlayerColor;


	bool waitingForAlertResponce;

	IEnumerator Start() {
		EtceteraAndroid.alertButtonClickedEvent += gotResponceForAlert;
		_NGuiLabelTIME = GameObject.Find("UILabelTIME").GetComponent<UILabel>();
		
		currentSecond = maxSecondToMove;
		if (_whoMoveLabel == null) {
			_whoMoveLabel = GameObject.Find("UILabelWhoMove").GetComponent<UILabel>();
		}
		_whoMoveLabel.text = string.Empty;
		_whoMoveLabelTramsformBasePos = GameObject.Find("UILabelWhoMove").GetComponent<Transform>().localPosition;
		_whoMoveLabelTramsformBASSOPos = GameObject.Find("UILabelWhoMoveBASSO").GetComponent<Transform>().localPosition;

		
		if (!_infoList) {
			_infoList = GameObject.Find("TextListInfoGame").GetComponent<UITextList>();
		}
		
		_matchState = MatchState.waitingForFirstPlayer;


		
		if (Application.platform == RuntimePlatform.Android) {
			prefix = "[AND]";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			prefix = "[IOS]";
		} else if (Application.platform == RuntimePlatform.OSXEditor) {
			prefix = "[DEV]";
		} else if (Application.platform == RuntimePlatform.OSXPlayer) {
			prefix = "[MAC]";
		}else if (Application.platform == RuntimePlatform.LinuxPlayer) {
			prefix = "[LNX]";
		}else if (Application.platform == RuntimePlatform.WindowsPlayer) {
			prefix = "[WIN]";
		}
		
		
		roomName = "Room Name " + Random.Range(111,999);
		if (PlayerPrefs.HasKey("NGUIplayerName")) {
			playerName = PlayerPrefs.GetString("NGUIplayerName");
		} else {
			playerName = "Player " + Random.Range(111,999);
		}
		
		UILabelMessageInfo = GameObject.Find("UILabelMessage").GetComponent<UILabel>();
		UILabelPlayerName = GameObject.Find("UILabelPlayerName").GetComponent<UILabel>();
		UILabelPlayerName.text = playerName;
		
		UILabelRoomName = GameObject.Find("UILabelRoomName").GetComponent<UILabel>();
		UILabelRoomName.text = roomName;
		
		PhotonNetwork.logLevel = PhotonLogLevel.Full;
		
		if (!PhotonNetwork.connected) {
			PhotonNetwork.ConnectUsingSettings("v.1.0");
		}
		
		allRooms = PhotonNetwork.GetRoomList(); // This is how we get all current rooms
		
		
		yield return new WaitForEndOfFrame();
		StartCoroutine("updateRooms");

	}
	
	void Update()
	{
	
	}

	void gotCreateRoomButton(GameObject _go) {
		Debug.Log("gotCreateRoomButton : " + _go.name);
		if (canPlayGame == false) {
			return;
		}
		UILabelMessageInfo.text = "[99FF66]Creating Game Please Wait...";

		PhotonNetwork.playerName = prefix + UILabelPlayerName.text;
		PhotonNetwork.CreateRoom(roomName, true, true, 2);

	}
	
	IEnumerator gotClicFromRoomButton(GameObject _go) {
		
		if (canPlayGame == false) {
			yield break;
		} else {
			allRooms = PhotonNetwork.GetRoomList(); // This is how we get all current rooms
			UILabelMessageInfo.text = "[99FF66]Loading Game Please Wait...";
			yield return new WaitForSeconds(5);
			PhotonNetwork.JoinRoom(_go.name);
			PhotonNetwork.playerName = prefix + UILabelPlayerName.text;

			Debug.Log("[BBGameControl][gotClicFromRoomButton] PhotonNetwork.playerName : " + PhotonNetwork.playerName + " _go.name : " + _go.name);
		}
	}
	
	void OnReceivedRoomListUpdate() {
		StartCoroutine("updateRooms");
	}


	IEnumerator updateRooms() {
		
		if (isRoomUpdateFreezed == true) {
			yield return false;
			yield break;
		}
		
		allRooms = PhotonNetwork.GetRoomList(); // This is how we get all current rooms
		GameObject [] _items = GameObject.FindGameObjectsWithTag("roomButton");
		foreach (GameObject itGO in _items) {
			Destroy(itGO);
		}
		
		yield return new WaitForEndOfFrame();
		
		if (isTesting == true) {
			for (int i = 0; i < 100; i++) {
				GameObject item = NGUITools.AddChild(_GridRoot, _itemRoomButton);
				item.name = "InventoryItem" + i;
				item.transform.FindChild("UILabelRoomName").GetComponent<UILabel>().text = "sopra rrrr rrrrr";
				item.transform.FindChild("UILabelPlayersNum").GetComponent<UILabel>().text = "sotto";
			}
			_GridRoot.GetComponent<UIGrid>().Reposition();
		}
		else {
			try {
				int _rNum = PhotonNetwork.GetRoomList().Length;
				UILabelMessageInfo.text = "Opened Games : " + _rNum + " PING : " + PhotonNetwork.GetPing();
				
				
				if (_rNum > 0) {
					foreach(RoomInfo roomInfo in PhotonNetwork.GetRoomList())
					{
						GameObject goTMP = GameObject.Find(roomInfo.name);
						if (goTMP == null) {
							GameObject item = NGUITools.AddChild(_GridRoot, _itemRoomButton);
							item.name = roomInfo.name;
							item.transform.FindChild("UILabelRoomName").GetComponent<UILabel>().text = roomInfo.name;
							if (roomInfo.playerCount == 1) {
								item.transform.FindChild("UILabelPlayersNum").GetComponent<UILabel>().text = roomInfo.playerCount + "/" + roomInfo.maxPlayers;
							} else {
								UILabel it = item.transform.FindChild("UILabelPlayersNum").GetComponent<UILabel>();
								it.text = roomInfo.playerCount + "/" + roomInfo.maxPlayers;
								it.color = Color.red;
								item.transform.FindChild("UISlicedSprite").GetComponent<UISlicedSprite>().color = Color.red;
							}
						}
					}
				} else {
					GameObject goTMP = GameObject.Find("noRoomsItem");
					if (goTMP == null) {
						GameObject item = NGUITools.AddChild(_GridRoot, _itemRoomButtonNORooms);
						item.name = "noRoomsItem";
					}
				}
				if (_GridRoot != null) {
					UIGrid _uig = _GridRoot.GetComponent<UIGrid>();
					_uig.Reposition();
				}
			} catch {
				Debug.LogError("ERROR in Try OnReceivedRoomListUpdate --------------->>>>>>>" );
			}
		}
	}
	
	void OnConnectedToPhoton() {
		int _ping = PhotonNetwork.GetPing();
		
		if (_ping > pingLimit) {
			canPlayGame = false;
		}
		print("We connected to Photon Cloud PING : " + _ping);
		UILabelMessageInfo.text = "Connected Rooms : " + PhotonNetwork.countOfRooms + " PING : " + PhotonNetwork.GetPing();
		allRooms = PhotonNetwork.GetRoomList(); // This is how we get all current rooms
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		int _playerCount = PhotonNetwork.room.playerCount;
		Debug.Log("OnPhotonPlayerConnected : " + newPlayer.name);
		Debug.Log("OnPhotonPlayerConnected PhotonNetwork.room.playerCount : " + _playerCount);
	}
	
	
	void OnDisconnectedFromPhoton() {
		Debug.Log("Disconnected from Photon.");
		Application.LoadLevel("intro");
	}
	


	
	void OnCreatedRoom() {
		Debug.Log("OnCreatedRoom");
		
		Destroy(completaNGUIInterfacciaRooms);

			PhotonNetwork.isMessageQueueRunning = true;
		
		_matchState = MatchState.waitingForSecondPlayer;
		
		CameraFrontWHITE.SetActive(true);
		NGuiGameView.SetActive(true);
		DummyGamePlay.SetActive(true);
		
		_infoList.Add("Welcome!");
		_infoList.Add("Waiting for second player...");
		_infoList.Add("You can play vs the CPU");
		
		PlayerIstanceWHITE = PhotonNetwork.Instantiate(playerPrefab.name, spawnPointWHITE.transform.position, spawnPointWHITE.transform.rotation,0);
		
	}
	
	
	void OnPhotonJoinRoomFailed() {
		Debug.Log("OnPhotonJoinRoomFailed ******************************************************************");
		UILabelMessageInfo.text = "[FF0000]Failed probably full...";
	}
	
	
	void OnJoinedRoom() {
		
		UILabelMessageInfo.text = "Joined...";
		Debug.Log ("OnJoinedRoom : PhotonNetwork.isMasterClient : " + PhotonNetwork.isMasterClient + " PING :" + PhotonNetwork.GetPing());
		if (PhotonNetwork.isMasterClient) {
			return;
		}
		
		Destroy(completaNGUIInterfacciaRooms);
		
		PhotonNetwork.isMessageQueueRunning = true;
		
		Debug.Log("PhotonNetwork.room.playerCount : " + PhotonNetwork.room.playerCount);
		
		if (PhotonNetwork.room.playerCount == 1) {
			return;
		}
		
		_matchState = MatchState.canMoveWHITE;

		PlayerIstanceBLACK = PhotonNetwork.Instantiate(playerPrefab.name, spawnPointBLACK.transform.position, spawnPointBLACK.transform.rotation,0);
		
		Destroy(completaNGUIInterfacciaRooms);
		CameraFronBLACK.SetActive(true);
		NGuiGameView.SetActive(true);
		DummyGamePlay.SetActive(true);

		photonView.RPC("setNoCPU", PhotonTargets.All, true);

	}

	[RPC]
	void setNoCPU(bool val ) {
		DummyGamePlay.SendMessage("setNOCPU",val,SendMessageOptions.DontRequireReceiver);
		_NGuiBaseButtonRESTART.SetActive(false);
		
		currentSecond = maxSecondToMove;
		InvokeRepeating("Clock",1,1);
		
	}

	void gotClikOnNGUI(GameObject _go) {

		if (_go.name == "NGuiBaseButtonChangeCamera") {
			if (PhotonNetwork.isMasterClient) {
				
				if (CameraFrontWHITE.activeSelf) {
					CameraOverWITE.SetActive(true);
					CameraFrontWHITE.SetActive(false);
				} else {
					CameraOverWITE.SetActive(false);
					CameraFrontWHITE.SetActive(true);
				}
			} else {
				if (CameraFronBLACK.activeSelf) {
					CameraOverBLACK.SetActive(true);
					CameraFronBLACK.SetActive(false);
				} else {
					CameraOverBLACK.SetActive(false);
					CameraFronBLACK.SetActive(true);
				}
			}
			
			if (CameraOverBLACK.activeSelf || CameraOverWITE.activeSelf) {
				_whoMoveLabel.transform.localPosition = _whoMoveLabelTramsformBASSOPos;
			} else {
				_whoMoveLabel.transform.localPosition = _whoMoveLabelTramsformBasePos;
			}

		} else if (_go.name == "NGuiBaseButtonHOME") {
			#if UNITY_ANDROID
				EtceteraAndroid.askForReviewNow("Please rate my game!", "It will really make me happy if you do...", false);
			#endif

			PhotonNetwork.Disconnect();
		} else if (_go.name == "NGuiBaseButtonRESTART") {
			DummyGamePlay.SendMessage("RestartGameBtnPress");
			
			
		} else if (_go.name == "ButtonPopUp_OK") {
			
			if (popUpWindowExitOnClose) {
				PhotonNetwork.Disconnect();
			}else {
				POPUpCompleteWindows.SetActive(false);
				resetTimer();
				InvokeRepeating("Clock",1,1);
				
			}
			cameraGameViewAndPopUP.depth = -1;

		} else if (_go.name == "NGuiBaseButtonCHAT") {
			gameObject.SendMessage("chatGetMessage");
			
		} else if (_go.name == "NGuiBaseButtonSCREENSHOOT") {
#if UNITY_ANDROID
			if (PlayerPrefs.GetString("compratoFULLGame") == "TRUE") {
				string _path = saveScreenshotToSDCard();
				bool isDone = EtceteraAndroid.saveImageToGallery(_path, "CheesGamePictures");
				Debug.Log("did save to gallery: " + isDone);
				if (isDone) {
					EtceteraAndroid.showAlert("Chees Game Info", "ScreenShoot saved in galley SUCCESS", "OK");
				} else {
					EtceteraAndroid.showAlert("Chees Game Info", "ScreenShoot saved in galley  **ERROR**", "OK");	
				}
				
				
			} else {
				EtceteraAndroid.showAlert("Chees Game Info", "Sorry this feature only works on full version", "OK");
			}			
#endif		

		}

	}


	void messageWhoMove(string message) {
		
		if (_whoMoveLabel) {
			_whoMoveLabel.text = message;
		}
	}



	void addMessageInfo(string message) {
		if (message == "CLEAN") {
			_infoList.Clear();
		} else {

			if (_infoList) {
				
				_infoList.Add(message);
			}
		}
	}
	
	void gotHomeButton(GameObject _go) {
		PhotonNetwork.Disconnect();
	}
	
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
		int _playerCount = PhotonNetwork.room.playerCount;
		Debug.Log("OnPhotonPlayerDisconnected otherPlayer : " + otherPlayer.name + " playersCount : " + _playerCount);
		
		if (_infoList) {
			_infoList.Clear();
		}
		
		if (_infoList) {
			_infoList.Add("Other player gone closing the game...");
		}
		
		Invoke("restartGame",5.0f);
	}
	
	void restartGame() {
		PhotonNetwork.Disconnect();
	}
	
	
	void OnApplicationPause(bool pauseStatus) {
		Debug.Log("OnApplicationPause : ---------------------------------------------->>> " + pauseStatus);
		if (pauseStatus == true) {
			PhotonNetwork.Disconnect();
		}else {
			Application.LoadLevel(0);
		}
	}
	
	
	void Clock() {
		audio.Play();
		currentSecond --;
		if (currentSecond < 1) {
			Debug.Log("[BBGameControlMP][Clock] currentSecond : " + currentSecond );
			
			CancelInvoke ();
			
			string _winner;
			string _loser;
			
			if (_whoMoveLabel.text == "Move WHITE") {
				_winner = "BLACK";
				_loser = "WHITE";
			} else {
				_winner = "WHITE";
				_loser = "BLACK";
			}
			
			string _localPlayerCOlor;
			
			GameObject _go = GameObject.FindGameObjectWithTag("Player");
			Transform _whiteChild = _go.transform.FindChild("WHITE");
			if (_whiteChild != null) {
				_localPlayerCOlor = "WHITE"; 
			} else {
				_localPlayerCOlor = "BLACK";
			}
			if (_localPlayerCOlor == _winner) {
					
					int _wonGames = PlayerPrefs.GetInt("totWonGames");
					_wonGames ++;
					PlayerPrefs.SetInt("totWonGames",_wonGames);
					
					StartCoroutine("updateRanking",_go.name);
				
			}

			cameraGroup.SetActive(false);
			
			DummyGamePlay.SetActive(false);
			POPUpCompleteWindows.SetActive(true);
			_POPUpLabelInfo.text = _loser + " Move out of time - Game won by : " + _winner;
			
			popUpWindowExitOnClose = true;
			
		} else {
			_NGuiLabelTIME.text = currentSecond.ToString();
		}
	}
	
	

	
	//gestEndGame
	void gestEndGame(string currentHasToMove ) {
		Debug.Log("[BBGameControlMP][gestEndGame] currentHasToMove : " + currentHasToMove);
			CancelInvoke ();
		
		string _winner;
		string _loser;
		
		if (_whoMoveLabel.text == "Move WHITE") {
			_winner = "BLACK";
			_loser = "WHITE";
		} else {
			_winner = "WHITE";
			_loser = "BLACK";
		}

		string _localPlayerCOlor;
		
		GameObject _go = GameObject.FindGameObjectWithTag("Player");
		Transform _whiteChild = _go.transform.FindChild("WHITE");
		if (_whiteChild != null) {
			_localPlayerCOlor = "WHITE"; 
		} else {
			_localPlayerCOlor = "BLACK";
		}
		if (_localPlayerCOlor == _winner) {
	
			int _wonGames = PlayerPrefs.GetInt("totWonGames");
			_wonGames ++;
			PlayerPrefs.SetInt("totWonGames",_wonGames);
			
			StartCoroutine("updateRanking",_go.name);
			
		}
		
			cameraGameViewAndPopUP.depth = 3;

		DummyGamePlay.SetActive(false);
		POPUpCompleteWindows.SetActive(true);
		_POPUpLabelInfo.text = "End Game by Checkmate WINNER : " + _winner;
		
		popUpWindowExitOnClose = true;
		
	}

	
	
	//resetTimer
	void resetTimer() {
		currentSecond = maxSecondToMove;
	}

	//updateRanking
	void updateRanking(string winnername ) {
		Debug.Log("[BBGameControlMP][updateRanking] winner : " + winnername+ " points : " + PlayerPrefs.GetInt("totWonGames"));
		gameObject.SendMessage("_postScore",winnername);
	}
	
	
	
	//gestSottoScacco
	void gestSottoScacco(string currentHasToMove ) {
		
		POPUpCompleteWindows.SetActive(true);
		popUPButton_OK.SetActive(false);
		
		cameraGameViewAndPopUP.depth = 3;
		
		string _hasToMove;
		if (currentHasToMove == "W") {
			_hasToMove = "WHITE";
		} else {
			_hasToMove = "BLACK";
		}

		_POPUpLabelInfo.text = _hasToMove + " : is in check!";
		
		CancelInvoke ();
		
		photonView.RPC("autoClosePopUpWindow",PhotonTargets.All);
	}
	
	
	[RPC]
	IEnumerator autoClosePopUpWindow() {
		yield return new WaitForSeconds(5);
		
		popUPButton_OK.SetActive(true);
		
		POPUpCompleteWindows.SetActive(false);
		resetTimer();
		InvokeRepeating("Clock",1,1);
		
		cameraGameViewAndPopUP.depth = -1;
		
		
	}
	
	string saveScreenshotToSDCard() {
		Texture2D screenshot;
		screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		byte[] bytes = screenshot.EncodeToPNG();
		Destroy(screenshot);
		
		string screenshotFilename;
		screenshotFilename = System.IO.Path.Combine(Application.persistentDataPath, "myImage.png");
		
		
		
		System.IO.File.WriteAllBytes(screenshotFilename, bytes);
		return screenshotFilename;
	}

	
	void endForStalemate() {
		EtceteraAndroid.showAlert("Chees Game Info", "End Game by Stalemate", "OK");
		waitingForAlertResponce = true;
	}

	void endForDraw() { //draw
		EtceteraAndroid.showAlert("Chees Game Info", "End Game by Draw", "OK");
		waitingForAlertResponce = true;
	}


	void OnDestroy() {
		EtceteraAndroid.alertButtonClickedEvent -= gotResponceForAlert;
	}

	void gotResponceForAlert(string positiveButt) {

		if (waitingForAlertResponce == false) {
			return;
		}
		waitingForAlertResponce = false;
		if (positiveButt != null) {
			Debug.Log ("[BBGameControlMP][gotResponceForAlert] positiveButt : " + positiveButt);

			PhotonNetwork.Disconnect();
			
		} else {
			Debug.Log ("[BBGameControlMP][gotResponceForAlert] positiveButt : " + positiveButt);
			
		}

	}
	
}
