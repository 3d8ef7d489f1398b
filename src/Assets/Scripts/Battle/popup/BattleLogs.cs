/*
 * Grid panel for battle log rows, each holding a battler, a name and a body.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLogs : GridPanelBase {
	public class BattleLogRow: RowDataBase {
		public BattlerData battler;
		public string name;
		public string body;
	}
}
