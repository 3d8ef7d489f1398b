using UnityEngine;

/// <summary>
/// Baseクラス・リストの要素に使われるもの
/// </summary>
public class RowDataBase {
	/// <summary>
	/// Empty base so list rows with any payload share one type.
	/// </summary>
	public RowDataBase() {
	}
}
