/*
 * Loads the BEST ranking when enabled and reloads rankings by tab index.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingListManager : MonoBehaviour {

	public RankingList list;

	public Button[] BtnTabs;

	public string SelectedKey;

	void OnEnable() {
		ResetList((int)RankingList.ListCategory.BEST);
	}

	public void ResetList(int Category) {
		list.ResetList(Category, SelectedKey);

		for (var i = 0; i < BtnTabs.Length; i ++) {
			Button b = BtnTabs[i];
			// Tab index equals category value, so category 1 (WEEK) makes only BtnTabs[1]
			// non-interactable.
			b.interactable = !(Category == i);
		}
	}
}
