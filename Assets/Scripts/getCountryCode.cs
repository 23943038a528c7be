using UnityEngine;

public class getCountryCode : MonoBehaviour {

	public CountryDetection countryDetection;


	// Use this for initialization
	void Start () {
	
		// Locate runs as a coroutine here, so deactivating or destroying this object stops the
		// lookup.
		StartCoroutine(countryDetection.Locate());

	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
