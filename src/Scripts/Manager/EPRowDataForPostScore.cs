/// <summary>
/// One row of a PostScore request; a row with the key of an existing one replaces it
/// </summary>
public class EPRowDataForPostScore {
	public string key;
	public string user;
	public double score;
	public string data;
	public string text;

	public static EPRowDataForPostScore NewInstance(string key, string user, double score, string data, string text) {
		return new EPRowDataForPostScore { key = key, user = user, score = score, data = data, text = text };
	}
}
