using UnityEngine;

/// <summary>
/// The game's one-of-a-kind managers and panels: Instance is the live one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	static T instance;

	// Subclasses that have an Awake of their own never reach the one below (GameData sets itself,
	// BattleController does not), so a missing instance is looked up in the scene.
	// Whoever is set survives the non-additive scene loads of ControllerInit.
	protected static T mInstance {
		get {
			if (instance == null) {
				mInstance = FindObjectOfType<T>();
			}
			return instance;
		}
		set {
			instance = value;
			if (value != null) {
				Transform root = value.transform;
				while (root.parent != null) {
					root = root.parent;
				}
				DontDestroyOnLoad(root.gameObject);
			}
		}
	}

	public static T Instance {
		get { return mInstance; }
	}

	void Awake() {
		mInstance = this as T;
	}
}
