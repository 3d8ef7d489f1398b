using UnityEngine;

/// <summary>
/// Other-menu buttons; sharing here grants no bonus, unlike MainMenu.OpenShare.
/// </summary>
public class MainOtherManager : MonoBehaviour {
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	public void OpenSupport()
	{
		WebHelper.OpenURL(LangManager.GetString("URL_CONTACT"));
	}
	public void OpenOfficialSite()
	{
		WebHelper.OpenURL("http://www.game-studio.example/");
	}
	public void OpenShare()
	{
		WebHelper.ShareIntentCommon(LangManager.GetString("TEXT_FOR_SHARE_BODY_MAIN"));
	}
	public void OpenBonusCode()
	{
	}
}
