using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "loading" overlay: open again to change its message.
/// </summary>
public class LoadingPanel : Singleton<LoadingPanel> {

	public Text LblMessage;

	public static void Open(string message) {
		Instance.LblMessage.text = message;
		Instance.gameObject.SetActive(true);
	}

	public static void Close() {
		Instance.gameObject.SetActive(false);
	}
}
