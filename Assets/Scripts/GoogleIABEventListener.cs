/*
 * Relays billing events to its own GameObject as SendMessage calls. Billing support and failure
 * text pass through unchanged, while inventory and purchase results become booleans that say
 * whether the full-game SKU is involved. Handlers are added on enable and removed on disable, so a
 * disabled object receives no events.
 */
using UnityEngine;

public class GoogleIABEventListener : MonoBehaviour {

	public bool isTest = false;

	void OnEnable(){
		GoogleIAB.billingSupportedEvent += billingSupportedEvent;
		GoogleIAB.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIAB.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIAB.purchaseFailedEvent += purchaseFailedEvent;
	}

	void OnDisable(){
		GoogleIAB.billingSupportedEvent -= billingSupportedEvent;
		GoogleIAB.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIAB.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIAB.purchaseFailedEvent -= purchaseFailedEvent;
	}

	string fullGameSku(){
		// With isTest set, the check uses Google's reserved test product ID instead of the real
		// SKU.
		return isTest ? "android.test.purchased" : "com.example.chess.fullnoadv";
	}

	void billingSupportedEvent(bool isBillingSupported){
		gameObject.SendMessage("responceControIAP_init", isBillingSupported);
	}

	void queryInventorySucceededEvent(string[] ownedSkus){
		gameObject.SendMessage("responceControIAP_queryInventory", System.Array.IndexOf(ownedSkus, fullGameSku()) >= 0);
	}

	void purchaseSucceededEvent(string sku){
		gameObject.SendMessage("responceControIAP_purchaseSucceededEvent", sku == fullGameSku());
	}

	void purchaseFailedEvent(string error){
		gameObject.SendMessage("responceControIAP_purchaseFAILEDEvent", error);
	}
}
