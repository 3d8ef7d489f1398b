/*
 * Shows owned cards or dictionary cards as horizontally paged grids. Only the current page and its
 * neighbours stay alive. Card and page objects are recycled through the Usable* pools rather than
 * destroyed. _InitPagingData fills the pools and builds the first pages. ListMoveToPage slides
 * pages into place; pages that drift out of range go back to the pools and are rebuilt on the
 * other side. Pages are filled one card per frame by _AddNewPage. The same component also runs
 * bulk selling, mass-sell and protect modes, and buying more card slots, all through temporary
 * currency previews shown in confirm dialogs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using LitJson;

public class CardList : GridPanelBase
{
    /// <summary>
    /// Number of pages kept on each side of CurrentPage, so at most 3 pages exist at once (1 + 2 ×
    /// 1).
    /// </summary>
    public const int PAGE_RANGE_MAX = 1;

    [Header("Data")]
    public SelectionCard.CARD_TYPE ListType;
    public bool IsMassSellMode = false;
    public bool IsProtectMode = false;
    /// <summary>
    /// Set when a page move jumps more than one page, so pages snap with a short linear tween
    /// instead of the spring animation.
    /// </summary>
    private bool SkipMovingEffect = false;

    [Header("Prefabs")]
    public GameObject BlankPrefab;
    public GameObject PagePrefab;

    public Button BtnPrev;
    public Button BtnNext;
    public Text LblPage;

    public Text LblNum;
    public GameObject SearchPanel;
    public GameObject MassSellPanel;
    public GameObject ProtectPanel;
    public ClosingCard closing;

    public Text LblArousalStone;

    [Header("Targets")]
    public List<SelectionCard> UsableCards = new List<SelectionCard>();
    /// <summary>
    /// Pool of inactive blank cards that AddBlankCard takes from first.
    /// </summary>
    public List<SelectionCard> UsableBlanks = new List<SelectionCard>();
    /// <summary>
    /// Pool of inactive page objects that _AddNewPage reuses before it instantiates PagePrefab.
    /// </summary>
    public List<CardPage> UsablePages = new List<CardPage>();

    [Header("Data")]
    public List<StoredCardData> ListCards = new List<StoredCardData>();

    public int CurrentPage = 1;
    public int MaxPage = 1;
    public int PageListCount = 20;
    public float PageWidth = 400f;

    /// <summary>
    /// Points every child card back at this list so it can call UnselectCards, RemoveRealCard and
    /// so on.
    /// </summary>
    public override void AfterSetData()
    {
        foreach (var card in GetComponentsInChildren<SelectionCard>())
        {
            card.CardsParent = this;
        }
    }

    // 初期化
    public void InitPagingData()
    {
        // SetNum runs before ListCards is reassigned. The build itself runs as a coroutine behind
        // the loading panel, which _InitPagingData closes.
        GameData.RefreshMemory();
        SetNum();

        ListCards = UserData.Instance.CardData.PossCards;
        LoadingPanel.Open(string.Empty);
        StartCoroutine(_InitPagingData());
    }

    bool Searching = false;
    public void InitPagingDataSearch(InputField ipf)
    {
        GameData.RefreshMemory();
        // Marks the list as filtered, so closing the search panel reloads the full owned list.
        Searching = true;

        ListCards = UserData.Instance.CardData.SearchedPossCards(ipf.text);
        LoadingPanel.Open(string.Empty);
        StartCoroutine(_InitPagingData());
    }

    public void InitDictPagingData()
    {
        GameData.RefreshMemory();
        SetNum();

        ListCards = UserData.Instance.DictCards();
        LoadingPanel.Open(string.Empty);
        StartCoroutine(_InitPagingData());
    }

    /// <summary>
    /// Returns every existing page and card under GridList to the pools, deactivated. It then
    /// recomputes MaxPage and builds up to three pages, one per frame. For example, 45 cards at 20
    /// per page give MaxPage = ceil(2.25) = 3. With no cards MaxPage is 0, and no page is built.
    /// </summary>
    IEnumerator _InitPagingData()
    {
        // Maxを計算
        // 表示できるページによって、最初に生成するページを決める
        foreach (var cp in GridList.GetComponentsInChildren<CardPage>())
        {
            foreach (var s in cp.GetComponentsInChildren<SelectionCard>())
            {
                UsableCards.Add(s);
                s.gameObject.SetActive(false);
            }
            cp.gameObject.SetActive(false);
            UsablePages.Add(cp);
        }

        CurrentPage = 1;
        MaxPage = Mathf.CeilToInt((float)ListCards.Count / (float)PageListCount);

        SetButtonsEnable();

        // Only pages 1 to 3 are built at start, because CurrentPage is 1 and its neighbours lie
        // within PAGE_RANGE_MAX.
        int reach_range = Mathf.Min(MaxPage, (PAGE_RANGE_MAX * 2 + 1));
        for (int i = 0; i < reach_range; i++)
        {
            var page = i + 1;
            AddNewPage(page, UserData.Instance.CardData.GetByPage(ListCards, page, PageListCount));
            yield return null;
        }

        LoadingPanel.Close();
    }

    // キャラクター選択
    public void UnselectCards(SelectionCard Selected)
    {
        foreach (var c in GetComponentsInChildren<SelectionCard>())
        {
            c.SetSelectedFrame(false);
        }
        Selected.SetSelectedFrame(true);
    }

    // カードを閉じる
    public void CloseBlankCards(float time = 0.6f)
    {
        foreach (var c in GetComponentsInChildren<SelectionCard>())
        {
            if (c.IsBlank)
            {
                c.ClosingCard(time);
            }
        }
    }

    /// <summary>
    /// A card whose x scale is below 1 is treated as closed; blanks are left as they are.
    /// </summary>
    public void OpenClosedCards(float time = 0.6f)
    {
        foreach (var c in GetComponentsInChildren<SelectionCard>())
        {
            if (c.rt.localScale.x < 1f && !c.IsBlank)
            {
                c.OpeningCard(time);
            }
        }
    }

    /// <summary>
    /// Returns the card to the reuse pool. Stopping its tweens first keeps a running animation from
    /// moving it after it is hidden.
    /// </summary>
    public void RemoveRealCard(SelectionCard sc)
    {
        UsableCards.Add(sc);
        iTween.Stop(sc.gameObject);
        sc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Like RemoveRealCard, but the card fades out through its scale instead of being hidden at
    /// once.
    /// </summary>
    public void FadeoutRealCard(SelectionCard sc)
    {
        UsableCards.Add(sc);
        iTween.Stop(sc.gameObject);
        sc.FadingOutCardScale();
    }

    public void RemoveAllRealCard()
    {
        foreach (var s in GetComponentsInChildren<SelectionCard>())
        {
            RemoveRealCard(s);
        }
    }

    public void ClearBlanks()
    {
        // The blanks are collected into an array first, so the loop does not walk the child list
        // while cards are being removed from it.
        foreach (var s in GetComponentsInChildren<SelectionCard>().Where(sc => sc.IsBlank).ToArray())
        {
            RemoveBlank(s);
        }
    }

    public void RemoveBlank(SelectionCard sc)
    {
        UsableBlanks.Add(sc);
        iTween.Stop(sc.gameObject);
        sc.gameObject.SetActive(false);

        // Restores full width, so a pooled blank that was shrunk comes back open and is not
        // counted as closed by OpenClosedCards.
        sc.ScaleX(1f);
    }

    /// <summary>
    /// Enables each card only if the player battler can currently use it.
    /// </summary>
    public void SetAllUsable()
    {
        foreach (var c in GetComponentsInChildren<SelectionCard>())
        {
            c.SetEnable(c.CanUse(BattleController.Instance.PlayerBattler));
        }
    }

    public void CloseUnPickedCard(float time = 0.6f)
    {
        foreach (var c in GetComponentsInChildren<SelectionCard>())
        {
            c.Selectable = false;
            // Only cards not yet clicked are closed; selection is turned off on every card.
            if (!c.GetComponent<SelectionCardOperater>().IsClickedOnce)
            {
                c.ClosingCard(time);
            }
        }
    }

    public SelectionCard AddNewCard(ListCardData data)
    {
        var go = AddNewRow(data, RowPrefab);
        go.GetComponent<SelectionCard>().CardsParent = this;
        return go.GetComponent<SelectionCard>();
    }

    public SelectionCard AddBlankCard(ListCardData data)
    {
        // Reuses the first pooled blank. Detaching and reattaching it makes it the last child, so
        // it appears at the end of the grid.
        if (UsableBlanks.Count > 0)
        {
            var sc = UsableBlanks.FirstOrDefault();
            UsableBlanks.RemoveAt(0);
            sc.transform.SetParent(null);
            sc.transform.SetParent(transform);
            sc.gameObject.SetActive(true);
            return sc;
        }

        var go = AddNewRow(data, BlankPrefab);
        go.GetComponent<SelectionCard>().CardsParent = this;
        return go.GetComponent<SelectionCard>();
    }

    /// <summary>
    /// Sets the new current page, then moves or recycles each existing page one per frame. It then
    /// adds any of the pages CurrentPage-1 to CurrentPage+1 that are still missing and lie within
    /// 1..MaxPage. The loading panel stays open the whole time.
    /// </summary>
    public IEnumerator ListMoveToPage(int page, int range = 1)
    {
        SkipMovingEffect = (range != 1);

        CurrentPage = page;

        List<int> pages = new List<int>();
        SetButtonsEnable();
        LoadingPanel.Open(string.Empty);

        foreach (var cp in GetComponentsInChildren<CardPage>())
        {
            MovePagePosition(cp);
            yield return null;
        }

        foreach (var cp in GetComponentsInChildren<CardPage>())
        {
            pages.Add(cp.page);
        }

        // Stops adding pages if the list has been deactivated partway through.
        for (int p = CurrentPage - 1; p <= CurrentPage + 1; p++)
        {
            if (!gameObject.activeSelf)
                break;

            if (p > 0 && !pages.Contains(p) && p <= MaxPage)
            {
                AddNewPage(p, UserData.Instance.CardData.GetByPage(ListCards, p, PageListCount));
                yield return null;
            }
        }

        pages.Clear();
        pages = null;
        LoadingPanel.Close();
    }

    // ページ送り
    public void ListPagePrev(int range = 1)
    {
        // Nothing happens on the first page. The target page comes from NumberHelper.Range with
        // bounds 1 and MaxPage, and a range above 1 turns on the snap-style move.
        if (CurrentPage <= 1) return;

        var next = NumberHelper.Range(1, CurrentPage - range, MaxPage);
        StartCoroutine(ListMoveToPage(next, range));
    }

    public void ListPageNext(int range = 1)
    {
        // Nothing happens on the last page. The target comes from NumberHelper.Range over
        // 1..MaxPage, as in ListPagePrev.
        if (CurrentPage >= MaxPage) return;

        var next = NumberHelper.Range(1, CurrentPage + range, MaxPage);
        StartCoroutine(ListMoveToPage(next, range));
    }

    // 新しいPageを追加
    private void AddNewPage(int page, List<StoredCardData> cards)
    {
        StartCoroutine(_AddNewPage(page, cards));
    }

    /// <summary>
    /// Takes a pooled page or instantiates one, and places it at its offset from CurrentPage. After
    /// one frame it fills the page with one card per frame, reusing pooled cards before creating
    /// new ones. In dictionary mode, cards the user has not collected are shown as blanks.
    /// </summary>
    private IEnumerator _AddNewPage(int page, List<StoredCardData> cards)
    {
        CardPage cp;
        GameObject go;
        if (UsablePages.Count > 0)
        {
            cp = UsablePages.First();
            UsablePages = UsablePages.Skip(1).ToList();
            go = cp.gameObject;
            go.SetActive(true);
        }
        else
        {
            go = GOHelper.AddLoadedUI(PagePrefab, GridList.transform);
            cp = go.GetComponent<CardPage>();
        }

        cp.page = page;
        cp.SetPosX(PagePosition(page));

        // The page is positioned and active before cards start arriving on later frames.
        yield return null;

        List<SelectionCard> SortingList = new List<SelectionCard>();
        foreach (var cd in cards)
        {
            // The fill stops if the page was recycled by MovePagePosition or the list was hidden
            // while it ran; cards not yet placed are simply not added.
            if (!cp.gameObject.activeSelf)
                break;
            if (!gameObject.activeSelf)
                break;

            if (UsableCards.Count > 0)
            {
                var sc = UsableCards.First();
                UsableCards = UsableCards.Skip(1).ToList();
                sc.gameObject.SetActive(true);
                sc.transform.SetParent(go.transform);
                sc.SetData(new ListCardData { ThisCard = cd, ThisType = ListType });

                if (ListType == SelectionCard.CARD_TYPE.DICT && !UserData.Instance.BasicData.DictCards.Contains(cd.CardID))
                    sc.SetBlank();
                SortingList.Add(sc);
            }
            else
            {
                var lcd = new ListCardData { ThisCard = cd, ThisType = ListType };

                var sc = AddNewCard(lcd);
                sc.transform.SetParent(go.transform); 
                // Newly created cards are opened instantly, with 0 time, so they appear at full
                // size.
                sc.OpeningCard(0f);
                if (ListType == SelectionCard.CARD_TYPE.DICT && !UserData.Instance.BasicData.DictCards.Contains(cd.CardID))
                    sc.SetBlank();
                SortingList.Add(sc);
            }
            yield return null;
        }

        // Detaching and reattaching each card in list order makes the sibling order match the card
        // order, whatever order the pooled cards arrived in.
        foreach (var sorted in SortingList)
        {
            sorted.transform.SetParent(null);
            sorted.transform.SetParent(go.transform);
        }
        SortingList.Clear();
        SortingList = null;

        go = null;
        cp = null;
    }

    /// <summary>
    /// Recycles a page that is now out of range, and builds the page that replaces it on the
    /// opposite side. Pages still in range are tweened to their new x position through
    /// CardPage.SetPosX.
    /// </summary>
    private void MovePagePosition(CardPage cp)
    {
        if (!PageInRange(cp.page))
        {
            int newPage = NewPageForRange(cp.page);

            // No replacement is built past either end of the list.
            if (newPage > 0 && newPage <= MaxPage)
            {
                AddNewPage(newPage, UserData.Instance.CardData.GetByPage(ListCards, newPage, PageListCount));
            }

            foreach (var s in cp.GetComponentsInChildren<SelectionCard>())
            {
                UsableCards.Add(s);
                s.gameObject.SetActive(false);
            }
            cp.gameObject.SetActive(false);
            UsablePages.Add(cp);
        }
        else if (SkipMovingEffect)
        {
            iTween.ValueTo(cp.gameObject, iTween.Hash(
                "from", cp.PosX,
                "to", PagePosition(cp.page),
                "easetype", iTween.EaseType.linear,
                "time", 0.1f,
                "onupdate", "SetPosX"
            ));
        }
        else
        {
            // Low-quality mode uses a linear ease in place of the spring.
            iTween.EaseType e = (GameData.IsLowQuality) ? iTween.EaseType.linear : iTween.EaseType.spring;

            // MoveTo
            iTween.ValueTo(cp.gameObject, iTween.Hash(
                "from", cp.PosX,
                "to", PagePosition(cp.page),
                "easetype", e,
                "time", 0.6f,
                "onupdate", "SetPosX"
            ));
        }
    }

    public void SetButtonsEnable()
    {
        // Also refreshes the page label, for example "2/3".
        BtnPrev.interactable = CurrentPage > 1;
        BtnNext.interactable = CurrentPage < MaxPage;
        LblPage.text = string.Format("{0}/{1}", CurrentPage, MaxPage);
    }

    /// <summary>
    /// Signed offset from the current page: a negative result means the page lies to the left.
    /// </summary>
    public int PageCenterDistance(int page)
    {
        return (page - CurrentPage);
    }

    public bool PageInRange(int page)
    {
        int d = PageCenterDistance(page);

        if (d > PAGE_RANGE_MAX)
            return false;

        if (d < -PAGE_RANGE_MAX)
            return false;

        return true;
    }

    /// <summary>
    /// Mirrors an out-of-range page to the other side of the window. For example, moving from page
    /// 2 to page 3 leaves page 1 at distance -2, so newPage = 1 + 3 = 4, at distance +1. A result
    /// that is still out of range, after a jump of several pages, gives -1.
    /// </summary>
    public int NewPageForRange(int page)
    {
        int d = PageCenterDistance(page);
        int newPage = -1;

        if (d > PAGE_RANGE_MAX)
            newPage = page - (PAGE_RANGE_MAX * 2 + 1);

        if (d < -PAGE_RANGE_MAX)
            newPage = page + (PAGE_RANGE_MAX * 2 + 1);

        return PageInRange(newPage) ? newPage : -1;
    }

    /// <summary>
    /// X position in pixels. With PageWidth 400 and CurrentPage 3, page 4 sits at 400 and page 2 at
    /// -400.
    /// </summary>
    public float PagePosition(int page)
    {
        return PageCenterDistance(page) * PageWidth;
    }

    // Sell
    public void ConfirmBulkSell()
    {
        // If there are no candidates, only a toast is shown and no temporary currency is set.
        var BulkCards = UserData.Instance.BulkSellCards();
        double total = StoredCardData.SumSellPrice(BulkCards);

        if (BulkCards.Count <= 0)
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_CARDS_NO_CARD_TO_SELL"));
            return;
        }

        // 一時的にお金を足しておく、決定か取り消しで確定変更
        UserData.Instance.SetTempCurrency(total, 0, 0);

        // The callback captures BulkCards. On OK, it marks the cards sold, drops them from
        // PossCards and applies the previewed gold. It then disables sold cards still on screen
        // and rebuilds the pages. The temporary currency is reset on both OK and cancel.
        DialogPanel.OpenConfirm(
            string.Format(LangManager.GetString("TEXT_CARDS_BULKSELL_CONFIRM"), BulkCards.Count.ToString(), total.ToString("N0")),
            LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"),
            delegate(bool t)
        {
            if (t)
            {
                AudioManager.PlaySE("gold");
                BulkCards.ForEach(cd => cd.Sold = true);
                UserData.Instance.CardData.PossCards = UserData.Instance.CardData.PossCards.Where(cd => !cd.Sold).ToList();
                UserData.Instance.ApplyTempCurrency();

                // GridListからはずす
                GetComponentsInChildren<CardPage>().ToList().ForEach(
                    cp => cp.GetComponentsInChildren<SelectionCard>().ToList().ForEach(
                        sc =>
                {
                    if (sc.ThisCard.Sold)
                        sc.SetEnable(false);
                }));

                SetNum();
                MainHeaderManager.ReloadData();
                // 再度初期化する
                InitPagingData();
            }

            UserData.Instance.ResetTempCurrency();
            BulkCards.Clear();
            BulkCards = null;
        });
    }

    /// <summary>
    /// On close, sold cards are removed for good, every owned card loses its new flag, and the
    /// cards are saved.
    /// </summary>
    public void OnCloseWindow()
    {
        UserData.Instance.CardData.PossCards = UserData.Instance.CardData.PossCards.Where(cd => !cd.Sold).ToList();
        UserData.Instance.CardData.PossCards.ForEach(cd =>
        {
            if (cd.ThisIsNew)
                cd.ThisIsNew = false;
        });

        UserData.Instance.SaveCards();

        UserData.Instance.CloseTutorial();
    }

    public void OpenClosingCard(SelectionCard sc)
    {
        closing.OpenCard(sc, sc.ThisType == SelectionCard.CARD_TYPE.POSS_CARD);
        closing.gameObject.SetActive(true);
    }



    public void ToggleSearchPanel()
    {
        if (SearchPanel != null)
        {
            if (SearchPanel.activeSelf)
            {
                // Closing the panel after a search reloads the full owned list 0.5 seconds later,
                // behind the loading panel.
                if (Searching)
                {
                    LoadingPanel.Open(string.Empty);
                    AsyncManager.AddDelayedAction(0.5f, InitPagingData);
                }
                Searching = false;
                SearchPanel.SetActive(false);
            }
            else
            {
                SearchPanel.SetActive(true);
            }
        }
    }

    public void BuyCardLimit()
    {
        // The slot count is capped: no purchase is offered once CardPossMax reaches 2000.
        if (UserData.Instance.BasicData.CardPossMax >= 2000)
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_CARDS_LIMIT_IS_MAX"));
            return;
        }

        // The 100-unit cost is previewed as temporary currency while the dialog is open, and every
        // path through the callback resets the preview.
        UserData.Instance.SetTempCurrency(0, -100, -100);
        DialogPanel.OpenConfirm(
            string.Format(LangManager.GetString("TEXT_CARDS_LIMIT_BUY_CONFIRM"),
                UserData.Instance.BasicData.CardPossMax.ToString(),
                (UserData.Instance.BasicData.CardPossMax + UserData.POSS_LIMIT_PER_OPEN).ToString()),
            LangManager.GetString("WORD_OK"),
            LangManager.GetString("WORD_CANCEL"),
            delegate(bool t)
        {
            if (t)
            {
                if (!UserData.Instance.EnoughGem(100))
                {
                    DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_GEM"));
                    UserData.Instance.ResetTempCurrency();
                    return;
                }
                if (!UserData.Instance.EnoughFame(100))
                {
                    DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_FAME"));
                    UserData.Instance.ResetTempCurrency();
                    return;
                }

                AudioManager.PlaySE("gold");
                // The slot count rises by POSS_LIMIT_PER_OPEN only after both balance checks pass;
                // it is then saved and the header refreshed.
                UserData.Instance.BasicData.CardPossMax += UserData.POSS_LIMIT_PER_OPEN;
                UserData.Instance.ApplyTempCurrency();
                UserData.Instance.SaveBasic();
                MainHeaderManager.ReloadData();
                SetNum();
            }

            UserData.Instance.ResetTempCurrency();
        });
    }

    public void SetNum()
    {
        if (LblNum != null)
        {
            switch (ListType)
            {
                case SelectionCard.CARD_TYPE.POSS_CARD:
                    // The owned count turns red once it reaches or passes the slot limit.
                    LblNum.text = string.Format("<color=#{2}>{0}</color>/{1}",
                        UserData.Instance.CardData.PossCards.Count.ToString(),
                        UserData.Instance.BasicData.CardPossMax.ToString(),
                        UserData.Instance.CardData.PossCards.Count >= UserData.Instance.BasicData.CardPossMax ? "F00" : "FFF");
                    break;
                case SelectionCard.CARD_TYPE.DICT:
                    // In dictionary mode the label shows collected cards over all card masters
                    // flagged OnDict.
                    LblNum.text = string.Format("{0}/{1}", UserData.Instance.BasicData.DictCards.Count.ToString(), Masters.GetByCond<CardMaster>(m => m.OnDict).Count.ToString());
                    break;
            }
        }

        if (LblArousalStone != null)
        {
            LblArousalStone.text = UserData.Instance.CurrentArousalStone.ToString("N0");
        }
    }

    // 一斉売却モード
    public void SwitchMassSellMode(bool val)
    {
        // Turning the mode off clears every Sold mark on owned cards and re-enables all
        // SelectionCards in the scene, which cancels any pending selection.
        IsMassSellMode = val;
        MassSellPanel.SetActive(val);

        if (val)
        {
            UserData.Instance.OpenTutorial((int)UserData.TutorialType.RestSell);
        }
        else
        {
            UserData.Instance.CloseTutorial();
            // 選択解除
            UserData.Instance.CardData.PossCards.ForEach(c => c.Sold = false);
            foreach (var card in GameObject.FindObjectsOfType<SelectionCard>())
            {
                card.SetEnable(true);
            }

            // When the mode is left and arousal stones are held, the arousal stone tutorial opens.
            if (UserData.Instance.CurrentArousalStone > 0)
            {
                UserData.Instance.OpenTutorial((int)UserData.TutorialType.ArousalStone);
            }
        }
    }

    // 一斉プロテクトモード
    public void SwitchProtectMode(bool val)
    {
        IsProtectMode = val;
        ProtectPanel.SetActive(val);

        if (val)
        {
            UserData.Instance.OpenTutorial((int)UserData.TutorialType.Protect);
        }
        else
        {
            UserData.Instance.CloseTutorial();
        }
    }

    /// <summary>
    /// Only marks the auto-chosen cards as Sold and disables their on-screen cards; nothing is sold
    /// until FinishMassSellMode runs.
    /// </summary>
    public void MassSellAutoChoice()
    {
        var BulkCards = UserData.Instance.BulkSellCards();
        if (BulkCards.Count > 0)
        {
            DialogPanel.OpenConfirm(
                string.Format(LangManager.GetString("TEXT_CARDS_BULKSELL_SELECT_CONFIRM"), BulkCards.Count.ToString()),
                LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"),
                delegate (bool t)
                {
                    if (t)
                    {
                        AudioManager.PlaySE("shuffle");

                        // 選択する
                        BulkCards.ForEach(c => c.Sold = true);

                        // 隠す
                        foreach (var card in GameObject.FindObjectsOfType<SelectionCard>())
                        {
                            if (card.ThisType == SelectionCard.CARD_TYPE.POSS_CARD && card.ThisCard != null && card.ThisCard.Sold)
                                card.SetEnable(false);
                        }

                        BulkCards.Clear();
                    }

                    BulkCards.Clear();
                    BulkCards = null;
                }
            );
        }
        else
        {
            DialogPanel.OpenToast(LangManager.GetString("TEXT_CARDS_NO_CARD_TO_SELL"));
        }
    }

    // 一斉売却モードを終了
    public void FinishMassSellMode()
    {
        // 選択したカード（売却予定）を取得
        var BulkCards = UserData.Instance.CardData.PossCards.Where(c => c.Sold).ToList();
        double total = StoredCardData.SumSellPrice(BulkCards);
        double arousal = StoredCardData.SumSellArousalStone(BulkCards);

        if (BulkCards.Count > 0)
        {
            // 一時的にお金を足しておく、決定か取り消しで確定変更
            UserData.Instance.SetTempCurrency(total, 0, 0);

            DialogPanel.OpenConfirm(
                string.Format(LangManager.GetString("TEXT_CARDS_BULKSELL_CONFIRM2"), BulkCards.Count.ToString(), total.ToString("N0"), arousal.ToString("N0")),
                LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"),
                delegate(bool t)
            {
                if (t)
                {
                    AudioManager.PlaySE("gold");

                    // じゃかすか売却
                    UserData.Instance.CardData.PossCards = UserData.Instance.CardData.PossCards.Where(cd => !cd.Sold).ToList();
                    UserData.Instance.ApplyTempCurrency();

                    if (arousal > 0) UserData.Instance.GainArousalStone(arousal);

                    BulkCards.Clear();
                    SetNum();
                    MainHeaderManager.ReloadData();

                    SwitchMassSellMode(false);
                    // 再度初期化する
                    InitPagingData();
                }

                UserData.Instance.ResetTempCurrency();
                BulkCards.Clear();
                BulkCards = null;
            });
        }
        else
        {
            // With nothing selected, the mode just closes and nothing is confirmed.
            SwitchMassSellMode(false);
            BulkCards.Clear();
            BulkCards = null;
        }
    }
}
