/*
 * Drives the news panel and a league result view that reports rank movement, rating change and the
 * rank icon from UserData.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsManager : MonoBehaviour {
	public GameObject NewsPanel;
	public RawImage RINews;

	[Header("League View")]
	public GameObject LeagueView;
	public Text LblHeader;
	public Text LblBody;
	public Text LblRate;
	public RawImage IconRank;

	private string RecentURL = string.Empty;

	public void LoadData()
	{
	}
	public void LoopCheckNews()
	{
	}
	/// <summary>
	/// Opens RecentURL only when it holds a non-empty string.
	/// </summary>
	public void OpenRecentURL()
	{
		if (!string.IsNullOrEmpty(RecentURL))
		{
			WebHelper.OpenURL(RecentURL);
		}
	}

	/// <summary>
	/// The icon is made transparent until its texture loads. The sign of LeagueRankVary picks the
	/// up, down or unchanged header, body and sound; the body names the rank through the key
	/// WORD_LEAGUE_RANK plus the rank number.
	/// </summary>
	public void OpenLeagueView()
	{
		Debug.Log("OpenLeagueView()");
		IconRank.color = new Color(1, 1, 1, 0);

		if (UserData.Instance.LeagueRankVary > 0)
		{
			LblHeader.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_HEADER_U"));
			LblBody.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_BODY_U"), LangManager.GetString("WORD_LEAGUE_RANK" + UserData.Instance.BasicData.MasterLeagueRank));
			AudioManager.PlaySE("rare2");
		}
		else if (UserData.Instance.LeagueRankVary < 0)
		{
			LblHeader.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_HEADER_D"));
			LblBody.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_BODY_D"), LangManager.GetString("WORD_LEAGUE_RANK" + UserData.Instance.BasicData.MasterLeagueRank));
			AudioManager.PlaySE("guard");
		}
		else
		{
			LblHeader.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_HEADER"));
			LblBody.text = string.Empty;
			AudioManager.PlaySE("rare1");
		}
		// A positive change shows green with a plus, anything else red with its own sign: 12 gives
		// (<color=#0F0>+12</color>), -5 gives (<color=#F00>-5</color>).
		LblRate.text = string.Format(LangManager.GetString("TEXT_LEAGUE_VIEW_RATING"), UserData.Instance.BasicData.MasterLeagueRating,
			"(" + (UserData.Instance.LeagueRateVary > 0 ? "<color=#0F0>+" + UserData.Instance.LeagueRateVary + "</color>" : "<color=#F00>" + UserData.Instance.LeagueRateVary + "</color>") + ")");

		string icon = UserData.MASTER_LEAGUE_ICON_IMAGE0;
		switch (UserData.Instance.BasicData.MasterLeagueRank)
		{
			case 1: icon = UserData.MASTER_LEAGUE_ICON_IMAGE1; break;
			case 2: icon = UserData.MASTER_LEAGUE_ICON_IMAGE2; break;
			case 3: icon = UserData.MASTER_LEAGUE_ICON_IMAGE3; break;
			case 4: icon = UserData.MASTER_LEAGUE_ICON_IMAGE4; break;
			case 5: icon = UserData.MASTER_LEAGUE_ICON_IMAGE5; break;
		}
		// Hosted on GameData.Instance, so the icon load does not depend on this object's active
		// state.
		GameData.Instance.StartCoroutine(TextureManager.SetImage(IconRank, icon, Color.white));

		LeagueView.SetActive(true);
	}
}
