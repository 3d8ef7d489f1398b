// Stand-in for the AdMob plug-in's manager: no ad is ever shown, so there is nothing to hide.
using UnityEngine;

public class AdMobManager : MonoBehaviour
{
	public static AdMobManager instance;

	void Awake()
	{
		instance = this;
	}

	public void hide()
	{
	}
}
