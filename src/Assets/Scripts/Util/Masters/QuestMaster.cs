/*
 * Master-data record for a quest. Typed properties read columns from the base record, while the
 * add and clear conditions are JSON arrays of comma-separated strings whose first field names the
 * condition. IsAdding and Cleared test a reported event, given as a key and a value, against those
 * lists. GetByID serves records through a shared static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class QuestMaster : MasterBase
{
#region static
	public enum QUEST_TYPE
	{
		MAIN,
		DAILY,
	}

	public const string COND_INIT = "Init";		//チュートリアル
	
	public const string COND_APPEAR = "Appear";	//GetItem.Dungeon-lv-roguea01
	public const string COND_CLEAR = "Clear";	//ClearDungeon,LevelId,Diff
	public const string COND_CLEAR_DIFF = "ClearDiff";	//ClearDifficulty,Diff

	public const string COND_CHALLENGE = "Challenge";	//Challenge,Battle.FirstCnt

	public const string COND_OPENGEMPACK = "OpenGemPack";	//OpenGemPack,GemCnt	//有料石獲得総数。

	public const string COND_CRAFT = "Craft";
	public const string COND_ADDDECK = "AddDeck";
	public const string COND_CHANGENAME = "ChangeName";

	public const string COND_GAINAROUSAL = "GainArousal";
	public const string COND_ADDAROUSAL = "AddArousal";

	public const string COND_DAMAGE = "Damage";	//一度に与えるダメージ
	public const string COND_TOTALSEC = "TotalSec";	//クリアタイム
	public const string COND_THINKSEC = "ThinkSec";	//思考時間
	public const string COND_TOTALTURN = "TotalTurn";	//クリアターン数

	/// <summary>
	/// Shared cache filled by GetByID and keyed by quest ID.
	/// </summary>
	public static Dictionary<string, QuestMaster> _IDStock = new Dictionary<string, QuestMaster>();
#endregion
	private List<string> _AddCondList;
	private List<string> _ClearCondList;

	//	ID, QuestType, RewardGold, RewardGem, RewardFame, RewardSoul, Pri, AddCond, ClearCond, Message

	public QUEST_TYPE QuestType { get { return GetString("QuestType") == "Daily" ? QUEST_TYPE.DAILY : QUEST_TYPE.MAIN; } }
	public double RewardGold { get { return GetNumber("RewardGold"); } }
	public double RewardGem { get { return GetNumber("RewardGem"); } }
	public double RewardFame { get { return GetNumber("RewardFame"); } }
	public double RewardSoul { get { return GetNumber("RewardSoul"); } }
	public double Pri { get { return GetNumber("Pri"); } }

	public string AddCond { get { return GetString("AddCond"); } }
	public string ClearCond { get { return GetString("ClearCond"); } }
	/// <summary>
	/// Parsed from the AddCond JSON array on first access and kept for this instance; ClearCondList
	/// below works the same way.
	/// </summary>
	public List<string> AddCondList { get { if (ReferenceEquals(_AddCondList, null)) _AddCondList = JsonMapper.ToObject<List<string>>(AddCond); return _AddCondList; } }
	public List<string> ClearCondList { get { if (ReferenceEquals(_ClearCondList, null)) _ClearCondList = JsonMapper.ToObject<List<string>>(ClearCond); return _ClearCondList; } }

	/// <summary>
	/// Returns true at the first entry whose first field equals key and whose condition holds;
	/// unmatched keys never match. Init, Craft, AddDeck, ChangeName, GainArousal and AddArousal
	/// match on key alone; Appear and Clear compare the last field to value as text; ClearDiff
	/// needs equal integers. Numeric keys need integer strings, as int.Parse is used.
	/// </summary>
	public bool IsAdding(string key, string value)
	{
		foreach(var Cond in AddCondList)
		{
			var List = Cond.Split(',').ToList();
			if (key == List.FirstOrDefault())
			{
				switch (List.FirstOrDefault())
				{
					case COND_INIT:
					case COND_CRAFT:
					case COND_ADDDECK:
					case COND_CHANGENAME:
					case COND_GAINAROUSAL:
					case COND_ADDAROUSAL:
						return true;
					case COND_APPEAR: if (List.LastOrDefault() == value) return true; break;
					case COND_CLEAR: if (List.LastOrDefault() == value) return true; break;
					case COND_CLEAR_DIFF: if (int.Parse(List.LastOrDefault()) == int.Parse(value)) return true; break;
					case COND_CHALLENGE:
					case COND_DAMAGE:
						// Threshold test: Damage,500 matches 500 and 620 but not 499.
						if (int.Parse(List.LastOrDefault()) <= int.Parse(value)) return true; break;
					case COND_OPENGEMPACK:
						if (int.Parse(List.LastOrDefault()) <= int.Parse(value)) return true; break;
					case COND_TOTALSEC:
					case COND_THINKSEC:
					case COND_TOTALTURN:
						// Strictly below: TotalSec,120 matches 95 but not 120.
						if (int.Parse(List.LastOrDefault()) > int.Parse(value)) return true; break;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Same rules as IsAdding, applied to ClearCondList.
	/// </summary>
	public bool Cleared(string key, string value)
	{
		foreach(var Cond in ClearCondList)
		{
			var List = Cond.Split(',').ToList();
			if (key == List.FirstOrDefault())
			{
				switch (List.FirstOrDefault())
				{
					case COND_INIT:
					case COND_CRAFT:
					case COND_ADDDECK:
					case COND_CHANGENAME:
					case COND_GAINAROUSAL:
					case COND_ADDAROUSAL:
						return true;
					case COND_APPEAR: if (List.LastOrDefault() == value) return true; break;
					case COND_CLEAR: if (List.LastOrDefault() == value) return true; break;
					case COND_CLEAR_DIFF: if (int.Parse(List.LastOrDefault()) == int.Parse(value)) return true; break;
					case COND_CHALLENGE:
					case COND_DAMAGE:
						if (int.Parse(List.LastOrDefault()) <= int.Parse(value)) return true; break;
					case COND_OPENGEMPACK:
						if (int.Parse(List.LastOrDefault()) <= int.Parse(value)) return true; break;
					case COND_TOTALSEC:
					case COND_THINKSEC:
					case COND_TOTALTURN:
						if (int.Parse(List.LastOrDefault()) > int.Parse(value)) return true; break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// An ID that resolved to null is looked up again on every call, so only found quests are
	/// effectively cached.
	/// </summary>
	public static QuestMaster GetByID(string CardID)
	{
		if (!_IDStock.ContainsKey(CardID))
			_IDStock[CardID] = Masters.GetByID<QuestMaster>(CardID);
		if (ReferenceEquals(_IDStock[CardID], null))
			_IDStock[CardID] = Masters.GetByID<QuestMaster>(CardID);
		return _IDStock[CardID];
	}
}
