using Xunit;
using static Play;

// The start, run as the program joins it: the host's scenes, frames and button presses
public class StartupTests {

	[Fact]
	public void NewPlayerBootsToTitle() {
		BootToTitle();
		Assert.Equal("v2.0.0", UnityEngine.Object.FindObjectOfType<TitleController>().LblVersion.text);
	}

	[Fact]
	public void ReturningPlayerBootsToTown() {
		string folder = BootToTown();
		// second run: the saved player is not asked again and goes on to the town
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		Assert.False(DialogOpen());
		Press("OpeningController.TouchScreen", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<MainMenu>());
		Assert.True(MainMenu.instance.Controller);
		Assert.Equal("Starter Deck", UserData.Instance.DeckData.Decks[0].DeckName);
	}
}
