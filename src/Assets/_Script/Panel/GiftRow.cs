/*
 * One gift-mail row. Clicking it asks for confirmation, grants the mail's currencies and card,
 * removes the mail from stock, saves, and shows the rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GiftRow : GridRowBase {

	[Header("Targets")]
	public Text LblBody;
	
	[Header("Data")]
	StoredMailData ThisMail;

	public override void SetData(RowDataBase Row) {
		ThisMail = (Row as GiftRowData).mail;
		LblBody.text = ThisMail.title;
	}

	public void OnClickRow() {
		// The confirmation text is the mail body, a blank line, then the localized open prompt.
		var body = ThisMail.body + "\n\n" + LangManager.GetString("TEXT_MAIL_OPEN_CONFIRM");
		DialogPanel.OpenConfirm(body, LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) => {
			if (t) {

				AudioManager.PlaySE("gold");
				// All three currencies are staged even when some are zero. Only positive amounts
				// are listed below.
				UserData.Instance.SetTempCurrency(ThisMail.Gold, ThisMail.Gem, ThisMail.Fame);
				if (ThisMail.Soul > 0) {
					UserData.Instance.GainStockSoul(ThisMail.Soul);
				}
				UserData.Instance.ApplyTempCurrency();

				// Removed by reference, the same instance GiftListManager wrapped in this row.
				UserData.Instance.BasicData.StockedMails.Remove(ThisMail);
				var list = new List<ListCardData>();
				if (ThisMail.Gold > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.GOLD, RewardValue = ThisMail.Gold });
				}
				if (ThisMail.Gem > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.GEM, RewardValue = ThisMail.Gem });
				}
				if (ThisMail.Fame > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.FAME, RewardValue = ThisMail.Fame });
				}
				if (ThisMail.Soul > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.SOUL, RewardValue = ThisMail.Soul });
				}
				if (ThisMail.Card != null) {
					list.Add(new ListCardData {
						ThisReward = SelectionCard.REWARD_TYPE.CARD, ThisCard = ThisMail.Card, ThisType = SelectionCard.CARD_TYPE.REWARD
					});
					// The card is added to the collection, and its new-flag records what
					// AddNewCard returned, for the reward display.
					ThisMail.Card.ThisIsNew = UserData.Instance.AddNewCard(ThisMail.Card, true);
				}
				UserData.Instance.SaveTotalImmediately();
				// Unity destroys objects at the end of the frame, so the reward list below still
				// opens from this closure.
				Destroy(gameObject);
				RewardListManager.Instance.OpenRewards(list, (t2) => {
					MainHeaderManager.ReloadData();
				});

			}
		});
	}

	public class GiftRowData : RowDataBase {
		public StoredMailData mail;
	}
}
