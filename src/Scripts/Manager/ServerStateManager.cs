using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// The server config: feature flags such as "Transfer" (the title's transfer button)
/// </summary>
public class ServerStateManager : MonoBehaviour {

	public static ServerStateManager instance;

	static Dictionary<string, bool> Flags = new Dictionary<string, bool>();

	void Awake() {
		instance = this;
	}

	public void Init(UnityAction<bool> onEnd) {
		AsyncManager.AddDelayedAction(0f, () => {
			Flags = GameServers.GetConfig();
			onEnd(true);
		});
	}

	public static bool GetBool(string key) {
		bool value;
		return Flags.TryGetValue(key, out value) && value;
	}
}
