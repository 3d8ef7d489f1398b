/*
 * Scene singleton whose Open activates the log panel and fills it with the battle controller's
 * current log list.
 */
using UnityEngine;

public class BattleLogPanel: Singleton<BattleLogPanel> {
	[Header("Target")]
	public GameObject Target;
	public BattleLogs Logs;

	public static BattleLogPanel Instance {
		get {
			return mInstance;
		}

		set {
			mInstance = value;
		}
	}

	public static void Open(){
		Instance.Target.SetActive (true);
		Instance.Logs.SetData (BattleController.Instance.LogList ());
	}
}
