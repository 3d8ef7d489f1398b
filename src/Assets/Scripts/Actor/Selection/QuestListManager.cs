/*
 * On each enable, fills the grid with one row per quest ID in the user's list, then clears and
 * saves the new-quest count if set.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class QuestListManager : GridPanelBase
{
	void OnEnable()
	{
		var dt = new List<RowDataBase>();
		foreach (var QuestId in UserData.Instance.BasicData.QuestList)
		{
			dt.Add(new QuestRow.QuestRowData() { master = QuestMaster.GetByID(QuestId) });
		}
		SetData(dt);
		if (UserData.Instance.BasicData.NewQuest > 0)
		{
			UserData.Instance.BasicData.NewQuest = 0;
			UserData.Instance.SaveBasic();
		}
	}
}
