/*
 * Fills a battle-log row with the entry text. When a battler is attached, the name is prefixed in
 * cyan for allies or magenta for enemies.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogRow : GridRowBase {

	public Text LblBody;

	public override void SetData(RowDataBase Row) {
		var Data = Row as BattleLogs.BattleLogRow;
		LblBody.text = Data.body;
		if (Data.battler != null) {
			if (!Data.battler.IsEnemy) {
				LblBody.text = string.Format("<color=#0FF>{0}</color> ", Data.name) + LblBody.text;
			} else {
				LblBody.text = string.Format("<color=#F0F>{0}</color> ", Data.name) + LblBody.text;
			}
		}
	}
}
