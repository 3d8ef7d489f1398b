/*
 * Shows the battle statement panel and has every player-side and enemy-side ailment list manager
 * load from the controller's player or enemy battler. Open is static and relies on Instance being
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleStatementPanel : Singleton<BattleStatementPanel>
{
	[Header ("Target")]
	public GameObject Target;

	public List<BattleAilmentListManager> PAilList;
	public List<BattleAilmentListManager> EAilList;

	public BattleStatementPanel ()
	{
	}

	public static BattleStatementPanel Instance {
		get { 
			return mInstance; 
		}
		set {
			mInstance = value;
		}
	}

	public static void Open ()
	{
		Instance.Target.SetActive (true);
		Instance.PAilList.ForEach (a => a.SetList (BattleController.Instance.PlayerBattler));
		Instance.EAilList.ForEach (a => a.SetList (BattleController.Instance.EnemyBattler));
	}
}
