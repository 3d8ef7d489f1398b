/*
 * Fills a card list for the town's craft screen each time the object is enabled. For CRAFT it
 * lists the user's CraftList IDs sorted by master Order; for FAME_CRAFT it lists every card master
 * with a positive FameCost. Each entry is a new StoredCardData in a ListCardData, so the
 * SelectionCard tiles handle purchases, and a craft calls SetLabelStars to refresh the star count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TownCraftManager : Singleton<TownCraftManager>
{

    /// <summary>
    /// The new static property hides the base Instance but reads and writes the same mInstance.
    /// </summary>
    public static new TownCraftManager Instance
    {
        get { return mInstance; }
        set { mInstance = value; }
    }

    public SelectionCard.CARD_TYPE ThisType;
    public CardList Cards; // カードが入る親

    public Text LblStar; // 現在のスタ所持数

    void OnEnable()
    {
        Init();
    }

    // カードを増やしたり減らしたりする動作の総合

    // カードをセットし、追加するための親及び枠を作る
    private void Init()
    {
        SetLabelStars();

        List<RowDataBase> CardRows = new List<RowDataBase>();
        switch (ThisType)
        {
            // 作るカードを処理
            case SelectionCard.CARD_TYPE.CRAFT:
                // The sort changes the order of the stored CraftList itself; the comparer
                // subtracts the master Order values.
                UserData.Instance.BasicData.CraftList.Sort((a, b) => { return CardMaster.GetByID(a).Order - CardMaster.GetByID(b).Order;});

                foreach (string SID in UserData.Instance.BasicData.CraftList)
                {
                    CardRows.Add(new ListCardData() { ThisCard = StoredCardData.NewInstance(SID), ThisType = SelectionCard.CARD_TYPE.CRAFT });
                }
                break;


            // 作るらいしんメダルの処理
            case SelectionCard.CARD_TYPE.FAME_CRAFT:

                List<CardMaster> FameMaster = Masters.GetByCond<CardMaster>(m=>m.FameCost > 0, false, false,null);
                foreach (CardMaster Master in FameMaster)
                {
                    CardRows.Add(new ListCardData() { ThisCard = StoredCardData.NewInstance(Master.ID), ThisType = SelectionCard.CARD_TYPE.FAME_CRAFT });
                }
                break;
        }
        Cards.SetData(CardRows);

        // Tutorial 16 is closed 15 s later by a coroutine on this object, which Unity stops if the
        // object is disabled first.
        UserData.Instance.OpenTutorial(16);
        StartCoroutine(WaitForCloseTutorial());
    }

    private static IEnumerator WaitForCloseTutorial()
    {
        yield return new WaitForSeconds(15);
        UserData.Instance.CloseTutorial();
    }


    // スター所持数の表示
    public void SetLabelStars()
    {
        if (LblStar == null)
        {
            return;
        }
        // Shows a yellow star followed by current/max, for example ★3/10.
        LblStar.text = string.Format("<color=#FF0>★</color>{0}/{1}", UserData.Instance.CurrentCraftStar.ToString(), UserData.LIMITED_CRAFT_STARS_MAX.ToString());
    }
}
