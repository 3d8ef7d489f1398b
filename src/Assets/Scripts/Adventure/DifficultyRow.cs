/*
 * Renders one difficulty choice in the adventure setup list and handles its click. SetData copies
 * the row data and requests background and creature images plus a creature height, all three
 * bucketing the difficulty the same way. It then builds a localized name and fills the second
 * label based on the row kind and the dungeon currently held in DungeonPrepareManager. ClickRow
 * either runs the fame-paid unlock of that difficulty or passes it to
 * DungeonPrepareManager.SetDiff, and rows with BtnEnable false ignore clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyRow : GridRowBase
{
    [Header("Targets")]
    public RawImage BGImage;
    public RawImage CHImage;
    public Text LblName;
    public Text LblDiff;

	[Header("Data")]
	public int difficulty;
    public bool ForPurchase;
    public bool BtnEnable;

	public override void SetData(RowDataBase Row)
	{
		// Row must be a DifficultyRowData: the as-cast yields null for any other type, and the
		// next line then throws.
		DifficultyRowData thisData = Row as DifficultyRowData;
		difficulty = thisData.difficulty;
		ForPurchase = thisData.ForPurchase;
        BtnEnable = thisData.Enable;

        GameData.Instance.StartCoroutine(TextureManager.SetImage(BGImage, GetBGImage()));
        GameData.Instance.StartCoroutine(TextureManager.SetImage(CHImage, GetCHImage()));
        // Only the creature's anchored Y changes; for example, difficulty 2 puts it at -30.
        Vector3 pos = CHImage.GetComponent<RectTransform>().anchoredPosition;
        pos.y = GetCHPosY();
        CHImage.GetComponent<RectTransform>().anchoredPosition = pos;

		// From the challenger line up, all levels share the line's format string and show a
		// 1-based ordinal: the line itself shows 1, and the line plus 2 shows 3.
		if (difficulty >= DungeonMaster.DIFFICULTY_CHALLENGER_LINE)
		{
			LblName.text = string.Format(LangManager.GetString("WORD_DIFFICULTY_" + DungeonMaster.DIFFICULTY_CHALLENGER_LINE), (difficulty-DungeonMaster.DIFFICULTY_CHALLENGER_LINE+1));
		}
        else
        {
            LblName.text = LangManager.GetString("WORD_DIFFICULTY_" + difficulty);
        }

        if (ForPurchase)
        {
            LblName.text = string.Format(LangManager.GetString("WORD_DIFFICULTY_PURCHASE"), LblName.text);
            // The fame cost is shown as a negative, thousands-separated number.
            LblDiff.text = "-" + DungeonMaster.FamePrice(difficulty).ToString("N0");
        }
        else
        {
            // The cleared key is the dungeon ID, a hyphen and the difficulty, for example "<ID>-3"
            // for difficulty 3.
            string mKey = DungeonPrepareManager.Instance.ThisDungeon.ID + "-" + difficulty.ToString();
            // Branches are tried in order, so realtime scoring wins over Ranking and Mastery, and
            // the cleared mark shows only when none of those three flags is set.
            if (DungeonPrepareManager.Instance.ThisDungeon.ScoreByRealtime && !ForPurchase)
            {
                // Shows a random map state's name, adds a hover with its effect detail and also
                // requests the state's image for BGImage; the Ranking branch does the same with
                // RandomForNewRanking.
                DungeonStateMaster mstate = DungeonStateMaster.RandomForRanking();
                LblDiff.text = string.Format(LangManager.GetString("TEXT_DUNGEON_MAP_EFFECT"), mstate.DispName);
                FreeStringHoverDesc effect = gameObject.AddComponent<FreeStringHoverDesc>();
                effect.body = mstate.EffectDetail;

                GameData.Instance.StartCoroutine(TextureManager.SetImage(BGImage, mstate.DispImage));
            }
			else if (DungeonPrepareManager.Instance.ThisDungeon.Ranking && !ForPurchase)
			{
				DungeonStateMaster mstate = DungeonStateMaster.RandomForNewRanking();
                LblDiff.text = string.Format(LangManager.GetString("TEXT_DUNGEON_MAP_EFFECT"), mstate.DispName);
                FreeStringHoverDesc effect = gameObject.AddComponent<FreeStringHoverDesc>();
                effect.body = mstate.EffectDetail;

                GameData.Instance.StartCoroutine(TextureManager.SetImage(BGImage, mstate.DispImage));
			}
            else if (DungeonPrepareManager.Instance.ThisDungeon.Mastery && !ForPurchase)
            {
                LblDiff.text = string.Format("<color=#0F0>Score: {0}</color>", UserData.Instance.BasicData.MasteryScoreSum.ToString("N0"));
            }
            else if (UserData.Instance.BasicData.ClearedDungeonDiffs.Contains(mKey))
            {
                LblDiff.text = "<color=#FF0>Cleared!</color>";
            }
            else
            {
                LblDiff.text = string.Empty;
            }
        }
	}

    /// <summary>
    /// Buckets: 0–3 each get their own image, then 4–5, 6–8, 9–11 and 12 and up share one each;
    /// case 4 and negative values fall into the 4–5 bucket. Example: difficulty 7 gives
    /// background_45.
    /// </summary>
    public string GetBGImage()
    {
        switch (difficulty)
        {
            case 0:
                return "background_8";
            case 1:
                return "background_57";
            case 2:
                return "background_35";
            case 3:
                return "background_38";
            case 4:
            default:
                if (difficulty <= 5)
                {
                    return "background_15";
                }
                else if (difficulty <= 8)
                {
                    return "background_45";
                }
                else if (difficulty <= 11)
                {
                    return "background_63";
                }
                else
                {
                    return "background_65";
                }
        }
    }

    /// <summary>
    /// Uses the same buckets as GetBGImage, so creature and background stay paired; difficulty 10
    /// gives creature_37.
    /// </summary>
    public string GetCHImage()
    {
        switch (difficulty)
        {
            case 0:
                return "creature_159";
            case 1:
                return "creature_177";
            case 2:
                return "creature_85";
            case 3:
                return "creature_360";
            case 4:
            default:
                if (difficulty <= 5)
                {
                    return "creature_284";
                }
                else if (difficulty <= 8)
                {
                    return "creature_24";
                }
                else if (difficulty <= 11)
                {
                    return "creature_37";
                }
                else
                {
                    return "creature_40";
                }
        }
    }

    /// <summary>
    /// Creature height in the same buckets; 6–8 and 9–11 share -30, and 12 and up rises to 50.
    /// </summary>
    public float GetCHPosY()
    {
        switch (difficulty)
        {
            case 0:
                return 30f;
            case 1:
                return 0f;
            case 2:
                return -30f;
            case 3:
                return 0f;
            case 4:
            default:
                if (difficulty <= 5)
                {
                    return -60f;
                }
                else if (difficulty <= 8)
                {
                    return -30f;
                }
                else if (difficulty <= 11)
                {
                    return -30f;
                }
                else
                {
                    return 50f;
                }
        }
    }

    public void ClickRow()
    {
        if (!BtnEnable)
        {
            return;
        }

        if (ForPurchase)
        {
            // The previous level must be cleared first: unlocking 5 needs a ClearedDifficulty of
            // at least 4.
            if (UserData.Instance.BasicData.ClearedDifficulty < difficulty - 1)
            {
                DialogPanel.OpenDialog(LangManager.GetString("TEXT_ERROR_NEED_CLEAR"));
                return;
            }

            double mPrice = DungeonMaster.FamePrice(difficulty);
            if (!UserData.Instance.EnoughFame(mPrice))
            {
                DialogPanel.OpenToast(LangManager.GetString("TEXT_COST_LACK_FAME"));
                return;
            }

            // This only stages the deduction; ApplyTempCurrency commits it on OK, and
            // ResetTempCurrency runs after either answer.
            UserData.Instance.SetTempCurrency(0, 0, -mPrice);
            DialogPanel.OpenConfirm(string.Format(LangManager.GetString("TEXT_DIFF_UNLOCK_CONFIRM"), mPrice.ToString("N0"), LblName.text), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t)
            {
                if (t)
                {
                    AudioManager.PlaySE("gold");
                    UserData.Instance.ApplyTempCurrency();
                    UserData.Instance.BasicData.MaxDifficulty = difficulty;
                    MainHeaderManager.ReloadData();
                    UserData.Instance.SaveBasic();

                    // Rebuilds the list for the current dungeon after the new MaxDifficulty is
                    // saved.
                    DungeonPrepareManager.Instance.Diffs.SetListByDungeon(DungeonPrepareManager.Instance.ThisDungeon);
                }
                UserData.Instance.ResetTempCurrency();
            });
        }
        else
        {
            DungeonPrepareManager.Instance.SetDiff(difficulty);
        }
    }

	public class DifficultyRowData : RowDataBase
	{
		public int difficulty;
        public bool ForPurchase;
        public bool Enable = true;
	}
}
