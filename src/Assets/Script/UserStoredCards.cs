using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ユーザのセーブデータ(所持カード)
/// </summary>
public class UserStoredCards : StoredData {
	public List<StoredCardData> PossCards = new List<StoredCardData>();

	// page: from 1
	public List<StoredCardData> GetByPage(List<StoredCardData> list, int page, int countPerPage) {
		return list.Skip((page - 1) * countPerPage).Take(countPerPage).ToList();
	}

	// Cards whose text (name and effects) holds the word
	public List<StoredCardData> SearchedPossCards(string word) {
		return PossCards.Where(c => c.FullText().IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
	}
}
