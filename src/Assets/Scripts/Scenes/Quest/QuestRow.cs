/*
 * Shows one quest in a grid row and opens its detail dialog on click. SetData stores the row data
 * and styles the row by quest type, and OnClickRow reads that stored data, so SetData must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestRow : GridRowBase {

	[Header("Targets")]
	public Image ColorPanel;
	public RawImage RowImage;
	public GameObject DailyIcon;
	public GameObject MainIcon;
	public Text LblBody;

	[Header("Data")]
	private QuestRowData ThisQuest;

	public override void SetData(RowDataBase Row) {
		ThisQuest = Row as QuestRowData;

		// The image coroutine runs on the GameData instance, not on this row.
		GameData.Instance.StartCoroutine(TextureManager.SetImage(RowImage, ThisQuest.master.DispImage));
		// Main quests get a yellow-orange panel, and every other type gets green.
		ColorPanel.color = ThisQuest.master.QuestType == QuestMaster.QUEST_TYPE.MAIN ? new Color(1.0f, 0.8f, 0.0f) : new Color(0.0f, 1.0f, 0.2f);
		MainIcon.SetActive(ThisQuest.master.QuestType == QuestMaster.QUEST_TYPE.MAIN);
		DailyIcon.SetActive(ThisQuest.master.QuestType == QuestMaster.QUEST_TYPE.DAILY);
		LblBody.text = ThisQuest.master.DispName;
	}

	public void OnClickRow() {
		var Rewards = string.Empty;

		var Rewarditems = new List<string>();
		// Only positive rewards are listed, so 50 gold and 0 gems yields just the gold entry.
		if (ThisQuest.master.RewardGold > 0) {
			Rewarditems.Add(string.Format(LangManager.GetString("WORD_QUEST_REWARD_GOLD"), ThisQuest.master.RewardGold.ToString()));
		}
		if (ThisQuest.master.RewardGem > 0) {
			Rewarditems.Add(string.Format(LangManager.GetString("WORD_QUEST_REWARD_GEM"), ThisQuest.master.RewardGem.ToString()));
		}
		if (ThisQuest.master.RewardFame > 0) {
			Rewarditems.Add(string.Format(LangManager.GetString("WORD_QUEST_REWARD_FAME"), ThisQuest.master.RewardFame.ToString()));
		}
		if (ThisQuest.master.RewardSoul > 0) {
			Rewarditems.Add(string.Format(LangManager.GetString("WORD_QUEST_REWARD_SOUL"), ThisQuest.master.RewardSoul.ToString()));
		}

		Rewards = string.Join(",", Rewarditems.ToArray());

		// Template arguments in order are colour code, type word, name, description and the
		// comma-joined rewards.
		DialogPanel.OpenDialog(
			string.Format(
				LangManager.GetString("TEXT_QUEST_DETAIL"),
				ThisQuest.master.QuestType == QuestMaster.QUEST_TYPE.MAIN ? "#FB0" : "#0F2",
				ThisQuest.master.QuestType == QuestMaster.QUEST_TYPE.MAIN ? LangManager.GetString("WORD_QUEST_MAIN") : LangManager.GetString("WORD_QUEST_DAILY"),
				ThisQuest.master.DispName,
				ThisQuest.master.DispDesc,
				Rewards
			)
		);
	}

	/// <summary>
	/// Row payload holding the quest master record.
	/// </summary>
	public class QuestRowData : RowDataBase {
		public QuestMaster master;
	}
}
