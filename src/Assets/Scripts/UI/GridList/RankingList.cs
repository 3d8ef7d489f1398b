/*
 * Reloads ranking rows by opening the loading panel and requesting the category's ranking, with
 * SetData as the result callback.
 */
using UnityEngine;

public class RankingList : GridPanelBase {

    public enum ListCategory {
        BEST,
        WEEK,
		MASTERY,
		NOTORIOUS,
		DUNGEON,
		NEW_RANKING,
	}

    public void ResetList(int Category, string SelectedKey = "") {
        LoadingPanel.Open(string.Empty);
        ParseUserManager.GetRanking(Category, SelectedKey, SetData);
	}
}
