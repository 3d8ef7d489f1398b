/*
 * Renders one dungeon in the selection list and forwards clicks. SetData shows the special icon
 * for bonus or season dungeons and colours the frame and name by the first matching kind:
 * easy-only, mastery, season or challenge, otherwise a grey frame. It then appends the description
 * and any map-state effect with a hover detail. ClickRow hands the dungeon to
 * DungeonPrepareManager.SetDungeon unless the row was built disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonRow : GridRowBase
{
    [Header("Targets")]
    public Image Frame;
    public RawImage BGImage;
    public Text LblName;
    public Text LblAdd;

    public GameObject IconNormal;
    public GameObject IconSpecial;

	[Header("Data")]
	private DungeonMaster ThisDungeon;
    private bool BtnEnable;

	public override void SetData(RowDataBase Row)
	{
		DungeonRowData thisData = Row as DungeonRowData;
		ThisDungeon = thisData.master;
        BtnEnable = thisData.Enable;

        bool special = ThisDungeon.Bonus || ThisDungeon.Season;
        IconNormal.SetActive(!special);
        IconSpecial.SetActive(special);

        GameData.Instance.StartCoroutine(TextureManager.SetImage(BGImage, ThisDungeon.DispImage));
		LblName.text = ThisDungeon.DispName;
        // LblAdd is cleared here because the description and effect lines below are appended with
        // +=.
        LblAdd.text = string.Empty;
        Frame.color = Color.grey;

        // Only the first matching flag styles the row, so an easy-only mastery dungeon is shown
        // green.
        if (ThisDungeon.EasyOnly)
        {
            LblName.text = string.Format("<color=#0F0>{0}</color>", LblName.text);
            Frame.color = new Color(0f, 1f, 0f);
        }
        else if (ThisDungeon.Mastery)
        {
            LblName.text = string.Format("<color=#FF0>{0}</color>", LblName.text);
            // Mastery rows show played/limit only while plays remain; challenge rows always show
            // it, counted from RankingPlayed.
            if (UserData.Instance.BasicData.MasteryPlayed < UserData.MASTERY_PLAY_NUM)
            {
                LblName.text += string.Format(" {0}/{1}", UserData.Instance.BasicData.MasteryPlayed, UserData.MASTERY_PLAY_NUM);
            }
            Frame.color = new Color(1f, 1f, 0f);
            MainHeaderDesc tDesc = gameObject.AddComponent<MainHeaderDesc>();
            tDesc.key = "TEXT_TUTORIAL_DUNGEON_MASTERY";
        }
        else if (ThisDungeon.Season)
        {
            LblName.text = string.Format("<color=#0FF>{0}</color>", LblName.text);
            Frame.color = new Color(0f, 1f, 1f);
        }
        else if (ThisDungeon.Challenge)
        {
            LblName.text = string.Format("<color=#FB0>{0}</color> {1}/{2}", LblName.text, UserData.Instance.BasicData.RankingPlayed, UserData.RANKING_PLAY_NUM);
            Frame.color = new Color(1f, 0.8f, 0f);
            MainHeaderDesc tDesc = gameObject.AddComponent<MainHeaderDesc>();
            tDesc.key = "TEXT_TUTORIAL_DUNGEON_RANK";
        }

        LblAdd.text += ThisDungeon.DispDesc;
        // A map state adds a second line naming it and a hover with its effect detail.
        if (ThisDungeon.ThisState != null)
        {
            LblAdd.text += "\n" + string.Format(LangManager.GetString("TEXT_DUNGEON_MAP_EFFECT"), ThisDungeon.ThisState.DispName);
            FreeStringHoverDesc effect = gameObject.AddComponent<FreeStringHoverDesc>();
            effect.body = ThisDungeon.ThisState.EffectDetail;
        }
	}

    public void ClickRow()
    {
        if (!BtnEnable)
        {
            return;
        }
        DungeonPrepareManager.Instance.SetDungeon(ThisDungeon);
    }

	public class DungeonRowData : RowDataBase
	{
		public DungeonMaster master;
        public bool Enable = true;
	}
}
