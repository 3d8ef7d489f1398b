/*
 * One row of a DeckList. It shows a deck's picture, name and an incomplete-count label, and on
 * click either opens the deck editor or hands the deck to dungeon preparation, depending on
 * ThisType.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeckRow : GridRowBase {

	public enum OBJECT_TYPE {
		DECK_LIST,
		FOR_ADVENTURE
	}

	[Header("Target")]
	public RawImage RIBackground;
	public RawImage RICharacter;
	public Text LblName;
	public Text LblNum;
	public DeckList ListParent;
	public OBJECT_TYPE ThisType;
	public StoredDeckSet Deck;

	/// <summary>
	/// Data that is not a DeckGridData leaves the row unchanged. This is how the blank row keeps a
	/// null Deck.
	/// </summary>
	public override void SetData( RowDataBase Row ){
		DeckGridData c = Row as DeckGridData;

		if( c != null ){
			ThisType = c.ThisType;

			if( ! ReferenceEquals( c, null ) ){
				Deck = c.Deck;
				if( ! ReferenceEquals(Deck.DeckDisplayCard(),null) ){
					GameData.Instance.StartCoroutine(TextureManager.SetImage(RIBackground, Deck.DeckDisplayCard().ThisMaster().BGImage));
					GameData.Instance.StartCoroutine(TextureManager.SetImage(RICharacter, Deck.DeckDisplayCard().ThisMaster().DispImage));
				}
				LblName.text = Deck.DeckName;
				// A full deck shows no count. A short deck shows its count in red followed by
				// "/10", for example 7 cards shows a red 7 then "/10".
				LblNum.text = Deck.Cards.Count >= UserData.DECK_INCLUDE_CARD_MAX ? string.Empty : "<color=#F00>" + Deck.Cards.Count.ToString() + "</color>/10"; 
			}
		}
	}

	public void ClickDeck(){
		switch( ThisType ){
			case OBJECT_TYPE.DECK_LIST :
				// A null Deck is the blank row, which opens the editor on a new empty deck.
				if( Deck != null){
					DeckBuildManager.Instance.Init(Deck);
				}
				else{
					DeckBuildManager.Instance.Init(null, true);
				}
			break;	
			case OBJECT_TYPE.FOR_ADVENTURE :
				DungeonPrepareManager.Instance.SetDeck(Deck);
			break;	
		}
	}
}
