using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Message windows: a dialog (one button), a confirm (OK / Cancel) and a toast (a notice that goes by itself).
/// A window opened while another is up goes on top; answering it shows the one below again.
/// </summary>
public class DialogPanel : Singleton<DialogPanel> {

	public const float TOAST_TIME = 2f;

	[Header("Targets")]
	public GameObject Window;
	public Text LblBody;
	public Text LblOK;
	public Text LblCancel;
	public GameObject BtnCancel;
	public Text LblToast;

	class Dialog {
		public string Body;
		public string OK;
		public string Cancel;
		public UnityAction<bool> OnEnd;
	}

	List<Dialog> Dialogs = new List<Dialog>();

	public static void OpenDialog(string body, UnityAction<bool> OnEnd = null) {
		Instance.Push(new Dialog() { Body = body, OK = "OK", OnEnd = OnEnd });
	}

	public static void OpenConfirm(string body, string ok, string cancel, UnityAction<bool> OnEnd) {
		Instance.Push(new Dialog() { Body = body, OK = ok, Cancel = cancel, OnEnd = OnEnd });
	}

	public static void OpenToast(string body) {
		Text lbl = Instance.LblToast;
		lbl.text = body;
		Debug.Log("[toast] " + body);
		AsyncManager.AddDelayedAction(TOAST_TIME, () => {
			if (lbl.text == body) {
				lbl.text = string.Empty;
			}
		});
	}

	// Buttons: answer the window on top, true for OK
	public void OK() {
		Answer(true);
	}

	public void Cancel() {
		Answer(false);
	}

	void Push(Dialog dialog) {
		Dialogs.Add(dialog);
		Show();
	}

	void Answer(bool result) {
		Dialog dialog = Dialogs[Dialogs.Count - 1];
		Dialogs.RemoveAt(Dialogs.Count - 1);
		Show();
		AsyncManager.RunBoolReturn(dialog.OnEnd, result);
	}

	void Show() {
		Window.SetActive(Dialogs.Count > 0);
		if (Dialogs.Count > 0) {
			Dialog dialog = Dialogs[Dialogs.Count - 1];
			LblBody.text = dialog.Body;
			LblOK.text = dialog.OK;
			LblCancel.text = dialog.Cancel;
			BtnCancel.SetActive(dialog.Cancel != null);
		}
	}
}
