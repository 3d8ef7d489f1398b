/*
 * List row payload carrying one battler ailment for the ailment list.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ailmentの一覧表示用のクラス
/// </summary>
public class AilmentRowData : RowDataBase {
	public BattlerAilmentData Ailment;

	public AilmentRowData() {
		
	}
}
