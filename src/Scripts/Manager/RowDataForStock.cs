/// <summary>
/// One stock row that GetStock answers: its body text
/// </summary>
public class RowDataForStock {
	public string body;
}
