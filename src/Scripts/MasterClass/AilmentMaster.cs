/// <summary>
/// 状態のマスタは StatementMaster。ここには特別な状態キーだけを置く
/// </summary>
public static class AilmentMaster {
	//damage x2 (BattlerData.GetNDamage / GetFDamage)
	public const string SPECIAL_DOUBLE = StatementMaster.KEY_FULLTHROTTLE;
}
