/*
 * Fills the end-of-battle dialog for a cleared, retired or lost run. Each opener shows the dialog,
 * writes a localized body from the given battle controller, then calls SetScore. SetScore reads
 * times, turns and score from the controller singleton and the best score from user data, lays
 * them into the score label and sets a tip. GetBestRecordSpace supplies the line between score and
 * best score.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class BattleResultPanel : Singleton<BattleResultPanel>
{
	[Header ("Target")]
	public GameObject Dialog;
	public Text LblBody;
	public Text LblScore;
	public Text LblTips;

	public BattleResultPanel ()
	{
	}

	public static BattleResultPanel Instance {
		get {
			return mInstance;
		}
		set {
			mInstance = value;
		}
	}

	/// <summary>
	/// Only a cleared run also opens the battle-result tutorial.
	/// </summary>
	public void OpenResult (BattleController con)
	{
		Dialog.SetActive (true);
		LblBody.text = string.Format (LangManager.GetString ("TEXT_BATTLE_RESULT_BODY"), con.ThisDungeon.DispName, con.DifficultyName);
		SetScore ();
		UserData.Instance.OpenTutorial ((int)UserData.TutorialType.BattleResult, -1);
	}

	public void OpenEscape (BattleController con)
	{
	}

	public void OpenRetire (BattleController con)
	{
		Dialog.SetActive (true);
		LblBody.text = string.Format (LangManager.GetString ("TEXT_BATTLE_RESULT_RETIRE")
			, con.ThisDungeon.DispName
			, con.DifficultyName
			, con.BasicData.CurrentFloor);
		SetScore ();
	}

	public void OpenGameOver (BattleController con)
	{
		Dialog.SetActive (true);
		LblBody.text = string.Format (LangManager.GetString ("TEXT_BATTLE_RESULT_DEFEAT")
			, con.ThisDungeon.DispName
			, con.DifficultyName
			, con.BasicData.CurrentFloor
			, con.EnemyBattler.DispName);
		SetScore ();
	}

	private void SetScore ()
	{
		// Adding the seconds to a date and subtracting that date again yields a TimeSpan; for
		// example 3725.5 s shows 01:02:05.50, the fraction being milliseconds divided by 10 as two
		// digits.
		var ts = GameData.RealTime.AddSeconds (BattleController.Instance.BasicData.PlayedTime) - GameData.RealTime;
		var ts2 = GameData.RealTime.AddSeconds (BattleController.Instance.BasicData.WaitTimeSum) - GameData.RealTime;
		var playedTime = string.Format ("{0}:{1}:{2}.{3}"
			, ts.Hours.ToString ("00")
			, ts.Minutes.ToString ("00")
			, ts.Seconds.ToString ("00")
			, (ts.Milliseconds < 1000 ? ts.Milliseconds / 10f : 0f).ToString ("00"));
		var thinkTime = string.Format ("{0}:{1}:{2}.{3}"
			, ts2.Hours.ToString ("00")
			, ts2.Minutes.ToString ("00")
			, ts2.Seconds.ToString ("00")
			, (ts2.Milliseconds < 1000 ? ts2.Milliseconds / 10f : 0f).ToString ("00"));
		var waitRate = (BattleController.Instance.GetWaitTimeScoreRate () * 100f).ToString ("00.00");
		var turnRate = (BattleController.Instance.GetUsedTurnScoreRate () * 100f).ToString ("00.00");
		var usedTurn = BattleController.Instance.BasicData.UsedEndingTurn.ToString ();
		var score = BattleController.Instance.Score.ToString ("N0");
		var bestScore = UserData.Instance.BasicData.BestScore.ToString ("N0");
		// Equality with the stored best marks a new or tied best and turns the best score yellow.
		var isBest = UserData.Instance.BasicData.BestScore == BattleController.Instance.Score;
		if (isBest) {
			bestScore = string.Format ("<color=#FF0>{0}</color>", bestScore);
		}

		// The lines read: played time, several empty lines, the best-record line, the yellow
		// score, then the best score.
		LblScore.text = string.Format ("{0}\n\n{2}\n\n{4}\n{6}\n<color=#FF0>{5}</color>\n{7}"
			, playedTime
			, thinkTime
			, string.Empty
			, usedTurn
			, string.Empty
			, score
			, GetBestRecordSpace (isBest)
			, bestScore);

		GameData.Instance.SetTips (LblTips);
	}

	/// <summary>
	/// A best wins. Otherwise a run that stopped below the top floor shows its progress in red, so
	/// with a maximum of 10, floor 7 shows Floor 7/10. A full clear shows nothing.
	/// </summary>
	string GetBestRecordSpace (bool IsBest)
	{
		if (IsBest) {
			return "<color=#FF0>Best Recorded!!</color>";
		}
		if (BattleController.Instance.BasicData.CurrentFloor < BattleController.DUNGEON_FLOOR_MAX) {
			return string.Format ("Floor <color=#F00>{0}/{1}</color>", BattleController.Instance.BasicData.CurrentFloor.ToString (), BattleController.DUNGEON_FLOOR_MAX.ToString ());
		}
		return string.Empty;
	}
}
