using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle banner of what comes next ("Next Use: ...").
/// </summary>
public class NextActionLabelManager : Singleton<NextActionLabelManager> {

	public Text LblLabel;

	public static void OpenLabel(string text) {
		Instance.LblLabel.text = text;
		Instance.gameObject.SetActive(true);
	}

	public static void CloseLabel() {
		Instance.gameObject.SetActive(false);
	}
}
