/*
 * Runs the start menu and the full-version purchase. On enable, a stored "compratoFULLGame" flag
 * either hides the buy button or starts Google in-app billing and resets the flag to "FALSE".
 * gotClikOnNGUI routes clicks by the clicked object's name: it loads a scene for the stored game
 * type, starts a purchase, or toggles a help view in which any one of six piece buttons can be
 * zoomed. The responceControIAP_ methods take billing results. They store the flag, hide the buy
 * button, and show or destroy the ad object. Because the flag lives in PlayerPrefs, it carries
 * over between launches.
 */
using UnityEngine;
using System.Linq;

public class BBGotCommandAtStart : MonoBehaviour {

	/// <summary>
	/// Ad object. It is activated when billing is unsupported or the inventory shows no purchase,
	/// and it is destroyed after a successful purchase or an already-owned failure.
	/// </summary>
	public GameObject ADMobGameObj;

	private bool gotResponceFromIAP_init;
	private bool gotResponceFromIAP_init_result;

	/// <summary>
	/// Only its isTest flag is read, to choose which product id a purchase asks for.
	/// </summary>
	public GoogleIABEventListener _GoogleIABEventListener;

	public GameObject buttonBuyFullVersion;
	public GameObject groupCheckBox;
	public GameObject groupHelpLabel;

	public GameObject scrittaGameObj;

	/// <summary>
	/// The six piece buttons are found by name in Start and used by the help and zoom branches of
	/// gotClikOnNGUI. GameObject.Find only finds active objects, so they must be active when Start
	/// runs.
	/// </summary>
	private GameObject butt_BISHOP;
	private GameObject butt_CAVALLO;
	private GameObject butt_KING;
	private GameObject butt_PAWN;
	private GameObject butt_QUEEN;
	private GameObject butt_TORRE;

	void OnEnable(){

		// A missing key does not equal "TRUE", so a first launch takes the billing path.
		if (PlayerPrefs.GetString("compratoFULLGame") == "TRUE")
		{
			buttonBuyFullVersion.SetActive(false);			
		}	
		else
		{
			
			string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			GoogleIAB.init(base64EncodedPublicKey);
			
			// The flag stays "FALSE" until a billing response stores "TRUE" again, so ownership is
			// re-established from the inventory query on each enable that reaches this branch.
			PlayerPrefs.SetString("compratoFULLGame", "FALSE");
			
		}
	}

	// Use this for initialization
	void Start () {

		butt_BISHOP = GameObject.Find("NGuiBUTT_BISHOP");
		butt_CAVALLO = GameObject.Find("NGuiBUTT_CAVALLO");
		butt_KING = GameObject.Find("NGuiBUTT_KING");
		butt_PAWN = GameObject.Find("NGuiBUTT_PAWN");
		butt_QUEEN = GameObject.Find("NGuiBUTT_QUEEN");
		butt_TORRE = GameObject.Find("NGuiBUTT_TORRE");

		// The checkbox group shows first; the HELP branch swaps between it and this label.
		groupHelpLabel.SetActive(false);

		// Selects entry 3 of the project's quality list and logs the level actually applied.
		QualitySettings.SetQualityLevel(3);
		Debug.Log("Quality : "+QualitySettings.GetQualityLevel());

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Dispatches on the clicked object's name; any name not listed here does nothing.
	/// </summary>
	void gotClikOnNGUI(GameObject _go){


		if(_go.name == "NGuiBaseButtonPLAY"){

			// The game type is written by the OnActivateChoose handlers. An unset or unrecognised
			// value matches no branch, so no scene loads.
			string gameTypeIsVal = PlayerPrefs.GetString("gameTypeIs");
			Debug.Log("Game Type : "+gameTypeIsVal);
			if(gameTypeIsVal == "H_CPU"){
				Application.LoadLevel("scene_H_to_CPU");
			}
			else if(gameTypeIsVal == "H_H"){
				Application.LoadLevel("scene_H_to_H");
			}
			else if(gameTypeIsVal == "ONLINE"){
				Application.LoadLevel("scene_muktiplayer");
			}

		}
		else if(_go.name =="NGuiBaseButtonRANKING"){
			Application.LoadLevel("scene_ranking");
		}
		else if(_go.name =="NGuiBaseButtonBUYFULL"){
			// In test mode a test product id is bought instead of the real one; both calls pass
			// the same payload string.
			if (!_GoogleIABEventListener.isTest)
				GoogleIAB.purchaseProduct("com.example.chess.fullnoadv", "GOTFULLGAMENOADV");

			else
				GoogleIAB.purchaseProduct("android.test.purchased", "GOTFULLGAMENOADV");
		}

		else if(_go.name =="NGuiBaseButtonHELP"){
			// Swaps the checkbox group and the help label, then shows every piece button at scale
			// 1, which undoes any zoom left from an earlier click.
			if(groupCheckBox.activeSelf == true){
				groupCheckBox.SetActive(false);
				groupHelpLabel.SetActive(true);
			}
			else{
				groupCheckBox.SetActive(true);
				groupHelpLabel.SetActive(false);
			}

			scrittaGameObj.SetActive(true);

			butt_BISHOP.SetActive(true);
			butt_BISHOP.transform.localScale = new Vector3(1,1,1);

			butt_CAVALLO.SetActive(true);
			butt_CAVALLO.transform.localScale = new Vector3(1,1,1);

			butt_KING.SetActive(true);
			butt_KING.transform.localScale = new Vector3(1,1,1);

			butt_QUEEN.SetActive(true);
			butt_QUEEN.transform.localScale = new Vector3(1,1,1);

			butt_TORRE.SetActive(true);
			butt_TORRE.transform.localScale = new Vector3(1,1,1);

			butt_PAWN.SetActive(true);
			butt_PAWN.transform.localScale = new Vector3(1,1,1);
		}
		
		else if(_go.name =="NGuiBUTT_KING"){
			// A scale x of 1 means normal size. A click on the normal king zooms it to 2.5 and
			// hides the caption and the other five pieces; a second click finds 2.5, restores
			// scale 1 and shows everything again. The exact float comparison holds because only 1
			// and 2.5 are ever assigned.
			if(_go.transform.localScale.x == 1){

				_go.transform.localScale = new Vector3(2.5f,2.5f,1);

				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(false);
				butt_CAVALLO.SetActive(false);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(false);
				butt_TORRE.SetActive(false);
				butt_PAWN.SetActive(false);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);

				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
		else if(_go.name =="NGuiBUTT_QUEEN"){
			// Same zoom toggle as the king, keeping only the queen visible.
			if(_go.transform.localScale.x == 1){
				
				_go.transform.localScale = new Vector3(2.5f,2.5f,1);
				
				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(false);
				butt_CAVALLO.SetActive(false);
				butt_KING.SetActive(false);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(false);
				butt_PAWN.SetActive(false);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);
				
				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
		
		else if(_go.name =="NGuiBUTT_BISHOP"){
			if(_go.transform.localScale.x == 1){
				
				_go.transform.localScale = new Vector3(2.5f,2.5f,1);
				
				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(false);
				butt_KING.SetActive(false);
				butt_QUEEN.SetActive(false);
				butt_TORRE.SetActive(false);
				butt_PAWN.SetActive(false);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);
				
				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
		
		else if(_go.name =="NGuiBUTT_CAVALLO"){
			if(_go.transform.localScale.x == 1){
				
				_go.transform.localScale = new Vector3(2.5f,2.5f,1);
				
				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(false);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(false);
				butt_QUEEN.SetActive(false);
				butt_TORRE.SetActive(false);
				butt_PAWN.SetActive(false);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);
				
				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
		else if(_go.name =="NGuiBUTT_PAWN"){
			if(_go.transform.localScale.x == 1){
				
				_go.transform.localScale = new Vector3(2.5f,2.5f,1);
				
				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(false);
				butt_CAVALLO.SetActive(false);
				butt_KING.SetActive(false);
				butt_QUEEN.SetActive(false);
				butt_TORRE.SetActive(false);
				butt_PAWN.SetActive(true);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);
				
				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
		
		else if(_go.name =="NGuiBUTT_TORRE"){
			if(_go.transform.localScale.x == 1){
				
				_go.transform.localScale = new Vector3(2.5f,2.5f,1);
				
				scrittaGameObj.SetActive(false);

				butt_BISHOP.SetActive(false);
				butt_CAVALLO.SetActive(false);
				butt_KING.SetActive(false);
				butt_QUEEN.SetActive(false);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(false);
			}
			else{
				_go.transform.localScale = new Vector3(1,1,1);
				
				scrittaGameObj.SetActive(true);

				butt_BISHOP.SetActive(true);
				butt_CAVALLO.SetActive(true);
				butt_KING.SetActive(true);
				butt_QUEEN.SetActive(true);
				butt_TORRE.SetActive(true);
				butt_PAWN.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Only a selection writes the value; deselect events leave it alone, so the last option
	/// selected is stored and persists across sessions.
	/// </summary>
	void OnActivateChooseH_CPU(bool selected){
		if(selected == true){
			PlayerPrefs.SetString("gameTypeIs","H_CPU");
		}
	}
	
	void OnActivateChooseH_H(bool selected){
		if(selected == true){
			PlayerPrefs.SetString("gameTypeIs","H_H");
		}
	}

	void OnActivateChoose_ONLINE(bool selected){
		if(selected == true){
			PlayerPrefs.SetString("gameTypeIs","ONLINE");
		}
	}


	/// <summary>
	/// When billing is supported, the real and test product ids are both queried; otherwise ads are
	/// shown at once.
	/// </summary>
	void responceControIAP_init(bool isBillingSupported){
		
		if(isBillingSupported == true)
		{
			string[] skus = {"com.example.chess.fullnoadv", "android.test.purchased"};
			GoogleIAB.queryInventory(skus);
		}
		else
		{
			ADMobGameObj.SetActive(true);
		}
	}
	
	/// <summary>
	/// An owned result stores "TRUE" and hides the buy button; no purchase shows the ad object.
	/// </summary>
	void responceControIAP_queryInventory(bool isCompratoFullGame){
		if(isCompratoFullGame == true){	
			Debug.Log("*************** isCompratoFullGame ****************");
			PlayerPrefs.SetString("compratoFULLGame", "TRUE");
			buttonBuyFullVersion.SetActive(false);
		}
		else{
			ADMobGameObj.SetActive(true);
		}
	}
	
	/// <summary>
	/// A false result changes nothing here. Success stores the flag, hides the banner and destroys
	/// the ad object.
	/// </summary>
	void responceControIAP_purchaseSucceededEvent(bool isCompratoFullGame){
		if(isCompratoFullGame == true){
			PlayerPrefs.SetString("compratoFULLGame", "TRUE");
			AdMobAndroid.hideBanner(true);
			Destroy(ADMobGameObj);
		}
	}
	
	void responceControIAP_purchaseFAILEDEvent(string errorVal){
		// Ownership is detected by a case-sensitive substring of the error text, and an
		// already-owned error is treated like a purchase. Any other error stores "FALSE". A null
		// errorVal would throw here.
		bool giaComprato = errorVal.Contains("Item Already Owned");
		
		if(giaComprato == true)
		{
			Debug.Log("responceControIAP_purchaseFAILEDEvent *** GIA COMPRATO *** : "+errorVal);
			Destroy(ADMobGameObj);
			PlayerPrefs.SetString("compratoFULLGame", "TRUE");
		}
		else
		{
			Debug.Log("responceControIAP_purchaseFAILEDEvent *** ALTRO ERRORE *** : "+errorVal);
			PlayerPrefs.SetString("compratoFULLGame", "FALSE");
		}
	}
}
