/*
 * Buttons on the ranking difficulty row. One opens the regulation view. The other shows a loading
 * panel and then additively loads the ranking scene, pointing its list at the weekly ranking for
 * challenge dungeons or at this dungeon's own ranking otherwise.
 */
using UnityEngine;
using System.Collections;

public class DifficultyRankingRow : MonoBehaviour {

	public void OnClickRegulation(){

		DungeonPrepareManager.Instance.OpenRankingRegulation();

	}
	public void OnClickRanking(){
		
		LoadingPanel.Open( string.Empty );
		StartCoroutine(OpenRanking());

	}
	IEnumerator OpenRanking(){
		
		// Reads the dungeon from the first DifficultyList found in the scene. If it has none,
		// nothing is loaded.
		DungeonMaster dm = GameObject.FindObjectOfType<DifficultyList>().ThisDungeon;
		if(  dm != null ){
			if( dm.Challenge ){
				AsyncOperation ope = Application.LoadLevelAdditiveAsync("menu-town-ranking");
				yield return ope;
				// Waits a further 0.1 seconds after the scene finishes loading before looking up
				// its RankingListManager.
				yield return new WaitForSeconds(0.1f);
				
				GameObject.FindObjectOfType<RankingListManager> ().ResetList ((int)RankingList.ListCategory.WEEK);
			}
			else{
				AsyncOperation ope = Application.LoadLevelAdditiveAsync("menu-town-ranking");
				yield return ope;
				yield return new WaitForSeconds(0.1f);
				
				// SelectedKey is set before ResetList so the dungeon category list is built for
				// this dungeon's ID.
				GameObject.FindObjectOfType<RankingListManager> ().SelectedKey = dm.ID;
				GameObject.FindObjectOfType<RankingListManager> ().ResetList ((int)RankingList.ListCategory.DUNGEON);
			}
		}
	}
}
