/*
 * Sets up a networked player object on start. The locally owned copy is tagged "Player" and the
 * others "Remote"; both are named after the owner. The master client's object renames its child
 * "Sphere" to "WHITE" and fills the white label; any other owner's object becomes "BLACK".
 * localTestMessage sends the testMessage RPC to all clients, including the sender, which each log
 * it.
 */
using UnityEngine;
using System.Linq;

public class BBNetworkPlayerControl : Photon.MonoBehaviour {



	// Use this for initialization
	void Start () {
	
		Debug.Log("[BBNetworkPlayerControl][Start] _PhotonView.owner.name : "+photonView.owner.name+" _PhotonView.isMine : "+photonView.isMine);

		if(photonView.isMine){
			gameObject.tag = "Player";
			gameObject.name = photonView.owner.name;
		}
		else{
			gameObject.tag = "Remote";
			gameObject.name = photonView.owner.name;
		}



		// Colour follows the master-client role, so at most one owner at a time is white.
		if(photonView.owner.isMasterClient){
			Transform childSphereNet = gameObject.transform.FindChild("Sphere");
			childSphereNet.gameObject.name = "WHITE";
			UILabel uil = GameObject.Find("UILabelPlayerWHITE").GetComponent<UILabel>();
			uil.text = gameObject.name+" Is WHITE";
		}
		else{
			Transform childSphereNet = gameObject.transform.FindChild("Sphere");
			childSphereNet.gameObject.name = "BLACK";
			UILabel uil = GameObject.Find("UILabelPlayerBLACK").GetComponent<UILabel>();
			uil.text = gameObject.name+" Is BLACK";
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[RPC]
	void testMessage(string message,string playerName){

		Debug.Log("[BBNetworkPlayerControl][***RPC***][testMessage] message : "+message+"  playerName : "+playerName);
		
	}

	public void localTestMessage(string _message,string _playerName){
		photonView.RPC("testMessage", PhotonTargets.All, _message,_playerName);
	}



}
