/*
 * Sends the winner's name, the stored won-game total and the stored country code as a form post to
 * PostScoreUrl, then logs the reply or the error.
 */
using UnityEngine;
using System.Collections;

public class BBPostScore : MonoBehaviour {

	public string PostScoreUrl = "http://scores.example/generic_scores/postScore.php";

	// Receives "_postScore" from BBGameControlMP.updateRanking.
	IEnumerator _postScore(string winnername){
		WWWForm form = new WWWForm();
		form.AddField("name", winnername);
		// Reads the saved total, which is 0 if the key was never set.
		form.AddField("won", PlayerPrefs.GetInt("totWonGames"));
		form.AddField("country", PlayerPrefs.GetString("countryCode"));
		WWW www = new WWW(PostScoreUrl, form);

		yield return www;

		if (www.error != null) {
			Debug.Log("[BBPostScore] There was an error posting the score: " + www.error);
		} else {
			Debug.Log("[BBPostScore] posted : " + www.text);
		}
	}
}
