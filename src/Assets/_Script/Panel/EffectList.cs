/*
 * Builds the effect grid from a list of reward entries by adding one full row prefab or one blank
 * prefab per entry, in list order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class EffectList : GridPanelBase {

	[Header("Prefabs")]
	public GameObject BlankPrefab;

	public override void SetDataForType(GridRowBase row) {
		//none
	}

	public void AddEffects(List<ListCardData> list) {
		// Clears every existing child first, so each call rebuilds the grid from scratch rather
		// than appending.
		GOHelper.RemoveAllChildren(GridList);
		foreach (var effect in list) {
			switch (effect.ThisReward) {
				case SelectionCard.REWARD_TYPE.CARD: {
						bool useRow = false;
						// A card gets a full row if it is awakened or not yet owned; an owned,
						// unawakened card gets a blank. For an unowned card, the shared entry's
						// IsNew flag is also set here, so callers see that change.
						if (effect.ThisCard.Awaken) {
							useRow = true;
						}
						if (!UserData.Instance.HasCardDict(effect.ThisCard.CardID)) {
							effect.IsNew = true;
							useRow = true;
						}
						if (useRow) {
							GOHelper.AddLoadedUI(RowPrefab, GridList.transform);
						} else {
							GOHelper.AddLoadedUI(BlankPrefab, GridList.transform);
						}
						break;
					}
				default:
					// Non-card rewards get a full row only above 10: a value of 10 gives a blank,
					// 11 gives a row.
					if (effect.RewardValue > 10) {
						GOHelper.AddLoadedUI(RowPrefab, GridList.transform);
					} else {
						GOHelper.AddLoadedUI(BlankPrefab, GridList.transform);
					}
					break;
			}
		}
	}
}
