/*
 * Keeps a battler's ailments as two stored lists, temporary ones and passives, while Is, Has and
 * LastTurn read the derived TotalList. Every change ends with ResetCalcedList, so queries follow
 * adds, removals and turn decay. Summed and merged values are capped at AILMENT_VALUE_MAX. The
 * bad- and good-state clear and remove methods also have the parent's parameter view redraw its
 * ailment list.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using LitJson;

public partial class BattlerAilmentList : MonoBehaviour
{
	public static int AILMENT_VALUE_MAX = 9999;
	public BattlerData Parent;

	//sotred datas
	public List<BattlerAilmentData> TempAilments = new List<BattlerAilmentData> ();
	public List<BattlerAilmentData> Passives = new List<BattlerAilmentData> ();

	//caluced datas
	public List<BattlerAilmentData> TotalList = new List<BattlerAilmentData> ();

	public void LoadData (BattlerStoredData battler)
	{
		// Assigns the stored lists by reference, so in-place changes such as Add and Sort reach
		// the battler's stored data, while methods that assign a new filtered list do not.
		TempAilments = battler.TempAilments;
		Passives = battler.Passives;
	}

	public bool Is (string key)
	{
		return Has (key) > 0;
	}

	/// <summary>
	/// Sums values over all entries with this key, so stacks of 3 and 4 give 7. The sum is capped
	/// at 9999. An absent key gives 0, which makes Is false.
	/// </summary>
	public double Has (string key)
	{
		double count = 0;
		foreach (var ail in TotalList.Where(ail=>ail.Key==key)) {
			count += ail.Value;
		}
		if (count > AILMENT_VALUE_MAX) {
			count = AILMENT_VALUE_MAX;
		}
		return count;
	}

	public double HasPassive (string key)
	{
		double count = 0;
		foreach (var ail in Passives.Where(ail=>ail.Key==key)) {
			count += ail.Value;
		}
		if (count > AILMENT_VALUE_MAX) {
			count = AILMENT_VALUE_MAX;
		}
		return count;
	}

	public double LastTurn (string key)
	{
		double trn = 0;
		foreach (var ail in TotalList.Where(ail=>ail.Key==key)) {
			if (ail.Turn > trn) {
				trn = ail.Turn;
			}
		}
		Debug.Log (key + " lastturn " + trn);
		if (trn > AILMENT_VALUE_MAX) {
			trn = AILMENT_VALUE_MAX;
		}

		return trn;

	}

	/// <summary>
	/// Merges only when both key and turn match, adding values up to the cap. The same key with
	/// another turn becomes a separate entry.
	/// </summary>
	public void AddTemp (BattlerAilmentData data)
	{
		var ret = TempAilments.Where(a=>a.Key==data.Key && a.Turn==data.Turn).FirstOrDefault();
		if (ret != null) {
			ret.Value += data.Value;
			if (ret.Value > AILMENT_VALUE_MAX) {
				ret.Value = AILMENT_VALUE_MAX;
			}
		} else {
			TempAilments.Add (data);
		}
		ResetCalcedList ();
	}

	/// <summary>
	/// This form appends without merging or capping.
	/// </summary>
	public void AddTemp (List<BattlerAilmentData> data)
	{
		foreach (var d in data) {
			TempAilments.Add (d);
		}
		ResetCalcedList ();
	}

	/// <summary>
	/// Orders by master Order, then by key ordinally. Within one key, positive turns come first in
	/// ascending order, then turns of 0 or less, so turns 3, 1, 0 sort as 1, 3, 0.
	/// </summary>
	public void SortTemp () {
		TempAilments.Sort ((a, b) => {
			if (a.Key != b.Key) {
				if (a.ThisMaster().Order != b.ThisMaster().Order) {
					return (a.ThisMaster().Order < b.ThisMaster().Order) ? -1 : 1;
				}
				return (string.CompareOrdinal(a.Key, b.Key) < 0) ? -1 : 1;
			}
			if (a.Turn > 0 && b.Turn <= 0) {
				return -1;
			}
			if (b.Turn > 0 && a.Turn <= 0) {
				return 1;
			}
			if (a.Turn < b.Turn) {
				return -1;
			} else if (a.Turn > b.Turn) {
				return 1;
			} else {
				return 0;
			}
		});
	}

	public void AddPassive (BattlerAilmentData data)
	{
		Passives.Add (data);
		ResetCalcedList ();
	}

	public void AddPassive (List<BattlerAilmentData> data)
	{
		foreach (var d in data) {
			Passives.Add (d);
		}
		ResetCalcedList ();
	}

	public BattlerAilmentData ExistKeyPassive (string key)
	{
		return Passives.Where (a => a.Key == key).FirstOrDefault ();
	}

	public void ClearBadState ()
	{
		TempAilments = TempAilments.Where (a => !a.ThisMaster ().BadStatus).ToList ();
		ResetCalcedList ();
		Parent.ThisParamCon.SetAilmentList (Parent);
	}

	public BattlerAilmentData RemoveOneBadState ()
	{
		// Picks the bad status with the most turns left, then drops every entry sharing its key,
		// not just that one. Returns null when none exists.
		var target = TempAilments.Where (a => a.ThisMaster ().BadStatus).OrderByDescending (a => a.Turn).FirstOrDefault ();
		if (!ReferenceEquals (target, null)) {
			TempAilments = TempAilments.Where (a => a.Key != target.Key).ToList ();
		}
		ResetCalcedList ();
		Parent.ThisParamCon.SetAilmentList (Parent);
		return target;
	}

	public void ClearGoodState ()
	{
		TempAilments = TempAilments.Where (a => a.ThisMaster ().BadStatus).ToList ();
		ResetCalcedList ();
		Parent.ThisParamCon.SetAilmentList (Parent);
	}

	public BattlerAilmentData RemoveOneGoodState ()
	{
		var target = TempAilments.Where (a => !a.ThisMaster ().BadStatus).OrderByDescending (a => a.Turn).FirstOrDefault ();
		if (!ReferenceEquals (target, null)) {
			TempAilments = TempAilments.Where (a => a.Key != target.Key).ToList ();
		}
		ResetCalcedList ();
		Parent.ThisParamCon.SetAilmentList (Parent);
		return target;
	}

	public void ClearAllState ()
	{
		TempAilments.Clear ();
		ResetCalcedList ();
	}

	/// <summary>
	/// Spends value across entries of this key that still have value and turns, shortest turns
	/// first, and returns what was not absorbed. For example, 5 against entries of 2 and 4 leaves
	/// them at 0 and 1 and returns 0. The sort also reorders TempAilments for later readers.
	/// </summary>
	public double ReduceTempValue (string key, double value)
	{
		double remain = value;
		double reduceValue = 0;
		TempAilments.Sort ((a, b) => (int)(a.Turn - b.Turn));
		foreach (var ail in TempAilments) {
			if (ail.Key == key && ail.Value > 0 && ail.Turn > 0) {
				reduceValue = Mathf.Min ((float)remain, (float)ail.Value);
				ail.Value -= reduceValue;
				remain -= reduceValue;
			}
		}
		ResetCalcedList ();
		return remain;
	}

	/// <summary>
	/// Advances each temporary ailment by t turns; passives are left unchanged.
	/// </summary>
	public void PastTurn (int t = 1)
	{
		foreach (var ail in TempAilments) {
			ail.PastTurn (t);
		}
		ResetCalcedList ();
	}

}
