/// <summary>
/// ギフトのメール1通: 通貨かカード
/// </summary>
public class StoredMailData : StoredData {
	public string title;
	public string body;
	/// <summary>
	/// Null for a gift with no card, as GetUserMailList builds it.
	/// </summary>
	public StoredCardData Card;
	public double Gold;
	public double Gem;
	public double Fame;
	public double Soul;
}
