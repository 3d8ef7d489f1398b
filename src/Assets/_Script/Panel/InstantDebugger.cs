/*
 * Editor-side test helper with an inspector toggle. Setting Check runs Test once and resets the
 * toggle, and Start removes the component. Test filters a fixed key list by the number after the
 * dash. CheckDay logs the Wednesday a time falls under, and GainReward logs a roll against
 * cumulative reward thresholds.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class InstantDebugger : MonoBehaviour {

	public bool Check = false;

	void Start() {
		Destroy(this);
	}

	void Update() {
		if (Check) {
			Test();
			Check = false;
		}
	}

	void Test() {
		Debug.Log("Test");
		var newDic = new List<string>();
		newDic.Add("D0000001-0");
		newDic.Add("D0000001-1");
		newDic.Add("D0000001-2");
		newDic.Add("D0000001-3");
		newDic.Add("D0000001-4");
		newDic.Add("D0000001-5");
		newDic.Add("D0000001-6");
		newDic.Add("D0000001-7");
		newDic.Add("D0000002-0");
		newDic.Add("D0000002-1");
		newDic.Add("D0000002-2");
		newDic.Add("D0000002-3");
		newDic.Add("D0000002-4");
		newDic.Add("D0000002-5");
		newDic.Add("D0000002-6");

		Debug.Log("<color=#F00>Before</color>");
		newDic.ForEach((key) => {
			Debug.Log("Key = " + key);
		});

		newDic = newDic.Where(l => CheckDiff(l, 5)).ToList();

		Debug.Log("<color=#0F0>After</color>");
		newDic.ForEach((key) => {
			Debug.Log("Key = " + key);
		});
	}

	/// <summary>
	/// Keeps keys whose part after the first dash is below val. With val 5, "D0000001-4" stays and
	/// "D0000001-6" is dropped. Keys without a dash are always kept.
	/// </summary>
	bool CheckDiff(string key, int val) {
		var spl = key.Split(new char[] { '-' });
		if (spl.Length >= 2) {
			var priority = int.Parse(spl.Skip(1).First());
			if (priority >= val) {
				return false;
			}
		}
		return true;
	}

	public void CheckDay(DateTime dt) {

		DateTime targetDay;

		var firstDay = dt.Date;
		var thisDay = firstDay;
		// Steps back to Sunday (DayOfWeek 0), then forward 3 days to that week's Wednesday.
		thisDay = thisDay.AddDays(-(int)dt.DayOfWeek).AddDays(3);// 水曜5時
		// The day boundary is shifted 5 hours. A Wednesday at 03:00 shifts to Tuesday, which is
		// before Wednesday, so it maps to the previous week's Wednesday. A Thursday at 10:00 maps
		// to the Wednesday of its own week.
		if (dt.AddHours(-5).Date >= thisDay) {
			targetDay = thisDay;

		} else {
			targetDay = thisDay.AddDays(-7);
		}

		Debug.Log("CheckDay " + dt + " = " + targetDay);
	}

	void GainReward() {
		int HighLv = 0;

		// With HighLv 0, the roll is 0–99. The cumulative bounds become 30, 39, 40, 44, 45, 53,
		// 55, 85, 95 and 99. A roll of 35 logs 30gold, and only 99 reaches R4.
		int ressult = UnityEngine.Random.Range(0, 100 + HighLv * 11);
		var card = new ListCardData { RewardValue = 10, ThisReward = SelectionCard.REWARD_TYPE.GOLD, ThisType = SelectionCard.CARD_TYPE.REWARD_BLANK };

		int GoldEnough = 30 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("10gold");
			return;
		}

		GoldEnough += 9 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("30gold");
			return;
		}

		GoldEnough += 1 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("100gold");
			return;
		}

		GoldEnough += 4 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("10gem");
			return;
		}

		GoldEnough += 1 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("50gem");
			return;
		}

		GoldEnough += 8 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("10fame");
			return;
		}

		GoldEnough += 2 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("50fame");
			return;
		}

		int MakeR = 1;

		GoldEnough += 30 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("R1 Card");
			return;
		}

		MakeR = 2;
		GoldEnough += 10 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("R2 Card");
			return;
		}

		MakeR = 3;
		GoldEnough += 4 + HighLv;
		if (ressult < GoldEnough) {
			Debug.Log("R3 Card");
			return;
		}

		Debug.Log("R4 Card");
	}

}
