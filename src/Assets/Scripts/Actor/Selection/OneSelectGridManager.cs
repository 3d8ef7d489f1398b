/*
 * Keeps one highlighted item: SetSelected tells every target whether it is the chosen one and
 * forwards its card; DecideOne forwards a decision.
 */
using UnityEngine;

public class OneSelectGridManager : MonoBehaviour
{
	//どちらのどのリストか
	public CardListManager CardList;
	public TouchableBehavior[] TargetList;

	public void SetSelected(TouchableBehavior Target)
	{
		foreach (TouchableBehavior tar in TargetList)
		{
			tar.OnSelectedEvent(tar == Target);
		}
		CardList.SelectCard((Target as SelectableCardOperater).ThisCard);
	}
	public void DecideOne(TouchableBehavior Target)
	{
		CardList.DecideCard((Target as SelectableCardOperater).ThisCard);
	}
}
