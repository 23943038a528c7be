/*
 * Drives the single-device game screen's UI. Start caches the who-moves label, its two anchor
 * positions and the info text list, then posts a welcome message. addMessageInfo and
 * messageWhoMove take strings and update those widgets, and gotClikOnNGUI either swaps the two
 * cameras or reloads a scene.
 */
using UnityEngine;

public class BBGameControl : MonoBehaviour {

	private UITextList _infoList;
	private UILabel _whoMoveLabel;
	/// <summary>
	/// These hold the label's own start position and the position of the UILabelWhoMoveBASSO
	/// object; the label is moved between them when the camera changes.
	/// </summary>
	private Vector3 _whoMoveLabelTramsformBasePos;
	private Vector3 _whoMoveLabelTramsformBASSOPos;

	public bool isNOCPU = false; 

	
	public GameObject localCameraFront;
	public GameObject localCameraOver;
	
	public GameObject localCameraFrontBLACK;
	public GameObject localCameraOverBLACK;

	
	// Use this for initialization
	void Start () {


		_whoMoveLabel = GameObject.Find("UILabelWhoMove").GetComponent<UILabel>();
		_whoMoveLabel.text = string.Empty;
		_whoMoveLabelTramsformBasePos = GameObject.Find("UILabelWhoMove").GetComponent<Transform>().localPosition;
		_whoMoveLabelTramsformBASSOPos = GameObject.Find("UILabelWhoMoveBASSO").GetComponent<Transform>().localPosition;

		if (!_infoList) {
			_infoList = GameObject.Find("TextListInfoGame").GetComponent<UITextList>();
		}

		if (_infoList) {
		
			if (isNOCPU) {
				_infoList.Add("Welcome!");
				_infoList.Add("You Are WHITE");
				_infoList.Add("You start first please move...");
			} else {
				_infoList.Add("Welcome Enjoy...");
				_infoList.Add("You Are WHITE");
				_infoList.Add("You start first please move...");
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	void addMessageInfo(string message) {
		// The string "CLEAN" is treated as a command that empties the list, not as a line to show.
		if (message == "CLEAN") {
			_infoList.Clear();
		} else {
			if (_infoList) {
				_infoList.Add(message);
			}
		}
	}

	void messageWhoMove(string message) {
		if (_whoMoveLabel) {
			_whoMoveLabel.text = message;
		}
	}
	
	void setIfIsNOCPU(bool _isNOCpu) {
		isNOCPU = _isNOCpu;
	}

	
	void gotClikOnNGUI(GameObject _go) {

		if (_go.name == "NGuiBaseButtonChangeCamera") {
			
			// Toggles which of the two cameras is active, so exactly one should start active.
			if (localCameraFront.activeSelf) {
					localCameraOver.SetActive(true);
					localCameraFront.SetActive(false);
				
			} else {
					localCameraOver.SetActive(false);
					localCameraFront.SetActive(true);
			}
			// This reads the state after the toggle above, so the label follows whichever camera
			// is now showing.
			if (localCameraOver.activeSelf) {
				_whoMoveLabel.transform.localPosition = _whoMoveLabelTramsformBASSOPos;
			} else {
				_whoMoveLabel.transform.localPosition = _whoMoveLabelTramsformBasePos;
			}

		} else if (_go.name == "NGuiBaseButtonHOME") {
			Application.LoadLevel("intro");
		} else if (_go.name == "NGuiBaseButtonRESTART") {
			// Reloading the current scene resets all game state.
			Application.LoadLevel(Application.loadedLevel);
		}
			

	}
}
