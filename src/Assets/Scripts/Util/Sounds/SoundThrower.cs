using UnityEngine;

/// <summary>
/// Plays the sound effect named key.
/// </summary>
public class SoundThrower : MonoBehaviour {

	public string key;

	/// <summary>
	/// Parameterless, so it can be bound to a UnityEvent such as a button's OnClick.
	/// </summary>
	public void DoAction() {
		AudioManager.PlaySE(key);
	}
}
