using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The start, run as the program joins it: the host's scenes, frames and button presses
public class StartupTests {

	static string Loading => LoadingPanel.Instance.gameObject.activeSelf ? LoadingPanel.Instance.LblMessage.text : null;

	// What the log says (URLs opened, sounds played) in the second after a button press
	static string Heard(string button) {
		// The log is caught on Console.Out and put back in finally, so a failing press does not
		// leave later output going to the writer.
		var was = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try {
			Host.Press(button);
			// One second lets sounds and opened pages from the press reach the log.
			Player.RunFor(1);
		} finally {
			Console.SetOut(was);
		}
		return log.ToString();
	}

	// A new player in the town once it has loaded (its loading panel holds off the buttons till then)
	static string Town() {
		string folder = BootToTown();
		Until(() => Loading == null);
		return folder;
	}

	[Fact]
	public void ReturningPlayerBootsToTown() {
		string folder = BootToTown();
		// second run: the saved player is not asked again and goes on to the town
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		// A saved player is not asked for the terms again.
		Assert.False(DialogOpen());
		Press("OpeningController.TouchScreen", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<MainMenu>());
		Assert.Equal("Starter Deck", UserData.Instance.DeckData.Decks[0].DeckName);
		// the daily quest done in the first battle stays done on the player's first day
		Until(() => Loading == null);
		Assert.Contains("Q0000004", Basic.ClearedQuests);
	}

	[Fact]
	public void BootLoadsEachStepThenAsksForTheTerms() {
		Scenes.Boot(NewFolder());
		var shown = new List<string>();
		Until(() => {
			// Each message is kept once, in the order first seen, as the panel shows one over many
			// frames.
			if (!string.IsNullOrEmpty(Loading) && !shown.Contains(Loading)) {
				shown.Add(Loading);
			}
			return DialogOpen();
		});
		Assert.Equal(new[] { "Login to Server...", "Loading Server Config...", "Loading Server Time...", "Loading Language Data...", "Loading Master Data...",
			"Loading Texture Data...\n(This may take a little while.)", "Loading Audio Data...\n(This may take a little while.)", "Check Gifts on Server...", "Check Purchased Data..." }, shown);
		Assert.True(GameData.Instance.ThisIsFirstLaunch);
		Assert.Equal("Please agree to the terms of use.", Body);
		// "Read" opens the terms and asks again; play starts only once they are agreed
		Assert.Contains("[OpenURL] https://example.com/eula", Heard("DialogPanel.Cancel"));
		Player.RunFor(5);
		// Five seconds later nothing has started: the terms are still not agreed.
		Assert.False(GameData.Prepared);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		Assert.Equal(1, UserData.Instance.GetFreeFlg(UserData.FREE_FLG_AGREE_EULA));
	}

	[Fact]
	public void FailingStepsRetryOrQuit() {
		// the server-time page is down: its dialog retries until the page answers
		GameServers.TimePageDown = true;
		try {
			Scenes.Boot(NewFolder());
			Until(DialogOpen);
			Assert.StartsWith("Failed to load server time.", Body);
			// OK closes the dialog and tries again; the page is still down, so it fails again.
			Press("DialogPanel.OK", () => !DialogOpen());
			Until(DialogOpen);
			Assert.StartsWith("Failed to load server time.", Body);
		} finally {
			GameServers.TimePageDown = false;
		}
		// With the page back, this OK's retry gets through to the terms.
		Press("DialogPanel.OK", () => DialogOpen() && Body.StartsWith("Please agree"));
		// the audio fails to load (textures loaded): its retry loads the audio again
		string folder = NewFolder();
		Scenes.Boot(folder);
		Until(() => Loading?.StartsWith("Loading Texture") == true);
		// With DebugMode off the audio load fails here; it is back on before the retry, so the
		// retry loads.
		GameData.Instance.DebugMode = false;
		Until(DialogOpen);
		Assert.StartsWith("Failed to load audio data.", Body);
		GameData.Instance.DebugMode = true;
		Press("DialogPanel.OK", () => Loading != null);
		Assert.StartsWith("Loading Audio Data...", Loading);
		Until(DialogOpen);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		// the server does not know the saved player: the game quits
		File.Delete(Path.Combine(folder, "servers.json"));
		Scenes.Boot(folder);
		Until(DialogOpen);
		Assert.StartsWith("Failed to login game server.", Body);
		// OK on this failure quits rather than retrying.
		Press("DialogPanel.OK", () => Player.QuitRequested);
	}

	[Fact]
	public void BattleInProgressResumesOrIsGivenUp() {
		string folder = BootToTitle();
		Press("TitleController.ClickStartGame", () => Find<BattleController>() && BattleController.Instance.Interactive);
		Host.Quit();
		Scenes.Boot(folder);
		Until(() => Find<BattleController>());
		// The saved battle is resumed straight away, without the opening.
		Assert.False(Find<OpeningController>());
		// holding the back key at start asks first: OK gives the battle up
		Scenes.Boot(folder);
		Player.HeldKeys.Add(KeyCode.Escape);
		Until(DialogOpen);
		Assert.StartsWith("Are you sure you finish current battle", Body);
		Press("DialogPanel.OK", () => Find<BattleController>() || Find<OpeningController>());
		Assert.True(Find<OpeningController>());
		// Giving the battle up empties its save, so the next start does not resume it.
		Assert.True(string.IsNullOrEmpty(SaveHelper.LoadData(BattleStoredBasic.StoredPlace())));
	}

	[Fact]
	public void MasterNumbersReadAlikeOnACommaDecimalDevice() {
		var culture = CultureInfo.CurrentCulture;
		// "de-DE" writes decimals with a comma; the master's "0.5" must still read as 0.5.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			BootToTitle();
			var row = new GameObject("row").AddComponent<MasterData>();
			row.SetData(new Dictionary<string, string> { { "ID", "X" }, { "Rate", "0.5" } });
			Assert.Equal(0.5, row.GetNumber("Rate"));
		} finally {
			// Set back in finally, as the culture is shared by the process.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TipsComeInAFairOrder() {
		BootToTitle();
		var label = new GameObject("tips").AddComponent<UnityEngine.UI.Text>();
		int again = 0;
		string last = null;
		for (int i = 0; i < 200; i++) {
			// 200 calls give 199 pairs to compare; about one in four, near 50, repeat.
			GameData.Instance.SetTips(label);
			again += label.text == last ? 1 : 0;
			last = label.text;
		}
		// four tips: the same one comes again about one time in four
		Assert.InRange(again, 20, 80);
	}

	[Fact]
	public void OpeningAndTitle() {
		Scenes.Boot(NewFolder());
		Until(DialogOpen);
		Press("DialogPanel.OK", () => Find<OpeningController>());
		// a new player watches the opening unless they skip it
		Assert.True(UnityEngine.Object.FindObjectOfType<OpeningController>().BtnSkip.activeSelf);
		Host.Press("OpeningController.TouchScreen");
		Player.RunFor(3);
		// Three seconds after a touch the title has still not come: a new player's opening goes
		// on.
		Assert.False(Find<TitleController>());
		Press("OpeningController.Skip", () => Find<TitleController>());
		var title = UnityEngine.Object.FindObjectOfType<TitleController>();
		Assert.Equal("v2.0.0", title.LblVersion.text);
		Assert.Equal(Basic.LoginID, title.IPFUserID.text);
		Assert.True(title.BtnTransfer.gameObject.activeSelf);
		Assert.Contains("[OpenURL] http://support.example/contact", Heard("TitleController.ClickSupport"));
		Press("TitleController.ClickStartGame", () => Find<BattleController>());
		Assert.False(Find<TitleController>());
		Assert.Equal(UserData.Instance.DeckData.Decks[0].Cards, Basic.CurrentDeckCards);
	}

	[Fact]
	public void SettingsAreSavedAndALanguageChangeRestarts() {
		string folder = Town();
		Press("OpenConfig.DoAction", () => ConfigPanel.Instance.Dialog.activeSelf);
		Assert.True(ConfigPanel.Instance.ToggleLangEn.isOn);
		Assert.Equal(Basic.LoginID, ConfigPanel.Instance.IPFUserID.text);
		foreach (var press in new[] { "ChangeQuality 0", "ChangeBattlePreplay true", "ChangeBattleAutoEffectSkip true", "ChangeBattlePopEffectSkip true",
			"ChangeBGMVolume 40", "ChangeSEVolume 30", "IPFName Alice", "CloseDialog" }) {
			Host.Press("ConfigPanel." + press);
		}
		// A BGM volume of 40 is a volume of 0.4.
		Assert.Equal(0.4f, AudioManager.Instance.GetComponent<AudioSource>().volume, 3);
		Assert.Contains("[sound] button 0.3", Heard("OKButtonSound.DoAction"));
		// Quality 0 sets 30 frames a second.
		Assert.Equal(30, Application.targetFrameRate);
		var saved = StoredData.LoadData<UserStoredBasic>("UserStoredBasic");
		Assert.Equal((0, true, true, true, 40, 30, "Alice"), (saved.PlayerQuality, saved.BattlePreplay, saved.AutoEffectSkip, saved.SkipPopEffect, saved.BGMVolume, saved.SEVolume, saved.UserName));
		Assert.False(DialogOpen());
		// a language change asks for a restart; the next run speaks it
		Host.Press("OpenConfig.DoAction");
		Host.Press("ConfigPanel.ChangeLang 0");
		Press("ConfigPanel.CloseDialog", DialogOpen);
		Assert.Equal("Language changed. The game will restart.", Body);
		Press("DialogPanel.OK", () => Player.QuitRequested);
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		Assert.True(GameData.IsJp);
		Assert.Equal("キャンセル", LangManager.GetString("WORD_CANCEL"));
	}

	[Fact]
	public void BackupIsRefusedAgainWithin16Hours() {
		Town();
		Host.Press("OpenConfig.DoAction");
		// the back key answers a confirm with Cancel: no backup
		Press("ConfigPanel.DoBackup", () => DialogOpen() && Body == "Back up your data?");
		// Held until the dialog closes, then let go, so later dialogs are not answered too.
		Player.HeldKeys.Add(KeyCode.Escape);
		Until(() => !DialogOpen());
		Player.HeldKeys.Clear();
		// MinValue: no backup has been made yet.
		Assert.Equal(DateTime.MinValue, Basic.NextBackupAllowed);
		Press("ConfigPanel.DoBackup", DialogOpen);
		Press("DialogPanel.OK", () => DialogOpen() && Body == "Backed up.");
		Press("DialogPanel.OK", () => Find<TransportManager>());
		Press("TransportManager.CloseTransport", () => Find<TitleController>());
		Press("TitleController.ClickStartGame", () => Find<MainMenu>() && Loading == null);
		Press("ConfigPanel.DoBackup", DialogOpen);
		Assert.Equal("The next backup is allowed after " + Basic.NextBackupAllowed.ToShortTimeString() + ".", Body);
		// The wait is counted from the backup, so just under 16 hours are left.
		Assert.InRange(Basic.NextBackupAllowed - GameData.RealTime, TimeSpan.FromHours(15.9), TimeSpan.FromHours(16));
	}

	[Fact]
	public void TransferRestoresOnAFreshSaveAndLocksTheOldOne() {
		string old = Town();
		string id = Basic.LoginID;
		Host.Press("OpenConfig.DoAction");
		Press("ConfigPanel.DoTransfer", DialogOpen);
		Press("DialogPanel.OK", () => DialogOpen() && Body == "The transfer is ready.");
		Press("DialogPanel.OK", () => Find<TransportManager>());
		// the new device (same server): the title's transfer button leads to the transport screen
		string fresh = NewFolder();
		Directory.CreateDirectory(fresh);
		// The new folder gets the old one's server file, so both speak to the same server.
		File.Copy(Path.Combine(old, "servers.json"), Path.Combine(fresh, "servers.json"));
		BootToTitle(fresh);
		Press("TitleController.ClickTransferDevice", () => Find<TransportManager>());
		// An empty code only brings a toast.
		Assert.Contains("[toast] Please enter it.", Heard("TransportManager.SendTransferCode"));
		Host.Press("TransportManager.ipfCode nobody");
		Press("TransportManager.SendTransferCode", () => DialogOpen() && Body == "No data found.");
		Host.Press("DialogPanel.OK");
		// The ID with spaces on both sides is still found.
		Host.Press("TransportManager.ipfCode  " + id + " ");
		Press("TransportManager.SendTransferCode", () => DialogOpen() && Body == "Overwrite the current data?");
		Press("DialogPanel.OK", () => DialogOpen() && Body == "Transferred. The game will restart.");
		Press("DialogPanel.OK", () => Player.QuitRequested);
		// The fresh save now holds the old login ID.
		Assert.Equal(id, StoredData.LoadData<UserStoredBasic>("UserStoredBasic").LoginID);
		Scenes.Boot(fresh);
		Until(() => Find<OpeningController>());
		// the old device now starts on the transport screen, until its data is deleted
		Scenes.Boot(old);
		Until(() => Find<TransportManager>());
		Press("TransportManager.DeleteSaveData", DialogOpen);
		Press("DialogPanel.OK", () => DialogOpen() && Body == "Deleted. The game will close.");
		Press("DialogPanel.OK", () => Player.QuitRequested);
		Scenes.Boot(old);
		Until(DialogOpen);
		Assert.Equal("Please agree to the terms of use.", Body);
	}

	[Fact]
	public void GemsBoughtElsewhereAreReceivedOnlyAsTheServerSigns() {
		string folder = Town();
		Press("MainMenu.OpenBuyGemScene", () => Find<BuyGemManager>());
		Assert.Equal(Basic.LoginID, BuyGemManager.Instance.IPFUserID.text);
		Press("BuyGemManager.ReceivePurchasedGem", DialogOpen);
		Press("DialogPanel.OK", () => DialogOpen() && Body == "No new gems.");
		Host.Press("DialogPanel.OK");
		GameServers.SetPurchasedCurrency(Basic.LoginID, 300);
		Press("BuyGemManager.ReceivePurchasedGem", DialogOpen);
		Press("DialogPanel.OK", () => DialogOpen() && Body == "Gems received.");
		Assert.Equal(300, Basic.PurchasedGem);
		// an edited save is put right by the check at start
		Basic.PurchasedGem = 9999;
		UserData.Instance.SaveBasic();
		Scenes.Boot(folder);
		Until(() => Find<OpeningController>());
		// The check at start sets the gems back to the server's 300.
		Assert.Equal(300, Basic.PurchasedGem);
		Assert.True(GameData.Instance.AdmobController == null);
	}

	[Fact]
	public void PurchasesTheServerDidNotSignAreRefused() {
		Town();
		// a key signed for another user
		GameServers.Register("another", "Another");
		string key;
		double value = GameServers.GetPurchasedCurrency("another", out key);
		// The key does not sign this value for this user.
		Assert.False(ParseUserManager.CheckCryptedPurchasedCurrency(value, key));
		// an answer altered on the way: the gem shop refuses it and keeps what it had
		Press("MainMenu.OpenBuyGemScene", () => Find<BuyGemManager>());
		GameServers.AlteredPurchase = 300;
		try {
			Press("BuyGemManager.ReceivePurchasedGem", DialogOpen);
			Press("DialogPanel.OK", () => DialogOpen() && Body == "The purchase data is invalid.");
		} finally {
			GameServers.AlteredPurchase = null;
		}
		// The refused answer left the gems at 0.
		Assert.Equal(0, Basic.PurchasedGem);
	}

	[Fact]
	public void MusicFadesAndSoundsPlay() {
		BootToTitle();
		Assert.Equal("town", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
		Host.Press("AudioManager.PlayBGM bar");
		Player.RunFor(2);
		var source = AudioManager.Instance.GetComponents<AudioSource>().Single();
		// Two seconds after the change the new music plays at 0.8 on one source.
		Assert.Equal(("bar", 0.8f), (source.clip.name, source.volume));
		Host.Press("AudioManager.StopBGM");
		Player.RunFor(2);
		// After stopping, no source is left.
		Assert.Empty(AudioManager.Instance.GetComponents<AudioSource>());
		Assert.Contains("[sound] open 0.8", Heard("CancelButtonSound.DoAction"));
	}

	[Fact]
	public void MastersReloadInTown() {
		Town();
		string id = Masters.Instance.AllMasterList["Card"][0].ID;
		var card = CardMaster.GetByID(id);
		int count = Masters.Instance.AllMasterList["Card"].Count;
		Host.Press("MainMenu.StartCheckMasters");
		// The reload runs over frames; masters are not ready right after the press.
		Assert.False(Masters.Instance.MasterPrepared);
		Until(() => Masters.Instance.MasterPrepared);
		Player.RunFor(1);
		Assert.Equal(count, Masters.Instance.AllMasterList["Card"].Count);
		// A master fetched before the reload reads as null after it; it is fetched by ID again.
		Assert.True(card == null);
		Assert.Equal(id, CardMaster.GetByID(id).ID);
		Assert.Equal("OK", LangManager.GetString("WORD_OK"));
		// A missing key gives an empty string.
		Assert.Equal(string.Empty, LangManager.GetString("NO_SUCH_KEY"));
	}
}
