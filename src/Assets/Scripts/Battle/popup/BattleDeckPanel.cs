/*
 * Opens the battle deck viewer: it shows the loading panel with no text, activates the panel, and
 * fills the card list with the player's total cards as view-only rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleDeckPanel: Singleton<BattleDeckPanel> {
	public GameObject Target;
	public CardList Cards;

	public static BattleDeckPanel Instance {
		get {
			return mInstance;
		}

		set {
			mInstance = value;
		}
	}

	public static void Open(){
		LoadingPanel.Open (string.Empty);
		Instance.Target.SetActive (true);
		List<RowDataBase> list = new List<RowDataBase> ();
		foreach (StoredCardData one in BattleController.Instance.PlayerBattler.CardList.TotalCards()) {
			list.Add(new ListCardData(){ThisCard = one, ThisType = SelectionCard.CARD_TYPE.VIEW});
		}
		Instance.Cards.SetData (list);
	}
}
