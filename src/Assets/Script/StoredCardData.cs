using System.Linq;
using System.Collections.Generic;

/// <summary>
/// カード1枚(所持カード、デッキ、バトル、報酬)
/// </summary>
public class StoredCardData : StoredData {
	public string CardID;
	public string OpenKey;
	public bool ThisIsNew;
	public bool Sold;
	public bool Protected;
	public bool Awaken;
	public string AwakeID;
	public int AwakenLevel;
	// Enemy action cards: turns left before acting, and the count it starts again from
	public int TurnCount;
	public int DefaultCount;

	string _FullText;

	public static StoredCardData NewInstance(string cardId, bool awaken = false, int turnCount = 0, string awakeId = "", int awakenLevel = 0) {
		return new StoredCardData() {
			CardID = cardId, OpenKey = StringHelper.RandomString(8), Awaken = awaken,
			TurnCount = turnCount, DefaultCount = turnCount, AwakeID = awakeId, AwakenLevel = awakenLevel,
		};
	}

	public CardMaster ThisMaster() {
		return CardMaster.GetByID(CardID);
	}

	public CardAwakenMaster ThisAwaken() {
		return CardAwakenMaster.GetByID(AwakeID);
	}

	public string FullText() {
		if (_FullText == null) {
			_FullText = ThisMaster().CardFullText;
			if (Awaken) {
				_FullText += "\n<color=#F0F>" + ThisAwaken().ThisStatement().DispName + " " + ThisAwaken().GetValueByLevel(AwakenLevel) + "</color>";
			}
			if (Protected) {
				_FullText += "\n<color=#0FF>" + (GameData.IsJp ? "保護中" : "Protected") + "</color>";
			}
		}
		return _FullText;
	}

	public void ResetFullText() {
		_FullText = null;
	}

	// Gold by rarity r: a craft costs 100 r^2, a sale pays 10 r^2
	public double CraftPrice() {
		return 100 * ThisMaster().Rarity * ThisMaster().Rarity;
	}

	public double SellPrice() {
		return 10 * ThisMaster().Rarity * ThisMaster().Rarity;
	}

	public static double SumSellPrice(List<StoredCardData> cards) {
		return cards.Sum(c => c.SellPrice());
	}

	// An awakened card sells for its rarity in arousal stones
	public static double SumSellArousalStone(List<StoredCardData> cards) {
		return cards.Where(c => c.Awaken).Sum(c => c.ThisMaster().Rarity);
	}

	// Requisition lowers the cost by its value
	public double RealPPCost(BattlerData user) {
		return System.Math.Max(0, ThisMaster().PPCost - user.AilmentList.Has(StatementMaster.KEY_REQUISITION));
	}

	// Riskblood pays the cost in HP, which must stay above 0
	public bool Usable(BattlerData user) {
		return user.AilmentList.Is(StatementMaster.KEY_RISKBLOOD) ? user.HP > RealPPCost(user) : user.PP >= RealPPCost(user);
	}

	// After acting, the countdown starts again
	public void SetTurnCount(BattlerData battler) {
		TurnCount = DefaultCount;
	}

	/// <summary>
	/// デッキ自動編成: 入っているカードと同じ効果を持つカードほど高い点
	/// </summary>
	public class CardRelatedPoints {
		Dictionary<string, int> Points = new Dictionary<string, int>();

		// The effects of a card: its basic numbers and its actions (an ailment by its key)
		static IEnumerable<string> Effects(CardMaster card) {
			var keys = card.ActionList.Select(a => a[0] == "ailment" ? a[2] : a[0]).ToList();
			if (card.NDamage > 0) keys.Add("NDamage");
			if (card.FDamage > 0) keys.Add("FDamage");
			if (card.Heal > 0) keys.Add("Heal");
			if (card.Guard > 0) keys.Add("Guard");
			if (card.Shield > 0) keys.Add("Shield");
			if (card.DrawCard > 0) keys.Add("DrawCard");
			return keys;
		}

		public void AddCardForRelated(CardMaster card) {
			foreach (var key in Effects(card)) {
				Points[key] = (Points.ContainsKey(key) ? Points[key] : 0) + 1;
			}
		}

		// Shared effects, then rarity
		public double ScoreByThisRelation(StoredCardData card) {
			var master = card.ThisMaster();
			return Effects(master).Sum(k => Points.ContainsKey(k) ? Points[k] : 0) + master.Rarity * 0.1;
		}
	}
}
