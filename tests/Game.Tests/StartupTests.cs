using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player: tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start, run as the program joins it: the host's scenes, frames and button presses
public class StartupTests {

	[Fact]
	public void NewPlayerBootsToTitle() {
		Scenes.Boot(NewFolder());
		Until(DialogOpen);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		Press("OpeningController.Skip", () => Find<TitleController>());
		Assert.Equal("v2.0.0", UnityEngine.Object.FindObjectOfType<TitleController>().LblVersion.text);
	}

	[Fact]
	public void ReturningPlayerBootsToTown() {
		string folder = NewFolder();
		// first run: agree, start the first battle and retire from it
		Scenes.Boot(folder);
		Until(DialogOpen);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		Press("OpeningController.Skip", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<BattleController>() && BattleController.Instance.Interactive);
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", () => BattleResultPanel.Instance.Dialog.activeSelf);
		Press("BattleController.CloseResult", () => Find<MainMenu>());
		// second run: the saved player is not asked again and goes on to the town
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		Assert.False(DialogOpen());
		Press("OpeningController.TouchScreen", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<MainMenu>());
		Assert.True(MainMenu.instance.Controller);
		Assert.Equal("Starter Deck", UserData.Instance.DeckData.Decks[0].DeckName);
	}

	static string NewFolder() {
		return Path.Combine(Path.GetTempPath(), "dungeon-deck-test-" + Guid.NewGuid().ToString("N"));
	}

	static bool Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>() != null;
	}

	static bool DialogOpen() {
		return Find<DialogPanel>() && DialogPanel.Instance.Window.activeSelf;
	}

	static void Press(string button, Func<bool> then) {
		Host.Press(button);
		Until(then);
	}

	// Runs frames until the condition holds, for at most two minutes of game time
	static void Until(Func<bool> condition) {
		for (int i = 0; i < 1200 && !condition(); i++) {
			Player.Frame();
		}
		Assert.True(condition());
	}
}
