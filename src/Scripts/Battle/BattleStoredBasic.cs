/*
 * Holds a dungeon battle in progress as plain public fields: floor, turn and timing counters,
 * enemy and floor lists, both battlers' stored data and running statistics totals. The fields are
 * only set and read elsewhere, and the static StoredPlace gives this record's fixed name.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 進行中のバトル（ダンジョン）のセーブデータ
/// </summary>
public class BattleStoredBasic : StoredData {
	public string DungeonID;
	public string DungeonStateID;
	public int Difficulty;
	public string BattleSaveKey;
	public DateTime BattleStartTime;
	public int CurrentFloor;
	public int DrawableNext;
	public double PlayedTime;
	public double WaitTimeSum;
	public double UsedEndingTurn;
	public int ThisBattleTurn;
	public int TotalTurn;
	public int EliteBonus;
	public List<string> EnemyList;
	public List<int> EliteFloorList;
	public List<int> AwakenFloorList;
	public List<string> PickPoolList;
	public List<string> UniqueDropCards;
	public BattlerStoredData PlayerBattlerData;
	public BattlerStoredData EnemyBattlerData;

	//statistics
	public double TotalDamage;
	public double TotalDealtDamage;
	public double TotalGuard;
	public double TotalShield;
	public double TotalHeal;
	public double TotalHealPP;
	public double TotalUsedPP;
	public int TotalPlayed;
	public int TotalShuffled;

	/// <summary>
	/// Static, so the name is available without an instance; it matches the class name.
	/// </summary>
	public static string StoredPlace(){
		return "BattleStoredBasic";
	}
}
