using System.Collections.Generic;

/// <summary>
/// A GetStock request: the keys asked for, by table
/// </summary>
public class EPDataForGetStock {
	public Dictionary<string, List<EPRowDataForStock>> Gets = new Dictionary<string, List<EPRowDataForStock>>();

	public void AddGet(string table, EPRowDataForStock row) {
		if (!Gets.ContainsKey(table)) {
			Gets[table] = new List<EPRowDataForStock>();
		}
		Gets[table].Add(row);
	}
}
