/// <summary>
/// One stock row that GetStock answers: its key and its body text
/// </summary>
public class RowDataForStock {
	public string key;
	public string body;
}
