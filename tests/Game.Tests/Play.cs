using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player: tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the program joins it: the host's scenes, frames and button presses
public static class Play {

	public static string NewFolder() {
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
		Press("TitleController.ClickStartGame", () => Find<BattleController>() && BattleController.Instance.Interactive);
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", () => BattleResultPanel.Instance.Dialog.activeSelf);
		Press("BattleController.CloseResult", () => Find<MainMenu>());
		return folder;
	}
}
