/*
 * Grid of the player's saved decks. It is rebuilt from UserData each time it is enabled, and in
 * DECK_LIST mode a blank row is appended as a "new deck" slot while the deck count is below
 * DECK_POSS_MAX.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DeckList : GridPanelBase {
	
	// Overriding steps

	[Header("Blank")]
	public GameObject BlankRowPrefab;
	public CardListManager DeckCardList;
	public DeckRow.OBJECT_TYPE ListType = DeckRow.OBJECT_TYPE.DECK_LIST;

	/// <summary>
	/// Rebuilds DataList on every enable, so the rows reflect the current stored decks.
	/// </summary>
	void OnEnable(){
		DataList.Clear();
		foreach( StoredDeckSet s in UserData.Instance.DeckData.Decks){
			DataList.Add( new DeckGridData(){ Deck = s, ThisType = ListType } );
		}
		SetData( DataList );
	}
	

	public override void AfterSetData(){

		if( ListType == DeckRow.OBJECT_TYPE.DECK_LIST ){
			if( UserData.Instance.DeckData.Decks.Count < UserData.DECK_POSS_MAX ){
				AddNewRow( null, BlankRowPrefab );
			}
		}
	}

	/// <summary>
	/// Gives each row a back-reference to this list.
	/// </summary>
	public override void SetDataForType( GridRowBase row ){
		DeckRow c = row as DeckRow;
		c.ListParent = this;
	}

	public void SelectDeck(DeckRow row){
	}
}
