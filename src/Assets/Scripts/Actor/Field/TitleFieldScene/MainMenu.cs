/*
 * Runs the town main menu. On Awake, the instance with Controller set applies the avatar images
 * and refreshes data, then takes one start-up path. A week or day change leads into the
 * master-data and news reload (StartCheckMasters then StartCheckNews, with StartCheckConfig as an
 * extra step in front when entered there), and each step retries through a dialog on failure. A
 * pending new-dungeon notice opens its panel instead, and otherwise a promotional panel may slide
 * in. The same pass clears a negative battle state and shows scores and ranks, and a coroutine
 * copies the avatar position into user data every three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
#region Settings & Members
	const float TIMER_COUNT_DEFAULT = 3.0f;
	public static MainMenu instance;

	[Header("Targets")]
	public Text LblScores;
	public Text LblRank;
	public RawImage AvatarBG;
	public RawImage AvatarCH;

	[Header("News")]
	public NewsManager News;
	public GameObject NewsPanel;

	[Header("Ads")]
	public GameObject AdPanel;
	public GameObject SharePanel;
	public GameObject ReviewPanel;
	public RectTransform MovieFadeFilm;
	public RectTransform ShareFadeFilm;
	public RectTransform ReviewFadeFilm;

	[Header("Login Bonus")]
	public GameObject LoginBonusPanel;
	public LoginBonusList LBList;
	public Text LblLoginBonus;
	private float TimerCount = TIMER_COUNT_DEFAULT;

	[Header("New Dungeon")]
	public GameObject NewDungeonpanel;

	[Header("Data")]
	public bool Controller = false;

	private RectTransform rt;
#endregion

#region MonoBehaviour
	/// <summary>
	/// Free-flag key that reads 0 until CheckAds first runs, so the first pass through CheckAds
	/// never shows a promotional panel.
	/// </summary>
	private static string FIRST_FOR_MAIN = "FIRST_FOR_MAIN";

	void Awake()
	{
		if (Controller)
		{
			instance = this;
			try
			{
				SetVisualImages();

				GameData.RefreshMemory();
				ParseUserManager.Instance.PostAnalyticsData();

				LoadingPanel.Close();
				
				// The four branches are exclusive: promotional panels are only considered when
				// there is no week change, no day change and no pending new-dungeon notice.
				if (UserData.Instance.CheckWeekChange())
				{
					LoadingPanel.Open("Loading This Week Data...");
					UserData.Instance.DoWeeklyDeal(delegate(bool t)
					{
						// Scores are rewritten once the weekly processing reports back, so the
						// labels reflect whatever it changed in BasicData.
						this.LblScores.text = string.Format("{0}\n{1}\n{2}", UserData.Instance.BasicData.BestScore.ToString("N0"), UserData.Instance.BasicData.NewRankingBestScore.ToString("N0"), UserData.Instance.BasicData.WeeklyBestScore.ToString("N0"));
						CheckLoginBonus();
					});
				}
				else if (UserData.Instance.CheckDayChange())
				{
					LoadingPanel.Open(string.Empty);
					CheckLoginBonus();
				}
				else if (UserData.Instance.GetFreeFlg("NewDungeonTutorial") == 0 && UserData.Instance.BasicData.ClearedDifficulty >= 0)
				{
					UserData.Instance.SetFreeFlg("NewDungeonTutorial", 1);
					UserData.Instance.SaveBasic();
					
					NewDungeonpanel.SetActive(true);
				}
				else
				{
					CheckAds();
				}
				
				// A negative battle state deletes the stored battle save, clears InBattle, spends
				// one bonus point, refreshes the header and saves.
				if (UserData.Instance.InBattleState() < 0)
				{
					SaveHelper.Delete(BattleStoredBasic.StoredPlace());
					UserData.Instance.BasicData.InBattle = false;
					UserData.Instance.UseBonusPoint(1);
					MainHeaderManager.ReloadData();
					UserData.Instance.SaveBasic();
				}

				LblScores.text = string.Format("{0}\n{1}\n{2}", UserData.Instance.BasicData.BestScore.ToString("N0"), UserData.Instance.BasicData.NewRankingBestScore.ToString("N0"), UserData.Instance.BasicData.WeeklyBestScore.ToString("N0"));

				// Ranks are fetched when either cached rank is negative or NextGetCurrentRankTime
				// has passed; otherwise cached ranks are shown only if BestRanking is positive, so
				// a zero rank leaves the label as it was.
				if (GameData.Instance.BestRanking < 0 || GameData.Instance.WeeklyRanking < 0 || GameData.RealTime > GameData.Instance.NextGetCurrentRankTime)
				{
					LoadRankData();
				}
				else if (GameData.Instance.BestRanking > 0)
				{
					SetRankData();
				}

				AudioManager.PlayBGM("town");

				UserData.Instance.OpenTutorial(20, 6);
				UserData.Instance.OpenTutorial(6, -1);
				UserData.Instance.OpenTutorial(7, -1);

				Debug.Log("--------------- DoAutoBackup ---------------");
				UserData.Instance.DoAutoBackup(null);
			}
			catch (UnityEngine.UnityException ex)
			{
				// A UnityException during start-up is posted with the login ID and exception text,
				// and the application quits once that post calls back.
				EPDataForPostScore PostPostPut = new EPDataForPostScore();
				PostPostPut.AddPostPut("ddd2-error", EPRowDataForPostScore.NewInstance(S.R(16), UserData.Instance.BasicData.LoginID, 0, S.F("ddd2-error,{0}", UserData.Instance.BasicData.LoginID), ex.ToString()));
				GameServerHelper.PostScore(PostPostPut, delegate(bool r2)
				{
					Application.Quit();
				});
				Debug.LogWarning(ex.ToString());
			}
		}
	}
	/// <summary>
	/// Shows at most one panel, and only when CanActionOnBattleEnd is set: share at 33 in 100 rolls
	/// if a share bonus remains, else review on another 33 in 100 roll if not yet reviewed on a
	/// touch device, else the movie ad if a movie bonus remains on a touch device.
	/// </summary>
	private void CheckAds()
	{
		if (GameData.Instance.CanActionOnBattleEnd && UserData.Instance.GetFreeFlg(FIRST_FOR_MAIN) > 0)
		{
			if (UserData.Instance.BasicData.SharedBonusCount > 0 && UnityEngine.Random.Range(0, 100) < 33)
			{
				SetShareFadeFilmY(800);
				SharePanel.SetActive(true);
				iTween.EaseType easeType = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
				// iTween calls the named method on this GameObject each update, moving y from 800
				// to 0 over 0.6 s, so these names must match the setter methods.
				iTween.ValueTo(gameObject, iTween.Hash("from", 800, "to", 0, "time", 0.6f, "easetype", easeType, "onupdate", "SetShareFadeFilmY"));
			}
			else if (!UserData.Instance.BasicData.Reviewed && UnityEngine.Random.Range(0, 100) < 33 && GameData.TouchDevice)
			{
				SetReviewFadeFilmY(800);
				ReviewPanel.SetActive(true);
				iTween.EaseType easeType = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
				iTween.ValueTo(gameObject, iTween.Hash("from", 800, "to", 0, "time", 0.6f, "easetype", easeType, "onupdate", "SetReviewFadeFilmY"));
			}
			else if (UserData.Instance.BasicData.MovieBonusCount > 0 && GameData.TouchDevice)
			{
				SetMovieFadeFilmY(800);
				AdPanel.SetActive(true);
				iTween.EaseType easeType = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
				iTween.ValueTo(gameObject, iTween.Hash("from", 800, "to", 0, "time", 0.6f, "easetype", easeType, "onupdate", "SetMovieFadeFilmY"));
			}
		}
		// Both flags are reset whether or not a panel appeared, so the next call shows nothing
		// until CanActionOnBattleEnd is true again; nothing is saved here.
		UserData.Instance.SetFreeFlg(FIRST_FOR_MAIN, 1);
		GameData.Instance.CanActionOnBattleEnd = false;
	}
	private void OnEnable()
	{
		StartCoroutine(UpdateAvatarSave());
	}
	/// <summary>
	/// Every 3 seconds copies the avatar's anchored position, rounded to whole units, into
	/// BasicData in memory; saving is left to later SaveBasic calls.
	/// </summary>
	private IEnumerator UpdateAvatarSave()
	{
		while (true)
		{
			yield return new WaitForSeconds(3);
			if (rt != null)
			{
				UserData.Instance.BasicData.AvatarX = Mathf.RoundToInt(rt.anchoredPosition.x);
				UserData.Instance.BasicData.AvatarY = Mathf.RoundToInt(rt.anchoredPosition.y);
			}
		}
	}
#endregion

#region Public
	/// <summary>
	/// Applies the avatar card's background and character images to every controller MainMenu in
	/// the scene and puts the character back at its stored AvatarX/AvatarY.
	/// </summary>
	public static void SetVisualImages()
	{
		var targets = FindObjectsOfType<MainMenu>();
		foreach (var t in targets)
		{
			if (t.Controller)
			{
				t.rt = t.AvatarCH.GetComponent<RectTransform>();
				t.StartCoroutine(TextureManager.SetImage(t.AvatarBG, UserData.Instance.AvatarCard().BGImage, Color.white));
				t.StartCoroutine(TextureManager.SetImage(t.AvatarCH, UserData.Instance.AvatarCard().DispImage, Color.white));

				t.AvatarCH.GetComponent<RectTransform>().anchoredPosition = new Vector2(UserData.Instance.BasicData.AvatarX, UserData.Instance.BasicData.AvatarY);
			}
		}
	}
#endregion
#region Private
	private void CheckLoginBonus()
	{
		StartCheckMasters();
	}
	private void LoadRankData()
	{
		ParseUserManager.GetCurrentRank(SetRankData);
	}
	private void SetRankData(bool dummy = true)
	{
		LblRank.text = string.Format("{0}\n{1}\n{2}", GameData.Instance.BestRanking.ToString("N0"), GameData.Instance.NewRanking.ToString("N0"), GameData.Instance.WeeklyRanking.ToString("N0"));
	}

	public void StartCheckFriends()
	{
		StartCheckConfig();
	}
	public void StartCheckConfig()
	{
		LoadingPanel.Open("Loading Version State...");
		// On failure the dialog's callback restarts this step, so retries repeat as often as
		// needed and the chain moves on only after a success.
		ParseUserManager.Instance.GainConfig(delegate(bool t)
		{
			if (!t)
			{
				LoadingPanel.Close();
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FOR_PARSE"), delegate(bool t2) { StartCheckConfig(); });
				return;
			}
			StartCheckMasters();
		});
	}

	public void StartCheckMasters()
	{
		LoadingPanel.Open("Loading Master Data...");
		Masters.ResetMaster(delegate(bool t)
		{
			if (!t)
			{
				LoadingPanel.Close();
				DialogPanel.OpenDialog(GameData.IsJp
					? "マスタ更新に失敗しました。\n問題が改善しない場合はゲームを再起動してください。"
					: "Failed to refresh master data.\nPlease restart if this problem persists.", delegate(bool t2) { StartCheckMasters(); });
				return;
			}
			StartCheckNews();
		});
	}
	public void StartCheckNews()
	{
		LoadingPanel.Open("Loading News...");
		OpenNewsPanel();
		LoadingPanel.Close();
	}

	private void SetMovieFadeFilmY(float y)
	{
		Vector3 pos = MovieFadeFilm.anchoredPosition;
		pos.y = y;
		MovieFadeFilm.anchoredPosition = pos;
	}
	private void SetShareFadeFilmY(float y)
	{
		Vector3 pos = ShareFadeFilm.anchoredPosition;
		pos.y = y;
		ShareFadeFilm.anchoredPosition = pos;
	}
	private void SetReviewFadeFilmY(float y)
	{
		Vector3 pos = ReviewFadeFilm.anchoredPosition;
		pos.y = y;
		ReviewFadeFilm.anchoredPosition = pos;
	}

	public void ClickAds()
	{
		AdPanel.gameObject.SetActive(false);
	}

	public void OpenShare(bool Bonus = true)
	{
		SharePanel.SetActive(false);
		WebHelper.ShareIntentCommon(LangManager.GetString("TEXT_FOR_SHARE_BODY_MAIN"));
		if (Bonus)
		{
			UserData.Instance.GainBonusOfShareGame();
		}
	}

	/// <summary>
	/// val is ignored; either answer marks the game as reviewed and saves, which keeps CheckAds
	/// from offering the review panel again.
	/// </summary>
	public void ClickReview(bool val)
	{
		ReviewPanel.SetActive(false);
		UserData.Instance.BasicData.Reviewed = true;
		UserData.Instance.SaveBasic();
	}

	/// <summary>
	/// Refused with a toast while a dungeon preparation screen exists, and skipped if the gem shop
	/// is already loaded, so the scene is not stacked twice.
	/// </summary>
	public void OpenBuyGemScene()
	{
		if (FindObjectsOfType<DungeonPrepareManager>().Length > 0)
		{
			DialogPanel.OpenToast(LangManager.GetString("TEXT_ERROR_NOT_IN_TOWN"));
			return;
		}
		if (FindObjectsOfType<BuyGemManager>().Length > 0) return;
		Application.LoadLevelAdditiveAsync("menu-town-gold");
	}
	public void OpenNewsPanel()
	{
		NewsPanel.SetActive(true);
	}

	/// <summary>
	/// Once any difficulty is cleared, the first unplayed mode among new ranking, mastery and
	/// realtime score is preselected at difficulty 4; otherwise the first uncleared normal dungeon
	/// and difficulty, else a non-mastery rogue dungeon at MaxDifficulty.
	/// </summary>
	public void OpenDungeonRecommend()
	{
		DungeonPrepareManager.PreSelect = true;
		DungeonPrepareManager.PreSelectDungeon = null;
		DungeonPrepareManager.PreSelectDiff = 0;

		List<DungeonMaster> dungeons;

		if (UserData.Instance.BasicData.NewRankingPlayed == 0 && UserData.Instance.BasicData.ClearedDifficulty >= 0)
		{
			dungeons = Masters.GetByCond<DungeonMaster>(dm => dm.Ranking);
			DungeonPrepareManager.PreSelectDungeon = dungeons.First();
			DungeonPrepareManager.PreSelectDiff = 4;
		}
		else if (UserData.Instance.BasicData.MasteryPlayed == 0 && UserData.Instance.BasicData.ClearedDifficulty >= 0)
		{
			dungeons = Masters.GetByCond<DungeonMaster>(dm => dm.Mastery);
			DungeonPrepareManager.PreSelectDungeon = dungeons.First();
			DungeonPrepareManager.PreSelectDiff = 4;
		}
		else if (UserData.Instance.BasicData.RankingPlayed == 0 && UserData.Instance.BasicData.ClearedDifficulty >= 0)
		{
			dungeons = Masters.GetByCond<DungeonMaster>(dm => dm.ScoreByRealtime);
			DungeonPrepareManager.PreSelectDungeon = dungeons.First();
			DungeonPrepareManager.PreSelectDiff = 4;
		}
		else
		{
			string dd;
			//選択可能なダンジョンからランキング/ローグを除く
			foreach (string id in UserData.Instance.BasicData.AvailableDungeons)
			{
				DungeonMaster dungeon = DungeonMaster.GetByID(id);
				if (dungeon.Ranking || dungeon.ScoreByRealtime || dungeon.Rogue) continue;

				for (int i = 0; i <= UserData.Instance.BasicData.MaxDifficulty; i++)
				{
					if (dungeon.EasyOnly && i > 0) break;

					dd = dungeon.ID + "-" + i;
					if (!UserData.Instance.BasicData.ClearedDungeonDiffs.Contains(dd))
					{
						Debug.Log(" " + dungeon.DispName);
						DungeonPrepareManager.PreSelectDungeon = dungeon;
						DungeonPrepareManager.PreSelectDiff = i;

						break;
					}
				}
				// Stops the outer scan at the first match, since the inner break only leaves the
				// difficulty loop.
				if (DungeonPrepareManager.PreSelectDungeon != null) break;
			}
			//それでも見つからなかったらローグ
			if (DungeonPrepareManager.PreSelectDungeon == null)
			{
				DungeonPrepareManager.PreSelectDungeon = Masters.GetOneByCond<DungeonMaster>(dm => dm.Rogue && !dm.Mastery);
				DungeonPrepareManager.PreSelectDiff = UserData.Instance.BasicData.MaxDifficulty;
			}
		}

		UserData.Instance.CloseTutorial();
		Application.LoadLevelAdditiveAsync("menu-dungeon");
	}
#endregion
}
