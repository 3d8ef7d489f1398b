// Stand-in for the game's servers (the Parse user server, the server-time page date2.php, the stock and score server, the server config):
// one in-process server that keeps its data in servers.json under Application.persistentDataPath and computes every answer from it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

public static class GameServers
{
	// The server's own key (ECDSA P-256, PKCS#8) that signs each user's purchased currency; the client holds only its public half.
	const string SIGN_KEY = "MIGHAgEAMBMGByqGSM49AgEGCCqGSM49AwEHBG0wawIBAQQgAq0PWsCBMJXeRs6fUTlMetH1IhCaAzIdbxPEQbHX7muhRANCAAQKAbnadg8CV+L0OhqbMXKUFGlsNeWxLWBeWCa7SsojmNE3mSS6rANkKroektJOSeGBZKuxaSdEiTlcrTjwtGgJ";

	public class User
	{
		public string Name;
	}

	public class Mail
	{
		public string title;
		public string body;
		public double Gold;
		public double Gem;
		public double Fame;
		public double Soul;
		public string CardID;
	}

	public class Score
	{
		public string User;
		public double Value;
	}

	// A row of the stock and score server: a stock row is a key and a body; a score row adds the user, the score and a data text.
	public class Row
	{
		public string key;
		public string user;
		public double score;
		public string data;
		public string body;
	}

	public class Store
	{
		public Dictionary<string, User> Users = new Dictionary<string, User>();
		public Dictionary<string, List<Mail>> Mails = new Dictionary<string, List<Mail>>();
		public Dictionary<string, List<Score>> Rankings = new Dictionary<string, List<Score>>();
		public Dictionary<string, List<string>> RestrictCards = new Dictionary<string, List<string>>();
		public Dictionary<string, List<Row>> Tables = new Dictionary<string, List<Row>>();
		public Dictionary<string, bool> Config = new Dictionary<string, bool> { { "Transfer", true } };
		public Dictionary<string, int> Analytics = new Dictionary<string, int>();
	}

	static string FilePath {
		get { return Path.Combine(Application.persistentDataPath, "servers.json"); }
	}

	static Store Load()
	{
		return File.Exists(FilePath) ? JsonMapper.ToObject<Store>(File.ReadAllText(FilePath)) : new Store();
	}

	// Runs a request that only reads the stored data: the file is left as it is.
	static T Read<T>(Func<Store, T> request)
	{
		return request(Load());
	}

	// Runs one request against the stored data and keeps what it changed.
	static T Use<T>(Func<Store, T> request)
	{
		Store store = Load();
		T answer = request(store);
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonMapper.ToJson(store));
		return answer;
	}

	// While set, the server-time page is down (its requests end in an error); only tests set it.
	public static bool TimePageDown;

	// Answers an http(s) request that WWW makes; false = no answer (the request ends in an error, as with no network).
	public static bool TryAnswer(string url, string postData, out string text)
	{
		text = null;
		Uri uri;
		if (TimePageDown || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host != "apps.studio.example" || uri.AbsolutePath != "/date2.php") return false;
		// [year, month, day, hour, minute, second] of the clock, as strings
		text = JsonMapper.ToJson(DateTime.Now.ToString("yyyy,M,d,H,m,s", CultureInfo.InvariantCulture).Split(','));
		return true;
	}

	// User server

	public static bool Register(string id, string name)
	{
		return Use(s => {
			if (string.IsNullOrEmpty(id) || s.Users.ContainsKey(id)) return false;
			s.Users[id] = new User { Name = name };
			return true;
		});
	}

	public static bool Login(string id)
	{
		return Read(s => id != null && s.Users.ContainsKey(id));
	}

	public static bool SetName(string id, string name)
	{
		return Use(s => {
			User user;
			if (id == null || !s.Users.TryGetValue(id, out user)) return false;
			user.Name = name;
			return true;
		});
	}

	public static Dictionary<string, bool> GetConfig()
	{
		return Read(s => s.Config);
	}

	// Hands over the user's mails once: they leave the server.
	public static List<Mail> TakeMails(string id)
	{
		return Use(s => {
			List<Mail> mails;
			if (id == null || !s.Mails.TryGetValue(id, out mails)) return new List<Mail>();
			s.Mails.Remove(id);
			return mails;
		});
	}

	public static void AddMail(string id, Mail mail)
	{
		Use(s => {
			if (!s.Mails.ContainsKey(id)) s.Mails[id] = new List<Mail>();
			s.Mails[id].Add(mail);
			return true;
		});
	}

	// Purchases are kept in memory only, never in servers.json: every run answers unpaid (0) unless a test's call sets one.
	static readonly Dictionary<string, double> Purchases = new Dictionary<string, double>();

	// While set, the purchase answers carry this value in place of the one the server signed (an answer altered on the way); only tests set it.
	public static double? AlteredPurchase;

	// The user's purchased currency and the server's signature over "value:id"; -1 for an unknown user.
	public static double GetPurchasedCurrency(string id, out string key)
	{
		key = null;
		if (!Login(id)) return -1;
		double purchased = Purchases.GetValueOrDefault(id);
		using (ECDsa ecdsa = ECDsa.Create()) {
			int read;
			ecdsa.ImportPkcs8PrivateKey(Convert.FromBase64String(SIGN_KEY), out read);
			key = Convert.ToBase64String(ecdsa.SignData(Encoding.UTF8.GetBytes(purchased.ToString(CultureInfo.InvariantCulture) + ":" + id), HashAlgorithmName.SHA256));
		}
		return AlteredPurchase ?? purchased;
	}

	// A purchase made outside the game; only tests call it.
	public static void SetPurchasedCurrency(string id, double value)
	{
		Purchases[id] = value;
	}

	public static void CountAnalytics(string key)
	{
		Use(s => {
			s.Analytics[key] = s.Analytics.GetValueOrDefault(key) + 1;
			return true;
		});
	}

	// Rankings: each user's best score per ranking key.

	public static void PostRankingScore(string key, string id, double score)
	{
		Use(s => {
			if (!s.Rankings.ContainsKey(key)) s.Rankings[key] = new List<Score>();
			Score mine = s.Rankings[key].Find(r => r.User == id);
			if (mine == null) s.Rankings[key].Add(new Score { User = id, Value = score });
			else mine.Value = Math.Max(mine.Value, score);
			return true;
		});
	}

	// 1 for the best score; 0 when the user has no score under the key.
	public static int GetRank(string key, string id)
	{
		return Read(s => {
			List<Score> scores = s.Rankings.GetValueOrDefault(key) ?? new List<Score>();
			Score mine = scores.Find(r => r.User == id);
			return mine == null ? 0 : 1 + scores.Count(r => r.Value > mine.Value);
		});
	}

	// The best `count` scores under the key, best first, as (user name, score).
	public static List<KeyValuePair<string, double>> GetBoard(string key, int count)
	{
		return Read(s => (s.Rankings.GetValueOrDefault(key) ?? new List<Score>())
			.OrderByDescending(r => r.Value).Take(count)
			.Select(r => new KeyValuePair<string, double>(s.Users.ContainsKey(r.User) ? s.Users[r.User].Name : string.Empty, r.Value)).ToList());
	}

	// The cards barred from the ranking under the key; none unless the server holds a list.
	public static List<string> GetRestrictCards(string key)
	{
		return Read(s => s.RestrictCards.GetValueOrDefault(key) ?? new List<string>());
	}

	// Stock and score server: a row put under a key that a table already has replaces it.

	public static void PutRow(string table, Row row)
	{
		Use(s => {
			if (!s.Tables.ContainsKey(table)) s.Tables[table] = new List<Row>();
			s.Tables[table].RemoveAll(r => r.key == row.key);
			s.Tables[table].Add(row);
			return true;
		});
	}

	public static List<Row> GetRows(string table, string key)
	{
		return Read(s => (s.Tables.GetValueOrDefault(table) ?? new List<Row>()).FindAll(r => r.key == key));
	}
}
