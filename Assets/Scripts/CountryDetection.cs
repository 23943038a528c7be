using UnityEngine;
using System.Collections;
using System.Globalization;

public class CountryDetection : MonoBehaviour {

	// Keeps the device's two-letter country for the score post, "XX" when it has none.
	public IEnumerator Locate(){
		string country = "XX";
		try {
			country = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
		} catch (System.ArgumentException) {
		}
		PlayerPrefs.SetString("countryCode", country);
		Debug.Log("[CountryDetection] country : " + country);
		yield break;
	}
}
