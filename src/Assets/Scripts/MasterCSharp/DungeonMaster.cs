/*
 * Wraps one dungeon's master-data record, reading its fields by key and turning the JSON list in
 * ExtraData into mode flags. From those flags it builds a run's enemy lineup as one enemy ID per
 * floor. It picks a rank for each floor, then draws an enemy of that rank from FloorEnemys and
 * bosses from BossEnemys. Ranking and Challenge selections use a System.Random seeded from the
 * current week's start date, so they repeat within a week. Rogue selections use UnityEngine.Random
 * and change on every call. Card pools, elite floors and awaken floors follow the same pattern:
 * the first matching flag decides the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LitJson;

public class DungeonMaster : MasterBase
{
    public const int RARITY_POOL_COUNT = 8;
	public const int RANDOM_POOL_COUNT = 7;

    /// <summary>
    /// At or above this difficulty, GetRankByFloor and EliteFloorList use the challenge layout, and
    /// DifficultyName switches to star-count names.
    /// </summary>
    public const int DIFFICULTY_CHALLENGER_LINE = 4;
    public const int DIFFICULTY_NOTORIOUS_LINE = 8;
    public const int DIFFICULTY_NOTORIOUS_EASY_LINE = 8;

    /// <summary>
    /// These are filled the first time the matching property reaches its data-driven branch.
    /// Nothing in this class resets them, so later changes to EnemyData, BossData or CardPool are
    /// not seen by a cached instance.
    /// </summary>
    private List<EnemyMaster> _FloorEnemys;
    private List<EnemyMaster> _BossEnemys;
    private List<CardMaster> _CardPoolList;

    /// <summary>
    /// Filled by GetByID and shared by all callers; entries are never removed here.
    /// </summary>
    public static Dictionary<string, DungeonMaster> _IDStock = new Dictionary<string, DungeonMaster>();

	public bool ForRandom { get { return GetBool("ForRandom"); } }
    public string ExtraData { get { return GetString("ExtraData"); } }
    public string EnemyData { get { return GetString("EnemyData"); } }
    public string BossData { get { return GetString("BossData"); } }
    public string CardPool { get { return GetString("CardPool"); } }
    public string SeasonSpan { get { return GetString("SeasonSpan"); } }
    public string DungeonStateID { get { return GetString("DungeonStateID"); } }

    public int BGMNo { get { return (int)GetNumber("BGMNo"); } }

    public int NotoriousRewardRate { get { return (int) GetNumber("NotoriousRewardRate"); }}
    public int NotoriousRewardGold { get { return (int)GetNumber("NotoriousRewardGold"); } }
    public int NotoriousRewardGem { get { return (int)GetNumber("NotoriousRewardGem"); } }
    public int NotoriousRewardFame { get { return (int) GetNumber("NotoriousRewardFame"); } }
    public int NotoriousRewardCard { get { return (int) GetNumber("NotoriousRewardCard"); } }
    public int NotoriousDiff { get { return (int) GetNumber("NotoriousDiff"); } }

    /// <summary>
    /// Looked up again on every access instead of being cached.
    /// </summary>
    public DungeonStateMaster ThisState { get { return DungeonStateMaster.GetByID(DungeonStateID); }}

    /// <summary>
    /// Parses ExtraData as a JSON string array on every call, so each flag property below pays for
    /// a full parse. For example, ["Rogue","Bonus"] makes Rogue and Bonus true and every other flag
    /// false.
    /// </summary>
    public bool IsExtra(string key) { return JsonMapper.ToObject<List<string>>(ExtraData).Contains(key); }
    public bool EasyOnly   { get { return IsExtra("EasyOnly");  } }
	public bool Challenge   { get { return IsExtra("Challenge"); } }
	public bool Mastery     { get { return IsExtra("Mastery");   } }
	public bool Rogue       { get { return IsExtra("Rogue");     } }
    public bool Notorious  { get { return IsExtra("Notorious"); } }
    public bool Notorious1  { get { return IsExtra("Notorious1"); } }
    public bool Notorious2  { get { return IsExtra("Notorious2"); } }
    public bool Notorious3  { get { return IsExtra("Notorious3"); } }
    public bool NoAwaken   { get { return IsExtra("NoAwaken"); } }
    public bool Season    {  get { return IsExtra("Season"); } }
	public bool Bonus         {  get { return IsExtra("Bonus");       } }
	public bool BonusCard     {  get { return IsExtra("BonusCard");   } }
	public bool BonusGold   {  get { return IsExtra("BonusGold"); } }
    public bool BonusFame   { get { return IsExtra("BonusFame"); } }
    public bool NoLowDiff   { get { return IsExtra("NoLowDiff"); } }
	public bool HighEnemy   { get { return IsExtra("HighEnemy"); } }
	public bool ScoreByRealtime   { get { return IsExtra("ScoreByRealtime"); } }
	public bool Ranking   { get { return IsExtra("Ranking"); } }
	public bool Frozen   { get { return IsExtra("Frozen");    } }
	public bool FullLucky   { get { return IsExtra("FullLucky");    } }
	public bool Burning   { get { return IsExtra("Burning");   } }
	public bool Recovery   { get { return IsExtra("Recovery");   } }
    public bool AtWar   { get { return IsExtra("AtWar");   } }
    public bool Poison   { get { return IsExtra("Poison");   } }
    public bool Immune   { get { return IsExtra("Immune");   } }
	public bool InDark    { get { return IsExtra("InDark");  } }
	public bool Frenzy    { get { return IsExtra("Frenzy");  } }
	public bool FullBlind { get { return IsExtra("FullBlind"); } }
    public bool Rarity1Below { get { return IsExtra("Rarity1Below"); } }
    public bool Rarity2Below { get { return IsExtra("Rarity2Below"); } }
    public bool Rarity3Below { get { return IsExtra("Rarity3Below"); } }
    public bool Rarity1Equal { get { return IsExtra("Rarity1Equal"); } }
    public bool Rarity2Equal { get { return IsExtra("Rarity2Equal"); } }
    public bool Rarity3Equal { get { return IsExtra("Rarity3Equal"); } }
    public bool Rarity4Equal { get { return IsExtra("Rarity4Equal"); } }
    public bool NoPick { get { return IsExtra("NoPick"); } }
	public bool BossOnly  { get { return IsExtra("BossOnly");  } }

    /// <summary>
    /// Ranking or ScoreByRealtime returns the weekly list, and Rogue returns a freshly shuffled
    /// list. Both are rebuilt on each access and never cached. Only the remaining case parses
    /// EnemyData once.
    /// </summary>
    public List<EnemyMaster> FloorEnemys {
        get {
            if(Ranking || ScoreByRealtime){
                return GetEnemyForRanking();
            }
            if(Rogue){
                return GetEnemyForMastery();
            }
			if(ReferenceEquals(_FloorEnemys, null)) {
				_FloorEnemys = null;
				_FloorEnemys = new List<EnemyMaster>();
				// IDs are split on commas only, so surrounding spaces stay part of each ID.
				foreach(var s in EnemyData.Split(',')) {
					_FloorEnemys.Add(EnemyMaster.GetByID(s));
				}
			}
			return _FloorEnemys;
		}
	}

	/// <summary>
	/// Unlike FloorEnemys, the weekly branch here is chosen by Challenge or ScoreByRealtime, not by
	/// Ranking.
	/// </summary>
	public List<EnemyMaster> BossEnemys {
		get {
            if(Challenge || ScoreByRealtime){
                return GetBossForRanking();
            }
			if(Rogue) {
				return GetBossForMastery();
			}
			if(ReferenceEquals(_BossEnemys, null)) {
				_BossEnemys = null;
				_BossEnemys = new List<EnemyMaster>();
				foreach(var s in BossData.Split(',')) {
					_BossEnemys.Add(EnemyMaster.GetByID(s));
				}
			}
			return _BossEnemys;
		}
	}

	/// <summary>
	/// Both flag branches run the same query, filtering for treasure cards that drop at random.
	/// They return a new list on every access, while the fallback caches the IDs parsed from
	/// CardPool.
	/// </summary>
	public List<CardMaster> CardPoolList {
        get {

            if( ScoreByRealtime || Ranking){
                return Masters.GetByCond<CardMaster>(c => c.ForTreasure 
                                                      && c.DropByRandom
				);
            }
			if(Challenge || Rogue) {
				return Masters.GetByCond<CardMaster>(c => c.ForTreasure
                                                      && c.DropByRandom 
				);
			}
			if(ReferenceEquals(_CardPoolList, null)) {
				_CardPoolList = null;
				_CardPoolList = new List<CardMaster>();
				foreach(var s in CardPool.Split(',')) {
					_CardPoolList.Add(CardMaster.GetByID(s));
				}
			}
			return _CardPoolList;
		}
	}

    /// <summary>
    /// Returns false unless Season is set. Otherwise SeasonSpan's first and last comma-separated
    /// entries bound an inclusive date range, compared against the date part of GameData.RealTime.
    /// A single entry makes from and to equal, giving a one-day season. An unparsable entry makes
    /// DateTime.Parse throw.
    /// </summary>
    public bool InSeason(){
        
        Debug.Log("Not Season");
        if (!Season)    return false;
        var periods  = SeasonSpan.Split(',');
        DateTime from = DateTime.Parse(periods.FirstOrDefault(), System.Globalization.CultureInfo.InvariantCulture);
        DateTime to = DateTime.Parse(periods.LastOrDefault(), System.Globalization.CultureInfo.InvariantCulture);
        Debug.Log("from " + from.ToString());
        Debug.Log("to " + to.ToString());
        if (GameData.RealTime.Date < from || GameData.RealTime.Date > to) return false;
        return true;
    }

    /// <summary>
    /// Priority is BossOnly, then Ranking, then Rogue. The default list has 15 entries, with index
    /// i serving floor i+1: nine regular floors, a rank-10 boss at floor 10, floors 11 to 14, then
    /// a rank-20 boss. If no boss of a required rank exists, GetBossByRank returns null and reading
    /// .ID throws.
    /// </summary>
    public List<string> EnemyStockList() {
        if(BossOnly)    return EnemyStockListForBoss();
        if(Ranking) return EnemyStockListForRanking();
        if(Rogue) return EnemyStockListForRogue();

		List<string> list = new List<string>();
		for (int floor = 1; floor <= 9; floor++)		{
			list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
		}
		list.Add(GetBossByRank(10).ID);
		for (int floor = 11; floor <= 14; floor++)		{
			list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
		}
		list.Add(GetBossByRank(20).ID);
		return list;
	}

	/// <summary>
	/// Keeps BossEnemys' order, so the lineup is exactly the dungeon's boss list.
	/// </summary>
	public List<string> EnemyStockListForBoss() {
		List<string> list = new List<string>();
		foreach(var m in BossEnemys)
			list.Add(m.ID);
		return list;
	}

	/// <summary>
	/// Builds 15 floors with challenger bosses at floors 5, 10 and 15. Bosses come from all master
	/// enemies, not from BossEnemys. Sorting by random keys shuffles them, and equal keys keep
	/// master order because OrderBy is stable.
	/// </summary>
	public List<string> EnemyStockListForRogue() {
		List<string> list = new List<string>();
		var bl1 = Masters.GetAll<EnemyMaster>()
			.Where(m => m.IsBoss && m.Rank == 10 && m.ForChallengerBoss)
			.OrderBy(m => UnityEngine.Random.Range(0, 100))
			.ToList();

		var bl2 = Masters.GetAll<EnemyMaster>()
			.Where(m => m.IsBoss && m.Rank == 20 && m.ForChallengerBoss)
			.OrderBy(m => UnityEngine.Random.Range(0, 100))
			.ToList();

		for(int floor = 1; floor <= 4; floor++) {
			list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
		}
		// Skipping the used boss keeps floors 5 and 10 from sharing a boss. First throws unless at
		// least two rank-10 and one rank-20 challenger bosses exist.
		list.Add(bl1.First().ID);
		bl1 = bl1.Skip(1).ToList();

		for(int floor = 6; floor <= 9; floor++) {
			list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
		}
		list.Add(bl1.First().ID);
		bl1 = bl1.Skip(1).ToList();

		for(int floor = 11; floor <= 14; floor++) {
			list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
		}
		list.Add(bl2.First().ID);
		bl2 = bl2.Skip(1).ToList();
		return list;
	}

    /// <summary>
    /// Uses bosses on every third floor: rank 10 at floors 3, 6 and 9, and rank 20 at floors 12 and
    /// 15. It therefore needs three rank-10 and two rank-20 challenger bosses.
    /// </summary>
    public List<string> EnemyStockListForRanking() {
        List<string> list = new List<string>();
        
		DateTime t = UserData.GetWeekStartDate(GameData.RealTime);
		// The seed is Year*365 + Month*31 + Day of the week's start, plus a fixed offset. Every
		// day in the same week gives the same seed, and so the same boss order, provided the
		// master list order is unchanged.
		int max = t.Year * 365 + t.Month * 31 + t.Day + 465798;
		System.Random rand = new System.Random(max);
        var bl1 = Masters.GetAll<EnemyMaster>().Where(m => m.IsBoss && m.Rank == 10 && m.ForChallengerBoss).OrderBy(m => rand.Next(0, 100)).ToList();
        var bl2 = Masters.GetAll<EnemyMaster>().Where(m => m.IsBoss && m.Rank == 20 && m.ForChallengerBoss).OrderBy(m => rand.Next(0, 100)).ToList();
        for(int floor = 1; floor <= 2; floor++) {
            // Only the bosses are seeded. Regular floors are still drawn with UnityEngine.Random,
            // but only from the weekly FloorEnemys list.
            list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
        }
        list.Add(bl1.First().ID);
        bl1 = bl1.Skip(1).ToList();

        for(int floor = 4; floor <= 5; floor++) {
            list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
        }
        list.Add(bl1.First().ID);
        bl1 = bl1.Skip(1).ToList();

        for(int floor = 7; floor <= 8; floor++) {
            list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
        }
        list.Add(bl1.First().ID);
        bl1 = bl1.Skip(1).ToList();

        for(int floor = 10; floor <= 11; floor++) {
            list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
        }
        list.Add(bl2.First().ID);
        bl2 = bl2.Skip(1).ToList();

        for(int floor = 13; floor <= 14; floor++) {
            list.Add(GetEnemyByRank(GetRankByFloor(floor)).ID);
        }
        list.Add(bl2.First().ID);
        bl2 = bl2.Skip(1).ToList();

        return list;
    }

	/// <summary>
	/// The first matching flag wins: EasyOnly, Notorious, HighEnemy, Ranking, then difficulty.
	/// Normal traced: floors 1-3 give 1, floors 4, 6 and 7 give 2, floor 5 and 8-11 give 3, and 12+
	/// gives 4. At challenge difficulty, floors 1-4 give 2, floor 5 gives 4, floors 6-10 give 3,
	/// and 11+ gives 4.
	/// </summary>
	public int GetRankByFloor(int floor) {
		if(EasyOnly) { // Easy
			if(floor > 10)
				return 3;
			if(floor > 5)
				return 2;
			return 1;
		}
        if(Notorious){ // notorious
            if(floor == 5)
                return 4;
            if(floor >= 8)
                return 4;
            return 3;
        }
        if(HighEnemy) {
            if(floor >= 8)
                return 4;
            return 3;
        }
        if(Ranking){
            if(floor >= 11)
                return 4;
            if(floor >= 7)
                return 3;
            if(floor >= 4)
                return 2;
            return 1;
        }
        
		if(BattleController.DungeonDifficulty >= DIFFICULTY_CHALLENGER_LINE) { // Challenge
			if(floor == 5)
				return 4;
			if(floor > 10)
				return 4;
			if(floor > 5)
				return 3;
			return 2;
		}
		if(floor == 5) // Normal
			return 3;
		if(floor >= 12)
			return 4;
		if(floor >= 8)
			return 3;
		if(floor >= 4)
			return 2;
		return 1;
    }

    /// <summary>
    /// Draws a random enemy of the given rank. If FloorEnemys has none of that rank, it falls back
    /// to any floor enemy, and it returns null only when FloorEnemys is empty. In Rogue mode each
    /// FloorEnemys access reshuffles, so the fallback draws from a fresh list.
    /// </summary>
    public EnemyMaster GetEnemyByRank(int rank) {
        var ret = FloorEnemys.Where(m => m.Rank == rank).OrderBy(m => UnityEngine.Random.Range(0, 100)).FirstOrDefault();
        if(ret == null) {
            ret = FloorEnemys.OrderBy(m => UnityEngine.Random.Range(0, 100)).FirstOrDefault();
        }
        return ret;
    }

    public EnemyMaster GetBossByRank(int rank) {
        // These two logs index directly, so BossEnemys must hold at least two entries or an
        // ArgumentOutOfRangeException is thrown before any boss is chosen.
        Debug.Log(BossEnemys[0].ID);
        Debug.Log(BossEnemys[1].ID);
        return
            BossEnemys
                .Where(m => m.Rank == rank && m.IsBoss)
                .OrderBy(m => UnityEngine.Random.Range(0, 100))
                .FirstOrDefault();
    }

	/// <summary>
	/// Non-boss challenger enemies are shuffled with the weekly seed. Up to four per rank, 1 to 4,
	/// are then taken in rank order, so the list has at most 16 entries, grouped by rank.
	/// </summary>
	List<EnemyMaster> GetEnemyForRanking() {
        List<EnemyMaster> Sorted = new List<EnemyMaster>();
		List<EnemyMaster> tmp = Masters.GetByCond<EnemyMaster>(em => !em.IsBoss && em.ForChallengerBoss);
		int max;
		{
			DateTime t = UserData.GetWeekStartDate(GameData.RealTime);
			max = t.Year * 365 + t.Month * 31 + t.Day + 555555;
		}
		System.Random rand = new System.Random(max);
		// LINQ to Objects computes each sort key once per element, so this is a plain seeded
		// shuffle.
		tmp = tmp.OrderBy(em => rand.Next()).ToList();

		for(int rank = 1; rank <= 4; rank++)
		{
			Sorted = Sorted.Concat(tmp.Where(em => em.Rank == rank && em.ForChallengerBoss).Take(4)).ToList();
		}

		// Clearing only touches the shuffled copy made by ToList, not master data.
		tmp.Clear();
		tmp = null;
        return Sorted;
	}

	/// <summary>
	/// Same shape as GetEnemyForRanking, but unseeded, so every call gives a different set.
	/// </summary>
	List<EnemyMaster> GetEnemyForMastery() {
		List<EnemyMaster> tmp = Masters.GetByCond<EnemyMaster>(em => !em.IsBoss && em.ForChallengerBoss);
		tmp = tmp.OrderBy(em => UnityEngine.Random.Range(0, 100)).ToList(); // Shuffle
		List<EnemyMaster> Sorted = new List<EnemyMaster>();

		for(int rank = 1; rank <= 4; rank++)
		{
			Sorted = Sorted.Concat(tmp.Where(em => em.Rank == rank && em.ForChallengerBoss).Take(4)).ToList();
		}
		tmp.Clear();
		tmp = null;
        return Sorted;
	}
    
	/// <summary>
	/// Yields at most two bosses: the first rank-10 and the first rank-20 after a weekly shuffle
	/// using the same seed formula as the regular enemies.
	/// </summary>
	List<EnemyMaster> GetBossForRanking() {
		List<EnemyMaster> tmp = Masters.GetByCond<EnemyMaster>(em => em.IsBoss && em.ForChallengerBoss);
		int max;
		{
			DateTime t = UserData.GetWeekStartDate(GameData.RealTime);
			max = t.Year * 365 + t.Month * 31 + t.Day + 555555;
		}
		System.Random rand = new System.Random(max);
		tmp = tmp.OrderBy(em => rand.Next()).ToList();
		List<EnemyMaster> Sorted = new List<EnemyMaster>();
		for(int rank = 10; rank <= 20; rank += 10)
		{
			Sorted = Sorted.Concat(tmp.Where(em => em.Rank == rank).Take(1)).ToList();
		}
		tmp.Clear();
		tmp = null;
		return Sorted;
	}

	/// <summary>
	/// Unseeded twin of GetBossForRanking. Fewer than two results makes GetBossByRank's logging
	/// throw.
	/// </summary>
	List<EnemyMaster> GetBossForMastery() {
		List<EnemyMaster> tmp = Masters.GetByCond<EnemyMaster>(em => em.IsBoss && em.ForChallengerBoss);
		tmp = tmp.OrderBy(em => UnityEngine.Random.Range(0, 100)).ToList(); // Shuffle
		List<EnemyMaster> Sorted = new List<EnemyMaster>();
		for(int rank = 10; rank <= 20; rank += 10)
		{
			Sorted = Sorted.Concat(tmp.Where(em => em.Rank == rank).Take(1)).ToList();
		}
		tmp.Clear();
		tmp = null;
		return Sorted;
	}

    /// <summary>
    /// Checks EasyOnly, Ranking, ScoreByRealtime, Notorious, Rogue and challenge difficulty in that
    /// order; the first match decides the floors.
    /// </summary>
    public List<int> EliteFloorList() {
        List<int> rtn = new List<int>();
        if(EasyOnly) {
            rtn.Add(4);
            rtn.Add(9);
            rtn.Add(14);
            return rtn;
        }
        if(Ranking) {
            rtn.Add(2);
            rtn.Add(5);
            rtn.Add(10);
            rtn.Add(14);
            return rtn;
        }
        if(ScoreByRealtime){
            rtn.Add(4);
            rtn.Add(5);
            rtn.Add(9);
            rtn.Add(13);
            rtn.Add(14);
            return rtn;
        }
        if(Notorious) {
            rtn.Add(5);
            rtn.Add(6);
            rtn.Add(7);
            rtn.Add(13);
            rtn.Add(14);
            return rtn;
        }
        if(Rogue) {
            rtn.Add(3);
            rtn.Add(7);
            rtn.Add(11);
            rtn.Add(14);
            return rtn;
        }
        if(BattleController.DungeonDifficulty >= DIFFICULTY_CHALLENGER_LINE) {
            rtn.Add(4);
            rtn.Add(5);
            rtn.Add(9);
            rtn.Add(13);
            rtn.Add(14);
            return rtn;
        }
        rtn.Add(3);
        rtn.Add(5);
        rtn.Add(7);
        rtn.Add(11);
        rtn.Add(14);
        return rtn;
    }

    /// <summary>
    /// Shuffles the floors from AWAKEN_PLACED_FLOOR_MIN to one below DUNGEON_FLOOR_MAX and keeps
    /// the first one to three. Range's upper bound is exclusive, and a shorter span yields fewer
    /// floors. NoAwaken is not consulted here.
    /// </summary>
    public List<int> AwakenFloor() {
        
        var ret = new List<int>();
        for(int floor = BattleController.AWAKEN_PLACED_FLOOR_MIN; floor <= BattleController.DUNGEON_FLOOR_MAX - 1; floor++) {
            ret.Add(floor);
        }
        ret = ret.OrderBy(f => UnityEngine.Random.Range(0, 100)).ToList();
        ret = ret.Take(UnityEngine.Random.Range(1, 4)).ToList();
        return ret;
    }

   
    public List<string> PickCardPoolRandom(List<StoredCardData> DeckCards){
        List<CardMaster> TotalPool = new List<CardMaster>();
        List<CardMaster> tmp = Masters.GetByCond<CardMaster>(c =>{
                                                                        if(c == null)   return false;
                                                                        return c.DropByRandom;}
                                                             ).ToList();

        DateTime t = UserData.GetWeekStartDate(GameData.RealTime);

		// Challenge uses a weekly seed with its own offset, and Rogue uses a per-battle seed. With
		// neither flag, cards keep master order, so the same first cards per rarity are always
		// taken.
		if(Challenge)
		{
			int max = t.Year * 365 + t.Month * 31 + t.Day + 777777;
			System.Random rand = new System.Random(max);
			tmp = tmp.OrderBy(c => rand.Next()).ToList();
		}
		else if(Rogue) // Every times
		{
			// Example: floor 3, 20 total cards, battle started at 01:02:03 gives 132456 + 3 + 20 +
			// 3600 + 120 + 3 = 136202 as the base value.
			System.Random rand =
				NumberHelper
					.GetRandomSeedByUniqueDay(
						132456
						+ BattleController.Instance.BasicData.CurrentFloor
						+ BattleController.Instance.PlayerBattler.CardList.TotalCards().Count
						+ BattleController.Instance.BasicData.BattleStartTime.Hour * 3600
						+ BattleController.Instance.BasicData.BattleStartTime.Minute * 60
						+ BattleController.Instance.BasicData.BattleStartTime.Second
						, true, BattleController.Instance.BasicData.BattleStartTime.ToString());
			tmp = tmp.OrderBy(c => rand.Next()).ToList();
		}

		// Up to 15 cards per rarity 1 to 4, so at most 60 IDs.
		for(int r = 1; r <= 4; r++)
		{
			TotalPool = TotalPool.Concat(tmp.Where(cm => cm.Rarity == r)
										 .Take(15)        // Get top 15 from shuffled list.
										 ).ToList();
		}
		Debug.LogWarning("TotalPool List!");
		TotalPool.ForEach(c => Debug.LogWarning("TotalPool: " + c.ID));
		List<string> rtn = new List<string>();
		foreach(var pickedCard in TotalPool) {
			if(pickedCard != null)
				rtn.Add(pickedCard.ID);
		}

		tmp.Clear();
		tmp = null;
		TotalPool.Clear();
		TotalPool = null;

		return rtn;
	}

    /// <summary>
    /// Challenge and Rogue delegate to the random picker. Otherwise the result is the dungeon's
    /// pool plus, once any dungeon has been cleared, up to seven extra random-drop cards per
    /// rarity, followed by the deck's own cards.
    /// </summary>
    public List<string> PickCardPool(List<StoredCardData> DeckCards) {
        if(Challenge || Rogue)
        {
            return PickCardPoolRandom(DeckCards);
        }
		List<CardMaster> TotalPool = new List<CardMaster>();

		// Concatenating into a new list keeps the later Add and Clear calls from altering the
		// cached _CardPoolList.
		TotalPool = TotalPool.Concat(CardPoolList).ToList();

        if(UserData.Instance.BasicData.ClearedDungeon == null || UserData.Instance.BasicData.ClearedDungeon.Count == 0) 
        {
        } else {
            for(int r = 1; r <= 4; r++) {
                // Cards already in the pool are excluded, so the extras do not duplicate the
                // dungeon's own cards.
                TotalPool = TotalPool.Concat(Masters.GetByCond<CardMaster>(c => c.Rarity == r 
															&& c.DropByRandom 
                                                            && !TotalPool.Contains(c)
															, true) 
                                                   .Take(7))
                                                   .ToList();
            }
        }

		// Deck cards are appended without a duplicate check, and null masters are dropped when IDs
		// are collected below.
		foreach(var s in DeckCards ) {
			TotalPool.Add(s.ThisMaster());
		}

		List<string> rtn = new List<string>();

		foreach(var pickedCard in TotalPool) {
			if(pickedCard != null)
				rtn.Add(pickedCard.ID);
		}
		TotalPool.Clear();
		TotalPool = null;
		return rtn;
	}

    /// <summary>
    /// Computes round((difficulty+1)^1.6) * 100. For example, 0 gives 100, 1 gives 2^1.6 ≈ 3.03, so
    /// 300, and 3 gives 4^1.6 ≈ 9.19, so 900.
    /// </summary>
    public static double FamePrice(int difficulty) {
        return  (Mathf.Round(Mathf.Pow(difficulty + 1, 1.6f))) * 100;
    }

    /// <summary>
    /// All challenge difficulties share the WORD_DIFFICULTY_4 text, formatted with a star count of
    /// diff-3: difficulty 4 shows 1 star and 6 shows 3.
    /// </summary>
    public static string DifficultyName(int diff) {
        if(diff >= DIFFICULTY_CHALLENGER_LINE) {
            var stars = diff - DIFFICULTY_CHALLENGER_LINE + 1;
			return string.Format(LangManager.GetString("WORD_DIFFICULTY_" + DungeonMaster.DIFFICULTY_CHALLENGER_LINE), stars);
        }
        return LangManager.GetString("WORD_DIFFICULTY_" + diff.ToString());
    }

    public static DungeonMaster GetByID(string DungeonID) {
        // A null result is cached too, and the next line repeats the lookup for it on every call.
        // A null DungeonID makes the dictionary throw ArgumentNullException.
        if(!_IDStock.ContainsKey(DungeonID)) { _IDStock[DungeonID] = Masters.GetByID<DungeonMaster>(DungeonID); }
		if(ReferenceEquals(_IDStock[DungeonID], null)) { _IDStock[DungeonID] = Masters.GetByID<DungeonMaster>(DungeonID); }
        return _IDStock[DungeonID];
    }
}
