/*
 * Row payload for card lists: card type, stored card, reward kind and amount, and a new-item flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListCardData : RowDataBase {
	public SelectionCard.CARD_TYPE ThisType;
	public StoredCardData ThisCard;
	public SelectionCard.REWARD_TYPE ThisReward;
	public double RewardValue;
	public bool IsNew;

	public ListCardData() {

	}
}
