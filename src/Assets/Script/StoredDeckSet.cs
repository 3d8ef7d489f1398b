/*
 * Holds a deck's name, its own random key and its owned cards; copy limits count cards by CardID,
 * allowing one copy at rarity 4 or above, while membership of one particular owned card is matched
 * by OpenKey.
 */
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// デッキ1つ: 所持カードそのもの(OpenKey で同一)を持つ
/// </summary>
public class StoredDeckSet : StoredData {
	public string DeckName;
	public string OpenKey;
	public List<StoredCardData> Cards = new List<StoredCardData>();

	public static StoredDeckSet NewInstance(string deckName, List<StoredCardData> cards) {
		return new StoredDeckSet() { DeckName = deckName, Cards = cards, OpenKey = StringHelper.RandomString(8) };
	}

	// Copies of one card a deck may hold (DeckBuildManager.AddCardToDeck)
	static int CopyMax(CardMaster card) {
		return card.Rarity >= 4 ? 1 : UserData.SAME_CARD_POSS_MAX;
	}

	// The rarest card, the first of them
	public StoredCardData DeckDisplayCard() {
		return Cards.OrderByDescending(c => c.ThisMaster().Rarity).FirstOrDefault();
	}

	public bool UsableDeck() {
		// Groups by CardID, so an empty deck counts as usable.
		return Cards.GroupBy(c => c.CardID).All(g => g.Count() <= CopyMax(g.First().ThisMaster()));
	}

	public bool IncludeInThis(StoredCardData card) {
		return Cards.Any(c => c.OpenKey == card.OpenKey);
	}

	public bool CanInsertThisType(CardMaster card) {
		// A rarity-4 card already in the deck once gives 1 < 1, so it is refused even when the
		// deck has room.
		return Cards.Count < UserData.DECK_INCLUDE_CARD_MAX && Cards.Count(c => c.CardID == card.ID) < CopyMax(card);
	}
}
