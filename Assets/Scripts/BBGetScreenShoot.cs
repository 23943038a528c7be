/*
 * Saves a screenshot each time J is released, named from levelName and a counter that starts at
 * zero.
 */
using UnityEngine;

public class BBGetScreenShoot : MonoBehaviour {
	public int progr;
	public string levelName = "level_1";
	
	void Start () {
		progr = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyUp(KeyCode.J)) {
			Application.CaptureScreenshot("Screenshot_" + levelName + "_" + progr + ".png");
			progr ++;
			
		}
	}
}
