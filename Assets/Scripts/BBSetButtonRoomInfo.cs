/*
 * Fills a room-list button's name and player-count labels, and on start points its UIButtonMessage
 * at the object named "_BBGameControl" so clicks are sent there.
 */
using UnityEngine;

public class BBSetButtonRoomInfo : MonoBehaviour {

	public UILabel _uil_playerNum;
	public UILabel _uil_roomName;

	// Use this for initialization
	void Start () {
	
		GameObject BBGameControlGameObj = GameObject.Find("_BBGameControl");
		UIButtonMessage uibm = gameObject.GetComponent<UIButtonMessage>();
		uibm.target = BBGameControlGameObj;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ItemSetRoomName(string RName){
		_uil_roomName.text = RName;
	}

	public void ItemSetPlayerNum(string PNum){
		_uil_playerNum.text = PNum;
	}

}
