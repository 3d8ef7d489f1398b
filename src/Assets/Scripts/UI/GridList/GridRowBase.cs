using UnityEngine;

/// <summary>
/// One row of a GridPanelBase list.
/// </summary>
public class GridRowBase : MonoBehaviour {

	/// <summary>
	/// Called once per row by GridPanelBase.AddNewRow, before the panel's SetDataForType.
	/// </summary>
	public virtual void SetData(RowDataBase Row) {
	}
}
