/*
 * Scene singleton wrapping the hand CardList. It adds real or blank cards as battle-hand rows and
 * forwards open, close, clear, usable and removal calls. The fade variants use 0.6 seconds where
 * the immediate one uses 0.
 */
using UnityEngine;

public class BattleHandCardManager: Singleton<BattleHandCardManager> {
	public CardList Target;

	public static BattleHandCardManager Instance {
		get {
			return mInstance;
		}

		set {
			mInstance = value;
		}
	}

	public SelectionCard AddCard(StoredCardData card){
		return Target.AddNewCard (new ListCardData () {
			ThisCard = card,
			ThisType = SelectionCard.CARD_TYPE.BATTLE_HAND
		});
	}
		
	/// <summary>
	/// Plays the card sound before adding the blank.
	/// </summary>
	public void AddBlankCard(StoredCardData card){
		AudioManager.PlaySE ("card");
		Target.AddBlankCard (new ListCardData () { 
			ThisCard = card,
			ThisType = SelectionCard.CARD_TYPE.BATTLE_HAND
		});
	}

	public void OpenAllCardsImmediate(){
		Target.OpenClosedCards (0);
	}

	public void CloseAllBlankCards(){
		Target.CloseBlankCards (0.6f);
	}

	public void OpenAllCardsFade(){
		Target.OpenClosedCards (0.6f);
	}

	public void ClearAllBlanks(){
		Target.ClearBlanks();
	}

	public void SetAllUsable(){
		Target.SetAllUsable ();
	}

	public void DisableAllHands(){
		Target.RemoveAllRealCard ();
	}
}
