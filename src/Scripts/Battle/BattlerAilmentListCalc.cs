/*
 * Rebuilds the per-key ailment totals; only temporary entries are pruned first, passives always
 * stay in.
 */
using System.Linq;

public partial class BattlerAilmentList
{
	/// <summary>
	/// 期限切れ・使い切った一時状態を消し、キーごとの合計を TotalList に作り直す
	/// </summary>
	public void ResetCalcedList ()
	{
		TempAilments.RemoveAll (a => a.Turn <= 0 || a.Value <= 0);
		// For example, Value 2/Turn 3 plus Value 1/Turn 5 under one key gives Value 3, Turn 5,
		// Stacked 2.
		TotalList = TempAilments.Concat (Passives).GroupBy (a => a.Key).Select (g => new BattlerAilmentData {
			Key = g.Key,
			Value = g.Sum (a => a.Value),
			Turn = g.Max (a => a.Turn),
			Stacked = g.Count ()
		}).ToList ();
	}
}
