/*
 * On each enable, sets Target active to Value when the running platform is in AffectList and to
 * the opposite otherwise; an empty list gives !Value.
 */
using UnityEngine;

public class PlatformEnabler : MonoBehaviour {

	public GameObject Target;
	public bool Value;
	public RuntimePlatform[] AffectList;

	void OnEnable () {

		foreach (RuntimePlatform type in AffectList) {
			if(type == Application.platform){
				Target.SetActive(Value);
				return;
			}
		}

		Target.SetActive(!Value);
	}


}
