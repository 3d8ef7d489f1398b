using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// Runs callbacks later, on a hidden object that lives across scenes.
/// </summary>
public class AsyncManager : MonoBehaviour {

	static AsyncManager mInstance;

	static AsyncManager Instance {
		get {
			if (mInstance == null) {
				GameObject go = new GameObject("AsyncManager");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<AsyncManager>();
			}
			return mInstance;
		}
	}

	// action after delay seconds of game time
	public static void AddDelayedAction(float delay, UnityAction action) {
		Instance.StartCoroutine(Delayed(delay, action));
	}

	static IEnumerator Delayed(float delay, UnityAction action) {
		yield return new WaitForSeconds(delay);
		action();
	}

	// action(result) on the next frame; a null action is skipped
	public static void RunBoolReturn(UnityAction<bool> action, bool result) {
		if (action != null) {
			Instance.StartCoroutine(NextFrame(action, result));
		}
	}

	static IEnumerator NextFrame(UnityAction<bool> action, bool result) {
		yield return null;
		action(result);
	}
}
