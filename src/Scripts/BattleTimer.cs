/*
 * Updates a clock label about every 0.15 seconds from the battle controller's stored seconds, as
 * hours:minutes:seconds.hundredths. A WAIT timer shows the waiting-time sum, or a dash when it is
 * negative. A REAL timer shows played time; once the battle watch stops, it writes one last value
 * and destroys this component, so the label freezes.
 */
using UnityEngine;

public class BattleTimer : MonoBehaviour
{
	public UnityEngine.UI.Text Lbl;
	System.TimeSpan ts;

	float PastTime;
	public TimerType ThisType;
	
	void Update ()
	{
		PastTime += Time.deltaTime;
		// Frames inside the interval only accumulate time.
		if (PastTime < 0.15f) {
			return;
		}
		PastTime = 0f;

		switch (ThisType) {
		case TimerType.WAIT:
			if (BattleController.Instance.BasicData.WaitTimeSum < 0d) {
				Lbl.text = "-";
				return;
			}
			ts = GameData.RealTime.AddSeconds (BattleController.Instance.BasicData.WaitTimeSum) - GameData.RealTime;
			Lbl.text = string.Format ("{0}:{1}:{2}.{3}"
				, ts.Hours.ToString ("00")
				, ts.Minutes.ToString ("00")
				, ts.Seconds.ToString ("00")
				, (ts.Milliseconds < 1000 ? ts.Milliseconds / 10f : 0f).ToString ("00"));
			break;
		case TimerType.REAL:
		// Any other type falls back to the played-time display.
		default:
			if (!BattleController.Instance.StopBattleWatch) {
				ts = GameData.RealTime.AddSeconds (BattleController.Instance.BasicData.PlayedTime) - GameData.RealTime;
				Lbl.text = string.Format ("{0}:{1}:{2}.{3}"
					, ts.Hours.ToString ("00")
					, ts.Minutes.ToString ("00")
					, ts.Seconds.ToString ("00")
					, (ts.Milliseconds < 1000 ? ts.Milliseconds / 10f : 0f).ToString ("00"));
			} else {
				ts = GameData.RealTime.AddSeconds (BattleController.Instance.BasicData.PlayedTime) - GameData.RealTime;
				Lbl.text = string.Format ("{0}:{1}:{2}.{3}"
					, ts.Hours.ToString ("00")
					, ts.Minutes.ToString ("00")
					, ts.Seconds.ToString ("00")
					, (ts.Milliseconds < 1000 ? ts.Milliseconds / 10f : 0f).ToString ("00"));
				Destroy (this);
			}
			break;
		}

	}

	public enum TimerType
	{
		REAL,
		WAIT,
	}
}
