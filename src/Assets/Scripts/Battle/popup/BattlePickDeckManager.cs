/*
 * Lists every card of the player's battle deck as a draft card. It shows how many cards are not
 * marked Sold against DECK_INCLUDE_CARD_MAX, and the count stays red until the two are equal.
 * OpenPanel must run first because it stores the callback that ClosePanel later fires with true, a
 * frame after the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ローグダンジョン最初のドラフト：選んだカードから外すカードを決める
/// </summary>
public class BattlePickDeckManager : Singleton<BattlePickDeckManager>
{
	[Header ("Target")]
	public GameObject Target;
	public CardList Cards;
	public Text LblNum;

	private UnityAction<bool> OnEnd;

	public void OpenPanel (UnityAction<bool> onEnd)
	{
		OnEnd = onEnd;
		Target.SetActive (true);
		var list = new List<RowDataBase> ();
		foreach (StoredCardData card in BattleController.Instance.PlayerBattler.CardList.TotalCards ()) {
			list.Add (new ListCardData () { ThisCard = card, ThisType = SelectionCard.CARD_TYPE.DRAFT });
		}
		Cards.SetData (list);
		SetLblNum ();
	}

	private int KeptCount ()
	{
		return BattleController.Instance.PlayerBattler.CardList.TotalCards ().Count (c => !c.Sold);
	}

	public void SetLblNum ()
	{
		int kept = KeptCount ();
		// For example, with a maximum of 20 and 22 kept cards, the label reads
		// "<color=#F00>22</color>/20".
		LblNum.text = (kept == UserData.DECK_INCLUDE_CARD_MAX ? kept.ToString () : "<color=#F00>" + kept + "</color>") + "/" + UserData.DECK_INCLUDE_CARD_MAX;
	}

	// 決定ボタン：デッキ枚数ちょうどの時だけ閉じる
	public void ClosePanel ()
	{
		// A wrong count makes the button do nothing, so the draft can only end at exactly the deck
		// size.
		if (KeptCount () != UserData.DECK_INCLUDE_CARD_MAX) {
			return;
		}
		Target.SetActive (false);
		GOHelper.RemoveAllChildren (Cards.GridList);
		AsyncManager.RunBoolReturn (OnEnd, true);
	}
}
