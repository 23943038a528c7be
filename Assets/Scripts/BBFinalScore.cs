using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BBFinalScore : MonoBehaviour {

	public GameObject NGuiRankingView;
	public GameObject NGUItableRoot;
	public GameObject NGUItableItem;
	public string GetHighscoreUrl = "http://scores.example/generic_scores/getHighscore_insect_invader.php";
		// Use this for initialization
	void Start () {
		StartCoroutine("GetScore",GetHighscoreUrl);
	}

	// Update is called once per frame
	void Update () {
	
	}

	
	void gotButtonClik(GameObject _go) {
		Debug.Log("[BBFinalScore][gotButtonClik] _go : " + _go.name);

		if (_go.name == "BBNguiButtonRanking") {
			NGuiRankingView.SetActive(true);
			StartCoroutine("GetScore",GetHighscoreUrl);
		} else if (_go.name == "BBButtonCLOSE") {
				Application.LoadLevel(0);
		}
	}

	
	 IEnumerator GetScore (string GetHighscoreUrl){
		
		WWWForm form = new WWWForm();
		form.AddField("limit", "30");
		WWW www = new WWW (GetHighscoreUrl,form);  // here we create a new WWW object whose target url is the webpage to get the list
		
		yield return www;
		for (int i = NGUItableRoot.transform.childCount - 1; i >= 0; i--) NGUITools.Destroy(NGUItableRoot.transform.GetChild(i).gameObject);
		
		if (www.text == string.Empty) {
			
		     print("There was an error getting the high score: " + www.error);     // error getting the score
			
			GameObject item = NGUITools.AddChild(NGUItableRoot, NGUItableItem);
			item.transform.FindChild("LabelValue").GetComponent<UILabel>().text = "OPS! ERROR : " + www.error; 

			
		} else {
			// we have got the string, split it with the newline delimiter to get each single high score
			string[] strArr = www.text.Split('\n');
			
			
			GameObject item = NGUITools.AddChild(NGUItableRoot, NGUItableItem);
			item.transform.FindChild("LabelValue").GetComponent<UILabel>().text = "POS - NIK - WON - COUNTRY"; 
			
			int rowIndex=0;
			while(rowIndex <= strArr.Length-1) {
				string row = strArr[rowIndex];
				if (row.Length > 5) {
					int idxDuePunti = row.IndexOf(":");

					string countryCode = row.Substring(idxDuePunti+1);
					item = NGUITools.AddChild(NGUItableRoot, NGUItableItem);
					item.transform.FindChild("LabelValue").GetComponent<UILabel>().text = strArr[rowIndex]; 
					Texture2D tex;
					if (countryCode == "XX") {
						
						 tex = Resources.Load("NULL") as Texture2D;
					} else {
						tex = Resources.Load(countryCode) as Texture2D;
					}
					item.transform.FindChild("img").GetComponent<UITexture>().mainTexture = tex; 
					
				}
				rowIndex++;

			}
			
			UITable uit = NGUItableRoot.GetComponent<UITable>();
			uit.Reposition();
		}

	}
}
