/*
 * Runs the bar. A gem or fame cost is staged as a temporary currency change and confirmed in a
 * dialog. On OK it is applied, stock soul is granted and saved, and StartDrink plays a timed fade
 * and sound sequence over the Drinking overlay. The temporary change is reset after either answer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarDrinkManager: Singleton<BarDrinkManager> {
	[Header("Target")]
	public GameObject Drinking;
	public GameObject SerifPanel;
	public Image Cover;
	public Color ClrCover;
	public Text LblDrink;

	public static BarDrinkManager Instance {
		get {
			return mInstance;
		}

		set {
			mInstance = value;
		}
	}

	void OnEnable(){
		// Cached so the fades change only the alpha and keep the cover's set color.
		ClrCover = Cover.color;
		AudioManager.PlayBGM ("bar");
	}

	public void ConfirmDrinkGold(){
		if (!UserData.Instance.EnoughGem (UserData.DRINK_COST_GEM)) {
			DialogPanel.OpenToast (LangManager.GetString ("TEXT_COST_LACK_GEM"));
			return;
		}

		// Staged rather than spent: ApplyTempCurrency commits it on OK, and ResetTempCurrency in
		// the callback clears it after OK or Cancel.
		UserData.Instance.SetTempCurrency (0, -(UserData.DRINK_COST_GEM), 0);
		DialogPanel.OpenConfirm (
			LangManager.GetString ("TEXT_BAR_PAY_GEM"),
			LangManager.GetString ("WORD_OK"),
			LangManager.GetString ("WORD_CANCEL"),
			(t) => {
				if (t) {
					UserData.Instance.ApplyTempCurrency ();
					// The reward is UserData.BONUS_MAX stock soul, saved before the header is
					// refreshed.
					UserData.Instance.GainStockSoul (UserData.BONUS_MAX);
					UserData.Instance.SaveBasic ();
					MainHeaderManager.ReloadData ();
					StartDrink ();
				}
				UserData.Instance.ResetTempCurrency ();
			}
		);

	}

	public void ConfirmDrinkFame(){
		if (!UserData.Instance.EnoughFame (UserData.DRINK_COST_FAME)) {
			DialogPanel.OpenToast (LangManager.GetString ("TEXT_COST_LACK_FAME"));
			return;
		}

		// Same flow as the gem payment, with the cost in the third slot.
		UserData.Instance.SetTempCurrency (0, 0, -(UserData.DRINK_COST_FAME));
		DialogPanel.OpenConfirm (
			LangManager.GetString ("TEXT_BAR_PAY_FAME"),
			LangManager.GetString ("WORD_OK"),
			LangManager.GetString ("WORD_CANCEL"),
			(t) => {
				if(t){
					UserData.Instance.ApplyTempCurrency();
					UserData.Instance.GainStockSoul(UserData.BONUS_MAX);
					UserData.Instance.SaveBasic();
					MainHeaderManager.ReloadData();
					StartDrink();
				}
				UserData.Instance.ResetTempCurrency();
			}
		);

	}


	private void StartDrink(){
		SerifPanel.SetActive (GameData.IsJp);
		// Picks one of ten line keys with suffix 0 to 9, since the int form of Random.Range
		// excludes its upper bound.
		LblDrink.text = LangManager.GetString ("WORD_TOWN_BAR_SERIF" + Random.Range (0, 10));
		SetDrinkingCoverAlpha (1f);
		Drinking.gameObject.SetActive (true);
		// The cover goes from opaque to clear over 0 to 4 s, sounds play at 1, 5 and 7 s, and the
		// cover goes back to opaque over 7 to 11 s. At 12 s the overlay hides and the result toast
		// appears. iTween calls SetDrinkingCoverAlpha by name on each update.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1,
			"to", 0,
			"time", 4,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetDrinkingCoverAlpha"
		));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0,
			"to", 1,
			"time", 4,
			"delay", 7,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetDrinkingCoverAlpha"
		));

		AsyncManager.AddDelayedAction (1f, () => AudioManager.PlaySE ("drinking1"));
		AsyncManager.AddDelayedAction (5f, () => AudioManager.PlaySE ("drinking2"));
		AsyncManager.AddDelayedAction (7f, () => AudioManager.PlaySE ("drinking3"));
		AsyncManager.AddDelayedAction (12f, () => {
			Drinking.gameObject.SetActive (false);
			AudioManager.PlaySE ("gold");
			DialogPanel.OpenToast (LangManager.GetString ("TEXT_BAR_RESULT"));
		});
	}

	/// <summary>
	/// Receives the tweened alpha and assigns the whole cached color, because Image.color is a
	/// struct value.
	/// </summary>
	private void SetDrinkingCoverAlpha(float value){
		ClrCover.a = value;
		Cover.color = ClrCover;
	}

	public void CloseDrink(){
		// Switches the music back to town one second after closing.
		AsyncManager.AddDelayedAction (1f, () => AudioManager.PlayBGM ("town"));
	}

}
