/*
 * Shows the target the first time its progress flag is unset and marks it seen; afterwards the
 * target is destroyed.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {

	public int Value;
	public GameObject Target;

	void OnEnable () {
		if(UserData.Instance.GetFreeFlg("TutorialProgress" + Value) <= 0){
			UserData.Instance.SetFreeFlg("TutorialProgress" + Value, 1);
			this.Target.SetActive(true);
		}else{
			Destroy(this.Target);
			Destroy(this);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
