using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list panel: one row (a prefab carrying a GridRowBase) per data item, under GridList.
/// </summary>
public class GridPanelBase : MonoBehaviour {

	[Header("Base")]
	public GameObject GridList;
	public GameObject RowPrefab;
	public List<RowDataBase> DataList = new List<RowDataBase>();

	// Replaces the rows with one per item (the list is kept as it is: DeckList passes DataList itself),
	// then takes down the loading panel that the callers open before it (the battle's deck view and pick dialog)
	public void SetData(List<RowDataBase> list) {
		DataList = list;
		GOHelper.RemoveAllChildren(GridList);
		foreach (RowDataBase data in list) {
			AddNewRow(data);
		}
		AfterSetData();
		LoadingPanel.Close();
	}

	/// <summary>
	/// prefab, or RowPrefab when null, is added under GridList and must carry a GridRowBase;
	/// without one row is null and row.SetData throws.
	/// </summary>
	public GameObject AddNewRow(RowDataBase data, GameObject prefab = null) {
		GameObject go = GOHelper.AddLoadedUI(prefab == null ? RowPrefab : prefab, GridList.transform);
		GridRowBase row = go.GetComponent<GridRowBase>();
		row.SetData(data);
		SetDataForType(row);
		return go;
	}

	// A row that shows no data (a "new" button, a spacer)
	public void AddNewBlankRow(GameObject prefab) {
		GOHelper.AddLoadedUI(prefab, GridList.transform);
	}

	/// <summary>
	/// Runs once after all rows are added, before SetData closes the loading panel.
	/// </summary>
	public virtual void AfterSetData() {
	}

	/// <summary>
	/// Runs for each row right after row.SetData, so subclasses can adjust it by row type.
	/// </summary>
	public virtual void SetDataForType(GridRowBase row) {
	}
}
