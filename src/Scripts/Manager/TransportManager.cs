/*
 * Restores an account from a transfer code. The entered code is looked up in the server's stock
 * table, and the returned record is split into basic, card and deck data. After confirmation these
 * replace the local user data, are saved, and the player is asked to restart. The screen also
 * offers deleting all save data, returning to the title scene and opening a help page.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransportManager : MonoBehaviour {
	[HeaderAttribute ("Targets")]
	public UnityEngine.UI.InputField ipfCode;
	public UnityEngine.UI.Text LblVersion;

	// Use this for initialization
	void OnEnable () {
		this.LblVersion.text = "v" + GameData.Instance.BinaryVersion;
	}
	
	public void SendTransferCode(){
		// Whitespace is trimmed, so a code made only of spaces counts as empty.
		string KEY = this.ipfCode.text.Trim();
		if(string.IsNullOrEmpty(KEY)){
			DialogPanel.OpenToast(LangManager.GetString("TEXT_ERROR_NOT_INPUT"));
			return;
		}

		EPDataForGetStock Param = new EPDataForGetStock();
		Param.AddGet(GameServerHelper.StockTable, EPRowDataForStock.NewInstance(KEY));

		LoadingPanel.Open(string.Empty);
		GameServerHelper.GetStock(Param, delegate(bool result, Dictionary<string, List<RowDataForStock>> list) {
			LoadingPanel.Close();
			if(!result){
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_PARSE"), null);
				return;
			}
			// Each row overwrites target, so it ends as the last row of the last list enumerated;
			// an empty result leaves it null.
			RowDataForStock target = null;
			foreach(string keys in list.Keys){
				list[keys].ForEach(delegate(RowDataForStock row) {
					target = row;
				});
			}
			if(target == null){
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_NO_DATA"), null);
				return;
			}
			UserStoredBasic storedBasic = null;
			UserStoredCards storedCards = null;
			UserStoredDeckSet storedDeckSet = null;
			try {
				// The body is a JSON object of strings whose Basic, Card and Deck entries each
				// hold another JSON document; a missing entry throws, is caught below, and leaves
				// the later parts null.
				Dictionary<string, string> IndividualData = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(target.body);
				storedBasic = LitJson.JsonMapper.ToObject<UserStoredBasic>(IndividualData["Basic"]);
				storedCards = LitJson.JsonMapper.ToObject<UserStoredCards>(IndividualData["Card"]);
				storedDeckSet = LitJson.JsonMapper.ToObject<UserStoredDeckSet>(IndividualData["Deck"]);
			} catch (System.Exception) {
				// a record without the three parts opens no data, as below
			}
			if(storedBasic == null || storedCards == null || storedDeckSet == null){
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_OPEN_DATA"), null);
				return;
			}
			DialogPanel.OpenConfirm(LangManager.GetString("TEXT_CONFIRM_OVERRIDE_RESTORE"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t) {
				if(t){
					UserData.Instance.BasicData = storedBasic;
					UserData.Instance.CardData = storedCards;
					UserData.Instance.DeckData = storedDeckSet;
					// All three parts are assigned before one combined save, and only then is the
					// restart dialog shown.
					UserData.Instance.SaveTotalImmediately();
					this.PleaseRestart();
				}
			});
		});
	}

	private void PleaseRestart(){
		DialogPanel.OpenDialog(LangManager.GetString("TEXT_SUCCESS_TRANSFER"), delegate(bool t) {
			Application.Quit();
			PleaseRestart();
		});
	}

	public void CloseTransport(){
		// The title scene is added on top before this panel's object is destroyed.
		Application.LoadLevelAdditiveAsync("title");
		Destroy(this.gameObject);
	}

	public void DeleteSaveData(){
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_DELETE_ALL_CONFIRM"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t) {
			if(t){
				UserData.Instance.DeleteAllSaveData();
				FinishDeleteData();
			}
		});
	}
	private void FinishDeleteData(){
		// The panel is hidden first so only the result dialog remains.
		this.gameObject.SetActive(false);
		DialogPanel.OpenDialog(LangManager.GetString("TEXT_DELETE_ALL_RESULT"), delegate(bool t) {
			Application.Quit();
			FinishDeleteData();
		});
	}
	public void OpenHelpURL(){
		WebHelper.OpenURL(LangManager.GetString("URL_ABOUT_TRANSFER"));
	}

}
