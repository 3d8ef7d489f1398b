using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// プレーヤーのデータ(セーブ)とルール
/// </summary>
public class UserData : Singleton<UserData> {
	public enum TutorialType {
		BattleResult = 10,
		RestSell = 12,
		ArousalStone = 13,
		Protect = 14,
	}

	public const string ANALYTICS_CHALLENGE = "Challenge";
	public const string ANALYTICS_CLEAR = "Clear";
	public const string ANALYTICS_CRAFT = "Craft";
	public const string ANALYTICS_FAME_EXC = "FameExchange";
	public const string ANALYTICS_OPEN_DAILY_PACK = "OpenDailyPack";
	public const string ANALYTICS_OPEN_GEM_PACK = "OpenGemPack";
	public const string FREE_FLG_AGREE_EULA = "AgreeEula";
	public const string FREE_FLG_ALREADY_DIRECT_SELL = "AlreadyDirectSell";
	public const string MASTER_LEAGUE_ICON_IMAGE0 = "league_icon0";
	public const string MASTER_LEAGUE_ICON_IMAGE1 = "league_icon1";
	public const string MASTER_LEAGUE_ICON_IMAGE2 = "league_icon2";
	public const string MASTER_LEAGUE_ICON_IMAGE3 = "league_icon3";
	public const string MASTER_LEAGUE_ICON_IMAGE4 = "league_icon4";
	public const string MASTER_LEAGUE_ICON_IMAGE5 = "league_icon5";

	public const int BONUS_MAX = 5;
	public const int BONUS_CHARGE_SEC = 1800;
	// The game day (and the week, from Wednesday) starts at 05:00: RealTime.AddHours(DAY_CHANGE_CHECK_HOUR).Date is today
	public const int DAY_CHANGE_CHECK_HOUR = -5;
	public const double DECK_INCLUDE_CARD_MAX = 10;
	public const int DECK_POSS_MAX = 10;
	public const int SAME_CARD_POSS_MAX = 3;
	public const int PACK_COST_GEM = 100;
	public const int DRINK_COST_GEM = 30;
	public const int DRINK_COST_FAME = 30;
	public const int POSS_LIMIT_PER_OPEN = 50;
	public const int LIMITED_CRAFT_STARS_MAX = 10;
	public const int MASTERY_PLAY_NUM = 3;
	public const int RANKING_PLAY_NUM = 3;

	const string KEY_BASIC = "UserStoredBasic";
	const string KEY_CARDS = "UserStoredCards";
	const string KEY_DECKS = "UserStoredDeckSet";
	const string FLG_TUTORIAL = "Tutorial";
	const int PACK_CARD_NUM = 5;

	public UserStoredBasic BasicData;
	public UserStoredCards CardData;
	public UserStoredDeckSet DeckData;

	// Master League result of the last weekly deal (NewsManager)
	public int LeagueRankVary;
	public int LeagueRateVary;

	// Pending price: shown in the header until applied or reset
	double TempGold, TempGem, TempFame;
	int CurrentTutorial;
	bool NewUser;

#region Save
	/// <summary>
	/// Returns false when there is no basic save, so the caller starts a new player. A missing card
	/// or deck save just starts empty.
	/// </summary>
	public bool LoadUser() {
		BasicData = StoredData.LoadData<UserStoredBasic>(KEY_BASIC);
		CardData = StoredData.LoadData<UserStoredCards>(KEY_CARDS) ?? new UserStoredCards();
		DeckData = StoredData.LoadData<UserStoredDeckSet>(KEY_DECKS) ?? new UserStoredDeckSet();
		return BasicData != null;
	}

	// New player: the starter deck and the first quests follow in AfterLoad, once the masters are loaded
	public void Init() {
		BasicData = new UserStoredBasic() {
			LoginID = StringHelper.RandomString(12),
			DeviceLang = GameData.Instance.DeviceLang,
			// starting currencies: enough for a few crafts and one gem pack
			Gold = 1000, Gem = 100, Fame = 100,
		};
		BasicData.AvailableDungeons.Add("D0000001");
		CardData = new UserStoredCards();
		DeckData = new UserStoredDeckSet();
		NewUser = true;
	}

	public void AfterLoad() {
		if (NewUser) {
			NewUser = false;
			// starter deck: FirstCard copies of each card
			var cards = Masters.GetByCond<CardMaster>(m => m.FirstCard > 0).SelectMany(m => Enumerable.Repeat(m.ID, (int)m.FirstCard)).Select(id => StoredCardData.NewInstance(id)).ToList();
			CardData.PossCards.AddRange(cards);
			BasicData.DictCards.AddRange(cards.Select(c => c.CardID));
			// The deck gets its own list, but it holds the same instances as PossCards, so the
			// OpenKey rebinding below finds every one of them.
			DeckData.Decks.Add(StoredDeckSet.NewInstance("Starter Deck", cards.ToList()));
			// the player's first day and week are those of their creation: today's deal and the first quests
			BasicData.WeekStart = GetWeekStartDate(GameData.RealTime);
			CheckDayChange();
			SaveTotalImmediately();
		}
		// Sale marks are not kept; decks hold the possessed cards themselves
		CardData.PossCards.ForEach(c => c.Sold = false);
		// Entries are matched by OpenKey. A deck entry whose card is no longer possessed is
		// dropped from the deck.
		DeckData.Decks.ForEach(d => d.Cards = d.Cards.Select(c => CardData.PossCards.Find(p => p.OpenKey == c.OpenKey)).Where(c => c != null).ToList());
	}

	public void SaveBasic() {
		BasicData.SaveData(KEY_BASIC);
	}

	// Cards are sold for gold: both are written together
	public void SaveCards() {
		CardData.SaveData(KEY_CARDS);
		SaveBasic();
	}

	public void SaveTotal() {
		SaveTotalImmediately();
	}

	public void SaveTotalImmediately() {
		DeckData.SaveData(KEY_DECKS);
		SaveCards();
	}

	public void DeleteAllSaveData() {
		StoredData.DeleteData(KEY_BASIC);
		StoredData.DeleteData(KEY_CARDS);
		StoredData.DeleteData(KEY_DECKS);
		StoredData.DeleteData(BattleStoredBasic.StoredPlace());
	}

	public void DoAutoBackup(UnityAction<bool> onEnd) {
		ParseUserManager.SendBackupDataCode(onEnd, true);
	}

	// 1: a battle save to resume, 0: none, -1: InBattle without its save (abandoned)
	public int InBattleState() {
		if (!BasicData.InBattle) {
			return 0;
		}
		var battle = StoredData.LoadData<BattleStoredBasic>(BattleStoredBasic.StoredPlace());
		// A battle save with a different BattleSaveKey counts as abandoned and gives -1, not 1.
		return battle != null && battle.BattleSaveKey == BasicData.BattleSaveKey ? 1 : -1;
	}

	public int GetFreeFlg(string key) {
		int value;
		return BasicData.FreeFlags.TryGetValue(key, out value) ? value : 0;
	}

	public void SetFreeFlg(string key, int value) {
		BasicData.FreeFlags[key] = value;
	}

	// One tutorial at a time, each shown once, and only after the tutorial "after" has been seen
	public void OpenTutorial(int no, int after = -1) {
		// With no DescPanel nothing opens and nothing is marked, so the same tutorial can still
		// show later.
		if (CurrentTutorial > 0 || DescPanel.Instance == null || GetFreeFlg(FLG_TUTORIAL + no) > 0 || (after > 0 && GetFreeFlg(FLG_TUTORIAL + after) <= 0)) {
			return;
		}
		CurrentTutorial = no;
		DescPanel.OpenTutorial(no);
	}

	public void CloseTutorial() {
		if (CurrentTutorial <= 0) {
			return;
		}
		if (DescPanel.Instance != null) {
			DescPanel.CloseTutorial(CurrentTutorial);
		}
		// A tutorial is marked as seen only on close, so one opened and never closed shows again.
		SetFreeFlg(FLG_TUTORIAL + CurrentTutorial, 1);
		CurrentTutorial = 0;
		SaveBasic();
	}

	public float BGMVolume {
		get { return BasicData.BGMVolume / 100f; }
	}

	public float SEVolume {
		get { return BasicData.SEVolume / 100f; }
	}
#endregion

#region Currency
	// What the header shows: the balance with the pending price
	public double CurrentGold {
		get { return BasicData.Gold + TempGold; }
	}

	public double CurrentGem {
		// For example, Gem 20, PurchasedGem 500, UsedPurchasedGem 100 and TempGem -100 show 320.
		get { return BasicData.Gem + BasicData.PurchasedGem - BasicData.UsedPurchasedGem + TempGem; }
	}

	public double CurrentFame {
		get { return BasicData.Fame + TempFame; }
	}

	public int CurrentArousalStone {
		get { return BasicData.ArousalStone; }
	}

	public int CurrentCraftStar {
		get { return BasicData.CraftStar; }
	}

	public bool PurchasedUser {
		get { return BasicData.PurchasedGem > 0; }
	}

	public bool EnoughGold(double value) {
		// The Enough checks read the stored balance only; a pending Temp price is not counted.
		return BasicData.Gold >= value;
	}

	public bool EnoughGem(double value) {
		return BasicData.Gem + BasicData.PurchasedGem - BasicData.UsedPurchasedGem >= value;
	}

	public bool EnoughFame(double value) {
		return BasicData.Fame >= value;
	}

	public bool EnoughCraftStar(int rarity) {
		return BasicData.CraftStar >= rarity;
	}

	public void GainGold(double value) {
		BasicData.Gold += value;
	}

	public void GainGem(double value) {
		BasicData.Gem += value;
	}

	public void GainFame(double value) {
		BasicData.Fame += value;
	}

	public void GainArousalStone(double value) {
		BasicData.ArousalStone += (int)value;
	}

	public void UseCraftStar(int rarity) {
		BasicData.CraftStar -= rarity;
	}

	public void SetTempCurrency(double gold, double gem = 0, double fame = 0) {
		TempGold = gold;
		TempGem = gem;
		TempFame = fame;
		MainHeaderManager.ReloadData();
	}

	// Free gems are spent before purchased ones; the server's PurchasedGem stays what was bought
	public void ApplyTempCurrency() {
		BasicData.Gold += TempGold;
		BasicData.Fame += TempFame;
		BasicData.Gem += TempGem;
		// For example, Gem 30 and TempGem -100 leave Gem at -70, so UsedPurchasedGem grows by 70
		// and Gem becomes 0. Gold and Fame are not clamped.
		if (BasicData.Gem < 0) {
			BasicData.UsedPurchasedGem -= BasicData.Gem;
			BasicData.Gem = 0;
		}
		// This clears the pending price without reloading the header, unlike ResetTempCurrency.
		TempGold = TempGem = TempFame = 0;
	}

	public void ResetTempCurrency() {
		TempGold = TempGem = TempFame = 0;
		MainHeaderManager.ReloadData();
	}

	// Souls: one comes back every BONUS_CHARGE_SEC since BonusDate, up to BONUS_MAX; stocked souls come on top
	public int BonusPoint {
		// For example, a BonusDate 2 hours back gives 7200 / 1800 = 4 souls, and 3 hours back
		// still gives 5.
		get { return (int)Math.Min(BONUS_MAX, (GameData.RealTime - BasicData.BonusDate).TotalSeconds / BONUS_CHARGE_SEC); }
	}

	public int TotalBonusPoint {
		get { return BonusPoint + BasicData.StockSoul; }
	}

	public bool HasBonus {
		get { return TotalBonusPoint > 0; }
	}

	public void GainStockSoul(double value) {
		BasicData.StockSoul += (int)value;
	}

	public void UseBonusPoint(int value) {
		// Recharged souls are spent first, then StockSoul. A point with neither available is
		// skipped without error.
		for (; value > 0; value--) {
			if (BonusPoint > 0) {
				// When the souls are full, time past the cap is dropped: BonusDate is set back
				// exactly BONUS_MAX charges, so spending one leaves 4, with 1800 seconds to the
				// next.
				if (BonusPoint >= BONUS_MAX) {
					BasicData.BonusDate = GameData.RealTime.AddSeconds(-BONUS_CHARGE_SEC * BONUS_MAX);
				}
				// Moving BonusDate one charge forward spends one recharged soul.
				BasicData.BonusDate = BasicData.BonusDate.AddSeconds(BONUS_CHARGE_SEC);
			} else if (BasicData.StockSoul > 0) {
				BasicData.StockSoul--;
			}
		}
	}

	// One share a day pays one soul
	public void GainBonusOfShareGame() {
		if (BasicData.SharedBonusCount > 0) {
			BasicData.SharedBonusCount--;
			GainStockSoul(1);
			SaveBasic();
			MainHeaderManager.ReloadData();
		}
	}
#endregion

#region Cards
	public StoredCardData PublishGainedCard(string cardId, bool awaken) {
		return StoredCardData.NewInstance(cardId, awaken);
	}

	// fromTown: packs, gifts and crafts pass true; callers show no difference
	public bool AddNewCard(StoredCardData card, bool fromTown = false) {
		CardData.PossCards.Add(card);
		// The card is always added to PossCards. The result is true only for a CardID never held
		// before.
		if (BasicData.DictCards.Contains(card.CardID)) {
			return false;
		}
		BasicData.DictCards.Add(card.CardID);
		GameData.GainedNewCards.Add(card.CardID);
		return true;
	}

	// Packs: PACK_CARD_NUM cards of the series, a card of rarity r weighing (5 - r)^2 (16:9:4:1)
	List<StoredCardData> PublishPack(int seriesNo) {
		var pool = Masters.GetByCond<CardMaster>(m => m.SeriesNo == seriesNo && !m.BadCard);
		// Rarity 1 to 4 weigh 16, 9, 4 and 1. A rarity 5 card weighs 0 and is never drawn.
		Func<CardMaster, int> weight = m => (5 - m.Rarity) * (5 - m.Rarity);
		int total = pool.Sum(weight);
		var list = new List<StoredCardData>();
		for (int i = 0; i < PACK_CARD_NUM; i++) {
			// rn falls in [0, total) because the int Range excludes its max. An empty pool gives
			// no match, and First throws.
			int rn = UnityEngine.Random.Range(0, total);
			// Subtracting the weights in turn picks the card whose span holds rn. For example,
			// with weights 16 and 9 and rn 20, rn goes to 4 and then -5, so the second card is
			// picked.
			list.Add(PublishGainedCard(pool.First(m => (rn -= weight(m)) < 0).ID, false));
		}
		return list;
	}

	public List<StoredCardData> PublishDailyCards(int no) {
		return PublishPack(no);
	}

	public List<StoredCardData> PublishGemCards(int seriesNo) {
		return PublishPack(seriesNo);
	}

	public void DeleteCard(StoredCardData card) {
		CardData.PossCards.RemoveAll(c => c.OpenKey == card.OpenKey);
		DeckData.Decks.ForEach(d => d.Cards.RemoveAll(c => c.OpenKey == card.OpenKey));
		SaveTotal();
	}

	public void ProtectCard(StoredCardData card, bool protect) {
		card.Protected = protect;
		SaveCards();
	}

	// The copies of a card beyond SAME_CARD_POSS_MAX, protected, awakened and deck cards kept first; never protected or deck cards
	public List<StoredCardData> BulkSellCards() {
		// OrderBy is stable, so keepers come first and Skip takes them before plain copies. For
		// example, 1 deck copy and 4 plain copies keep the deck copy and 2 plain ones, and sell 2.
		// With 4 protected and 1 plain, the fourth protected copy is filtered out and only the
		// plain one is sold.
		return CardData.PossCards.GroupBy(c => c.CardID)
			.SelectMany(g => g.OrderBy(c => c.Protected || c.Awaken || IsIncludedInAnyDeck(c) ? 0 : 1).Skip(SAME_CARD_POSS_MAX))
			.Where(c => !c.Protected && !IsIncludedInAnyDeck(c)).ToList();
	}

	public void SortPossCard() {
		CardData.PossCards = CardData.PossCards.OrderBy(c => c.ThisMaster().Order).ToList();
	}

	public List<StoredCardData> DictCards() {
		return Masters.GetByCond<CardMaster>(m => m.OnDict).Select(m => StoredCardData.NewInstance(m.ID)).ToList();
	}

	// A card just gained for the first time counts as unknown until the reward list has shown it
	public bool HasCardDict(string cardId) {
		return BasicData.DictCards.Contains(cardId) && !GameData.GainedNewCards.Contains(cardId);
	}

	public bool HasCardInDecks(string openKey) {
		return DeckData.Decks.Any(d => d.Cards.Any(c => c.OpenKey == openKey));
	}

	public bool IsIncludedInAnyDeck(StoredCardData card) {
		return HasCardInDecks(card.OpenKey);
	}

	// The town avatar: the display card of the latest deck
	public CardMaster AvatarCard() {
		// This takes the first deck in the list that has a display card. With none, it uses the
		// first CardMaster.
		var deck = DeckData.Decks.FirstOrDefault(d => d.DeckDisplayCard() != null);
		return deck != null ? deck.DeckDisplayCard().ThisMaster() : Masters.GetFirst<CardMaster>();
	}

	public void AddCraftCard(string cardId) {
		if (!BasicData.CraftList.Contains(cardId)) {
			BasicData.CraftList.Add(cardId);
			SaveBasic();
		}
	}
#endregion

#region Progress
	static bool IsNormalDungeon(DungeonMaster d) {
		return !(d.Mastery || d.Challenge || d.Rogue || d.Notorious || d.Ranking || d.ScoreByRealtime);
	}

	// A normal dungeon's clear raises ClearedDifficulty and opens the next normal dungeon in Order
	public void ClearDungeon(DungeonMaster dungeon, int difficulty) {
		if (!BasicData.ClearedDungeon.Contains(dungeon.ID)) {
			BasicData.ClearedDungeon.Add(dungeon.ID);
		}
		// Difficulties are recorded per dungeon as "ID-difficulty", so each pair is stored once.
		if (!BasicData.ClearedDungeonDiffs.Contains(dungeon.ID + "-" + difficulty)) {
			BasicData.ClearedDungeonDiffs.Add(dungeon.ID + "-" + difficulty);
		}
		if (!IsNormalDungeon(dungeon)) {
			return;
		}
		BasicData.ClearedDifficulty = Math.Max(BasicData.ClearedDifficulty, difficulty);
		// At most one normal dungeon opens per clear: one with a higher Order that is not yet
		// available.
		var next = Masters.GetOneByCond<DungeonMaster>(m => IsNormalDungeon(m) && m.Order > dungeon.Order && !BasicData.AvailableDungeons.Contains(m.ID));
		if (next != null) {
			BasicData.AvailableDungeons.Add(next.ID);
			CheckQuestStates(QuestMaster.COND_APPEAR, next.ID);
		}
	}

	public void AddNewEnemy(EnemyMaster enemy) {
		if (!BasicData.DictEnemies.Contains(enemy.ID)) {
			BasicData.DictEnemies.Add(enemy.ID);
		}
	}

	// Weeks start on Wednesday (the game day's date)
	public static DateTime GetWeekStartDate(DateTime time) {
		DateTime day = time.AddHours(DAY_CHANGE_CHECK_HOUR).Date;
		// DayOfWeek counts Sunday as 0, so (day + 4) mod 7 is the number of days since Wednesday.
		// Monday (1) steps back 5 days, and Wednesday steps back 0. Thursday 04:00 still counts as
		// Wednesday.
		return day.AddDays(-(((int)day.DayOfWeek + 4) % 7));
	}

	// The daily deal: the free pack, full craft stars, a share bonus and the daily quests again
	public bool CheckDayChange() {
		DateTime today = GameData.RealTime.AddHours(DAY_CHANGE_CHECK_HOUR).Date;
		if (BasicData.LastDay == today) {
			return false;
		}
		BasicData.LastDay = today;
		BasicData.CanGainDailyPack = true;
		BasicData.CraftStar = LIMITED_CRAFT_STARS_MAX;
		BasicData.SharedBonusCount = 1;
		// Cleared daily quests are forgotten first so that COND_INIT can add them again. Ids with
		// no master stay in the list.
		BasicData.ClearedQuests.RemoveAll(id => QuestMaster.GetByID(id) != null && QuestMaster.GetByID(id).QuestType == QuestMaster.QUEST_TYPE.DAILY);
		CheckQuestStates(QuestMaster.COND_INIT);
		return true;
	}

	public bool CheckWeekChange() {
		return BasicData.WeekStart != GetWeekStartDate(GameData.RealTime);
	}

	// Master League: the rating is the past week's Mastery score sum in 10,000s, a rank every 50 points (0-5)
	public void DoWeeklyDeal(UnityAction<bool> onEnd) {
		BasicData.WeekStart = GetWeekStartDate(GameData.RealTime);
		LeagueRankVary = LeagueRateVary = 0;
		if (BasicData.MasteryPlayed > 0) {
			// For example, a score sum of 1,234,567 gives rating 123 and rank 2, and any rating of
			// 250 or more gives rank 5. Without Mastery play, rating and rank keep their values
			// and both varies stay 0.
			int rating = (int)Math.Round(BasicData.MasteryScoreSum / 10000);
			int rank = Math.Min(5, rating / 50);
			LeagueRateVary = rating - BasicData.MasterLeagueRating;
			LeagueRankVary = rank - BasicData.MasterLeagueRank;
			BasicData.MasterLeagueRating = rating;
			BasicData.MasterLeagueRank = rank;
		}
		BasicData.MasteryPlayed = BasicData.RankingPlayed = BasicData.NewRankingPlayed = 0;
		BasicData.NotoriousCleared = false;
		BasicData.WeeklyBestScore = BasicData.NewRankingBestScore = BasicData.MasteryBestScore = BasicData.NotoriousBestScore = BasicData.MasteryScoreSum = 0;
		BasicData.RankingRestrictCards = BasicData.NewRankingRestrictCards = null;
		// The day check runs after the weekly reset and before the save, so one save holds both.
		CheckDayChange();
		SaveBasic();
		AsyncManager.RunBoolReturn(onEnd, true);
	}

	public bool GetRewardForMaster(double score) {
		BasicData.MasteryScoreSum += score;
		return score > 0;
	}

	public void StartExpedition(int level, DateTime endTime) {
		BasicData.InExpedition = true;
		BasicData.ExpeditionLevel = level;
		BasicData.ExpeditionEndTime = endTime;
		SaveBasic();
	}

	// Expedition rewards by level (0-3): (level+1)^2 x 100 gold and level+1 random cards
	public List<ListCardData> FinishExpedition() {
		int lv = BasicData.ExpeditionLevel;
		// For example, level 2 pays 900 gold and at most 3 cards.
		var list = new List<ListCardData>() { new ListCardData() { ThisReward = SelectionCard.REWARD_TYPE.GOLD, RewardValue = 100 * (lv + 1) * (lv + 1), ThisType = SelectionCard.CARD_TYPE.REWARD } };
		GainGold(list[0].RewardValue);
		foreach (var m in Masters.GetByCond<CardMaster>(m => m.DropByRandom, true).Take(lv + 1)) {
			var card = PublishGainedCard(m.ID, false);
			card.ThisIsNew = AddNewCard(card);
			list.Add(new ListCardData() { ThisReward = SelectionCard.REWARD_TYPE.CARD, ThisCard = card, ThisType = SelectionCard.CARD_TYPE.REWARD });
		}
		BasicData.InExpedition = false;
		SaveTotalImmediately();
		return list;
	}

	// Quests: pay and drop the held ones that this event clears, then take the ones it adds (never one already cleared)
	public void CheckQuestStates(string key, string value = null) {
		// ToList takes a copy because the loop removes ids from QuestList.
		foreach (var q in BasicData.QuestList.Select(QuestMaster.GetByID).Where(q => q != null && q.Cleared(key, value)).ToList()) {
			GainGold(q.RewardGold);
			GainGem(q.RewardGem);
			GainFame(q.RewardFame);
			GainStockSoul(q.RewardSoul);
			BasicData.QuestList.Remove(q.ID);
			BasicData.ClearedQuests.Add(q.ID);
		}
		// This runs after the payouts, so quests just cleared are already in ClearedQuests and are
		// not taken again.
		foreach (var q in Masters.GetByCond<QuestMaster>(q => !BasicData.QuestList.Contains(q.ID) && !BasicData.ClearedQuests.Contains(q.ID) && q.IsAdding(key, value))) {
			BasicData.QuestList.Add(q.ID);
			BasicData.NewQuest++;
		}
		SaveBasic();
		MainHeaderManager.ReloadData();
	}

	// The town's quest label: the held quest of the highest Pri
	public QuestMaster RecentQuest() {
		return BasicData.QuestList.Select(QuestMaster.GetByID).Where(q => q != null).OrderByDescending(q => q.Pri).FirstOrDefault();
	}

	public int TownAlertCount() {
		// Counts one per pending item: the daily pack, each new quest, each mail, and an
		// expedition past its end time.
		return (BasicData.CanGainDailyPack ? 1 : 0) + BasicData.NewQuest + BasicData.StockedMails.Count
			+ (BasicData.InExpedition && GameData.RealTime >= BasicData.ExpeditionEndTime ? 1 : 0);
	}
#endregion
}
