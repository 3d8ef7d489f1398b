/*
 * Grid of selectable cards built on GridPanelBase: new rows are added through AddNewRow and wired
 * to the OneSelectGridManager on the same object.
 */
using UnityEngine;

public class CardListManager : GridPanelBase {
	
	/****************************************
	 * Setting
	***/
	[HeaderAttribute("Data")]
	public LIST_TYPE ThisType = LIST_TYPE.POSS_CARD;
	public int Page;
	[HeaderAttribute("Prefab")]
	public GameObject BlankCard;
	public RectTransform rt;

	/*****************************************
	 * Field
	***/
	public bool interactive = true;

	void OnEnable(){
		// The RectTransform is cached each time the object is enabled and is used by SetPosX.
		this.rt = GetComponent<RectTransform>();
	}

	public void AutoLoadCardList(){
		switch(ThisType){
		case LIST_TYPE.POSS_CARD: break;
		case LIST_TYPE.DECK_CARD: break;
		case LIST_TYPE.DECK_POOL: break;
		case LIST_TYPE.BATTLE_HAND: break;
		}
	}

	public override void SetDataForType (GridRowBase row)
	{
		// Rows given here must be SelectableCard objects carrying a SelectableCardOperater, or the
		// next lines fail.
		SelectableCard newRow = row as SelectableCard;
		SelectableCardOperater op = newRow.GetComponent<SelectableCardOperater>();
		op.GridManager = this.GetComponent<OneSelectGridManager>();
	}
	
	public void PlaceBlankCard(){
	}
	public void ReleaseBlankCard(){
	}

	public void PlaceNewCardImmediate(RowDataBase row){
		SelectableCard card = this.PlaceNewCardCommon(row);
		// Immediate placement sets full scale at once, while the fade-in variant calls OpenUpCard
		// instead.
		card.transform.localScale = Vector3.one;
	}

	public void PlaceNewCardFadein(RowDataBase row){
		SelectableCard card = this.PlaceNewCardCommon(row);
		card.OpenUpCard();
	}
	
	SelectableCard PlaceNewCardCommon(RowDataBase row){
		GameObject target = this.AddNewRow(row);
		return target.GetComponent<SelectableCard>();
	}
	
	public void SelectCard(SelectableCard card){
	}

	public void DecideCard(SelectableCard card){
	}

	void SetPosX(float x){
		// Only the horizontal anchored position changes; y keeps its current value.
		this.rt.anchoredPosition = new Vector2(x, this.rt.anchoredPosition.y);
	}

	public enum LIST_TYPE{
		POSS_CARD,
		DECK_CARD,
		DECK_POOL,
		BATTLE_HAND,
		PACK_REWARD,
		PICK_CARD,
		DUNGEON_REWARD,
	}
}
