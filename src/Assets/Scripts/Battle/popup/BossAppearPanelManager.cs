/*
 * Shows either the dungeon-start panel, with the dungeon's name and description filled in, or the
 * boss warning. It hides that panel after DISP_TIME and then calls onEnd(true) on the following
 * frame. Both openers share Open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ダンジョン開始の表示とボス出現の警告。表示後に閉じて呼び戻す
/// </summary>
public class BossAppearPanelManager : Singleton<BossAppearPanelManager>
{
	/// <summary>
	/// Measured with WaitForSeconds, so this is scaled game time.
	/// </summary>
	public const float DISP_TIME = 2f;

	[Header ("Target")]
	public GameObject DSTarget;
	public Text LblDungeonName;
	public Text LblDungeonDesc;
	public GameObject BossTarget;

	public void OpenDSPanel (DungeonMaster dungeon, UnityAction<bool> onEnd)
	{
		LblDungeonName.text = dungeon.DispName;
		LblDungeonDesc.text = dungeon.DispDesc;
		Open (DSTarget, onEnd);
	}

	public void OpenPanel (UnityAction<bool> onEnd)
	{
		Open (BossTarget, onEnd);
	}

	private void Open (GameObject target, UnityAction<bool> onEnd)
	{
		target.SetActive (true);
		AsyncManager.AddDelayedAction (DISP_TIME, () => {
			target.SetActive (false);
			AsyncManager.RunBoolReturn (onEnd, true);
		});
	}
}
