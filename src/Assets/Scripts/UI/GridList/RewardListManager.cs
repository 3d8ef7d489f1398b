/*
 * Shows a reward batch as cards and currency rows, then reveals qualifying cards one by one.
 * OpenRewards rebuilds both grids and queues one reveal per qualifying card. OnCloseNewWindow
 * plays the next reveal or, when none remain, opens a tutorial step. OnClose passes true to the
 * stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class RewardListManager : Singleton<RewardListManager> {

	[Header("Target")]
    public CardList Target;
	public EffectList EffectTarget;
	public ClosingCard Closing;
	public GameObject DirectSellModePanel;

	[Header("Prefab")]
	public GameObject GoldPrefab;
	public GameObject GemPrefab;
	public GameObject FamePrefab;
	public GameObject SoulPrefab;

	[Header("Data")]
	private UnityEngine.Events.UnityAction<bool> OnCloseDialog;
	/// <summary>
	/// Queue of pending card reveals, used front first by OnCloseNewWindow. OpenRewards creates it,
	/// so OpenRewards must run before OnCloseNewWindow.
	/// </summary>
	private List<Action<bool>> OnCloseNew;
	/// <summary>
	/// OpenRewards sets this but does not clear it.
	/// </summary>
	private bool SortCards = false;
	public bool DirectSellMode = false;

	public static new RewardListManager Instance {
		get { return Singleton<RewardListManager>.mInstance; }
		set { Singleton<RewardListManager>.mInstance = value; }
	}

	public void OpenRewards(List<ListCardData> list, UnityEngine.Events.UnityAction<bool> OnEnd) {
		DirectSellMode = false;
		DirectSellModePanel.SetActive(false);

		OnCloseNew = new List<Action<bool>>();
		Target.gameObject.SetActive(true);
		LoadingPanel.Open(string.Empty);
		GOHelper.RemoveAllChildren(Target.GridList);
		GOHelper.RemoveAllChildren(EffectTarget.GridList);
		OnCloseDialog = OnEnd;

		EffectTarget.AddEffects(list);

		foreach (var v in list) {
			var nowcard = v;
			switch(v.ThisReward) {
			case SelectionCard.REWARD_TYPE.CARD:
					SortCards = true;
					var sc = Target.AddNewCard(v);
					// The && binds tighter than ||, so an awakened card always qualifies, while
					// other cards must be newly gained and above rarity 1.
					if (GameData.GainedNewCards.Contains(v.ThisCard.CardID) && v.ThisCard.ThisMaster().Rarity > 1 || v.ThisCard.Awaken) {
						GameData.GainedNewCards.Remove(nowcard.ThisCard.CardID);
						OnCloseNew.Add((t) => {
							Closing.gameObject.SetActive(true);
							Closing.OpenCard(sc, false);
							// Awakened or maximum-rarity cards play rare2, and other qualifying
							// cards play rare1.
							if (nowcard.ThisCard.Awaken || nowcard.ThisCard.ThisMaster().Rarity >= CardMaster.CARD_RARITY_MAX) {
								AudioManager.PlaySE("rare2");
							} else {
								AudioManager.PlaySE("rare1");
							}
						});
					}
					break;
				case SelectionCard.REWARD_TYPE.GOLD:
					Target.AddNewRow(v, GoldPrefab);
					break;
				case SelectionCard.REWARD_TYPE.GEM:
					Target.AddNewRow(v, GemPrefab);
					break;
				case SelectionCard.REWARD_TYPE.FAME:
					Target.AddNewRow(v, FamePrefab);
					break;
				case SelectionCard.REWARD_TYPE.SOUL:
					Target.AddNewRow(v, SoulPrefab);
					break;
			}
		}

		GameData.GainedNewCards.Clear();

		LoadingPanel.Close();

		// Starts the first reveal immediately.
		OnCloseNewWindow();
    }

    public void OnClose() {
		if (SortCards) {
			UserData.Instance.BasicData.NeedSortCards = true;
		}

		UserData.Instance.CloseTutorial();
        Target.gameObject.SetActive(false);
        AsyncManager.RunBoolReturn(OnCloseDialog, true);
	}

	public void OnCloseNewWindow() {
		if (OnCloseNew.Count > 0) {
			OnCloseNew.First().Invoke(true);
			// Drops the handled entry. With three queued reveals, three calls play them and a
			// fourth call opens the tutorial.
			OnCloseNew = OnCloseNew.Skip(1).ToList();
		} else {
			UserData.Instance.OpenTutorial(5, 4);
		}
	}

	public void SwitchDirectSellMode() {
		// The first use, when the free flag is 0, asks for confirmation. Accepting sets the flag
		// to 1 and re-enters, and that second call then toggles the mode on.
		if (!DirectSellMode && UserData.Instance.GetFreeFlg(UserData.FREE_FLG_ALREADY_DIRECT_SELL) == 0) {
			DialogPanel.OpenConfirm(
				LangManager.GetString("TEXT_CONFIRM_FIRST_DIRECT_SELL"),
				LangManager.GetString("WORD_OK"),
				LangManager.GetString("WORD_CANCEL"),
				(t) => {
					if (t) {
						UserData.Instance.SetFreeFlg(UserData.FREE_FLG_ALREADY_DIRECT_SELL, 1);
						SwitchDirectSellMode();
					}
				}
			);
			return;

		}

		DirectSellMode = !DirectSellMode;
		DirectSellModePanel.SetActive(DirectSellMode);
	}
}
