using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Client of the stock and score server ("GameServer"). The server answers a frame later, as over the network.
/// </summary>
public static class GameServerHelper {

	public static string StockTable;

	// The in-process server needs neither the address nor the key; the table is where backups are kept.
	public static void SetEndPoint(string url, string key, string table) {
		StockTable = table;
	}

	public static void BeginSession(UnityAction<bool> onEnd) {
		AsyncManager.AddDelayedAction(0f, () => onEnd(true));
	}

	// Every row put under the asked keys, by table
	public static void GetStock(EPDataForGetStock data, UnityAction<bool, Dictionary<string, List<RowDataForStock>>> onEnd) {
		AsyncManager.AddDelayedAction(0f, () => {
			Dictionary<string, List<RowDataForStock>> result = new Dictionary<string, List<RowDataForStock>>();
			foreach (KeyValuePair<string, List<EPRowDataForStock>> get in data.Gets) {
				result[get.Key] = new List<RowDataForStock>();
				foreach (EPRowDataForStock row in get.Value) {
					foreach (GameServers.Row found in GameServers.GetRows(get.Key, row.key)) {
						result[get.Key].Add(new RowDataForStock { body = found.body });
					}
				}
			}
			onEnd(true, result);
		});
	}

	public static void PostScore(EPDataForPostScore data, UnityAction<bool> onEnd) {
		AsyncManager.AddDelayedAction(0f, () => {
			foreach (KeyValuePair<string, List<EPRowDataForPostScore>> put in data.PostPuts) {
				foreach (EPRowDataForPostScore row in put.Value) {
					GameServers.PutRow(put.Key, new GameServers.Row { key = row.key, user = row.user, score = row.score, data = row.data, body = row.text });
				}
			}
			onEnd(true);
		});
	}
}
