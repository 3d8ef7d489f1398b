using UnityEngine;

/// <summary>
/// Lets the back key (Escape) press the button it sits on: GameData presses the newest active one.
/// Target and Action are what the button's click calls (Target.SendMessage(Action)).
/// </summary>
public class BackButtonApplyHandler : MonoBehaviour {

	public GameObject Target;
	public string Action;

	void OnEnable() {
		GameData.Instance.AddBackButton(this);
	}

	void OnDisable() {
		GameData.Instance.RemoveBackButton(this);
	}

	public void PressBackHandler() {
		Target.SendMessage(Action);
	}
}
