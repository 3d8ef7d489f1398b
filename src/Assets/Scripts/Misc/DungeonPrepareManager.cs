/*
 * Drives the adventure setup flow from dungeon choice to battle start. The chosen dungeon and
 * difficulty live in ThisDungeon and ThisDiff, which the row classes drive through Instance;
 * ThisDungeon must be set before SetDiff, because SetDiff branches on it. SetDungeon routes by
 * dungeon kind to the difficulty list, to a fixed difficulty or straight to confirmation. SetDiff
 * sends rogue dungeons to confirmation with a random deck and others to deck choice, SetDeck fills
 * the confirm panel, and StartAdventure validates the deck and loads the battle scene. Expedition
 * purchases paid with bonus points are handled here too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class DungeonPrepareManager : Singleton<DungeonPrepareManager> 
{
    [Header("Managers")]
    public DungeonList Dungeons;
    public DifficultyList Diffs;
    public DeckList Decks;

    [Header("Panels")]
    public GameObject DungeonPanel;
    public GameObject DiffPanel;
    public GameObject RegulationPanel;
    public CardList RegulationCardList;
    public GameObject DeckPanel;
    public GameObject ConfirmPanel;
    public GameObject BtnRecent;
    public GameObject Blackout;
    public Text LblDeck;

    public GameObject TravelPanel;

	[Header("For Confirm")]
	public DungeonList ConfirmDungeon;
	public DifficultyList ConfirmDiff;
	public CardList ConfirmCards;

	[Header("Data")]
	public DungeonMaster ThisDungeon;
	public int ThisDiff;

    [Header("Buttons")]
    public Button BtnRandom;
    public Button BtnMastery;
    public Button BtnRanking;
    public Button BtnNotorious;
	public Button BtnNewRanking;
    public Text LblMasteryNum;
    public Text LblRankingNum;
    public Text LblNotoriousNum;
	public Text LblNewRankingNum;
    public GameObject OtherPanel;
    public RectTransform OtherPanelRT;

    [Header("Master League")]
    public GameObject LeaguePanel;
    public LeagueRankRow[] RankRows;
    public Text LblMasteryScore;
    public Text LblMasteryRate;

    public static DungeonPrepareManager Instance
    {
        get
        {
            return Singleton<DungeonPrepareManager>.mInstance;
        }
        set
        {
            Singleton<DungeonPrepareManager>.mInstance = value;
        }
    }

    /// <summary>
    /// Preselection set before this panel is enabled; OnEnable applies it once and clears
    /// PreSelect. PreSelectDiff starts at -1.
    /// </summary>
    public static bool PreSelect;
    public static DungeonMaster PreSelectDungeon;
    public static int PreSelectDiff = -1;

    /// <summary>
    /// Refreshes counters and buttons each time the panel is enabled. Remaining plays are the limit
    /// minus plays used, and notorious shows 1/1 until cleared, then 0/1.
    /// </summary>
    void OnEnable()
    {
		BtnRecent.SetActive(UserData.Instance.BasicData.RecentSet);
        LblMasteryScore.text = UserData.Instance.BasicData.MasteryBestScore.ToString("N0");
        LblMasteryRate.text = UserData.Instance.BasicData.MasterLeagueRating.ToString();
        LblMasteryNum.text = string.Format("{0}/{1}", UserData.MASTERY_PLAY_NUM - UserData.Instance.BasicData.MasteryPlayed, UserData.MASTERY_PLAY_NUM);
        LblRankingNum.text = string.Format("{0}/{1}", UserData.RANKING_PLAY_NUM - UserData.Instance.BasicData.RankingPlayed, UserData.RANKING_PLAY_NUM);
        LblNotoriousNum.text = string.Format("{0}/{1}", 1 - (UserData.Instance.BasicData.NotoriousCleared ? 1 : 0), 1);
        LblNewRankingNum.text = string.Format("{0}/{1}", UserData.RANKING_PLAY_NUM - UserData.Instance.BasicData.NewRankingPlayed, UserData.RANKING_PLAY_NUM);

        Dungeons.SetListByUser();

        // With exactly one dungeon available, it is selected automatically; easy-only goes on to
        // difficulty 0 and challenge to the challenger line.
        if (UserData.Instance.BasicData.AvailableDungeons.Count == 1)
        {
            DungeonMaster single = DungeonMaster.GetByID(UserData.Instance.BasicData.AvailableDungeons.First());
            SetDungeon(single);
            if (single.EasyOnly)
            {
                SetDiff(0);
            }
            else if (single.Challenge)
            {
                SetDiff(DungeonMaster.DIFFICULTY_CHALLENGER_LINE);
            }
        }

        Debug.Log(UserData.Instance.BasicData.AvailableDungeons.Count);
        UserData.Instance.BasicData.AvailableDungeons.ForEach(delegate(string d) 
        {
            Debug.Log(d);
        });

        // Gating matches the early returns in ClickDungeonExtra: random needs a cleared dungeon,
        // the three league modes need ClearedDifficulty of at least 0, and notorious needs the
        // challenger line.
        BtnRandom.interactable = UserData.Instance.BasicData.ClearedDungeon.Count > 0;
        BtnRanking.interactable = BtnMastery.interactable = BtnNewRanking.interactable = UserData.Instance.BasicData.ClearedDifficulty >= 0;
        BtnNotorious.interactable = UserData.Instance.BasicData.ClearedDifficulty >= DungeonMaster.DIFFICULTY_CHALLENGER_LINE;

        // ThisDungeon is assigned directly, skipping SetDungeon. Ranking and realtime dungeons are
        // reopened through ClickDungeonExtra, which selects a matching dungeon by condition, and
        // any other dungeon goes straight to SetDiff with PreSelectDiff.
        if (PreSelect)
        {
            PreSelect = false;
            ThisDungeon = PreSelectDungeon;
            if (ThisDungeon.Ranking)
            {
                ClickDungeonExtra(5);
            }
            else if (ThisDungeon.ScoreByRealtime)
            {
                ClickDungeonExtra(2);
            }
            else
            {
                SetDiff(PreSelectDiff);
            }
        }
    }

    /// <summary>
    /// Showing the panel slides it in from x = -1000 to -100 over 0.6 s; stopping this object's
    /// tweens first keeps repeated opens from stacking. Hiding just deactivates it.
    /// </summary>
    public void SwitchOtherPanel(bool val)
    {
        OtherPanel.SetActive(val);
        if (val)
        {
            SetOtherPanelPos(-1000);
            iTween.Stop(this.gameObject);
            iTween.ValueTo(this.gameObject, iTween.Hash("from", -1000, "to", -100, "time", 0.6f, "easetype", iTween.EaseType.easeOutQuart, "onupdate", "SetOtherPanelPos"));
        }
    }

    /// <summary>
    /// Called by name through iTween's onupdate; only X changes.
    /// </summary>
    void SetOtherPanelPos(float x)
    {
        Vector2 pos = OtherPanelRT.anchoredPosition;
        pos.x = x;
        OtherPanelRT.anchoredPosition = pos;
    }
    /// <summary>
    /// Restores the last started dungeon and difficulty, doing nothing when none is saved. Every
    /// kind except challenge goes straight to SetDiff with the saved difficulty, bypassing
    /// SetDungeon; challenge reopens the realtime-scored mode through ClickDungeonExtra(2).
    /// </summary>
    public void ClickRecent()
    {
        if (!string.IsNullOrEmpty(UserData.Instance.BasicData.RecentDungeon))
        {
            ThisDungeon = DungeonMaster.GetByID(UserData.Instance.BasicData.RecentDungeon);
            ThisDiff = UserData.Instance.BasicData.RecentDiff;
            if (ThisDungeon.Rogue && !ThisDungeon.Mastery)
            {
                SetDiff(ThisDiff);
            }
            else if (ThisDungeon.Mastery)
            {
                SetDiff(ThisDiff);
            }
            else if (ThisDungeon.Challenge)
            {
                ClickDungeonExtra(2);
            }
            else if (ThisDungeon.Notorious)
            {
                SetDiff(ThisDiff);
            }
            else
            {
                SetDiff(ThisDiff);
            }
        }
    }

	/// <summary>
	/// Type codes are 0 for a random rogue non-mastery dungeon, 1 for mastery, 2 for
	/// realtime-scored, 5 for ranking and 3 for the notorious difficulty list; other values do
	/// nothing. Each case returns early under the same condition that disables its button in
	/// OnEnable.
	/// </summary>
	public void ClickDungeonExtra(int type)
    {
        switch(type)
        {
            case 0:
                if (UserData.Instance.BasicData.ClearedDungeon.Count <= 0)
                {
                    return;
                }
			    SetDungeon(Masters.GetOneByCond<DungeonMaster>(r => r.Rogue && !r.Mastery));
                break;
            case 1:
                if (UserData.Instance.BasicData.ClearedDifficulty < 0)
                {
				    return;
                }
                LeaguePanel.SetActive(false);
                SetDungeon(Masters.GetOneByCond<DungeonMaster>(r => r.Mastery));
                // Over the play limit, the dungeon is still selected and the dialog only warns;
                // StartAdventure checks the mastery limit again.
                if (UserData.Instance.BasicData.MasteryPlayed >= UserData.MASTERY_PLAY_NUM)
                {
                    DialogPanel.OpenDialog(LangManager.GetString("TEXT_BATTLE_ALERT_LIMIT"));
                    LoadingPanel.Close();
                }
                break;
            case 2:
                if (UserData.Instance.BasicData.ClearedDifficulty < 0)
                {
                    return;
                }
                SetDungeon(Masters.GetOneByCond<DungeonMaster>(r => r.ScoreByRealtime));
                // SetDungeon may have opened the loading panel for a restrict-card fetch; it is
                // closed here, though the fetch callback still opens the difficulty list when it
                // runs.
                if (UserData.Instance.BasicData.RankingPlayed >= UserData.RANKING_PLAY_NUM)
                {
                    DialogPanel.OpenDialog(LangManager.GetString("TEXT_BATTLE_ALERT_LIMIT"));
                    LoadingPanel.Close();
                }
                break;
            case 5:
                if (UserData.Instance.BasicData.ClearedDifficulty < 0)
                {
                    return;
                }
                SetDungeon(Masters.GetOneByCond<DungeonMaster>(r => r.Ranking));
                if (UserData.Instance.BasicData.NewRankingPlayed >= UserData.RANKING_PLAY_NUM)
                {
                    DialogPanel.OpenDialog(LangManager.GetString("TEXT_BATTLE_ALERT_LIMIT"));
                    LoadingPanel.Close();
                }
                break;
            case 3:
                if (UserData.Instance.BasicData.ClearedDifficulty < DungeonMaster.DIFFICULTY_CHALLENGER_LINE)
                {
                    return;
                }
				DiffPanel.SetActive(true);
				Diffs.SetListNotorious();
                break;
        }
	}

    /// <summary>
    /// Routes by kind. Notorious jumps to its fixed difficulty and warns if already cleared.
    /// Realtime-scored and ranking dungeons fetch their restrict-card list only while it is null,
    /// opening the difficulty list in the callback; once loaded, they fall through to the plain
    /// difficulty list. Mastery fixes the challenger-line difficulty and goes to confirmation with
    /// a random deck, setting ThisDiff directly instead of through SetDiff.
    /// </summary>
    public void SetDungeon(DungeonMaster master)
    {
        ThisDungeon = master;
        if (ThisDungeon.Notorious)
        {
            SetDiff(ThisDungeon.NotoriousDiff);
            if (UserData.Instance.BasicData.NotoriousCleared)
            {
                DialogPanel.OpenDialog(LangManager.GetString("TEXT_BATTLE_ALERT_LIMIT"));
            }
        }
        else if (ThisDungeon.ScoreByRealtime && UserData.Instance.BasicData.RankingRestrictCards == null)
        {
            LoadingPanel.Open(string.Empty);
            // GameData.RealTime is passed to the fetch; its callback opens the difficulty list and
            // closes the loading panel opened above.
            ParseUserManager.SetRankingRestrictCards(GameData.RealTime, delegate(bool t)
            {
                DiffPanel.SetActive(true);
                Diffs.SetListByDungeon(ThisDungeon);
                LoadingPanel.Close();
            });
        }
        else if (ThisDungeon.Ranking && UserData.Instance.BasicData.NewRankingRestrictCards == null)
        {
            LoadingPanel.Open(string.Empty);
            ParseUserManager.SetNewRankingRestrictCards(GameData.RealTime, delegate(bool t)
            {
                DiffPanel.SetActive(true);
                Diffs.SetListByDungeon(ThisDungeon);
                LoadingPanel.Close();
            });
        }
        else if (ThisDungeon.Mastery)
        {
            ThisDiff = DungeonMaster.DIFFICULTY_CHALLENGER_LINE;
            ConfirmPanel.SetActive(true);
            LblDeck.text = "Random Deck";
            ConfirmDungeon.SetOne(ThisDungeon);

            ConfirmDiff.SetOne(ThisDiff);
            // Clears leftover card rows, since no deck is chosen for a random-deck run.
            GOHelper.RemoveAllChildren(ConfirmCards.GridList);
        }
        else
        {
            DiffPanel.SetActive(true);
            Diffs.SetListByDungeon(ThisDungeon);
        }
    }

    /// <summary>
    /// Lists the restrict cards for the current mode as RANKING_RESTRICT cards: the realtime list
    /// for realtime-scored dungeons, otherwise the new-ranking list.
    /// </summary>
    public void OpenRankingRegulation()
    {
        RegulationPanel.SetActive(true);
        List<RowDataBase> mrows = new List<RowDataBase>();
        List<string> mregs = ThisDungeon.ScoreByRealtime ? UserData.Instance.BasicData.RankingRestrictCards : UserData.Instance.BasicData.NewRankingRestrictCards;
        foreach (string card in mregs)
        {
            mrows.Add(new ListCardData() { ThisCard = StoredCardData.NewInstance(card, false, 0, string.Empty, 0), ThisType = SelectionCard.CARD_TYPE.RANKING_RESTRICT});
        }
        RegulationCardList.SetData(mrows);
    }

	/// <summary>
	/// Rogue dungeons skip deck choice and confirm with a random deck; others open the deck panel.
	/// </summary>
	public void SetDiff(int diff)
    {
		ThisDiff = diff;
		if (ThisDungeon.Rogue)
		{
			ConfirmPanel.SetActive(true);
			LblDeck.text = "Random Deck";
			ConfirmDungeon.SetOne(ThisDungeon);

			ConfirmDiff.SetOne(ThisDiff);
			GOHelper.RemoveAllChildren(ConfirmCards.GridList);
		}
		else
		{
			DeckPanel.SetActive(true);
		}
	}

    public void SetDeck(StoredDeckSet deck)
    {
        // Decks failing UsableDeck are refused with the same-cards error, and nothing changes.
        if (!deck.UsableDeck())
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_ERROR_DUNGEON_SAME_CARDS"));
            return;
        }

		// Copies the deck's cards into the current deck, then moves this deck to the front of the
		// deck list; if it was not in the list, Insert still adds it at the front.
		UserData.Instance.BasicData.CurrentDeckCards = deck.Cards.ToList<StoredCardData>();
        UserData.Instance.DeckData.Decks.Remove(deck);
        UserData.Instance.DeckData.Decks.Insert(0, deck);

        ConfirmPanel.SetActive(true);

   		ConfirmDungeon.SetOne(ThisDungeon);
    	ConfirmDiff.SetOne(ThisDiff);

		List<RowDataBase> cdata = new List<RowDataBase>();
		foreach (StoredCardData card in UserData.Instance.BasicData.CurrentDeckCards)
		{
			cdata.Add(new ListCardData() { ThisCard = card, ThisType = SelectionCard.CARD_TYPE.VIEW });
		}
        LblDeck.text = deck.DeckName;
		ConfirmCards.SetData(cdata);
    }

	/// <summary>
	/// Checks run in order, and each failure stops the start: card storage full (offers to open the
	/// cards menu), fewer cards than DECK_INCLUDE_CARD_MAX, rarity rules, then the mastery play
	/// limit. On success, a mastery play is consumed and the choice is stored as recent and handed
	/// to BattleController. After 2.5 s, the battle scene loads additively.
	/// </summary>
	public void StartAdventure()
	{
		if (UserData.Instance.CardData.PossCards.Count >= UserData.Instance.BasicData.CardPossMax)
		{
            DialogPanel.OpenConfirm(LangManager.GetString("TEXT_ERROR_TOO_MANY_CARDS"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t)
            {
                if (t)
                {
                    Application.LoadLevelAdditiveAsync("menu-cards");
                    Destroy(this.gameObject);
                }
            });
            return;
		}

        if (UserData.Instance.BasicData.CurrentDeckCards.Count < UserData.DECK_INCLUDE_CARD_MAX)
        {
            DialogPanel.OpenToast(string.Format(LangManager.GetString("TEXT_BATTLE_START_LOWCARDS"), UserData.DECK_INCLUDE_CARD_MAX));
            return;
        }

        // Every card is checked against all flags: Below flags forbid rarity above N, and Equal
        // flags require exactly N. For example, a rarity-3 card with Rarity2Below set fails
        // because 3 > 2.
        bool forbidden = false;
        foreach (StoredCardData card in UserData.Instance.BasicData.CurrentDeckCards)
        {
            if (card.ThisMaster().Rarity > 1 && ThisDungeon.Rarity1Below)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity > 2 && ThisDungeon.Rarity2Below)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity > 3 && ThisDungeon.Rarity3Below)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity != 1 && ThisDungeon.Rarity1Equal)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity != 2 && ThisDungeon.Rarity2Equal)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity != 3 && ThisDungeon.Rarity3Equal)
            {
                forbidden = true;
            }
            if (card.ThisMaster().Rarity != 4 && ThisDungeon.Rarity4Equal)
            {
                forbidden = true;
            }
        }

        if (forbidden)
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_BATTLE_START_RARITY_RESTRICT"));
            return;
        }

        bool limit = false;
        if (ThisDungeon.Mastery && UserData.Instance.BasicData.MasteryPlayed >= UserData.MASTERY_PLAY_NUM)
        {
            limit = true;
        }

        if (limit)
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_BATTLE_START_LIMIT"));
            return;
        }

        if (ThisDungeon.Mastery)
        {
            // When this play reaches the limit, the mastery dungeon is dropped from the available
            // list.
            UserData.Instance.BasicData.MasteryPlayed++;
            if (UserData.Instance.BasicData.MasteryPlayed >= UserData.MASTERY_PLAY_NUM)
            {
                UserData.Instance.BasicData.AvailableDungeons.Remove(ThisDungeon.ID);
            }
        }

        // The same ID and difficulty go both to the save data that ClickRecent reads and to
        // BattleController's static fields.
        UserData.Instance.BasicData.RecentDungeon = BattleController.InitDungeonID = ThisDungeon.ID;
        UserData.Instance.BasicData.RecentDiff = BattleController.DungeonDifficulty = ThisDiff;
        UserData.Instance.BasicData.RecentSet = true;
        LoadingPanel.Open(string.Empty);
        Blackout.SetActive(true);

        // The delay runs while the blackout and loading panel are shown; after the battle load
        // starts, every MainMenu object and this panel are destroyed.
        AsyncManager.AddDelayedAction(2.5f, delegate
        {
            Application.LoadLevelAdditiveAsync("battle");
            foreach (MainMenu destroyObj in FindObjectsOfType<MainMenu>())
            {
                Destroy(destroyObj.gameObject);
            }

            Destroy(this.gameObject);
        });
	}

	/// <summary>
	/// In an expedition past its end time, confirming the finish dialog grants FinishExpedition's
	/// rewards and reloads the header. Before the end time, only a toast with the end time appears;
	/// outside an expedition, the travel panel opens.
	/// </summary>
	public void OpenTravelDialog()
	{
		if (UserData.Instance.BasicData.InExpedition)
		{
			if (GameData.RealTime >= UserData.Instance.BasicData.ExpeditionEndTime)
			{
				DialogPanel.OpenDialog(LangManager.GetString("TEXT_EXPEDITION_FINISH"), delegate(bool t)
				{
					AudioManager.PlaySE("gold");

					RewardListManager.Instance.OpenRewards(UserData.Instance.FinishExpedition(), delegate(bool t2)
					{
						MainHeaderManager.ReloadData();
					});
				});
			}
			else
			{
				DialogPanel.OpenToast(string.Format(LangManager.GetString("TEXT_EXPEDITION_CONTINUE"), DateHelper.GetTimeShortString(UserData.Instance.BasicData.ExpeditionEndTime)));
			}
		}
		else
		{
			TravelPanel.SetActive(true);
		}
	}

	/// <summary>
	/// level indexes two parallel tables, so it must be 0–3; level 2 costs 10 bonus points for 8
	/// hours. The end time is fixed when the dialog opens, not when OK is pressed.
	/// </summary>
	public void SelectTravelTime(int level)
	{
		int[] cost = { 1, 5, 10, 25 };
        int[] hour = { 1, 3, 8, 16 };
		int mcost = cost[level];
        int mhour = hour[level];

        DateTime EndTime = GameData.RealTime.AddHours(mhour);

		DialogPanel.OpenConfirm(string.Format(LangManager.GetString("TEXT_EXPEDITION_CONFIRM"), mcost.ToString(), mhour.ToString(), DateHelper.GetTimeShortString(EndTime)), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t)
		{
			if (t)
			{
				// The point balance is checked only on OK; the cost is then spent with one
				// UseBonusPoint(1) call per point, for example five calls for level 1.
				if (mcost > UserData.Instance.TotalBonusPoint)
				{
					DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_SOUL"));
					return;
				}

				while (mcost > 0)
				{
					UserData.Instance.UseBonusPoint(1);
					mcost--;
				}

				MainHeaderManager.ReloadData();

                AudioManager.PlaySE("gold");
				UserData.Instance.StartExpedition(level, EndTime);

				DialogPanel.OpenToast(string.Format(LangManager.GetString("TEXT_EXPEDITION_START"), DateHelper.GetTimeShortString(EndTime)));

                TravelPanel.SetActive(false);
			}
		});
	}

    public void OpenAboutMasterLeague()
    {
        // Opens the league info page from a localized URL string.
        WebHelper.OpenURL(LangManager.GetString("URL_ABOUT_LEAGUE"));
    }
}
