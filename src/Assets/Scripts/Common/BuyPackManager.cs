/*
 * Opens card packs, either the daily pack or a gem-priced pack from a chosen series, then plays a
 * short card-dealing animation before handing the cards to the reward list. Both paths first check
 * inventory space (and, for gems, the balance), then ask for confirmation; the confirmed path
 * publishes cards from UserData and passes them to OpenPack. OpenPack stores the rewards in
 * result, tweens the blank cards and a whiteout overlay, and arms a 3-second timeout. SkipEffect
 * ends the animation, called either by that timeout or by ForceSkipEffect, and AffectNo ties each
 * skip to the run that started it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public class BuyPackManager : MonoBehaviour
{
    //===================
    [Header("Targets")]
    public Button BtnDaily;
    public GameObject EffectPanel;
    public RectTransform[] BlankCards;
    public Image Whiteout;
    public Color ClrWhiteout;
	public Toggle TglConfirm;
	public GameObject AwakenSale;
	public GameObject RaritySale;
    //===================
    List<ListCardData> result;
    /// <summary>
    /// Effecting is true while the animation runs; EffectEnd is set once it has been skipped.
    /// </summary>
    bool Effecting, EffectEnd;
    /// <summary>
    /// Random token of the current animation run; SkipEffect ignores any call carrying a different
    /// token.
    /// </summary>
    int AffectNo;
    //===================
    void OnEnable()
    {
        // Refreshed on each enable so the daily button and sale badges match the current state.
        BtnDaily.interactable = UserData.Instance.BasicData.CanGainDailyPack;
		AwakenSale.SetActive (GameData.InAwakenBonus ());
		RaritySale.SetActive (GameData.InPackRarityBonus ());
    }

    public void OpenDailyPack()
    {
        // Guards callers other than the button, which may still invoke this after the pack was
        // claimed.
        if (!UserData.Instance.BasicData.CanGainDailyPack)
            return;

        //持てるカードの枚数が足りてるか
        if (UserData.Instance.CardData.PossCards.Count >= UserData.Instance.BasicData.CardPossMax)
        {
            DialogPanel.OpenConfirm(LangManager.GetString("TEXT_ERROR_TOO_MANY_CARDS"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) =>
            {
                if (t)
                {
                    Application.LoadLevelAdditiveAsync("menu-cards");
                    // Loads the card menu scene on top of the current one and removes this pack
                    // screen.
                    Destroy(gameObject);
                }
            });
            return;
        }

        //--------------------
        DialogPanel.OpenConfirm(LangManager.GetString("TEXT_CONFIRM_DAILY_PACK"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) =>
        {
            if (t)
            {
                // The flag is cleared and saved before cards are published, so the daily pack
                // cannot be claimed again from this button.
                UserData.Instance.BasicData.CanGainDailyPack = BtnDaily.interactable = false;
                UserData.Instance.SaveBasic();
                MainHeaderManager.ReloadData();
                ParseUserManager.SendAnalytics(UserData.ANALYTICS_OPEN_DAILY_PACK, new Dictionary<string, string>());

                OpenPack(UserData.Instance.PublishDailyCards(0));
            }
        });
    }

    public void OpenGemPack(CardPackRow SelectedRow)
    {
        int SeriesNo = SelectedRow.SeriesNo;

        //持てるカードの枚数が足りてるか
        if (UserData.Instance.CardData.PossCards.Count >= UserData.Instance.BasicData.CardPossMax)
        {
            DialogPanel.OpenConfirm(LangManager.GetString("TEXT_ERROR_TOO_MANY_CARDS"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) =>
            {
                if (t)
                {
                    Application.LoadLevelAdditiveAsync("menu-cards");
                    Destroy(gameObject);
                }
            });
            return;
        }

        //ジェム足りてるか
        if (!UserData.Instance.EnoughGem(UserData.PACK_COST_GEM))
        {
            DialogPanel.OpenDialog(LangManager.GetString("TEXT_COST_LACK_GEM"));
            return;
        }

        if (TglConfirm.isOn)
        {
            // The cost is staged as temporary currency in both branches; it is committed only in
            // OKForOpenGemPack.
            UserData.Instance.SetTempCurrency(0, -UserData.PACK_COST_GEM, 0);
            OKForOpenGemPack(SeriesNo);
        }
        else
        {
            //確認ダイアログ

            UserData.Instance.SetTempCurrency(0, -UserData.PACK_COST_GEM, 0);

            // The key ends in "1" during a pack rarity bonus and "0" otherwise, choosing the bonus
            // text inserted into the confirm message.
            string PackBonusStr = LangManager.GetString("TEXT_CONFIRM_GEM_PACK_BONUS" + (GameData.InPackRarityBonus() ? "1" : "0"));

            DialogPanel.OpenConfirm(
                (string.Format(LangManager.GetString("TEXT_CONFIRM_GEM_PACK"), SelectedRow.ThisMaster.DispName, PackBonusStr)),
                LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), (t) =>
                {
                    if (t)
                    {
                        OKForOpenGemPack(SeriesNo);
                    }
                    // Runs after the OK branch as well as on cancel, so on a purchase it follows
                    // ApplyTempCurrency.
                    UserData.Instance.ResetTempCurrency();
                });
        }
    }

    void OKForOpenGemPack(int SeriesNo)
    {
        // Commits the staged gem cost before the quest check, analytics and card publishing.
        UserData.Instance.ApplyTempCurrency();

        UserData.Instance.CheckQuestStates("OpenGemPack", "1");
        MainHeaderManager.ReloadData();
        ParseUserManager.SendAnalytics(UserData.ANALYTICS_OPEN_GEM_PACK, new Dictionary<string, string>() { { "PackNo", SeriesNo.ToString() } });

        OpenPack(UserData.Instance.PublishGemCards(SeriesNo));
    }

    void OpenPack(List<StoredCardData> list)
    {
        LoadingPanel.Open("");

        result = new List<ListCardData>();
        foreach (StoredCardData card in list)
        {
            result.Add(new ListCardData { ThisCard = card, ThisType = SelectionCard.CARD_TYPE.REWARD });

            //新カード処理
            card.ThisIsNew = UserData.Instance.AddNewCard(card, true);
        }

        // Saves once, after every card has been added and before any animation starts.
        UserData.Instance.SaveTotalImmediately();

        // Keeps the overlay's own colour so SetWhiteout later changes only its alpha.
        ClrWhiteout = Whiteout.color;
        SetWhiteout(0);
        for (int i = 0; i < BlankCards.Length; i++)
        {
            SetScale(0, i);
            SetPos(0, i);
        }
        EffectPanel.SetActive(true);

        Effecting = true;
        EffectEnd = false;

        // A fresh token for each run; the timeout captures ThisAffectNo, so a timeout left from an
        // earlier pack returns early in SkipEffect once a newer pack has started.
        int ThisAffectNo = AffectNo = UnityEngine.Random.Range(0, 100000000);

        LoadingPanel.Close();

        AudioManager.PlaySE("appear");
        AudioManager.PlaySE("shuffle");

        // Stops tweens left from a previous run so they do not keep writing into the blank cards.
        iTween.Stop(gameObject);

        // Low quality mode swaps both easings for linear motion.
        iTween.EaseType t1 = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
        iTween.EaseType t2 = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeInQuart;

        for (int i = 0; i < BlankCards.Length; i++)
        {
            // Card i starts 0.2*i seconds in, growing to full scale while sliding to x=160, then
            // shrinks to half scale while moving to 90*i-180; five cards end at x -180, -90, 0, 90
            // and 180.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f,
                                                   "delay", 0.2f * i,
                                                   "easetype", t1,
                                                   "onupdate", "SetScale" + i));

            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.5f, "time", 0.5f,
                                                   "delay", 0.2f * i + 0.5f,
                                                   "easetype", t2,
                                                   "onupdate", "SetScale" + i));

            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 160, "time", 0.5f,
                                                   "delay", 0.2f * i,
                                                   "easetype", t1,
                                                   "onupdate", "SetPos" + i));

            iTween.ValueTo(gameObject, iTween.Hash("from", 160, "to", 90 * i - 180, "time", 0.5f,
                                                   "delay", 0.2f * i + 0.5f,
                                                   "easetype", t2,
                                                   "onupdate", "SetPos" + i));
        }

        // Alpha rises from 0 to 1 over 2 seconds after a 0.5-second delay, so the overlay is
        // opaque at 2.5 seconds, just before the 3-second timeout.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 2, "delay", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "SetWhiteout"));

        //強制終了
        AsyncManager.AddDelayedAction(3.0f, () =>
        {
            // Effecting is false once the run was skipped by hand, so the reward list is not
            // opened a second time.
            if (Effecting)
                SkipEffect(ThisAffectNo);
        });
    }

    /// <summary>
    /// iTween's onupdate calls a method by name with one value, so each card index needs its own
    /// one-argument wrapper; these cover indexes 0 to 4.
    /// </summary>
    void SetScale0(float val) { SetScale(val, 0); }
    void SetScale1(float val) { SetScale(val, 1); }
    void SetScale2(float val) { SetScale(val, 2); }
    void SetScale3(float val) { SetScale(val, 3); }
    void SetScale4(float val) { SetScale(val, 4); }
    void SetScale(float val, int i)
    {
        RectTransform t = BlankCards[i];
        t.localScale = Vector3.one * val;
    }

    void SetPos0(float val) { SetPos(val, 0); }
    void SetPos1(float val) { SetPos(val, 1); }
    void SetPos2(float val) { SetPos(val, 2); }
    void SetPos3(float val) { SetPos(val, 3); }
    void SetPos4(float val) { SetPos(val, 4); }
    void SetPos(float val, int i)
    {
        // Only x changes; the y and z of the anchored position are kept.
        Vector3 v = BlankCards[i].anchoredPosition;
        v.x = val;
        BlankCards[i].anchoredPosition = v;
    }

    void SetWhiteout(float a)
    {
        ClrWhiteout.a = a;
        Whiteout.color = ClrWhiteout;
    }

    public void ForceSkipEffect()
    {
        // Passes the current token, so this always ends the latest run.
        SkipEffect(AffectNo);
    }
    public void SkipEffect(int ANo)
    {
        if (AffectNo != ANo)
            return;

        EffectPanel.SetActive(false);

        Effecting = false;
        EffectEnd = true;

        OpenRewardList();
    }

    void OpenRewardList()
    {
        // The callback given to the reward list does nothing.
        RewardListManager.Instance.OpenRewards(result, (t) =>
        {
        });
    }

	public void OpenSaleInfo()
	{
		WebHelper.OpenURL ("http://game.example/sale-info");
	}
}
