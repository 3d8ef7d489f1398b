/*
 * SetUILR activates every object listed in RightHands.
 */
using UnityEngine;

public class UILRSetManager : MonoBehaviour {
	
	public GameObject[] RightHands;
	public GameObject[] LeftHands;

	public void SetUILR(){
		foreach(GameObject row in RightHands){
			row.SetActive(true);
		}
	}

}
