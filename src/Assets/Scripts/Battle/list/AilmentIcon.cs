/*
 * One icon in an ailment grid. SetData takes an AilmentRowData, loads the master's image, colors
 * the frame and then calls SetValueData to fill the value and turn labels. ReloadData swaps in
 * fresh data for the same icon without loading the image again. OpenDesc builds the hover text,
 * and OpenList hands off to the battle controller's statement view.
 */
using UnityEngine;
using UnityEngine.UI;

public class AilmentIcon : GridRowBase {
	[Header("Target")]
	public RawImage IconImage;
	public Image ColorFrame;
	public Text LblValue;
	public Text LblTurn;
	[Header("Data")]
	public BattlerAilmentData Ailment;

	public override void SetData (RowDataBase row) {
		AilmentRowData data = row as AilmentRowData;
		Ailment = data.Ailment;
		// The size is read before the load, and the load callback writes it back, so the icon
		// keeps its laid-out size whatever the image load sets.
		Vector3 DefSizeDelta = (Vector3)IconImage.GetComponent<RectTransform>().sizeDelta;

		if(data != null){
			// The coroutine runs on GameData.Instance, so the load keeps going when this icon is
			// deactivated. The callback's this != null check uses Unity's destroyed-object
			// equality to skip an icon destroyed meanwhile.
			GameData.Instance.StartCoroutine (
				TextureManager.SetImage (IconImage, Ailment.ThisMaster().DispImage, Color.white, 
					(t) => {
						if (this != null) {
							IconImage.GetComponent<RectTransform> ().sizeDelta = DefSizeDelta;
						}
					}
				)
			);

			if (ColorFrame != null) {
				ColorFrame.color = Ailment.ThisMaster ().BadStatus ? Color.red : Color.cyan;
			}

			SetValueData ();
		}
	}

	public void ReloadData(BattlerAilmentData updated){
		Ailment = updated;
		SetValueData ();
	}

	public void SetValueData(){
		if (!object.ReferenceEquals (LblValue, null)) {
			LblValue.text = Ailment.ThisMaster ().HasValue ? Ailment.Value.ToString () : string.Empty;
		}
		if (!object.ReferenceEquals (LblTurn, null)) {
			// An ailment with Turn 1 has its turn text drawn in red.
			if (Ailment.Turn == 1) {
				LblTurn.text = string.Format ("<color=#F00>{0}</color>", Ailment.StrTurn ());
			} else {
				LblTurn.text = Ailment.StrTurn ();
			}
		}
	}

	public void OpenDesc(){
		// The placeholders come out as value, name, turns and bad-status tag, then the description
		// on a new line; value 3 and Turn 2 give "3" + name + "/2Turn" in cyan.
		DescPanel.OpenDesc (
				string.Format("<color=#0FF>{1}{0}{2}</color>{4}\n{3}", 
					Ailment.ThisMaster().DispName,
					Ailment.ThisMaster().HasValue ? Ailment.Value.ToString () : string.Empty,
					Ailment.Turn > 0 ? "/" + Ailment.Turn + "Turn" : string.Empty,
					Ailment.ThisMaster().DispDesc,
					Ailment.ThisMaster ().BadStatus ? "<color=#F00>Bad Status</color>" : string.Empty
				)
		);
	}

	public void OpenList(){
		BattleController.Instance.OpenStatements ();
	}

}
