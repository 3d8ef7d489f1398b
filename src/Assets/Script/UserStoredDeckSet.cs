using System.Collections.Generic;

/// <summary>
/// ユーザのセーブデータ(デッキ): Decks[0] が最近使ったデッキ
/// </summary>
public class UserStoredDeckSet : StoredData {
	public List<StoredDeckSet> Decks = new List<StoredDeckSet>();
}
