/*
 * Exposes a card pack master record's fields through typed getters that read named values, plus a
 * lookup by SeriesNo.
 */
using UnityEngine;

// カードパック
public class CardPackMaster : MasterBase
{
    // カードパック番号
    public int SeriesNo { get { return (int)GetNumber("SeriesNo"); } }
    
    // 現在販売中フラグ
    public bool SellEnable { get { return GetBool("SellEnable"); } }

    // 販売開始日
    public string SellStart { get { return GetString("SellStart"); } }
    
    // カードパック画像カラー
    public string PackColor { get { return GetString("PackColor"); } }

    /// <summary>
    /// Finds a record with a predicate comparing SeriesNo to no, which calls GetNumber once per
    /// record checked.
    /// </summary>
    public static CardPackMaster GetSeries(int no) { return Masters.GetOneByCond<CardPackMaster>((m)=>m.SeriesNo==no, false); }
}
