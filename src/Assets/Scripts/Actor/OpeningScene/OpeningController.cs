/*
 * First launch offers only a skip button; later launches hide it and skip on TouchScreen.
 */
using UnityEngine;

public class OpeningController : MonoBehaviour {
	public GameObject BtnSkip;
	void OnEnable()
	{
		BtnSkip.SetActive(GameData.Instance.ThisIsFirstLaunch);
	}
	public void TouchScreen()
	{
		if (GameData.Instance.ThisIsFirstLaunch) return;

		Skip();
	}
	public void Skip()
	{
		GetComponent<LevelLoader>().DoAction();
	}
}
