/*
 * Scene singleton that turns the interactable flag of every button in Targets on or off together.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleButtonEnableManager: Singleton<BattleButtonEnableManager> {
	public Button[] Targets;

	public static BattleButtonEnableManager Instance {
		get {
			return mInstance;
		}

		set {
			mInstance = value;
		}
	}

	public void SetEnable(bool value){
		foreach (Button one in Targets) {
			one.interactable = value;
		}
	}
}
