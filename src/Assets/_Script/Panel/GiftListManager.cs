/*
 * Lists the player's stocked gift mails as rows and can claim every currency-only mail at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

public class GiftListManager : GridPanelBase {

	void OnEnable() {
		var Rows = new List<RowDataBase>();
		foreach (var mail in UserData.Instance.BasicData.StockedMails) {
			// Each row wraps the mail object itself, so GiftRow can remove that exact instance
			// from the stock.
			Rows.Add(new GiftRow.GiftRowData { mail = mail });
		}
		SetData(Rows);
	}

	public void GainBulk() {
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_GIFT_MASSRECEIVE_CONFIRM"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) => {
			if (t) {

				double TotalGold = 0;
				double TotalGem = 0;
				double TotalFame = 0;
				double TotalSoul = 0;

				// Mails that carry a card are skipped entirely, including any currency on them.
				// For example, a 100-gold mail plus a card mail with 50 gem yields only 100 gold.
				foreach (var mail in UserData.Instance.BasicData.StockedMails) {
					if (mail.Card == null) {
						if (mail.Gold > 0) {
							TotalGold += mail.Gold;
						}
						if (mail.Gem > 0) {
							TotalGem += mail.Gem;
						}
						if (mail.Fame > 0) {
							TotalFame += mail.Fame;
						}
						if (mail.Soul > 0) {
							TotalSoul += mail.Soul;
						}
					}
				}

				// Gold, gem and fame are staged first and then applied by ApplyTempCurrency. Soul
				// is added directly in between.
				UserData.Instance.SetTempCurrency(TotalGold, TotalGem, TotalFame);
				if (TotalSoul > 0) {
					UserData.Instance.GainStockSoul(TotalSoul);
				}
				UserData.Instance.ApplyTempCurrency();

				var list = new List<ListCardData>();
				if (TotalGold > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.GOLD, RewardValue = TotalGold });
				}
				if (TotalGem > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.GEM, RewardValue = TotalGem });
				}
				if (TotalFame > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.FAME, RewardValue = TotalFame });
				}
				if (TotalSoul > 0) {
					list.Add(new ListCardData { ThisReward = SelectionCard.REWARD_TYPE.SOUL, RewardValue = TotalSoul });
				}

				AudioManager.PlaySE("gold");
				RewardListManager.Instance.OpenRewards(list, (t2) => {
					MainHeaderManager.ReloadData();
				});

				// Only card mails are kept, matching what was summed above. The stock is saved and
				// OnEnable is called again to rebuild the rows from it.
				UserData.Instance.BasicData.StockedMails = UserData.Instance.BasicData.StockedMails.Where(m => (m.Card != null)).ToList();
				UserData.Instance.SaveTotalImmediately();
				OnEnable();

			}
		});
	}
}
