/*
 * Wraps one row of dungeon-state master data: its Effects field, a JSON array of comma-separated
 * strings, is parsed into field lists and rendered as localized text. EffectDetail gives the
 * effect sentences plus a colored glossary of each named status, and EffectEasyDesc gives the
 * sentences alone, one per line. The static pickers choose among rows flagged UseChallenge or
 * UseMastery. GetByID memoizes lookups in _IDStock, which Masters clears on reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;

public class DungeonStateMaster : MasterBase {
	List<List<string>> _EffectList;
	public static Dictionary<string, DungeonStateMaster> _IDStock = new Dictionary<string, DungeonStateMaster>();

	public string Effects { get { return GetString("Effects"); } }
	public bool UseChallenge { get { return GetBool("UseChallenge");}}
	public bool UseMastery { get { return GetBool("UseMastery");}}

	
	/// <summary>
	/// Parsed once and cached. Effects must be a JSON array of strings, and each non-empty entry is
	/// split on commas. For example, "passive,self,Poison,3" becomes the fields type, target,
	/// statement key and value; an "ailment" entry carries a fifth field, the turn count.
	/// </summary>
	public List<List<string>> EffectList { 
		get {
			if(_EffectList == null) { 
				_EffectList = new List<List<string>>(); 
				var tostrList = JsonMapper.ToObject<List<string>>(Effects);
				foreach(var str in tostrList) {
					if(!string.IsNullOrEmpty(str)) {
						_EffectList.Add(str.Split(',').ToList());	
					}
				}
			}
			return _EffectList;
		}
	}

	/// <summary>
	/// The generator is built from the current week's start date as text and a per-method number,
	/// and its Next(0, Count) result indexes the UseChallenge rows in Order. If no row has
	/// UseChallenge, the list is empty and indexing it throws.
	/// </summary>
	public static DungeonStateMaster RandomForRanking(){
		var enablelist = Masters.GetAll<DungeonStateMaster>().Where(m => m.UseChallenge).ToList();
		var ramdom = NumberHelper.GetRandomSeedByUniqueDay(999999, true, UserData.GetWeekStartDate(GameData.RealTime).ToString());
		var no = ramdom.Next(0, enablelist.Count);
		return enablelist[no];
	}

	public static DungeonStateMaster RandomForNewRanking(){
		var enablelist = Masters.GetAll<DungeonStateMaster>().Where(m => m.UseChallenge).ToList();
		var ramdom = NumberHelper.GetRandomSeedByUniqueDay(555555, true, UserData.GetWeekStartDate(GameData.RealTime).ToString());
		var no = ramdom.Next(0, enablelist.Count);
		return enablelist[no];
	}

	public static DungeonStateMaster RandomForMastery(){
		var enablelist = Masters.GetAll<DungeonStateMaster>().Where(m => m.UseMastery).ToList();
		var ramdom = NumberHelper.GetRandomSeedByUniqueDay(666666, true, UserData.GetWeekStartDate(GameData.RealTime).ToString());
		var no = ramdom.Next(0, enablelist.Count);
		return enablelist[no];
	}

	/// <summary>
	/// Unlike the weekly pickers, this uses UnityEngine.Random.Range, whose int upper bound is
	/// exclusive, so each call may return a different UseChallenge row.
	/// </summary>
	public static DungeonStateMaster CompletelyRandom(){
		var enablelist = Masters.GetAll<DungeonStateMaster>().Where(m => m.UseChallenge).ToList();
		var no = UnityEngine.Random.Range(0, enablelist.Count);
		return enablelist[no];
	}

	string _EffectDetail = string.Empty;

	/// <summary>
	/// Built on first read and cached. Each "passive" or "ailment" effect becomes a localized
	/// sentence: target "self" uses WORD_SELF and anything else uses WORD_OPPO. These are followed
	/// by a newline and one "&lt;color=#FF0&gt;Name&lt;/color&gt;: Desc" line per distinct status
	/// key. Every entry needs four fields, an integer value and a matching StatementMaster row, or
	/// else First, Parse or the DispName access throws.
	/// </summary>
	public string EffectDetail { 
		get {
			if(string.IsNullOrEmpty(_EffectDetail)) {

				var ailments = new List<string>();
				_EffectDetail = string.Empty;
				foreach(var effect in EffectList) {
					var type = effect.First();
					var target = effect.Skip(1).First();
					var ailment = effect.Skip(2).First();
					var sValue = effect.Skip(3).First();
					var iValue = Int32.Parse(sValue);
					var statement = Masters.GetOneByCond<StatementMaster>(r => r.KeyString == ailment);
					switch(type) {
					case "passive":
						_EffectDetail += string.Format(LangManager.GetString("WORD_MAP_EFFECT_PASSIVE"), 
							target == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"),
							sValue, statement.DispName) + " ";

						// Each key is collected once, so a status named by two effects gets only
						// one glossary line.
						if(!ailments.Contains(ailment)) { ailments.Add(ailment); }
						break;
					case "ailment":
						var sTurn = effect.Skip(4).First();
						_EffectDetail += string.Format(LangManager.GetString("WORD_MAP_EFFECT_AILMENT"),
							target == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"),
							sValue, statement.DispName, sTurn) + " ";

						if(!ailments.Contains(ailment)) { ailments.Add(ailment); }
						break;
					}
				}
				_EffectDetail += "\n";
				foreach(var ailment in ailments) {
					var statement = Masters.GetOneByCond<StatementMaster>(r => r.KeyString == ailment);
					_EffectDetail += string.Format("<color=#FF0>{0}</color>: {1}\n", statement.DispName, statement.DispDesc);
				}
			}
			// Trailing newlines are removed, so with no glossary lines the text ends with the last
			// sentence's trailing space.
			_EffectDetail = _EffectDetail.TrimEnd('\n');
			return _EffectDetail;
		}
	}

	
	string _EffectEasyDesc = string.Empty;

	/// <summary>
	/// Uses the same sentences as EffectDetail, one per line and without the status glossary. Since
	/// caching is keyed on an empty string, an empty result is rebuilt on every read.
	/// </summary>
	public string EffectEasyDesc { 
		get {
			if(string.IsNullOrEmpty(_EffectEasyDesc)) {
				_EffectEasyDesc = string.Empty;
				foreach(var effect in EffectList) {
					var type = effect.First();
					var target = effect.Skip(1).First();
					var ailment = effect.Skip(2).First();
					var sValue = effect.Skip(3).First();
					var iValue = Int32.Parse(sValue);
					var statement = Masters.GetOneByCond<StatementMaster>(r => r.KeyString == ailment);
					switch(type) {
					case "passive":
						_EffectEasyDesc += string.Format(LangManager.GetString("WORD_MAP_EFFECT_PASSIVE"), 
							target == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"),
							sValue, statement.DispName) + "\n";

						break;
					case "ailment":
						var sTurn = effect.Skip(4).First();
						_EffectEasyDesc += string.Format(LangManager.GetString("WORD_MAP_EFFECT_AILMENT"),
							target == "self" ? LangManager.GetString("WORD_SELF") : LangManager.GetString("WORD_OPPO"),
							sValue, statement.DispName, sTurn) + "\n";

						break;
					}
				}
				_EffectEasyDesc = _EffectEasyDesc.TrimEnd('\n');
			}
			
			return _EffectEasyDesc;
		}
	}

	/// <summary>
	/// Caches the result per ID. An entry cached as null is queried again on each later call rather
	/// than being returned as cached.
	/// </summary>
	public static DungeonStateMaster GetByID(string CardID)
	{
		if (!_IDStock.ContainsKey(CardID))
			_IDStock[CardID] = Masters.GetByID<DungeonStateMaster>(CardID);
		
		if (_IDStock[CardID] == null)
			_IDStock[CardID] = Masters.GetByID<DungeonStateMaster>(CardID);
		
		return _IDStock[CardID];	

	}
}
