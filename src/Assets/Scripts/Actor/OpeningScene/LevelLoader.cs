using UnityEngine;

/// <summary>
/// Loads the scene LevelName, in place of the current ones or added to them.
/// </summary>
public class LevelLoader : MonoBehaviour {

	public string LevelName;
	public bool Additive;

	public void DoAction() {
		if (Additive) {
			Application.LoadLevelAdditiveAsync(LevelName);
		} else {
			Application.LoadLevelAsync(LevelName);
		}
	}
}
