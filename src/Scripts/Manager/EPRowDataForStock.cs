/// <summary>
/// One key asked for in a GetStock request
/// </summary>
public class EPRowDataForStock {
	public string key;

	public static EPRowDataForStock NewInstance(string key) {
		return new EPRowDataForStock { key = key };
	}
}
