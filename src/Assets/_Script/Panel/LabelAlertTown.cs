/*
 * Drives an alert badge by polling a value for the chosen type every 3 seconds. The badge object
 * is hidden when the value is 0 or less. It is shown with fresh text when the value turns
 * positive, and its text is refreshed when it no longer matches.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LabelAlertTown : MonoBehaviour {

	[Header("Targets")]
	public GameObject go;
	public Text Lbl;

	public enum ALERT_TYPE {
		TOWN			= 0,
		PACK			= 1,
		QUEST			= 2,
		MAIL			= 3,
		RECENT_QUEST	= 4,
		FRIEND			= 5,
		CAMPAIGN		= 6,
		EXPEDITION		= 7,
	}
	public ALERT_TYPE ThisType = ALERT_TYPE.TOWN;

	int value = 0;

	void Start() {
		StartCoroutine(SetValueLoop());
	}

	IEnumerator SetValueLoop() {
		while (true) {
			value = GetTypeValue();
			// Text is written before the badge is activated, so it never shows stale text when it
			// appears.
			if (go.activeSelf && value <= 0) {
				go.SetActive(false);
			} else if (!go.activeSelf && value > 0) {
				SetText();
				go.SetActive(true);
			} else if (ChangedValue()) {
				SetText();
			}
			yield return new WaitForSeconds(3);
		}
	}

	bool ChangedValue() {
		if (Lbl == null) {
			return false;
		}
		switch (ThisType) {
			// For the recent quest, the label shows the quest name, so the change check compares
			// names, not the number.
			case ALERT_TYPE.RECENT_QUEST:
				if (UserData.Instance.RecentQuest() == null) {
					return false;
				}
				return UserData.Instance.RecentQuest().DispName != Lbl.text;
			default:
				return value.ToString() != Lbl.text;
		}
	}

	void SetText() {
		if (Lbl == null) {
			return;
		}
		switch (ThisType) {
			case ALERT_TYPE.RECENT_QUEST:
				if (UserData.Instance.RecentQuest() == null) {
					Lbl.text = string.Empty;
				} else {
					Lbl.text = UserData.Instance.RecentQuest().DispName;
				}
				break;
			default:
				Lbl.text = value.ToString();
				break;
		}
	}

	int GetTypeValue() {
		switch (ThisType) {
			case ALERT_TYPE.PACK:
				// The pack and campaign types are flags turned into 1 or 0. The campaign count can
				// reach 2 when both bonuses are active.
				return UserData.Instance.BasicData.CanGainDailyPack ? 1 : 0;
			case ALERT_TYPE.QUEST:
				return UserData.Instance.BasicData.NewQuest;
			case ALERT_TYPE.MAIL:
				return UserData.Instance.BasicData.StockedMails.Count;
			case ALERT_TYPE.RECENT_QUEST:
				// Returns 0 until master data is ready. Otherwise it returns the recent quest's
				// Order, which only controls visibility because the label shows the name.
				if (!Masters.Instance.MasterPrepared) {
					return 0;
				}
				if (UserData.Instance.RecentQuest() == null) {
					return 0;
				}
				return (UserData.Instance.RecentQuest() != null) ? UserData.Instance.RecentQuest().Order : 0;
			case ALERT_TYPE.FRIEND:
				return UserData.Instance.BasicData.NewFriendRequest;
			case ALERT_TYPE.CAMPAIGN:
				return (GameData.InAwakenBonus() ? 1 : 0) + (GameData.InPackRarityBonus() ? 1 : 0);
			case ALERT_TYPE.EXPEDITION:
				// Shows 1 only while an expedition is running and its end time has been reached.
				return (UserData.Instance.BasicData.InExpedition && GameData.RealTime >= UserData.Instance.BasicData.ExpeditionEndTime) ? 1 : 0;
			default:
				return UserData.Instance.TownAlertCount();
		}
	}
}
