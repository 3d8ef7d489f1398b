/*
 * Runs game startup as a chain of steps, each calling the next once it succeeds: local save load,
 * server login or registration, server config, server time, language, master, texture and audio
 * data, server gifts, purchased currency, ads, EULA consent and final settings. A failing step
 * closes the loading panel and opens a dialog whose callback runs that same step again; only a
 * failed login or registration quits the application instead. The same singleton keeps a clock
 * anchored to server time, the loading tips, local notifications scheduled on pause, export and
 * import of all save data as one encrypted JSON string, and a stack of back-button handlers driven
 * by the Escape key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using AvoEx;

/// <summary>
/// With ExecuteInEditMode, Unity also runs Awake and Update in the editor outside play mode.
/// </summary>
[ExecuteInEditMode]
public class GameData : Singleton<GameData> {
	public enum EXEC_MODE {
		GAMEPLAY,
		DATATEST,
		UNITTEST,
		CAMPAIGN,
		RANKING_POSTER,
		SEND_DATA,
	}

	public EXEC_MODE ThisMode;
	public bool LoadingPrepared;
	public bool BetaVersion;
	public bool DebugMode;
	/// <summary>
	/// Inserted after "v" as the version folder in the remote path that MasterDataPath builds.
	/// </summary>
	public string BinaryVersion = string.Empty;
	/// <summary>
	/// Set true only when LoadUser finds no local save and registers a new user.
	/// </summary>
	public bool ThisIsFirstLaunch;
	/// <summary>
	/// Holds a SystemLanguage name; Awake fills it from the device, and GetLangData later replaces
	/// it with the language stored in the save, so IsJp follows the save from then on.
	/// </summary>
	public string DeviceLang;
	public GameObject LblDebug;
	public GameObject DebugScreenBG;
	public GameObject CompanyPanel;
	public GameObject AdmobController;
	public TextAsset TipsMemo;
	public Text LblTips;
	public RawImage RIBanner;

	Dictionary<string, string> ServerData;

	// Ranking
	public DateTime NextGetRankingTime = DateTime.MinValue;
	public DateTime NextGetCurrentRankTime = DateTime.MinValue;
	public float BestRanking = -1;
	public float WeeklyRanking = -1;
	public float NewRanking = -1;
	public float MasteryRanking = -1;
	public float NotoriousRanking = -1;

	// Other
	public bool RankingDungeonReleased;
	public bool CanActionOnBattleEnd;
	public Dictionary <string, List<string>> Tips;
	/// <summary>
	/// Stores the server clock minus the seconds since startup at the moment it arrived; RealTime
	/// adds the current seconds since startup back. It stays at the local time until the server
	/// responds.
	/// </summary>
	DateTime ServerTime = DateTime.Now;
	int DefaultWidth;
	int DefaultHeight;
	/// <summary>
	/// Last nonzero touch count seen by Update; FinishLoading reads it to override the quality
	/// setting.
	/// </summary>
	int TouchCount;

	static public bool TouchDevice = false;
	static public bool PCDevice = false;
	static public float ApplicationLastWidth = 0;
	static public List<string> GainedNewCards = new List<string>();

	/// <summary>
	/// Kept in registration order; the last handler whose object is active is the one Escape
	/// triggers.
	/// </summary>
	public List<BackButtonApplyHandler> BackBtns = new List<BackButtonApplyHandler>();

	static public GameData Instance {
		get {
			return GameData.mInstance;
		}
		set
		{
			mInstance = value;
		}
	}

	static public bool IsJp {
		get {
			return Instance.DeviceLang == SystemLanguage.Japanese.ToString();
		}
	}

	static public bool Prepared {
		get {
			return Instance.LoadingPrepared;
		}
	}

	static public bool IsDebugMode {
		get {
			return Instance.DebugMode;
		}
	}

	/// <summary>
	/// A quality value of 0 means low quality; FinishLoading and SetResolution use the same value.
	/// </summary>
	static public bool IsLowQuality {
		get {
			return UserData.Instance.BasicData.PlayerQuality == 0;
		}
	}

	/** @brief コンストラクタ */
	void Awake() {
		PCDevice = true;
		ApplicationLastWidth = Screen.width;
		// Assigning the instance here lets the static properties work as soon as the object wakes.
		Instance = this;

		DeviceLang = Application.systemLanguage.ToString ();
	}

	/** @brief 毎フレーム更新 */
	void Update() {
		// Only nonzero counts are stored, so lifting the fingers does not erase a count that
		// FinishLoading will read later.
		if (Input.touchCount > 0) {
			TouchCount = Input.touchCount;
		}

		if (Input.GetKeyDown(KeyCode.Escape) == true) {
			ClickCurrentBackButton ();
		}
	}

	/// <summary>
	/// オープニングから順を追って初期化処理を実行
	/// いずれかの処理が1つでも失敗した場合は、ログインからやり直し
	/// </summary>
	public void Init () {
		// Tips go first so the loading screen has text. LoadUser starts the chain, while the
		// banner coroutine runs beside it.
		SetTips ();
		LoadingPanel.Open ("Initializing...");

		LoadUser ();
		LoadBannerForPC ();
	}

	void LoadBannerForPC() {
		if (TouchDevice) {
			// Don't load
			Destroy (RIBanner.gameObject);
		} else {
			StartCoroutine (_LoadBannerForPC ());
		}
	}

	IEnumerator _LoadBannerForPC() {
		var w = new WWW ("https://s3-ap-northeast-1.amazonaws.com/ddd2-rpg/poster/pc-banner.png");
		// The coroutine pauses here until the download ends; on any error the banner object is
		// destroyed instead of shown.
		yield return w;
		if (string.IsNullOrEmpty (w.error)) {
			RIBanner.texture = w.texture;
			RIBanner.color = Color.white;
		} else {
			Destroy (RIBanner.gameObject);
		}
	}

	void LoadUser () {
		LoadingPanel.Open ("Loading Save Data...");

		// Loading User Data
		bool Result = UserData.Instance.LoadUser();
		// A found save logs in and then goes through CheckBanned. With no save, defaults come from
		// UserData.Init and registration leads straight to GetServerConfig.
		if (Result) {
			LoadingPanel.Open ("Login to Server...");

			ParseUserManager.Instance.Login(delegate(bool t) {
				if (t) {
					CheckBanned ();
				}else{
					LoadingPanel.Close ();
					DialogPanel.OpenDialog(IsJp ? "サーバログインに失敗しました。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to login game server.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
						Application.Quit();
					});
				}
			});
		}else{
			LoadingPanel.Open ("Login to Server...");

			// New Entry
			ThisIsFirstLaunch = true;
			UserData.Instance.Init();

			ParseUserManager.Instance.Register(delegate(bool t) {
				if (t) {
					GetServerConfig();
				}else{
					LoadingPanel.Close ();
					DialogPanel.OpenDialog(IsJp ? "サーバログインに失敗しました。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to login game server.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
						Application.Quit();
					});
				}
			});
		}
	}

	/// <summary>
	/// This is the step after a successful login, and it continues straight to GetServerConfig.
	/// </summary>
	void CheckBanned() {
		GetServerConfig ();
	}

	void GetServerConfig() {
		LoadingPanel.Open ("Loading Server Config...");

		// On failure, closing the dialog calls GetServerConfig again, so the step repeats until it
		// succeeds.
		ServerStateManager.instance.Init (delegate(bool t) {
			if (t) {
				GetServerTime();
			} else {
				Debug.LogError("GetServerConfig()");
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "サーバ設定取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load server config.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					GetServerConfig();
				});
			}
		});
	}

	void GetServerTime() {
		LoadingPanel.Open ("Loading Server Time...");

		StartCoroutine (_GetServerTime ());
	}

	/// <summary>
	/// 現在はボーナス期間実施予定はありません
	/// </summary>
	static public bool InAwakenBonus () {
		return false;
	}

	/// <summary>
	/// 現在はボーナス期間実施予定はありません
	/// </summary>
	static public bool InPackRarityBonus () {
		return false;
	}

	IEnumerator _GetServerTime() {
		string url = "https://apps.studio.example/date2.php";
		WWW w = new WWW (url);
		yield return w;
		if (string.IsNullOrEmpty (w.error)) {
			string json = w.text;
			// Expects a JSON array of six numeric strings: year, month, day, hour, minute, second.
			// Fewer elements make First throw, and non-numeric text makes int.Parse throw.
			string[] times = JsonMapper.ToObject<string[]>(json);
			ServerTime = new DateTime (
				int.Parse(times.Skip (0).First ()),
				int.Parse(times.Skip (1).First ()),
				int.Parse(times.Skip (2).First ()),
				int.Parse(times.Skip (3).First ()),
				int.Parse(times.Skip (4).First ()),
				int.Parse(times.Skip (5).First ())
				).AddSeconds (-Time.realtimeSinceStartup);
			Debug.Log ("ServerTime = " + ServerTime);

			GetLangData ();
		} else {
			Debug.LogError("_GetServerConfig()");
			Debug.LogError(w.error);
			LoadingPanel.Close ();
			DialogPanel.OpenDialog(IsJp ? "サーバ時刻取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load server time.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t) {
				GetServerTime();
			});
		}
	}

	void GetLangData() {
		LoadingPanel.Open ("Loading Language Data...");

		// Error dialogs before this point choose their language from the device; those after it
		// follow the saved language.
		Instance.DeviceLang = UserData.Instance.BasicData.DeviceLang;

		StartCoroutine (LangManager.Instance.LoadData (delegate(bool t) {
			if (t) {
				GetMasterData ();
			} else {
				Debug.LogError("GetLangData()");
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "言語データ取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load language data.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					// Clearing Unity's cache before the retry makes it download again instead of
					// reusing cached bundles.
					Caching.CleanCache();
					GetLangData();
				});
			}
		}));
	}

	void GetMasterData() {
		LoadingPanel.Open ("Loading Master Data...");

		Masters.Instance.LoadMaster (delegate(bool t) {
			if (t) {
				GetTextureData ();
			} else {
				Debug.LogError("GetLangData()");
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "マスタデータ取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load master data.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					Caching.CleanCache();
					GetMasterData();
				});
			}
		});
	}

	void GetTextureData() {
		LoadingPanel.Open ("Loading Texture Data...\n(This may take a little while.)");

		StartCoroutine (TextureManager.Instance.LoadData (delegate(bool t) {
			if (t) {
				GetSoundData ();
			} else {
				Debug.LogError("GetTextureData()");
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "画像データ取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load image data.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					Caching.CleanCache();
					GetTextureData();
				});
			}
		}));
	}

	void GetSoundData() {
		LoadingPanel.Open ("Loading Audio Data...\n(This may take a little while.)");

		StartCoroutine (AudioManager.Instance.LoadData (delegate(bool t) {
			if (t) {
				OpenMasterDataToTemp ();
			} else {
				Debug.LogError("GetSoundData()");
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "音声データ取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load audio data.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					Caching.CleanCache();
					GetSoundData();
				});
			}
		}));
	}

	void OpenMasterDataToTemp() {
		LoadingPanel.Open ("Opening Master Data...");

		// AfterLoad runs only after language, master, texture and audio data have all loaded.
		UserData.Instance.AfterLoad ();

		OpenServerMails ();
	}

	void OpenServerMails() {
		LoadingPanel.Open ("Check Gifts on Server...");

		ParseUserManager.GetUserMailList(delegate(bool t) {
			if (t == false) {
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(IsJp ? "サーバ上のギフトデータ取得に失敗しました。\n再実行してください。\n\n問題が解決しない場合は、開発者までご連絡ください。\ninfo@studio.example":"Failed to load gift data on server.\nPlease Retry.\n\nIf the problem persists, contact me.\ninfo@studio.example",delegate(bool t2) {
					OpenServerMails();
				});
				// The return stops the flow, so CheckPurchasedCurrency runs only after gifts load
				// successfully.
				return;
			}

			CheckPurchasedCurrency ();
		});
	}

	void CheckPurchasedCurrency() {
		LoadingPanel.Open ("Check Purchased Data...");

		// Every User Should Check 
		ParseUserManager.GetPurchasedCurrency (delegate (double value, string key) {
			// A positive value must pass the key check; on a mismatch the gems are zeroed, but
			// loading still continues after the dialog. Zero is accepted as is, and a negative
			// value counts as a failed fetch that retries.
			if (value > 0) {
				if(ParseUserManager.CheckCryptedPurchasedCurrency(value, key)) {
					UserData.Instance.BasicData.PurchasedGem = value;
					CheckChangePassword();
				}else{
					UserData.Instance.BasicData.PurchasedGem = 0;
					LoadingPanel.Close ();
					DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_INVALID_PURCHASED"), delegate(bool b) {
						CheckChangePassword();
					});
				}
			}else if(value == 0){
				UserData.Instance.BasicData.PurchasedGem = 0;
				CheckChangePassword();
			}else{
				LoadingPanel.Close ();
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_FAILED_PURCHASED"), delegate(bool b) {
					CheckPurchasedCurrency();
				});
			}
		});
	}

	/// <summary>
	/// Continues straight to OpenAds.
	/// </summary>
	void CheckChangePassword() {
		OpenAds ();
	}

	/// <summary>
	/// Opens the ads.
	/// </summary>
	void OpenAds () {
		LoadingPanel.Open ("Setting Ads...");

		// Users who have purchased lose the ad controller object; all other users get it
		// activated.
		if (UserData.Instance.PurchasedUser) {
			Destroy (AdmobController);
		} else {
			AdmobController.SetActive (true);
		}

		OpenEULAAgreement ();
	}

	public void CloseAds () {
		AdMobManager.instance.hide ();
		Destroy (AdmobController);
	}

	public void OpenEULAAgreement() {
		// A flag of 0 or less means the user has not agreed. Choosing to read the EULA opens it
		// and then shows the same confirm again, so loading cannot finish without agreement.
		if (UserData.Instance.GetFreeFlg (UserData.FREE_FLG_AGREE_EULA) <= 0) {
			CloseTips ();
			LoadingPanel.Close ();
			DialogPanel.OpenConfirm (LangManager.GetString ("TEXT_EULA_AGREEMENT"), LangManager.GetString ("WORD_AGREE"), LangManager.GetString ("WORD_READ_EULA"), delegate(bool t) {
				if (t) {
					UserData.Instance.SetFreeFlg (UserData.FREE_FLG_AGREE_EULA, 1);
					UserData.Instance.SaveBasic ();
					FinishLoading ();

				} else {
					var URL = LangManager.GetString ("URL_EULA_AGREEMENT");
					WebHelper.OpenURL (URL);

					// Loop
					OpenEULAAgreement();
				}
			});
		} else {
			FinishLoading ();
		}
	}

	void FinishLoading() {
		LoadingPanel.Open ("Finish Loading...");

		// Touchでの初期化設定の実行
		// バージョンアップでの初期化の必要が出てくる可能性出てくる可能性(LockOnCardで失敗)があるので残しておきます。。
		if (TouchCount > 0) {
			// Touching with two fingers during loading forces quality 0, and three fingers forces
			// 1; any other count keeps the saved quality.
			switch(TouchCount) {
			case 2:
				UserData.Instance.BasicData.PlayerQuality = 0;
				break;
			case 3:
				UserData.Instance.BasicData.PlayerQuality = 1;
				break;
			}
		}

		// 端末毎の最適化設定
		if (UserData.Instance.BasicData.PlayerQuality != 1) {
			SetResolution(UserData.Instance.BasicData.PlayerQuality);
		}

		// プレーヤーデータの修正が必要なら修正を実施
		if (UserData.Instance.BasicData.NeedSortCards) {
			// The flag is cleared before sorting and saving, so this repair runs once per save.
			UserData.Instance.BasicData.NeedSortCards = false;
			UserData.Instance.SortPossCard();
			UserData.Instance.SaveCards();
		}

		LoadingPanel.Close ();
		CloseTips ();
		AudioManager.PlayBGM ("town");

		// Prepared becomes true only after this delay, so pausing earlier schedules no
		// notifications.
		AsyncManager.AddDelayedAction (1, delegate {
			Instance.LoadingPrepared = true;
		});
	}

	/// <summary>
	/// Current server time, estimated as the anchored ServerTime plus the seconds since startup.
	/// </summary>
	static public DateTime RealTime {
		get {
			return Instance.ServerTime.AddSeconds(Time.realtimeSinceStartup);
		}
	}

	/// <summary>
	/// In debug mode the path is a local file under the project's AssetBundles folder; otherwise it
	/// is the remote path with version and platform, for example version "12" and file "x" give
	/// ".../v12/Web/x".
	/// </summary>
	static public string MasterDataPath(string file) {
		if (IsDebugMode) {
			return "file://" + (Application.dataPath + "/AssetBundles/" + file);
		} else {
			return string.Format("https://s3-ap-northeast-1.amazonaws.com/ddd2-rpg/v{0}/{1}/{2}", Instance.BinaryVersion, PlatformName(), file);
		}
	}

	static public string PlatformName() {
		return "Web";
	}

	/// <summary>
	/// 指定した文字列からユーザ情報を設定
	/// </summary>
	/// <param name="json">Json.</param>
	static public bool SetUserByTotalJson(string json) {
		// This reverses GetTotalJsonByUser. A missing key or bad data is caught and returns false,
		// but any data assigned before the failure stays replaced.
		try {
			// BackupData -> BackupData に反映
			var login = JsonMapper.ToObject<Dictionary<string, object>>(AesEncryptor.DecryptString(json));

			foreach(var FileKey in login.Keys) {
				Debug.Log("key " + login[FileKey]);
			}

			UserData.Instance.BasicData = JsonMapper.ToObject<UserStoredBasic> (login ["basic"].ToString ());
			UserData.Instance.CardData = JsonMapper.ToObject<UserStoredCards> (login ["card"].ToString ());
			UserData.Instance.DeckData = JsonMapper.ToObject<UserStoredDeckSet> (login ["deck"].ToString ());

			// Encountered some problems, so lde me set this true.
			UserData.Instance.BasicData.BackupRecovering = true;
			return true;
		} catch (Exception e) {
			Debug.LogError (e.ToString ());
			return false;
		}
	}

	/// <summary>
	/// 各種データを1つのjsonにして返却
	/// </summary>
	/// <returns>The total json by user.</returns>
	static public string GetTotalJsonByUser() {
		var json        = new Dictionary<string, object> ();
		// Each value is itself a JSON string nested in the outer JSON, and SetUserByTotalJson
		// reads each one back with ToString.
		json ["basic"] = JsonMapper.ToJson (UserData.Instance.BasicData);
		json ["card"] = JsonMapper.ToJson (UserData.Instance.CardData);
		json ["deck"] = JsonMapper.ToJson (UserData.Instance.DeckData);
		return AesEncryptor.Encrypt (JsonMapper.ToJson (json));
	}

	private void OnApplicationPause (bool paused) {
		Debug.Log ("OnApplicationPause");

		// フォーカスを失った時
		if (paused) {
			// Notifications are only scheduled once loading is complete; resuming cancels them
			// all.
			if (Prepared) {
				// Notification
				if (BattleController.Instance != null) {
					// Battle
					NotificationManager.AddNotification ("DeckDeDungeon2", LangManager.GetString ("TEXT_NOTIFICATION_BATTLE"), 60 * 5);
				} else {
					// Common
					DateTime NextReset = RealTime.AddHours (UserData.DAY_CHANGE_CHECK_HOUR).Date;
					NextReset = NextReset.AddDays (1).AddHours (-UserData.DAY_CHANGE_CHECK_HOUR);
					TimeSpan RemainingTime = NextReset - RealTime;
					Debug.Log (RemainingTime.TotalSeconds);
					NotificationManager.AddNotification ("DeckDeDungeon2", LangManager.GetString ("TEXT_NOTIFICATION_TOWN"), (long)RemainingTime.TotalSeconds);
				}

				if (UserData.Instance.BasicData.InExpedition) {
					// Expedition
					TimeSpan ExpeditionTime = UserData.Instance.BasicData.ExpeditionEndTime - RealTime;
					// Only a future end time is scheduled; an expedition that has already ended
					// gets no notification.
					if (ExpeditionTime.TotalSeconds > 0) {
						NotificationManager.AddNotification ("DeckDeDungeon2", LangManager.GetString ("TEXT_NOTIFICATION_EXPEDITION"), (long)ExpeditionTime.TotalSeconds);
					}
				}

				// Soul
				if (UserData.Instance.BonusPoint < UserData.BONUS_MAX) {
					// The time when a full charge ends, counted from BonusDate. It is skipped if
					// already reached.
					TimeSpan BonusTime = UserData.Instance.BasicData.BonusDate.AddSeconds (UserData.BONUS_CHARGE_SEC * UserData.BONUS_MAX) - RealTime;
					if (BonusTime.TotalSeconds > 0) {
						NotificationManager.AddNotification ("DeckDeDungeon2", LangManager.GetString ("TEXT_NOTIFICATION_SOUL"), (long)BonusTime.TotalSeconds);
					}
				}
			}
		} else {
			// Cancel All
			NotificationManager.ResetNotification();
		}
	}

	public void SetTips () {
		SetTips (LblTips);
	}

	public void SetTips (Text Target) {
		// The tips text is parsed only once, on first use, then kept.
		if (ReferenceEquals (Tips, null)) {
			Tips = JsonMapper.ToObject<Dictionary<string, List<string>>> (TipsMemo.text);
		}

		var Lang = IsJp ? SystemLanguage.Japanese.ToString () : SystemLanguage.English.ToString ();
		// Ordering by a random key per element shuffles the list, and the shuffled list is stored
		// back. Only the Japanese or English key is read.
		Tips [Lang] = Tips [Lang].OrderBy (t => UnityEngine.Random.Range (0, 100)).ToList ();
		// Shows the first tip, with "__" turned into a line break; an empty list gives null here
		// and Replace throws.
		Target.text = "<Tips>\n" + Tips [Lang].FirstOrDefault().Replace("__", "\n");
	}

	public void CloseTips () {
		// After Destroy, Unity's overloaded null check makes later calls skip this.
		if (LblTips != null) {
			GameObject.Destroy (LblTips.gameObject);
		}
	}

	public string NewVersionDownloadURL() {
		return LangManager.GetString ("URL_DOWNLOAD_PAGE");
	}

	public void OpenDownloadPage() {
		// Before language data is loaded, a fixed address is used; after that, the localized
		// URL_PC_BANNER string.
		if (LangManager.Instance.FinishLoad == false) {
			WebHelper.OpenURL ("http://ddd2.studio.example/");
		} else {
			WebHelper.OpenURL (LangManager.GetString ("URL_PC_BANNER"));
		}
	}

	public void SetResolution(int Quality) {
		// Quality 1 gives 30 fps on touch devices and 60 fps otherwise, quality 0 always gives 30
		// fps, and any other value leaves the frame rate unchanged.
		switch(Quality) {
		case 1:
			if (TouchDevice) {
				Application.targetFrameRate = 30;
			} else {
				Application.targetFrameRate = 60;
			}
			break;
		case 0:
			Application.targetFrameRate = 30;
			break;
		}
	}

	/// <summary>
	/// メモリ解放
	/// </summary>
	static public void RefreshMemory() {
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void AddBackButton (BackButtonApplyHandler Target) {
		// Duplicates are ignored, so each handler keeps its first registration position.
		if (BackBtns.Contains (Target) == false) {
			BackBtns.Add (Target);
		}
	}

	public void RemoveBackButton (BackButtonApplyHandler Target) {
		if (BackBtns.Contains (Target)) {
			BackBtns.Remove (Target);
		}
	}

	public BackButtonApplyHandler CurrentTargetBackButton () {
		// Filter Active only
		BackBtns = BackBtns.Where (b => b.gameObject.activeSelf).ToList ();

		// Check Max Size
		if (BackBtns.Count <= 0) {
			return null;
		}

		// Newest One be current
		return BackBtns.Last();
	}

	public void ClickCurrentBackButton () {
		var btn = CurrentTargetBackButton ();
		if (btn != null) {
			btn.PressBackHandler ();
		}
	}
}
