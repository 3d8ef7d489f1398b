/*
 * Caches the RawImage when enabled and destroys whatever texture it holds when this component is
 * destroyed, freeing that texture object along with the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class RawImageMemoryRelease : MonoBehaviour {

	RawImage Target;

	void OnEnable () {
		Target = GetComponent<RawImage> ();
	}

	void OnDestroy(){
		Debug.Log("RawImageMemoryRelease OnDestroy()");
		Destroy (Target.texture);
	}

}
