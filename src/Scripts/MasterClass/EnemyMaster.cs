/*
 * Wraps one enemy master row. It exposes the row's stats, lazily parses its action and passive
 * JSON (filtering actions by difficulty), and memoizes lookups by ID in _IDStock, which Masters
 * clears on reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;

public class EnemyMaster : MasterBase {
	public const int BOSS_10F_RANK = 10;
	public const int BOSS_20F_RANK = 20;

	List<Dictionary<string, object>> _EnemyAction;
	List<Dictionary<string, object>> _Passives;

	public static Dictionary<string, EnemyMaster> _IDStock = new Dictionary<string, EnemyMaster>();
	
	/// <summary>
	/// ActionData is parsed once, and each call returns a new list of actions whose "diff" is at
	/// most Difficulty, plus one for an elite. For example, Difficulty 2 with IsElite keeps diff 0
	/// to 3. Every entry must have a "diff" value that parses as an integer.
	/// </summary>
	public List<Dictionary<string, object>> EnemyActionList(int Difficulty = 0, bool IsElite = false) {
		if(_EnemyAction == null) {
			_EnemyAction = JsonMapper.ToObject <List<Dictionary<string, object>>>(GetString("ActionData"));			
		}		

		var rank = Difficulty + (IsElite ? 1 : 0);
		return _EnemyAction.Where(ea => Int32.Parse(ea["diff"].ToString()) <= rank).ToList();
	}

	/// <summary>
	/// Returns the same cached list on every call, so changes a caller makes to it persist.
	/// </summary>
	public List<Dictionary<string, object>> PassiveList() { 
		if(_Passives == null) {
			_Passives = JsonMapper.ToObject<List<Dictionary<string, object>>>(GetString("PassiveData"));
		}
		return _Passives;
	}


	public bool IsBoss { get { return GetBool("IsBoss");}}
	public bool ForChallengerBoss { get { return GetBool("ForChallengerBoss");}}
	/// <summary>
	/// True only for a boss row whose Rank equals BOSS_20F_RANK (20).
	/// </summary>
	public bool IsLastBoss { get { return IsBoss && this.Rank == BOSS_20F_RANK; } }

	public int Rank { get { return (int)GetNumber("Rank");}}
	public double HP {get { return GetNumber("HP");} }
	public string FloatType { get { return GetString("FloatType"); } }
	public string DropCard { get { return GetString("DropCard");}}


	public static EnemyMaster GetByID(string CardID)
	{
		if (!_IDStock.ContainsKey(CardID))
			_IDStock[CardID] = Masters.GetByID<EnemyMaster>(CardID);
		
		if (_IDStock[CardID] == null)
			_IDStock[CardID] = Masters.GetByID<EnemyMaster>(CardID);
		
		return _IDStock[CardID];	

	}
}
