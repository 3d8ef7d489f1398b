/*
 * Holds the player's basic save record: account and settings, currencies, card and dungeon
 * progress, scores, town state and stocked gift mail. ParseUserManager works on it through
 * UserData.Instance.BasicData. SendBackupDataCode serializes it with LitJson as the "Basic" part
 * of the backup. The server callbacks change single fields here and then call SaveBasic where they
 * keep the change. Most lists start empty, so a fresh record can be read without null checks. The
 * two ranking restriction lists are the exception.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザのセーブデータ(基本): 設定、通貨、進行、スコア、メール
/// </summary>
public class UserStoredBasic : StoredData {
	// Account and settings
	public string LoginID;
	/// <summary>
	/// Register sends this name when the player has not set one.
	/// </summary>
	public string UserName = "No Name";
	public string DeviceLang;
	public int PlayerQuality = 1;
	public int BGMVolume = 80;
	public int SEVolume = 80;
	public bool BattlePreplay;
	public bool AutoEffectSkip;
	public bool SkipPopEffect;
	public bool SendAnalytics;
	public bool TransferStarted;
	public bool BackupRecovering;
	public DateTime NextBackupAllowed;
	public Dictionary<string, int> FreeFlags = new Dictionary<string, int>();

	// Currencies
	public double Gold;
	public double Gem;
	/// <summary>
	/// ReceivePurchasedCurrency overwrites this with the server's verified total rather than adding
	/// to it.
	/// </summary>
	public double PurchasedGem;
	public double UsedPurchasedGem;
	public double Fame;
	public int ArousalStone;
	public int CraftStar;
	public int StockSoul;
	public DateTime BonusDate;

	// Cards
	public int CardPossMax = 100;
	public bool NeedSortCards;
	public List<string> DictCards = new List<string>();
	public List<string> CraftList = new List<string>();
	public List<StoredCardData> CurrentDeckCards = new List<StoredCardData>();
	/// <summary>
	/// Has no initializer, so it is null until SetRankingRestrictCards stores the server's list for
	/// the week.
	/// </summary>
	public List<string> RankingRestrictCards;
	/// <summary>
	/// Stays null until SetNewRankingRestrictCards fills it from the "Reach-" key of the week.
	/// </summary>
	public List<string> NewRankingRestrictCards;

	// Dungeons and battle
	public List<string> AvailableDungeons = new List<string>();
	public List<string> ClearedDungeon = new List<string>();
	public List<string> ClearedDungeonDiffs = new List<string>();
	public List<string> DictEnemies = new List<string>();
	public int ClearedDifficulty = -1;
	public int MaxDifficulty;
	public string RecentDungeon;
	public int RecentDiff;
	public bool RecentSet;
	public bool InBattle;
	public string BattleSaveKey;
	public bool InExpedition;
	public int ExpeditionLevel;
	public DateTime ExpeditionEndTime;

	// Scores and the week
	public DateTime LastDay;
	public DateTime WeekStart;
	public double BestScore;
	public double WeeklyBestScore;
	public double NewRankingBestScore;
	public double MasteryBestScore;
	public double MasteryScoreSum;
	public double NotoriousBestScore;
	public bool NotoriousCleared;
	public int RankingPlayed;
	public int NewRankingPlayed;
	public int MasteryPlayed;
	public int MasterLeagueRank;
	public int MasterLeagueRating;

	// Town
	public bool CanGainDailyPack;
	public List<string> QuestList = new List<string>();
	public List<string> ClearedQuests = new List<string>();
	public int NewQuest;
	public int NewFriendRequest;
	/// <summary>
	/// GetUserMailList appends each mail the server hands over, so the list grows until something
	/// removes the entries.
	/// </summary>
	public List<StoredMailData> StockedMails = new List<StoredMailData>();
	public int AvatarX;
	public int AvatarY;
	public int SharedBonusCount;
	public int MovieBonusCount;
	public bool Reviewed;
	public bool OnceBargain;
}
