/*
 * Grid row payload pairing one stored deck with the DeckRow object type that shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using AvoEx;

public class DeckGridData : RowDataBase {
	public StoredDeckSet Deck;
	public DeckRow.OBJECT_TYPE ThisType;

	public DeckGridData() {
		
	}
}
