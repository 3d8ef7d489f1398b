using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Client of the user server (Parse): login, config, gifts, purchased currency, rankings, analytics and backup.
/// The server answers a frame later, as over the network.
/// </summary>
public class ParseUserManager : Singleton<ParseUserManager> {

	public const string PREFIX_RANKING_REACH = "Reach";
	public const string PREFIX_RANKING_MASTERY = "Mastery-";
	public const string PREFIX_RANKING_NOTORIOUS = "Notorious-";
	const int RANKING_BOARD_SIZE = 100;
	const double CURRENT_RANK_CACHE_MINUTES = 10;

	// Public half of the key with which the server signs the purchased currency: the client can check it, not make it.
	const string PURCHASE_PUBLIC_KEY = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAECgG52nYPAlfi9DoamzFylBRpbDXlsS1gXlgmu0rKI5jRN5kkuqwDZCq6HpLSTknhgWSrsWknRIk5XK048LRoCQ==";

	public static string RecentError = string.Empty;

	/// <summary>
	/// One row of a ranking board (GetRanking)
	/// </summary>
	public class RankingData : RankingRow.RankingRowData {
		public string name;
		public double score;
	}

	static string UserID {
		get { return UserData.Instance.BasicData.LoginID; }
	}

	static void Reply(UnityAction answer) {
		AsyncManager.AddDelayedAction(0f, answer);
	}

	public void Login(UnityAction<bool> onEnd) {
		Reply(() => onEnd(GameServers.Login(UserID)));
	}

	public void Register(UnityAction<bool> onEnd) {
		Reply(() => onEnd(GameServers.Register(UserID, UserData.Instance.BasicData.UserName)));
	}

	public void GainConfig(UnityAction<bool> onEnd) {
		ServerStateManager.instance.Init(onEnd);
	}

	// The player's profile (the name that the ranking boards show)
	public void PostAnalyticsData() {
		string id = UserID;
		string name = UserData.Instance.BasicData.UserName;
		Reply(() => GameServers.SetName(id, name));
	}

	public static void SendAnalytics(string key, Dictionary<string, string> data) {
		Reply(() => GameServers.CountAnalytics(key));
	}

	// Gifts waiting on the server join the stocked mails
	public static void GetUserMailList(UnityAction<bool> onEnd) {
		Reply(() => {
			foreach (GameServers.Mail mail in GameServers.TakeMails(UserID)) {
				UserData.Instance.BasicData.StockedMails.Add(new StoredMailData {
					title = mail.title, body = mail.body, Gold = mail.Gold, Gem = mail.Gem, Fame = mail.Fame, Soul = mail.Soul,
					Card = string.IsNullOrEmpty(mail.CardID) ? null : StoredCardData.NewInstance(mail.CardID),
				});
			}
			UserData.Instance.SaveBasic();
			onEnd(true);
		});
	}

	// value < 0: server error; key: the server's signature of the value for this user
	public static void GetPurchasedCurrency(UnityAction<double, string> onEnd) {
		Reply(() => {
			string key;
			double value = GameServers.GetPurchasedCurrency(UserID, out key);
			onEnd(value, key);
		});
	}

	public static bool CheckCryptedPurchasedCurrency(double value, string key) {
		try {
			using (ECDsa ecdsa = ECDsa.Create()) {
				int read;
				ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(PURCHASE_PUBLIC_KEY), out read);
				byte[] signed = Encoding.UTF8.GetBytes(value.ToString(CultureInfo.InvariantCulture) + ":" + UserID);
				return ecdsa.VerifyData(signed, Convert.FromBase64String(key), HashAlgorithmName.SHA256);
			}
		} catch (Exception) {
			return false;
		}
	}

	// Gems bought outside the game (PC): the server's value, once it is checked
	public static void ReceivePurchasedCurrency(UnityAction<bool> onEnd) {
		GetPurchasedCurrency((value, key) => {
			if (value >= 0 && CheckCryptedPurchasedCurrency(value, key)) {
				UserData.Instance.BasicData.PurchasedGem = value;
				UserData.Instance.SaveBasic();
				onEnd(true);
			} else {
				RecentError = LangManager.GetString(value < 0 ? "TEXT_ERROR_FAILED_PURCHASED" : "TEXT_ERROR_INVALID_PURCHASED");
				onEnd(false);
			}
		});
	}

	public static string GetDateString(DateTime time) {
		return time.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
	}

	// The key under which BattleController posts the scores of a RankingList.ListCategory
	static string RankingKey(RankingList.ListCategory category, string selectedKey) {
		string week = GetDateString(UserData.GetWeekStartDate(GameData.RealTime));
		switch (category) {
		case RankingList.ListCategory.WEEK:
			return week;
		case RankingList.ListCategory.MASTERY:
			return PREFIX_RANKING_MASTERY + week;
		case RankingList.ListCategory.NOTORIOUS:
			return PREFIX_RANKING_NOTORIOUS + week;
		case RankingList.ListCategory.DUNGEON:
			return PREFIX_RANKING_REACH + "-" + selectedKey;
		case RankingList.ListCategory.NEW_RANKING:
			return PREFIX_RANKING_REACH + "-" + week;
		}
		return PREFIX_RANKING_REACH;
	}

	// The server keeps each player's best score per key
	public static void SendRankingScore(string key, double score, string dungeonId, int difficulty, double playedTime, List<string> cardIds) {
		string id = UserID;
		Reply(() => GameServers.PostRankingScore(key, id, score));
	}

	// The player's ranks (0 = no score yet) for the town, fetched again after a while
	public static void GetCurrentRank(UnityAction<bool> onEnd) {
		Reply(() => {
			GameData data = GameData.Instance;
			data.BestRanking = GameServers.GetRank(RankingKey(RankingList.ListCategory.BEST, null), UserID);
			data.WeeklyRanking = GameServers.GetRank(RankingKey(RankingList.ListCategory.WEEK, null), UserID);
			data.NewRanking = GameServers.GetRank(RankingKey(RankingList.ListCategory.NEW_RANKING, null), UserID);
			data.MasteryRanking = GameServers.GetRank(RankingKey(RankingList.ListCategory.MASTERY, null), UserID);
			data.NotoriousRanking = GameServers.GetRank(RankingKey(RankingList.ListCategory.NOTORIOUS, null), UserID);
			data.NextGetCurrentRankTime = GameData.RealTime.AddMinutes(CURRENT_RANK_CACHE_MINUTES);
			onEnd(true);
		});
	}

	/// <summary>
	/// A ranking board for RankingList.ResetList(Category, SelectedKey): the best scores as RankingData rows, equal scores sharing a rank
	/// </summary>
	public static void GetRanking(int category, string selectedKey, UnityAction<List<RowDataBase>> onEnd) {
		string key = RankingKey((RankingList.ListCategory)category, selectedKey);
		Reply(() => {
			List<RowDataBase> rows = new List<RowDataBase>();
			RankingData last = null;
			foreach (KeyValuePair<string, double> entry in GameServers.GetBoard(key, RANKING_BOARD_SIZE)) {
				int rank = (last != null && last.score == entry.Value) ? last.rank : rows.Count + 1;
				last = new RankingData { rank = rank, name = entry.Key, score = entry.Value };
				rows.Add(last);
			}
			onEnd(rows);
		});
	}

	// The cards barred from the weekly ranking (ScoreByRealtime) of the week of the time
	public static void SetRankingRestrictCards(DateTime time, UnityAction<bool> onEnd) {
		string key = GetDateString(UserData.GetWeekStartDate(time));
		Reply(() => {
			UserData.Instance.BasicData.RankingRestrictCards = GameServers.GetRestrictCards(key);
			onEnd(true);
		});
	}

	// The cards barred from the new ranking (Ranking) of the week of the time
	public static void SetNewRankingRestrictCards(DateTime time, UnityAction<bool> onEnd) {
		string key = PREFIX_RANKING_REACH + "-" + GetDateString(UserData.GetWeekStartDate(time));
		Reply(() => {
			UserData.Instance.BasicData.NewRankingRestrictCards = GameServers.GetRestrictCards(key);
			onEnd(true);
		});
	}

	/// <summary>
	/// Uploads the save to the stock server under the player's LoginID, the code shown on the title and config screens,
	/// as the {"Basic","Card","Deck"} body that TransportManager.SendTransferCode restores. auto: a backup the game makes by itself.
	/// </summary>
	public static void SendBackupDataCode(UnityAction<bool> onEnd, bool auto) {
		GameServers.Row row = new GameServers.Row {
			key = UserID,
			body = LitJson.JsonMapper.ToJson(new Dictionary<string, string> {
				{ "Basic", LitJson.JsonMapper.ToJson(UserData.Instance.BasicData) },
				{ "Card", LitJson.JsonMapper.ToJson(UserData.Instance.CardData) },
				{ "Deck", LitJson.JsonMapper.ToJson(UserData.Instance.DeckData) },
			}),
		};
		Reply(() => {
			GameServers.PutRow(GameServerHelper.StockTable, row);
			if (onEnd != null) {
				onEnd(true);
			}
		});
	}
}
