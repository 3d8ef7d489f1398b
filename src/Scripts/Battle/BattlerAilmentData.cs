/// <summary>
/// 状態（異常）ひとつ分。Turn が 0 ならパッシブ（永続）
/// </summary>
public class BattlerAilmentData {
	public string Key;
	public double Value;
	/// <summary>
	/// Turn 0 or below marks a passive; temporary entries at that value are dropped on the next
	/// ResetCalcedList.
	/// </summary>
	public double Turn;
	//TotalList: number of entries summed up in this one
	public double Stacked;

	public static BattlerAilmentData NewInstance(string key, double turn, double value){
		return new BattlerAilmentData { Key = key, Turn = turn, Value = value };
	}

	public StatementMaster ThisMaster(){
		return StatementMaster.GetByKey(Key);
	}

	/// <summary>
	/// Not clamped, so Turn can fall below zero.
	/// </summary>
	public void PastTurn(int t){
		Turn -= t;
	}

	public string StrTurn(){
		return Turn > 0 ? Turn.ToString() : string.Empty;
	}
}
