/*
 * A plain serializable record of one battler's state. The field initializers give empty card and
 * ailment lists and a DamageRate of 1, so a new instance needs no further setup.
 */
using System.Collections.Generic;

/// <summary>
/// バトラー（プレイヤー・敵）ひとり分のセーブデータ
/// </summary>
public class BattlerStoredData : StoredData {
	public double HP;
	public double MaxHP;
	public double PP;
	public double MaxPP;
	public string EnemyID;
	public bool IsElite;
	public double DamageRate = 1;
	public List<StoredCardData> PileCards = new List<StoredCardData>();
	public List<StoredCardData> HandCards = new List<StoredCardData>();
	public List<StoredCardData> DisCards = new List<StoredCardData>();
	public List<BattlerAilmentData> TempAilments = new List<BattlerAilmentData>();
	public List<BattlerAilmentData> Passives = new List<BattlerAilmentData>();
}
