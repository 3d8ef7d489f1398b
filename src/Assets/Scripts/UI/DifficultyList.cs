/*
 * Fills a grid with difficulty rows whose range depends on the dungeon's flags, appends a purchase
 * row for the next difficulty in normal dungeons, and can alternatively list notorious dungeons or
 * a single disabled difficulty.
 */
using UnityEngine;
using System.Collections.Generic;

public class DifficultyList : GridPanelBase {
	[Header("Add Prefab")]
	public GameObject AddDiffRow;
	public GameObject BlankRow;
	public GameObject DungeonRow;
	public GameObject ChallengeInfoRow1;
	public GameObject ChallengeInfoRow2;

	[Header("Data")]
	public DungeonMaster ThisDungeon;
	public bool OneOnly = false;

	public void SetListByDungeon( DungeonMaster master ){
		ThisDungeon = master;

		List<RowDataBase> datalist = new List<RowDataBase>();
		Debug.Log("UserData.Instance.BasicData.MaxDifficulty = " + UserData.Instance.BasicData.MaxDifficulty);
		// Only one branch applies, in this order. EasyOnly gives just 0. Realtime or Mastery gives
		// only DIFFICULTY_CHALLENGER_LINE. Ranking gives 4, 6, 8, 10 and 12. NoLowDiff counts from
		// the challenger line up to MaxDifficulty and is empty if the maximum is lower. Otherwise
		// the range is 0 to MaxDifficulty inclusive, so a maximum of 3 gives 4 rows.
		if( ThisDungeon.EasyOnly ){
			datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = 0 } );
		}
		else if( ThisDungeon.ScoreByRealtime || ThisDungeon.Mastery){
			datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = DungeonMaster.DIFFICULTY_CHALLENGER_LINE } );
		}
		else if( ThisDungeon.Ranking ){
			for( int i = 4 ; i <= 12 ; i+=2 ){
				datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = i } );
			}
		}
		else if( ThisDungeon.NoLowDiff ){
			for( int i = DungeonMaster.DIFFICULTY_CHALLENGER_LINE ; i <= UserData.Instance.BasicData.MaxDifficulty ; i++ ){
				datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = i } );
			}
		}
		else{
			int len = UserData.Instance.BasicData.MaxDifficulty;
			for( int i = 0 ; i <= len ; i++ ){
				datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = i } );
			}
		}
		SetData ( datalist );

	}

	public void SetListNotorious(){

		ThisDungeon = null;
		List<RowDataBase> datalist = new List<RowDataBase>();
		// Clears the grid and adds a DungeonRow for each dungeon master flagged Notorious, then a
		// blank row.
		GOHelper.RemoveAllChildren(GridList);
		foreach( var master in Masters.GetByCond<DungeonMaster>( d => d.Notorious )){
			RowDataBase g = new DungeonRow.DungeonRowData(){ master = master, Enable = true};
			datalist.Add(g);

			AddNewRow( g , DungeonRow );
		}

		AddNewBlankRow(BlankRow);
	}
	
	public override void AfterSetData(){

		// The purchase row for MaxDifficulty + 1 appears only in ordinary dungeons without
		// OneOnly. It relies on ThisDungeon being set.
		if ( ! OneOnly && ! ThisDungeon.EasyOnly && ! ThisDungeon.Ranking && ! ThisDungeon.ScoreByRealtime && ! ThisDungeon.Mastery ) {
			AddNewRow ( new DifficultyRow.DifficultyRowData () { 
				difficulty = UserData.Instance.BasicData.MaxDifficulty + 1, ForPurchase = true
			}, AddDiffRow );
		}

	}
	public void SetOne(int i){
		List<RowDataBase> datalist = new List<RowDataBase>();
		// Shows a single difficulty with Enable set to false.
		datalist.Add( new DifficultyRow.DifficultyRowData(){ difficulty = i, Enable = false } );
		SetData ( datalist );

	}

}
