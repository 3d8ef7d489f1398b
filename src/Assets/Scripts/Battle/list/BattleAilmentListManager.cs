/*
 * Keeps a grid of AilmentIcon rows in step with a battler's ailments. In ViewAll mode SetList
 * rebuilds the whole grid from temporary ailments plus passives. Otherwise ReloadList filters,
 * sorts and caps the total list, reuses icons whose Key still appears, destroys the rest, adds new
 * rows and reorders siblings to match the sort. It also adds or removes one list-button row, an
 * AilmentIcon with no Ailment, whose presence AddedListBtn records.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleAilmentListManager : GridPanelBase {
	/// <summary>
	/// These are the compact-view caps: 7 rows for the player and 4 for an enemy.
	/// </summary>
	public const int SIMPLE_LIST_COUNT_MAX = 7;
	public const int SIMPLE_LIST_COUNT_MAX_ENEMY = 4;
	public bool ViewAll;
	public bool ForBad;
	public bool FullTotal;
	public GameObject OpenListPrefab;
	public bool AddedListBtn;

	public void SetList(BattlerData battler){
		List<RowDataBase> updates = new List<RowDataBase> ();
		if (ViewAll) {


			// This sorts the battler's own list in place; passives are appended after it,
			// unsorted.
			SortBattlerAilmentData (battler.AilmentList.TempAilments);

			foreach (BattlerAilmentData ailment in battler.AilmentList.TempAilments) {
				updates.Add (new AilmentRowData () { Ailment = ailment });
			}
			foreach (BattlerAilmentData passive in battler.AilmentList.Passives) {
				updates.Add (new AilmentRowData () { Ailment = passive });
			}
			SetData (updates);
		} else if (FullTotal) {
			ReloadList (battler, true);
		} else {
			ReloadList (battler, false);
		}
	}

	private void SortBattlerAilmentData(List<BattlerAilmentData> targets){
		// Turn 0 goes last, Turn 1 goes first among the rest, then higher Stacked comes first,
		// then higher Turn; with equal Stacked, turns 0, 3, 1, 2 sort to 1, 3, 2, 0.
		targets.Sort ((a, b) => {
			if(a.Turn == 0 || b.Turn == 0){
				if (a.Turn != b.Turn) {
					return a.Turn == 0 ? 1 : -1;
				}
			}

			if(a.Turn == 1 || b.Turn == 1){
				if (a.Turn != b.Turn) {
					return a.Turn == 1 ? -1 : 1;
				}
			}
					
			if (a.Stacked != b.Stacked) {
				return (int)(b.Stacked - a.Stacked);
			}

			if (a.Turn != b.Turn) {
				return (int)(b.Turn - a.Turn);
			}

			return 0;
		});
	}

	private void SortAilmentIconList(List<AilmentIcon> targets){
		targets.Sort ((a, b) => {

			// Same order as the data sort, but the Ailment-less button row goes last and a final
			// Key comparison gives otherwise tied icons a fixed order.
			if (a.Ailment == null || b.Ailment == null) {
				return a.Ailment == null ? 1 : -1;
			}

			if(a.Ailment.Turn == 0 || b.Ailment.Turn == 0){
				if (a.Ailment.Turn != b.Ailment.Turn) {
					return a.Ailment.Turn == 0 ? 1 : -1;
				}
			}

			if(a.Ailment.Turn == 1 || b.Ailment.Turn == 1){
				if (a.Ailment.Turn != b.Ailment.Turn) {
					return a.Ailment.Turn == 1 ? -1 : 1;
				}
			}

			if (a.Ailment.Stacked != b.Ailment.Stacked) {
				return (int)(b.Ailment.Stacked - a.Ailment.Stacked);
			}

			if (a.Ailment.Turn != b.Ailment.Turn) {
				return (int)(b.Ailment.Turn - a.Ailment.Turn);
			}

			if(a.Ailment.Key != b.Ailment.Key){
				return string.Compare(a.Ailment.Key, b.Ailment.Key);
			}

			return 0;
		});
	}

	private void ReloadList(BattlerData battler, bool ViewFull = false){
		List<string> excludeKeys = new List<string> ();
		int maxCount = battler.IsEnemy ? SIMPLE_LIST_COUNT_MAX_ENEMY : SIMPLE_LIST_COUNT_MAX;
		List<BattlerAilmentData> correctList = battler.AilmentList.TotalList
				.Where (a => {
						// Only the compact view filters: with ForBad it keeps bad-status ailments,
						// without it only the others. FullTotal keeps everything.
						if(!ViewAll && !FullTotal){
							return (ForBad && a.ThisMaster().BadStatus) || (!ForBad && !a.ThisMaster().BadStatus);
						}
						return true;
					})
				.ToList ();
		SortBattlerAilmentData (correctList);
		// Measured before truncation, so it reflects the hidden entries; the full view shows all
		// of them and needs no button.
		bool MoreThanDisp = correctList.Count > maxCount;
		if (!ViewFull) {
			correctList = correctList.Take (maxCount).ToList ();
		} else {
			MoreThanDisp = false;
		}

		// Icons are matched by Key. A match gets the new data and its Key is recorded so no
		// duplicate row is added; an icon with an Ailment but no match is destroyed. The button
		// row has no Ailment and is left alone here.
		foreach (AilmentIcon child in GetComponentsInChildren<AilmentIcon>()) {
			if (child.Ailment != null) {
				bool listed = false;
				foreach (BattlerAilmentData correct in correctList) {
					if (child.Ailment.Key == correct.Key) {
						child.ReloadData (correct);
						listed = true;
						excludeKeys.Add (correct.Key);
						break;
					}
				}
				if (!listed) {
					Destroy (child.gameObject);
				}
				continue;
			}
		}

		foreach (BattlerAilmentData correct in correctList) {
			if (!excludeKeys.Contains (correct.Key)) {
				AddNewRow (new AilmentRowData () { Ailment = correct }, RowPrefab);
			}
		}
			

		List<AilmentIcon> children = GetComponentsInChildren<AilmentIcon> ().ToList ();
		if (children.Count >= 2) {
			List<AilmentIcon> ChildrenBefore = children.ToList ();
			SortAilmentIconList (children);
			// Moving each icon to last sibling in sorted order rebuilds the hierarchy order; this
			// is skipped when the order already matches.
			if (!children.SequenceEqual (ChildrenBefore)) {
				children.ForEach (c => c.transform.SetAsLastSibling ());
			}
		}


		// At most one button row exists: it is added when entries are hidden and removed once none
		// are.
		if(MoreThanDisp && !AddedListBtn){
			Debug.LogWarning ("Put");
			AddedListBtn = true;
			AddNewBlankRow (OpenListPrefab);
		}else if(!MoreThanDisp && AddedListBtn){
			Debug.LogWarning ("Del");
			AddedListBtn = false;
			foreach (AilmentIcon child in GetComponentsInChildren<AilmentIcon>()) {
				if (child.Ailment == null) {
					Destroy (child.gameObject);
					break;
				}
				continue;
			}
		}

		// Keeps the button row after every icon, including rows added in this pass.
		if (AddedListBtn) {
			foreach (AilmentIcon child in GetComponentsInChildren<AilmentIcon>()) {
				if (child.Ailment == null) {
					Debug.LogWarning ("Rep");
					child.transform.SetAsLastSibling ();
					break;
				}
				continue;
			}
		}
			

		// Deactivating and reactivating the grid object makes its components run OnDisable and
		// OnEnable again after the changes.
		GridList.SetActive (false);
		GridList.SetActive (true);
		correctList.Clear ();
		correctList = null;
	}

	/// <summary>
	/// Left empty, so rows get no per-type setup here.
	/// </summary>
	public override void SetDataForType(GridRowBase row){
		
	}

}
