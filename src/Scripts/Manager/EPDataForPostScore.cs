using System.Collections.Generic;

/// <summary>
/// A PostScore request: the rows to post or put, by table
/// </summary>
public class EPDataForPostScore {
	public Dictionary<string, List<EPRowDataForPostScore>> PostPuts = new Dictionary<string, List<EPRowDataForPostScore>>();

	public void AddPostPut(string table, EPRowDataForPostScore row) {
		if (!PostPuts.ContainsKey(table)) {
			PostPuts[table] = new List<EPRowDataForPostScore>();
		}
		PostPuts[table].Add(row);
	}
}
