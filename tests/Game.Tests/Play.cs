using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player: tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the program joins it: the host's scenes, frames and button presses
public static class Play {

	/// <summary>
	/// Read anew on each use, as every boot makes new instances.
	/// </summary>
	public static BattleController BC => BattleController.Instance;
	public static BattlerData Me => BC.PlayerBattler;
	public static BattlerData Foe => BC.EnemyBattler;
	public static UserStoredBasic Basic => UserData.Instance.BasicData;
	public static string Body => DialogPanel.Instance.LblBody.text;
	public static string Toast => DialogPanel.Instance.LblToast.text;

	public static string NewFolder() {
		// A new folder per call, so no test sees another's save.
		return Path.Combine(Path.GetTempPath(), "dungeon-deck-test-" + Guid.NewGuid().ToString("N"));
	}

	public static bool Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>() != null;
	}

	public static bool DialogOpen() {
		return Find<DialogPanel>() && DialogPanel.Instance.Window.activeSelf;
	}

	public static void Press(string button, Func<bool> then) {
		Host.Press(button);
		Until(then);
	}

	// Runs frames until the condition holds, for at most two minutes of game time
	public static void Until(Func<bool> condition) {
		// The condition is checked before each frame; if it never holds, the Assert fails the
		// test.
		for (int i = 0; i < 1200 && !condition(); i++) {
			Player.Frame();
		}
		Assert.True(condition());
	}

	// A new player agrees to the terms and reaches the title
	public static string BootToTitle(string folder = null) {
		folder = folder ?? NewFolder();
		Scenes.Boot(folder);
		Until(DialogOpen);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		Press("OpeningController.Skip", () => Find<TitleController>());
		return folder;
	}

	// A new player goes on from the title into the first battle, retires from it and reaches the town
	public static string BootToTown(string folder = null) {
		folder = BootToTitle(folder);
		// Waits for Interactive so the retire button answers.
		Press("TitleController.ClickStartGame", () => Find<BattleController>() && BattleController.Instance.Interactive);
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", () => BattleResultPanel.Instance.Dialog.activeSelf);
		Press("BattleController.CloseResult", () => Find<MainMenu>());
		return folder;
	}

	// A new player reaches the town and waits while it loads
	public static string BootToLoadedTown() {
		string folder = BootToTown();
		Until(() => !LoadingPanel.Instance.gameObject.activeSelf);
		return folder;
	}

	// The same player starts the game again and goes on to the town, which has loaded
	public static void ReturnToTown(string folder) {
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		Press("OpeningController.TouchScreen", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<MainMenu>());
		Until(() => !LoadingPanel.Instance.gameObject.activeSelf);
	}

	public static bool BattleReady() {
		return Find<BattleController>() && BattleController.Instance.Interactive;
	}

	// A new player's first battle, started from the title; in another dungeon or difficulty when one is named
	public static string StartBattle(string dungeon = "D0000001", int difficulty = 0) {
		string folder = BootToTitle();
		BattleController.InitDungeonID = dungeon;
		BattleController.DungeonDifficulty = difficulty;
		Press("TitleController.ClickStartGame", BattleReady);
		return folder;
	}

	// The draw is random: the test names the card in this place of the hand
	public static StoredCardData InHand(string id, int place = 0) {
		var card = Me.CardList.HandCards[place];
		// The drawn card is renamed to the given ID; its place in the hand and its widget stay.
		card.CardID = id;
		return card;
	}

	// The button of the card's widget
	public static string Tap(StoredCardData card) {
		// The widget's place among the live card widgets; a card with no widget gives -1.
		return "SelectionCard#" + Host.Live(typeof(SelectionCard)).FindIndex(s => ((SelectionCard)s).ThisCard == card) + ".OnDecide";
	}

	// The player fells the enemy with a Slash and takes the offered card in this place (tapped twice, as on the screen)
	public static StoredCardData WinFloor(int place = 0) {
		var battle = BattleController.Instance;
		// At 1 HP, one Slash fells the enemy.
		battle.EnemyBattler.HP = 1;
		Press(Tap(InHand("C0000001")), () => battle.PickingCard && battle.Interactive);
		var offer = BattlePickCardManager.Instance.ListManager.GetComponentsInChildren<SelectionCard>()[place];
		offer.GetComponent<SelectionCardOperater>().OnPointerClick(null);
		offer.GetComponent<SelectionCardOperater>().OnPointerClick(null);
		return offer.ThisCard;
	}
}
