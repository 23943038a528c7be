/*
 * Handles in-game chat over Photon. chatGetMessage opens the on-screen keyboard, and Update polls
 * it. On the first frame it reports done, the text is sent (empty if cancelled) by an RPC to all
 * clients. Each receiver appends "sender : text" to _BBGameControlMP._infoList. SP points to the
 * instance that woke most recently.
 */
using UnityEngine;

public class MultiplayerChat : Photon.MonoBehaviour
{
	public static MultiplayerChat SP;
	public string chatInput = string.Empty;
	
	private BBGameControlMP _BBGameControlMP;
	public bool isChatting = false;
	private bool gotChatRequest = false;

	private string keyBoardText = "say";

	bool alradyDoneKeyboard = false;
	TouchScreenKeyboard keyboard;

	
	void Start(){
		_BBGameControlMP = gameObject.GetComponent<BBGameControlMP>();
	}
	
	void Awake()
	{
		
		SP = this;
	}

	void chatGetMessage(){
		Debug.Log("got CHAT Message");
		alradyDoneKeyboard = false;
		StopAllCoroutines();
		keyboard = TouchScreenKeyboard.Open(keyBoardText, TouchScreenKeyboardType.Default);

	}

	void Update()
	{

		if (keyboard!=null) {
			// done stays true after closing, so alradyDoneKeyboard limits each keyboard to one
			// send; chatGetMessage clears it when a new keyboard opens.
			if (keyboard.done && !alradyDoneKeyboard) {			

				chatInput = keyboard.wasCanceled ? string.Empty : keyboard.text;
				isChatting = false;
				SendChat();
			
				alradyDoneKeyboard = true;
			}
		}

		if (Input.GetKey(KeyCode.C) == true && isChatting == false) {
			gotChatRequest = false;
			Debug.Log("got CHAT Message : "+gotChatRequest);
			StopAllCoroutines();
		}



	}
	
	[RPC]
	void SendChatMessage( string text, PhotonMessageInfo info )
	{
		_BBGameControlMP._infoList.Add(""+ info.sender + " : " + text);
	}

	private void SendChat()
	{
		// Empty input, including a cancelled keyboard, sends nothing; clearing after the send
		// stops a repeat.
		if ( chatInput != string.Empty )
		{
			string text = chatInput;
			this.photonView.RPC("SendChatMessage", PhotonTargets.All, text );
			chatInput = string.Empty;
		}
	}
}
