/*
 * Keeps five CardListManager pages of owned cards alive around CurrentPage, each at an x offset
 * from the current page. It recycles them by destroying pages that drift three or more pages away
 * and adding a new page five positions over on the other side. Pages rebuild from scratch each
 * time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;


public class CardPageManager : MonoBehaviour
{
    // ==============================================

    [Header("Data")]
    public CardListManager.LIST_TYPE ThisType;

    // ==============================================

    [Header("Target")]
    public GameObject PagePrefab;

    public Button BtnPrev;
    public Button BtnNext;

    // ==============================================

    public int CurrentPage = 1;
    public int MaxPage = 1;
    public float PageWidth = 400f;

    public int CountPerPage = 10;

    public List<CardListManager> PageList = new List<CardListManager>();

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// Destroys any earlier pages and then creates pages CurrentPage-2 to CurrentPage+2. Only the
    /// owned-card and deck-pool types are handled.
    /// </summary>
    void Init()
    {
        switch (ThisType)
        {
            case CardListManager.LIST_TYPE.POSS_CARD:
            case CardListManager.LIST_TYPE.DECK_POOL:
                // Maxを計算
                MaxPage = Mathf.CeilToInt(UserData.Instance.CardData.PossCards.Count / (float)CountPerPage);
                // 前に作ったページを消す
                PageList.ForEach(clm => Destroy(clm.gameObject));
                PageList.Clear();
                for (int page = CurrentPage - 2; page <= CurrentPage + 2; page++)
                {
                    AddPage(page);
                }
                SetButtonEnable();
                break;
        }
    }

    public void AddPage(int page)
    {
        GameObject go = GOHelper.AddLoadedUI(PagePrefab, transform);
        CardListManager clm = go.GetComponent<CardListManager>();
        clm.Page = page;
        clm.GetComponent<RectTransform>().anchoredPosition = new Vector2(MoveXForPage(page), 0f);
        SetData(clm, page);

        PageList.Add(clm);
    }

    void SetData(CardListManager Target, int page)
    {
        List<RowDataBase> data = new List<RowDataBase>();
        // Pages at 0 or below get an empty list; a page past the end gets an empty slice from Skip
        // and Take. For example, page 3 with 10 per page takes cards 20 to 29.
        if (page > 0)
        {
            var list = UserData.Instance.CardData.PossCards.Skip(CountPerPage * (page - 1)).Take(CountPerPage).ToList();
            foreach (var d in list)
            {
                data.Add(new ListCardData()
                {
                    ThisCard = d,
                });
            }
            list.Clear();
            list = null;
        }

		Target.SetData(data);
    }

    public float MoveXForPage(int page)
    {
        return (page - CurrentPage) * PageWidth;
    }

    /// <summary>
    /// Returns 1 or -1 when a page is three or more pages to the right or left of CurrentPage, and
    /// 0 when it is kept.
    /// </summary>
    public int TargetPosWipeOut(int page)
    {
        if (page >= CurrentPage + 3)
            return 1;

        if (page <= CurrentPage - 3)
            return -1;

        return 0;
    }

    public void MoveToPage(int page)
    {
        CurrentPage = page;
        SetButtonEnable();

        // The loop walks a copy of the list, because MoveOnePage adds pages to PageList and
        // removes them from it.
        foreach (var card in PageList.ToList())
        {
            MoveOnePage(card, card.Page);
        }
    }

    void MoveOnePage(CardListManager Target, int page)
    {
        switch (TargetPosWipeOut(page))
        {
            case 1:
                // The page is replaced five positions back. For example, moving from page 4 to
                // page 3 makes page 6 (at +3) become page 1.
                AddPage(page - 5);
                PageList.Remove(Target);
                Destroy(Target.gameObject);
                break;
            case -1:
                AddPage(page + 5);
                PageList.Remove(Target);
                Destroy(Target.gameObject);
                break;
            default:
                {
                    // The page ignores input during the 0.6-second slide and is made interactive
                    // again by a delayed action of the same length.
                    Target.interactive = false;
                    // MoveTo
                    iTween.ValueTo(Target.gameObject, iTween.Hash(
                        "from", Target.rt.anchoredPosition.x,
                        "to", MoveXForPage(page),
                        "time", 0.6f,
                        "easetype", iTween.EaseType.easeOutQuart,
                        "onupdate", "SetPosX"
                    ));
                    AsyncManager.AddDelayedAction(0.6f, () => Target.interactive = true);
                }
                break;
        }
    }

    public void DoMove(int val = 0)
    {
        // The move is ignored when the target would fall below 1 or beyond MaxPage.
        if (CurrentPage + val <= 0) return;
        if (CurrentPage + val > MaxPage) return;

        MoveToPage(CurrentPage + val);
    }

    void SetButtonEnable()
    {
        BtnPrev.interactable = CurrentPage > 1;
        BtnNext.interactable = CurrentPage < MaxPage;
    }
}
