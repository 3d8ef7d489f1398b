/*
 * One login-bonus day.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusRow : GridRowBase {

	/// <summary>
	/// day is this row's day, thisday is the current day, key selects the currency icon, and value
	/// is the amount.
	/// </summary>
	public class LoginBonusRowData : RowDataBase {
		public int day = 0;
		public double value = 0;
		public int thisday = 0;
		public string key = "Gem";

		public static LoginBonusRowData NewInstance(int d, string k, double v, int t) {
			return new LoginBonusRowData() {
				day = d, key = k, value = v, thisday = t
			};
		}
	}

	[Header("Targets")]
	public GameObject IconGold;
	public GameObject IconGem;
	public GameObject IconFame;
	public GameObject IconSoul;
	public Text LblBody;
	public GameObject BlackCover;
	public GameObject FlashBack;

	[Header("Data")]
	LoginBonusRowData ThisData;

	public override void SetData(RowDataBase Row) {
		ThisData = Row as LoginBonusRowData;

		// Icons are only switched on, never off, so each row relies on the prefab starting with
		// all of them hidden. An unknown key shows no icon.
		switch (ThisData.key) {
			case "Gold":
				IconGold.SetActive(true);
				break;
			case "Gem":
				IconGem.SetActive(true);
				break;
			case "Fame":
				IconFame.SetActive(true);
				break;
			case "Soul":
				IconSoul.SetActive(true);
				break;
		}
		LblBody.text = "+" + ThisData.value.ToString();

		// With thisday 3, days 1 and 2 are covered, day 3 flashes, and later days stay plain.
		if (ThisData.day < ThisData.thisday) {
			BlackCover.SetActive(true);
		}
		if (ThisData.day == ThisData.thisday) {
			FlashBack.SetActive(true);
		}
	}
}
