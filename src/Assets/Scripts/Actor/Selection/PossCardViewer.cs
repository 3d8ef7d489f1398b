/*
 * Singleton that shows a given card in its Portrait slot, with Instance reading and writing the
 * singleton field.
 */
using UnityEngine;

public class PossCardViewer : Singleton<PossCardViewer>
{
	public SelectionCard Portrait;
	
	public static PossCardViewer Instance
	{
		get	{ return mInstance; }
		set	{ mInstance = value; }
	}

	public void SetCard(SelectionCard cd)
	{
		Portrait.SetData(new ListCardData() { ThisCard = cd.ThisCard, ThisType = SelectionCard.CARD_TYPE.PORTRAIT });
	}

}
