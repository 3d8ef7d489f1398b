/*
 * Drives the deck editor dialog: Init loads or creates a deck, and the add, remove, reorder, sort,
 * clear and auto-fill actions keep the deck's Cards list, the deck-side CardList and the enabled
 * state of candidate cards in PossCardList in step. ThisDeck is the shared state every method
 * works on. OnClose commits it into UserData.Instance.DeckData.Decks and updates the DeckList
 * rows, including the blank "new deck" row. Delete and duplicate go through confirm dialogs before
 * changing the stored list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DeckBuildManager : Singleton<DeckBuildManager> {
	// For convenience sake---------------------------------------
	public static DeckBuildManager Instance{
		// Exposes the mInstance field inherited from the Singleton base.
		get{ return mInstance;}
		set{ mInstance = value;}
	}

	[Header("Targets")]
	public GameObject Dialog;
	public GameObject BtnDelete;
	public GameObject BtnDup;
	public CardList DeckCardList;
	public CardList PossCardList;
	public Text LblName;
	public InputField IFName;
	public DeckList DeckList;
	[Header("Data")]
	public StoredDeckSet ThisDeck;

	/// <summary>
	/// With IsNew set, the deck argument is replaced by a fresh empty "New Deck" and the delete and
	/// duplicate buttons are hidden, because an unsaved deck has nothing to delete or copy yet. The
	/// name input always starts hidden.
	/// </summary>
	public void Init( StoredDeckSet deck, bool IsNew = false ){

		Dialog.SetActive(true);
		ThisDeck = deck;


		IFName.gameObject.SetActive(false);
		if( IsNew ){
			ThisDeck = StoredDeckSet.NewInstance("New Deck", new List<StoredCardData>());
			BtnDelete.SetActive(false);
			BtnDup.SetActive(false);
			LblName.text = ThisDeck.DeckName;
		}
		else{
			LblName.text = ThisDeck.DeckName;
			BtnDelete.SetActive(true);
			BtnDup.SetActive(true);
		}

		SetPossList();
		SetDeckList();
	}

	void SetPossList(){
		PossCardList.InitPagingData();
	}
	
	void SetDeckList(){
		// Wraps each card of ThisDeck in a ListCardData, in deck order, so the deck list shows the
		// cards in their stored order.
		List<RowDataBase> list = new List<RowDataBase>();
		foreach (var card in ThisDeck.Cards) {
			list.Add( new ListCardData(){ ThisCard = card, ThisType = DeckCardList.ListType } );
		}
		DeckCardList.SetData(list);
	}

	//--------------------------

	public void AddCardToDeck( SelectionCard sc ){
		// Counts copies with the same CardID. The limit is 1 when the card's master rarity is at
		// or above CARD_RARITY_MAX, otherwise SAME_CARD_POSS_MAX. The copy limit is checked before
		// the deck-size limit, so a duplicate gets the same-card toast even when the deck is also
		// full.
		double cnt = ThisDeck.Cards.Where(c => c.CardID == sc.ThisCard.CardID).Count();
		double max = sc.ThisCard.ThisMaster().Rarity >= CardMaster.CARD_RARITY_MAX ? 1 : UserData.SAME_CARD_POSS_MAX;
		if( cnt >= max ){
			if( max == 1 ){
				DialogPanel.OpenToast( LangManager.GetString("TEXT_ALERT_DECK_SAME_FULL_4"));
			}
			else{
				DialogPanel.OpenToast( LangManager.GetString("TEXT_ALERT_DECK_SAME_FULL"));
			}
			return;
		}

		if( ThisDeck.Cards.Count >= UserData.DECK_INCLUDE_CARD_MAX ){
			DialogPanel.OpenToast( LangManager.GetString("TEXT_ALERT_DECK_FULL"));
			return;
		}
		
		// Clears the new-card marker both on the icon and in the card data once the card is used.
		sc.IconNew.SetActive(false);
		sc.ThisCard.ThisIsNew = false;

		ThisDeck.Cards.Add( sc.ThisCard );
		DeckCardList.AddNewCard(new ListCardData(){ ThisCard = sc.ThisCard , ThisType = DeckCardList.ListType});
		Debug.Log("Added open = " + sc.ThisCard.OpenKey);

		// Disables the candidate card so it cannot be added again until RemoveCardFromDeck
		// re-enables it.
		sc.SetEnable(false);
	}
	
	/// <summary>
	/// A positive val moves the card to the end of both the data list and the grid, a negative val
	/// moves it to the front, and 0 leaves the order alone.
	/// </summary>
	public void ReplaceCardInDeck(SelectionCard sc, int val = 0){

		if( val > 0){
			// Move to End
			ThisDeck.Cards.Remove( sc.ThisCard );
			ThisDeck.Cards.Add( sc.ThisCard );
			sc.transform.SetAsLastSibling();
		}
		else if( val < 0 ){
			// Move to Top
			ThisDeck.Cards.Remove( sc.ThisCard );
			ThisDeck.Cards.Insert( 0,sc.ThisCard );
			sc.transform.SetAsFirstSibling();
		}
		// Turning the object off and on makes Unity call OnDisable and then OnEnable on its
		// components.
		sc.gameObject.SetActive(false);
		sc.gameObject.SetActive(true);
	}

	public void RemoveCardFromDeck( SelectionCard sc ){
		// The card object is handed back to the deck list's UsableCards pool and hidden rather
		// than destroyed. Only the first candidate with a matching OpenKey is re-enabled.
		ThisDeck.Cards.Remove( sc.ThisCard );
		DeckCardList.UsableCards.Add(sc);
		sc.gameObject.SetActive(false);
		Debug.Log("this open = " + sc.ThisCard.OpenKey);
		foreach( var c in PossCardList.GridList.GetComponentsInChildren<SelectionCard>() ){
			if( c.ThisCard.OpenKey == sc.ThisCard.OpenKey ){
				c.SetEnable(true);
				break;
			}
		}
	}

	public void SortDeckList(){

		// Sorts the visible deck cards by master Order. Each match is then detached and
		// reparented, which puts it last among the grid's children, so the children end up in
		// sorted order. The data list is sorted with the same key afterwards.
		List<SelectionCard> tmp = DeckCardList.GridList.GetComponentsInChildren<SelectionCard>().OrderBy(c => c.ThisCard.ThisMaster().Order).ToList();

		foreach ( var f in tmp ) {
			foreach( var c in DeckCardList.GridList.GetComponentsInChildren<SelectionCard>()){
				if( c.ThisCard.CardID == f.ThisCard.CardID ){
					c.transform.SetParent(null);
					c.transform.SetParent( DeckCardList.GridList.transform );
					break;
				}
			}
		}

		tmp.Clear();
		tmp = null;
		ThisDeck.Cards.Sort( (a,b) => a.ThisMaster().Order - b.ThisMaster().Order );

	}

	public void ClearCardsFromDeck(){
		// The array is taken once before the loop, so hiding cards inside RemoveCardFromDeck does
		// not change the iteration. Cards already hidden in the pool are not returned, because
		// this call skips inactive objects.
		foreach( SelectionCard c in DeckCardList.GridList.GetComponentsInChildren<SelectionCard>() ){
			RemoveCardFromDeck( c );
		}
	}
	
	public void OnClose(){

		// Finds the stored deck with the same OpenKey. If none is found, the deck is treated as
		// new.
		StoredDeckSet sd = UserData.Instance.DeckData.Decks.Where(d => d.OpenKey == ThisDeck.OpenKey).FirstOrDefault();

		if( sd == null ){
			// A new deck is only stored if it has at least one card. It is inserted at the front
			// of the list and gets its row at the top of the grid.
			if( ThisDeck.Cards.Count > 0 ){
				// 新規追加
				UserData.Instance.DeckData.Decks.Insert(0,ThisDeck);
				UserData.Instance.CheckQuestStates("AddDeck", "1");
				UserData.Instance.SaveBasic();
				GameObject eo = DeckList.AddNewRow( new DeckGridData(){ Deck = ThisDeck , ThisType = DeckRow.OBJECT_TYPE.DECK_LIST }, null );
				eo.transform.SetAsFirstSibling();

				// The row with a null Deck is the blank "new deck" slot. It is destroyed once the
				// deck count reaches DECK_POSS_MAX. Otherwise reparenting moves it to the end of
				// the grid, below the new row.
				foreach(var c in DeckList.GridList.GetComponentsInChildren<DeckRow>()){
					if( c.Deck == null ){
						if( UserData.Instance.DeckData.Decks.Count >= UserData.DECK_POSS_MAX ){
							Destroy(c.gameObject);
						}
						else{
							c.transform.SetParent(null);
							c.transform.SetParent( DeckList.GridList.transform );
						}
					}
				}
			}
		}
		else{
			// An existing deck saved with zero cards is deleted instead of being updated.
			if( ThisDeck.Cards.Count > 0 ){
				// 既存を変更
				sd.DeckName = ThisDeck.DeckName;
				sd.Cards = ThisDeck.Cards;

				foreach(var c in DeckList.GridList.GetComponentsInChildren<DeckRow>()){
					if( c.Deck != null && c.Deck.OpenKey == ThisDeck.OpenKey ){
						c.SetData( new DeckGridData(){ Deck = ThisDeck , ThisType = DeckRow.OBJECT_TYPE.DECK_LIST });
						c.transform.SetAsFirstSibling();
						// Moves the edited deck to the front of the stored list so it matches its
						// row, which was moved to the top.
						UserData.Instance.DeckData.Decks.Remove(ThisDeck);
						UserData.Instance.DeckData.Decks.Insert(0,ThisDeck);
					}
				}
			}
			else{
				DeleteDeck();
			}
		}
		Dialog.SetActive(false);
	}

	public void OnDeleteConfirm(){
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_DELETE_DECK_CONFIRM"),LangManager.GetString("WORD_OK"),LangManager.GetString("WORD_CANCEL"), ( t ) => {
			if( t ){
				DeleteDeck();
				Dialog.SetActive(false);
				DialogPanel.OpenToast( LangManager.GetString("TEXT_ALERT_DELETED"));
			}
		});
	}

	public void OnShareConfirm(){
	}
	
	/// <summary>
	/// The full check is made before removal: if the list was at DECK_POSS_MAX there was no blank
	/// row, so AfterSetData is called to add one now that a slot is free.
	/// </summary>
	void DeleteDeck(){
		bool needsRefresh = false;
		if( UserData.Instance.DeckData.Decks.Count >= UserData.DECK_POSS_MAX ){
			needsRefresh = true;
		}
		UserData.Instance.DeckData.Decks.Remove(ThisDeck);
		foreach(var c in DeckList.GridList.GetComponentsInChildren<DeckRow>()){
			if( c.Deck != null && c.Deck.OpenKey == ThisDeck.OpenKey ){
				Destroy(c.gameObject);
			}
		}

		if( needsRefresh && DeckList != null && DeckList.gameObject.activeSelf ){
			DeckList.AfterSetData();
		}
	}
	
	public void ConfirmDuplicateDeck(){
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_DUP_DECK_CONFIRM"),LangManager.GetString("WORD_OK"),LangManager.GetString("WORD_CANCEL"), ( t ) => {
			if( t ){
				// A deck that is not yet in the stored list, such as an unsaved new one, is not
				// copied and the dialog just closes.
				if( UserData.Instance.DeckData.Decks.Count >= UserData.DECK_POSS_MAX ){
					DialogPanel.OpenToast( LangManager.GetString("TEXT_ALERT_DECK_FULL"));
				}
				else if( ! UserData.Instance.DeckData.Decks.Contains(ThisDeck) ){
					Dialog.SetActive(false);
				}
				else{
					Dialog.SetActive(false);
					DuplicateDeck();
				}
			}			
		});
	}

	void DuplicateDeck(){
		
		// Replaces ThisDeck with a copy that has the same name, a new list of the same card
		// entries, and a new OpenKey from StringHelper.RandomString(8). It is then stored and
		// shown at the top, with the same blank-row handling as OnClose.
		ThisDeck = new StoredDeckSet(){
			DeckName = ThisDeck.DeckName,
			Cards = ThisDeck.Cards.Take(ThisDeck.Cards.Count).ToList(),
			OpenKey = StringHelper.RandomString(8)
		};


		UserData.Instance.DeckData.Decks.Insert(0,ThisDeck);
		UserData.Instance.CheckQuestStates("AddDeck", "1");
		UserData.Instance.SaveTotal();

		GameObject eo = DeckList.AddNewRow( new DeckGridData(){ Deck = ThisDeck , ThisType = DeckRow.OBJECT_TYPE.DECK_LIST}, null );
		eo.transform.SetAsFirstSibling();

		foreach(var c in DeckList.GridList.GetComponentsInChildren<DeckRow>()){
			if( c.Deck == null ){
				if( UserData.Instance.DeckData.Decks.Count >= UserData.DECK_POSS_MAX ){
					Destroy(c.gameObject);
				}
				else{
					c.transform.SetParent(null);
					c.transform.SetParent( DeckList.GridList.transform );
				}
			}
		}
	}

	public void ConfirmAutoSelectDeck(){

		DialogPanel.OpenConfirm( LangManager.GetString("TEXT_DECK_AUTO_CONFIRM"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) => {
			if( t ){
				AutoSelectDeck();
			}
		});
	}

	public void AutoSelectDeck(){

		// x is the number of free slots. For example, 7 cards against a maximum of 10 gives 3
		// picks, and a full deck skips everything including the sound.
		int x = (int)(UserData.DECK_INCLUDE_CARD_MAX - ThisDeck.Cards.Count);
		
		if( x > 0 ){

			// Relation points are built only from the cards present before filling. Each pick is
			// scored against this fixed set.
			StoredCardData.CardRelatedPoints rel = new StoredCardData.CardRelatedPoints();
			ThisDeck.Cards.ForEach( c => {
				rel.AddCardForRelated(c.ThisMaster());
			});

			for( ; x > 0; x-- ){
				
				// Chooses the highest-scoring owned card that is not already in the deck and whose
				// type the deck still accepts. When no card qualifies, the loop ends early and the
				// deck is left short.
				StoredCardData card = UserData.Instance.CardData.PossCards.Where( cd => ! ThisDeck.IncludeInThis( cd ) && ThisDeck.CanInsertThisType(cd.ThisMaster()) ).OrderByDescending(cd => rel.ScoreByThisRelation( cd )).FirstOrDefault();
				
				if( card == null ){
					break;
				}
				ThisDeck.Cards.Add(card);
				DeckCardList.AddNewCard(new ListCardData(){ ThisCard = card, ThisType = DeckCardList.ListType});
				
			}
			
			// Disables every candidate card that is now in the deck, so auto-picked cards cannot
			// be added twice.
			PossCardList.GridList.GetComponentsInChildren<SelectionCard>().ToList().ForEach( sc => {
				if( ThisDeck.Cards.Contains(sc.ThisCard) ){
					sc.SetEnable(false);
				}
			});
			
			AudioManager.PlaySE("gold");
		}

	}

	/// <summary>
	/// Clears the new flag on every card in every deck and on all owned cards, then saves
	/// everything.
	/// </summary>
	public void CloseDeckWindow(){

		// 全部開かれた
		UserData.Instance.DeckData.Decks.ForEach( d => {
			d.Cards.ForEach( c => {
				c.ThisIsNew = false;
			});
		});

		// 候補地で開かれた
		UserData.Instance.CardData.PossCards.ForEach( cd => {
			if( cd.ThisIsNew ){
				cd.ThisIsNew = false;
			}
		});

		UserData.Instance.SaveTotal();
	}

	/// <summary>
	/// Toggles the name editor. Closing it commits the typed text.
	/// </summary>
	public void ClickEditName(){
		if( IFName.gameObject.activeSelf ){
			CloseEditName();
		}
		else{
			OpenEditName();
		}
	}

	public void OpenEditName(){
		Debug.Log("OpenEditName()");
		IFName.text = ThisDeck.DeckName;
		IFName.gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes the input text to both the label and ThisDeck. The stored list only sees the name
	/// through OnClose.
	/// </summary>
	public void CloseEditName(){
		Debug.Log("CloseEditName()");
		string name = IFName.text;
		LblName.text = name;
		ThisDeck.DeckName = name;
		IFName.gameObject.SetActive(false);
	}

	/// <summary>
	/// Commits the name from the given field without closing the editor.
	/// </summary>
	public void EditCurrentName(InputField ipf){
		string name = ipf.text;
		LblName.text = name;
		ThisDeck.DeckName = name;
	}
}
