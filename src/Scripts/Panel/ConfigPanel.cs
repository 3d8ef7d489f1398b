/*
 * Settings dialog. Open copies the stored user settings into the toggles, sliders and fields, and
 * each UI handler writes its change straight back into the user's basic data and marks it changed.
 * CloseDialog saves if anything changed, applies a new quality level and quits after a notice on a
 * language change. The dialog also starts backup and transfer uploads; on success, both close the
 * main menu objects and load the transport scene additively.
 */
using UnityEngine;

public class ConfigPanel : Singleton<ConfigPanel> {

	[HeaderAttribute("Targets")]
	public GameObject Dialog;
	public UnityEngine.UI.Toggle ToggleLangJa;
	public UnityEngine.UI.Toggle ToggleLangEn;
	public UnityEngine.UI.Toggle ToggleQuality1;
	public UnityEngine.UI.Toggle ToggleQuality0;
	public UnityEngine.UI.Toggle ToggleSkip1;
	public UnityEngine.UI.Toggle ToggleSkip0;
	public UnityEngine.UI.Toggle ToggleAutoSkip1;
	public UnityEngine.UI.Toggle ToggleAutoSkip0;
	public UnityEngine.UI.Toggle ToggleEffSkip1;
	public UnityEngine.UI.Toggle ToggleEffSkip0;
	public UnityEngine.UI.Slider BGMSlider;
	public UnityEngine.UI.Slider SESlider;
	public UnityEngine.UI.InputField IPFName;
	public GameObject Backups;
	public UnityEngine.UI.InputField IPFUserID;

	/// <summary>
	/// Changed marks edits to be saved on close; LangChanged is kept separately because it also
	/// triggers the quit notice.
	/// </summary>
	bool Changed = false;
	bool LangChanged = false;
	/// <summary>
	/// Quality and language as they were when Open ran, compared later to detect real changes.
	/// </summary>
	int DefalutQuality = 0;

	string DefaultLang = string.Empty;

	public static ConfigPanel Instance{
		set{ mInstance = value; }
		get{ return mInstance; }
	}

	public static void Open(){
		Instance.Dialog.SetActive(true);
		Instance.Changed = false;
		Instance.DefaultLang = UserData.Instance.BasicData.DeviceLang;
		Instance.DefalutQuality = UserData.Instance.BasicData.PlayerQuality;
		if(GameData.IsJp){
			Instance.ToggleLangJa.isOn = true;
		}else{
			Instance.ToggleLangEn.isOn = true;
		}
		if(UserData.Instance.BasicData.PlayerQuality == 1){
			Instance.ToggleQuality1.isOn = true;
		}else{
			Instance.ToggleQuality0.isOn = true;
		}
		if(UserData.Instance.BasicData.BattlePreplay){
			Instance.ToggleSkip1.isOn = true;
		}else{
			Instance.ToggleSkip0.isOn = true;
		}
		if(UserData.Instance.BasicData.SkipPopEffect){
			Instance.ToggleEffSkip1.isOn = true;
		}else{
			Instance.ToggleEffSkip0.isOn = true;
		}
		if(UserData.Instance.BasicData.AutoEffectSkip){
			Instance.ToggleAutoSkip1.isOn = true;
		}else{
			Instance.ToggleAutoSkip0.isOn = true;
		}

		Instance.BGMSlider.value = UserData.Instance.BasicData.BGMVolume;
		Instance.SESlider.value = UserData.Instance.BasicData.SEVolume;
		Instance.IPFName.text = UserData.Instance.BasicData.UserName;
		Instance.IPFUserID.text = UserData.Instance.BasicData.LoginID;
		Instance.Backups.SetActive(false);
	}

	public void ChangeLang(int val){
		switch(val){
		case 0: UserData.Instance.BasicData.DeviceLang = SystemLanguage.Japanese.ToString(); break;
		case 1: UserData.Instance.BasicData.DeviceLang = SystemLanguage.English.ToString(); break;
		}
		// Compared with the language captured in Open, so switching back clears the flag: opened
		// in Japanese, choosing 1 sets it, and choosing 0 again clears it.
		LangChanged = (DefaultLang != UserData.Instance.BasicData.DeviceLang);
	}
	public void ChangeBGMVolume(UnityEngine.UI.Slider slider){
		// The value is stored rounded and sent to the audio manager scaled by 0.01, so a slider at
		// 75 stores 75 and plays at 0.75.
		UserData.Instance.BasicData.BGMVolume = Mathf.RoundToInt(slider.value);
		AudioManager.SetBGMVolume(slider.value * 0.01f);
		Changed = true;
	}
	public void ChangeSEVolume(UnityEngine.UI.Slider slider){
		// Sound effect volume is only stored here; no live volume is changed.
		UserData.Instance.BasicData.SEVolume = Mathf.RoundToInt(slider.value);
		Changed = true;
	}
	public void SetUserName(UnityEngine.UI.InputField ipf){
		UserData.Instance.BasicData.UserName = ipf.text;
		Changed = true;
	}
	public void DoTransfer(){
		this.Dialog.SetActive(false);
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_TRANSFER_CONFIRM"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t) {
			if(t){
				LoadingPanel.Open("Sending Data...");
				ParseUserManager.SendBackupDataCode(delegate(bool r) {
					LoadingPanel.Close();
					if(r){
						// Saving TransferStarted makes ControllerInit route to the transport scene
						// on later starts.
						UserData.Instance.BasicData.TransferStarted = true;
						UserData.Instance.SaveBasic();
						DialogPanel.OpenDialog(LangManager.GetString("TEXT_TRANSFER_RESULT"), delegate(bool t2) {
							Debug.Log ("Closing Main by DoTransfer()");
							// Main menu objects are destroyed so only the transport scene, added
							// on top, stays.
							foreach(MainOtherManager row in FindObjectsOfType<MainOtherManager>()){
								Destroy(row.gameObject);
							}
							foreach(MainMenu row in FindObjectsOfType<MainMenu>()){
								Destroy(row.gameObject);
							}
							Application.LoadLevelAdditiveAsync("transport");
						});
					}else{
						DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_PARSE"), null);
					}
				}, false);
			}
		});
	}

	public void DoBackup(){
		this.Dialog.SetActive(false);
		// Backups are rate limited: a backup proceeds only when the stored time is not later than
		// now.
		if(UserData.Instance.BasicData.NextBackupAllowed > GameData.RealTime){
			DialogPanel.OpenDialog(string.Format(LangManager.GetString("TEXT_ERROR_BACKUP_NOTYET"), UserData.Instance.BasicData.NextBackupAllowed.ToShortTimeString()), null);
			return;
		}
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_BACKUP_CONFIRM"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t) {
			if(t){
				LoadingPanel.Open("Sending Data...");
				ParseUserManager.SendBackupDataCode(delegate(bool r) {
					LoadingPanel.Close();
					if(r){
						// A backup made at 09:00 allows the next one from 01:00 the following day;
						// the error text shows only the time of day.
						UserData.Instance.BasicData.NextBackupAllowed = GameData.RealTime.AddHours(16);
						UserData.Instance.SaveBasic();
						DialogPanel.OpenDialog(LangManager.GetString("TEXT_BACKUP_RESULT"), delegate(bool t2) {
							Debug.Log ("Closing Main by DoBackup()");
							foreach(MainOtherManager row in FindObjectsOfType<MainOtherManager>()){
								Destroy(row.gameObject);
							}
							foreach(MainMenu row in FindObjectsOfType<MainMenu>()){
								Destroy(row.gameObject);
							}
							Application.LoadLevelAdditiveAsync("transport");
						});
					}else{
						DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_PARSE"), null);
					}
				}, false);
			}
		});
	}

	public void CloseDialog(){
		// The name field is read again here, so a name typed without triggering SetUserName is
		// still saved.
		if(UserData.Instance.BasicData.UserName != this.IPFName.text){
			UserData.Instance.BasicData.UserName = this.IPFName.text;
			this.Changed = true;
		}
		if(this.Changed || this.LangChanged){
			// The name quest check runs on each save unless the name is still the default text.
			if(UserData.Instance.BasicData.UserName != "No Name"){
				UserData.Instance.CheckQuestStates("ChangeName");
			}
			UserData.Instance.SaveBasic();
		}
		// Quality is compared with the value captured at Open, so toggling away and back applies
		// no resolution change.
		if(UserData.Instance.BasicData.PlayerQuality != DefalutQuality){
			GameData.Instance.SetResolution(UserData.Instance.BasicData.PlayerQuality);
			UserData.Instance.SaveBasic();
		}
		if(this.LangChanged){
			DialogPanel.OpenDialog(LangManager.GetString("TEXT_CONFIG_LANG_CHANGED"), delegate(bool t) {
				Application.Quit();
			});
		}
	}

	/// <summary>
	/// Only records the value; the resolution is applied in CloseDialog.
	/// </summary>
	public void ChangeQuality(int val){
		UserData.Instance.BasicData.PlayerQuality = val;
		this.Changed = true;
	}
	public void ChangeBattlePreplay(bool val){
		UserData.Instance.BasicData.BattlePreplay = val;
		this.Changed = true;
	}

	public void ChangeBattleAutoEffectSkip(bool val){
		UserData.Instance.BasicData.AutoEffectSkip = val;
		this.Changed = true;
	}
	public void ChangeBattlePopEffectSkip(bool val){
		UserData.Instance.BasicData.SkipPopEffect = val;
		this.Changed = true;
	}

}
