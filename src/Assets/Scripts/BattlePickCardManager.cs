/*
 * Fills and shows the card-pick dialog with one pick-type row per stored card and previews the
 * upcoming enemies. ClosePickCard hides the dialog and deletes the grid's generated children, so
 * the next open starts empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class BattlePickCardManager : Singleton<BattlePickCardManager>
{
	[Header ("Target")]
	public GameObject DialogTarget;

	public CardList ListManager;

	public RawImage[] EnemyImages;

	public BattlePickCardManager ()
	{
	}


	public static BattlePickCardManager Instance
	{
		get { return mInstance; }
		set { mInstance = value; }
	}

	public void OpenPickCard (System.Collections.Generic.List<StoredCardData> cards)
	{
		LoadingPanel.Open (string.Empty);
		DialogTarget.SetActive (true);
		var listData = new List<RowDataBase> ();
		foreach (StoredCardData sk in cards) {
			listData.Add (new ListCardData () { ThisCard = sk, ThisType = SelectionCard.CARD_TYPE.PICK_CARD });
		}
		ListManager.SetData (listData);

		// Alpha zero hides every slot first, so slots that get no enemy this time stay invisible.
		EnemyImages.ToList ().ForEach (a => a.color = new Color (0f, 0f, 0f, 0f));

		int count = 0;
		// Takes at most three enemy IDs from the current floor on; with floor 2 and five enemies,
		// the third to fifth fill slots 0 to 2.
		foreach(var e in BattleController.Instance.BasicData.EnemyList.Skip(BattleController.Instance.BasicData.CurrentFloor).Take(3)) {
			Debug.Log (EnemyMaster.GetByID (e).DispImage + "s");
			StartCoroutine (TextureManager.SetImage (EnemyImages [count], EnemyMaster.GetByID (e).DispImage + "s", Color.white));
			count += 1;
		}
	}

	public void ClosePickCard ()
	{
		DialogTarget.SetActive (false);
		GOHelper.RemoveAllChildren (ListManager.GridList);
	}
}
