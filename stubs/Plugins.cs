// Stand-ins for the Prime31 plug-ins for Android: Google Play billing (a store that answers unpaid), AdMob and Etcetera (the device's alert, review prompt and gallery).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GoogleIAB
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string[]> queryInventorySucceededEvent;
	public static event Action<string> purchaseSucceededEvent, purchaseFailedEvent;
	static readonly List<string> owned = new List<string>();
	static bool purchaseAllowed;

	public static void init(string publicKey) { Engine.Later(() => billingSupportedEvent?.Invoke(true)); }
	// Answers with the products of skus that are owned.
	public static void queryInventory(string[] skus) { Engine.Later(() => queryInventorySucceededEvent?.Invoke(skus.Where(owned.Contains).ToArray())); }
	public static void purchaseProduct(string sku, string developerPayload)
	{
		Engine.Later(() =>
		{
			if (owned.Contains(sku)) purchaseFailedEvent?.Invoke("Unable to buy item (response: 7:Item Already Owned)");
			else if (!purchaseAllowed) purchaseFailedEvent?.Invoke("Purchase failed: no payment was made");
			else
			{
				purchaseAllowed = false;
				owned.Add(sku);
				purchaseSucceededEvent?.Invoke(sku);
			}
		});
	}

	// For tests only: nothing in the game or the host calls these.
	public static void testMakeOwned(string sku) { owned.Add(sku); }
	public static void testAllowOnePurchase() { purchaseAllowed = true; }
	public static void reset() { owned.Clear(); purchaseAllowed = false; }
}

public static class AdMobAndroid
{
	public static void hideBanner(bool shouldHide) { Debug.Log("[AdMob] banner " + (shouldHide ? "hidden" : "shown")); }
}

public static class EtceteraAndroid
{
	// The button's text, or null when the alert is cancelled.
	public static event Action<string> alertButtonClickedEvent;
	static string button;

	public static void showAlert(string title, string message, string positiveButton)
	{
		button = positiveButton;
		Debug.Log("[Alert] " + title + " : " + message + " [" + positiveButton + "]");
	}
	// The host answers the alert shown, or cancels it.
	public static void answerAlert(bool cancel)
	{
		if (button == null) return;
		string answer = cancel ? null : button;
		button = null;
		alertButtonClickedEvent?.Invoke(answer);
	}
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore) { Debug.Log("[Review] " + title + " " + message); }
	public static bool saveImageToGallery(string pathToPhoto, string title)
	{
		try
		{
			string gallery = Path.Combine(Application.persistentDataPath, "Gallery", title);
			Directory.CreateDirectory(gallery);
			File.Copy(pathToPhoto, Path.Combine(gallery, Path.GetFileName(pathToPhoto)), true);
			return true;
		}
		catch (IOException)
		{
			return false;
		}
	}
}
