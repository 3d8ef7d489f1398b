using UnityEngine;

/// <summary>
/// The browser and the system's share sheet.
/// </summary>
public class WebHelper {

	public static void OpenURL(string url) {
		Application.OpenURL(url);
	}

	// The share sheet is the device's: here the text to share goes to the log
	public static void ShareIntentCommon(string body) {
		Debug.Log("[Share] " + body);
	}
}
