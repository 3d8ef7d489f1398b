/*
 * Fills the dungeon grid. SetListByUser turns the user's available dungeon IDs into enabled rows,
 * skipping repeats and every special mode, while SetOne shows a single disabled row for the
 * confirm panel; AfterSetData appends a blank row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DungeonList : GridPanelBase 
{
    [Header("Prefab")]
    public GameObject PrefabRowNotorious;
    public GameObject BlankRow;

    public void SetListByUser()
	{
		List<RowDataBase> rowDatas = new List<RowDataBase>();
		// IDs are recorded only after a row is added, so a repeated ID still yields just one row.
		List<string> dupl = new List<string>();
        foreach (string dungeon in UserData.Instance.BasicData.AvailableDungeons)
        {
            if (dupl.Contains(dungeon))
            {
                continue;
            }
            DungeonMaster d = DungeonMaster.GetByID(dungeon);
            if (d.Mastery || d.Challenge || d.Rogue || d.Notorious || d.Ranking || d.ScoreByRealtime)
            {
                continue;
            }

            DungeonRow.DungeonRowData rdata = new DungeonRow.DungeonRowData() { master = d };
            rowDatas.Add(rdata);
            dupl.Add(dungeon);
        }
        SetData(rowDatas);
    }

    public override void AfterSetData()
    {
        AddNewBlankRow(BlankRow);
    }

    public void SetOne(DungeonMaster master)
    {
        List<RowDataBase> rowDatas = new List<RowDataBase>();
        rowDatas.Add(new DungeonRow.DungeonRowData() { master = master, Enable = false });

        SetData(rowDatas);
    }
}
