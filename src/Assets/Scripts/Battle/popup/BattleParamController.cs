/*
 * Shows one battler's status: name, HP and PP bars with trailing "before" bars, pile and discard
 * counts, ailment lists and action timing. SetAllImmediate fills everything and snaps the before
 * bars. SetAllPerPlay skips the name and the before bars, leaving them to SetPointsBeforeFade.
 * Optional labels and sliders are checked with ReferenceEquals, which looks only for an unassigned
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleParamController: MonoBehaviour {
	[Header("Target")]
	public Text LblName;
	public Slider HPSlider;
	public Slider PPSlider;
	public Slider HPBeforeSlider;
	public Slider PPBeforeSlider;
	public Text LblHP;
	public Text LblPP;
	public Text LblPile;
	public Text LblDis;
	public Text LblAction;
	public BattleAilmentListManager[] Ailments;

	public void SetAllImmediate(BattlerData battler){
		SetName (battler);
		SetPointsJustNow (battler);
		SetCardCounts (battler);
		// A time of 0 snaps the trailing bars to the current values.
		SetPointsBeforeFade (battler, 0);
		SetAilmentList (battler);
		SetEnemyActionTime (battler);
	}

	public void SetAllPerPlay(BattlerData battler){
		SetPointsJustNow (battler);
		SetCardCounts (battler);
		SetAilmentList (battler);
		SetEnemyActionTime (battler);
	}

	public void SetName(BattlerData battler){
		if (battler.IsEnemy) {
			LblName.text = battler.ThisEnemy.DispName;
			if (battler.IsElite) {
				LblName.text += " " + LangManager.GetString ("WORD_ELITE");
			}
		} else {
			// The player side shows the dungeon name instead of a battler name.
			LblName.text = BattleController.Instance.FullDungeonName;
		}

	}


	public void SetPointsJustNow(BattlerData battler){
		HPSlider.maxValue = (float)battler.MaxHP;
		HPSlider.value = (float)battler.HP;
		// Only the maximum is set here; the trailing value moves in SetPointsBeforeFade.
		HPBeforeSlider.maxValue = (float)battler.MaxHP;
		if (!object.ReferenceEquals (PPBeforeSlider, null)) {
			PPBeforeSlider.maxValue = (float)battler.MaxPP;
		}
		if (!object.ReferenceEquals (LblHP, null)) {
			if (battler.AilmentList.Is ("Shield")) {
				// With a Shield ailment, the label shows HP plus the Shield value in yellow
				// instead of the maximum, so HP 30 with value 5 reads 30+5.
				LblHP.text = string.Format ("{0}<color=#FF0>+{1}</color>", battler.HP.ToString (), battler.AilmentList.Has ("Shield"));
			} else {
				LblHP.text = string.Format ("{0}/{1}", battler.HP.ToString (), battler.MaxHP.ToString ());
			}
		}
		if (!object.ReferenceEquals (PPSlider, null)) {
			PPSlider.maxValue = (float)battler.MaxPP;
			PPSlider.value = (float)battler.PP;
			// LblPP is assumed to be present whenever PPSlider is.
			LblPP.text = string.Format ("{0}/{1}", battler.PP.ToString (), battler.MaxPP.ToString ());
		}
	}

	public void SetCardCounts(BattlerData battler){
		if (!object.ReferenceEquals (LblPile, null)) {
			LblPile.text = battler.CardList.PileCards.Count.ToString ();
		}
		if (!object.ReferenceEquals (LblDis, null)) {
			LblDis.text = battler.CardList.DisCards.Count.ToString ();
		}
	}

	public void SetPointsBeforeFade(BattlerData battler, float time = 0.6f){
		var easeway = GameData.IsLowQuality ? iTween.EaseType.linear : iTween.EaseType.easeOutQuart;
		// Tweens from the bar's current value to the new HP, and iTween calls SetHPBefore by name
		// on each update, so the trailing bar catches up with the live one.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", HPBeforeSlider.value,
			"to", battler.HP,
			"time", time,
			"easetype", easeway,
			"onupdate", "SetHPBefore"));
		if (!object.ReferenceEquals (PPBeforeSlider, null)) {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", PPBeforeSlider.value,
				"to", battler.PP,
				"time", time,
				"easetype", easeway,
				"onupdate", "SetPPBefore"));
		}
	}

	private void SetHPBefore(float value){
		HPBeforeSlider.value = value;
	}

	private void SetPPBefore(float value){
		PPBeforeSlider.value = value;
	}

	public void SetAilmentList(BattlerData battler){
		foreach (BattleAilmentListManager manager in Ailments) {
			// Inactive managers are skipped and keep their last contents.
			if (manager.gameObject.activeSelf) {
				manager.SetList (battler);
			}
		}
	}

	public void SetEnemyActionTime(BattlerData battler){
		if (!object.ReferenceEquals (LblAction, null)) {
			if (battler.IsEnemy) {
				LblAction.text = battler.EnemyActionTurnList ();
			} else {
				// A negative UsedEndingTurn means no turn is set, and it is shown as "-".
				if (BattleController.Instance.BasicData.UsedEndingTurn >= 0) {
					LblAction.text = string.Format ("{0} <color=#FB0>Turn</color>", BattleController.Instance.BasicData.UsedEndingTurn);
				} else {
					LblAction.text = "-";
				}
			}
		}
	}

}
