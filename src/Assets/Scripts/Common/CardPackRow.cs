using UnityEngine;

/// <summary>
/// A pack of the pack shop: its button opens BuyPackManager.OpenGemPack(this).
/// </summary>
public class CardPackRow : MonoBehaviour {

	public int SeriesNo;

	/// <summary>
	/// Looks the series up on every access; nothing is cached here.
	/// </summary>
	public CardPackMaster ThisMaster {
		get { return CardPackMaster.GetSeries(SeriesNo); }
	}
}
