/*
 * Shows gold, gems and fame with "N0" group separators, and TotalBonusPoint unformatted as souls.
 * Each header refreshes when enabled. ReloadData refreshes every header that FindObjectsOfType
 * finds, which covers active ones only.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The town header: the player's gold, gems, fame and souls.
/// </summary>
public class MainHeaderManager : MonoBehaviour {

	[Header("Targets")]
	public Text LblGold;
	public Text LblGem;
	public Text LblFame;
	public Text LblSoul;

	void OnEnable() {
		SetData();
	}

	public static void ReloadData() {
		foreach (MainHeaderManager header in FindObjectsOfType<MainHeaderManager>()) {
			header.SetData();
		}
	}

	void SetData() {
		LblGold.text = UserData.Instance.CurrentGold.ToString("N0");
		LblGem.text = UserData.Instance.CurrentGem.ToString("N0");
		LblFame.text = UserData.Instance.CurrentFame.ToString("N0");
		LblSoul.text = UserData.Instance.TotalBonusPoint.ToString();
	}
}
