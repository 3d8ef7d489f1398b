using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public class GOHelper {

	// A live copy of prefab under parent (a prefab kept inactive in a scene gives an active copy)
	public static GameObject AddLoadedUI(GameObject prefab, Transform parent) {
		GameObject go = Object.Instantiate(prefab, parent);
		go.SetActive(true);
		return go;
	}

	// Children go at the end of the frame, as Destroy does
	public static void RemoveAllChildren(GameObject parent) {
		for (int i = 0; i < parent.transform.childCount; i++) {
			Object.Destroy(parent.transform.GetChild(i).gameObject);
		}
	}
}
