/*
 * Checks what the town shows a new player: alert badges, hover help in the description panel, the
 * avatar, the weekly league result, the share and review rewards, and the ranking board. Each test
 * starts in a fresh folder with BootToLoadedTown, acts only through button names given to the host
 * and frames run by the player, and reads the results back from singletons such as the stored
 * basic data. Tests that need a later start change the basic data, save it, and call ReturnToTown
 * on the same folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// What the town shows, played as the program joins it: badges, hover help, the avatar, the league result, sharing, the ranking board
public class TownInfoTests {

	static DescPanel Desc => DescPanel.Instance;
	static NewsManager News => MainMenu.instance.News;

	/// <summary>
	/// FindObjectsOfType returns only active objects, so the rows of a closed panel are not
	/// counted.
	/// </summary>
	static List<T> Rows<T>() where T : Component {
		return UnityEngine.Object.FindObjectsOfType<T>().ToList();
	}

	/// <summary>
	/// First throws when no live badge has the type, which ends the test at that point.
	/// </summary>
	static LabelAlertTown Badge(LabelAlertTown.ALERT_TYPE type) {
		return Host.Live(typeof(LabelAlertTown)).Cast<LabelAlertTown>().First(b => b.ThisType == type);
	}

	// The town's way to the dungeon gate
	static void ToGate() {
		// Loaders are told apart by the scene they load, and First throws if the town has none for
		// the gate.
		Rows<LevelLoader>().First(l => l.LevelName == "menu-dungeon").DoAction();
		Until(() => Find<DungeonPrepareManager>());
	}

	[Fact]
	public void BadgesCountWhatWaitsInTown() {
		BootToLoadedTown();
		Player.RunFor(3);
		Assert.Equal("1", Badge(LabelAlertTown.ALERT_TYPE.PACK).Lbl.text);
		Assert.Equal(Basic.NewQuest.ToString(), Badge(LabelAlertTown.ALERT_TYPE.QUEST).Lbl.text);
		Assert.Equal(UserData.Instance.RecentQuest().DispName, Badge(LabelAlertTown.ALERT_TYPE.RECENT_QUEST).Lbl.text);
		// The town badge is the pack badge's 1 plus the new quests; seeing the quests drops it
		// back to 1.
		Assert.Equal((1 + Basic.NewQuest).ToString(), Badge(LabelAlertTown.ALERT_TYPE.TOWN).Lbl.text);
		Assert.False(Badge(LabelAlertTown.ALERT_TYPE.MAIL).go.activeSelf);
		Assert.False(Badge(LabelAlertTown.ALERT_TYPE.EXPEDITION).go.activeSelf);
		// the quests seen: their badge goes, the town's count drops
		Press("QuestListManager.SetActive True", () => Basic.NewQuest == 0);
		Player.RunFor(3);
		Assert.False(Badge(LabelAlertTown.ALERT_TYPE.QUEST).go.activeSelf);
		Assert.Equal("1", Badge(LabelAlertTown.ALERT_TYPE.TOWN).Lbl.text);
	}

	[Fact]
	public void HoverHelpShowsInTheDescPanel() {
		BootToLoadedTown();
		// after a first clear the ranking and the league open
		Basic.ClearedDifficulty = 0;
		ToGate();
		// Extra button 2 is the ranking mode, and its hover text is the EffectDetail of
		// DungeonStateMaster.RandomForRanking.
		Press("DungeonPrepareManager.ClickDungeonExtra 2", () => Find<FreeStringHoverDesc>());
		Press("FreeStringHoverDesc.OnPointerEnter", () => Desc.Target.activeSelf);
		Assert.Equal(DungeonStateMaster.RandomForRanking().EffectDetail, Desc.Lbl.text);
		Press("FreeStringHoverDesc.OnPointerExit", () => !Desc.Target.activeSelf);
		Press("DungeonPrepareManager.ClickDungeonExtra 1", () => Find<MainHeaderDesc>());
		Press("MainHeaderDesc.OnPointerEnter", () => Desc.Target.activeSelf);
		Assert.Equal("Master League: play with a random deck and compete on score.", Desc.Lbl.text);
		Press("MainHeaderDesc.OnPointerExit", () => !Desc.Target.activeSelf);
	}

	[Fact]
	public void AvatarShowsTheDeckCardWhereItWasLeft() {
		string folder = BootToLoadedTown();
		var card = UserData.Instance.DeckData.Decks[0].DeckDisplayCard().ThisMaster();
		// The avatar textures load after the town does, so the test waits for them before it
		// compares the texture names with the deck's display card.
		Until(() => MainMenu.instance.AvatarCH.texture != null);
		Assert.Equal(card.DispImage, MainMenu.instance.AvatarCH.texture.name);
		Assert.Equal(card.BGImage, MainMenu.instance.AvatarBG.texture.name);
		// dragged: the place is taken within 3 seconds and kept with the next save
		MainMenu.instance.AvatarCH.GetComponent<RectTransform>().anchoredPosition = new Vector2(120, -40);
		Player.RunFor(3);
		Assert.Equal(new[] { 120, -40 }, new[] { Basic.AvatarX, Basic.AvatarY });
		Press("QuestListManager.SetActive True", () => true); // seeing the quests saves
		// ReturnToTown boots again from the folder, so only a saved position comes back.
		ReturnToTown(folder);
		Assert.Equal(new Vector2(120, -40), MainMenu.instance.AvatarCH.GetComponent<RectTransform>().anchoredPosition);
	}

	[Fact]
	public void LeagueViewShowsTheWeeksResult() {
		string folder = BootToLoadedTown();
		var weeks = new[] {
			// Master League plays of the past week: the rating is the score sum in 10,000s, a rank every 50
			(1200000.0, "Promoted!", "You rose to the Gold league.", "Rating: 120 (<color=#0F0>+120</color>)", "league_icon2"),
			(1200000.0, "Master League result", "", "Rating: 120 (<color=#F00>0</color>)", "league_icon2"),
			(0.0, "Demoted", "You fell to the Bronze league.", "Rating: 0 (<color=#F00>-120</color>)", "league_icon0"),
		};
		// Each pass moves WeekStart back a week and saves it, so the next start finds a finished
		// week with one Master League play. Worked example: a sum of 1,200,000 gives a rating of
		// 120 and rank 120 / 50 = 2, which is league_icon2. The same sum again keeps 120 with a
		// change of 0. A sum of 0 drops the rating by 120 and the rank to 0.
		foreach (var (score, header, body, rate, icon) in weeks) {
			Basic.MasteryPlayed = 1;
			Basic.MasteryScoreSum = score;
			Basic.WeekStart = Basic.WeekStart.AddDays(-7);
			UserData.Instance.SaveBasic();
			ReturnToTown(folder);
			Press("NewsManager.OpenLeagueView", () => News.LeagueView.activeSelf);
			Player.Frame();
			Assert.Equal(new[] { header, body, rate, icon }, new[] { News.LblHeader.text, News.LblBody.text, News.LblRate.text, News.IconRank.texture.name });
		}
	}

	[Fact]
	public void ShareGivesASoulOnceADayAndReviewIsRemembered() {
		BootToLoadedTown();
		int souls = Basic.StockSoul;
		// Until checks its condition before it runs a frame, so with a condition that is always
		// true no frame runs and the asserts see what the press did at once.
		Press("MainMenu.OpenShare", () => true);
		Assert.Equal(souls + 1, Basic.StockSoul);
		Assert.Equal(UserData.Instance.TotalBonusPoint.ToString(), UnityEngine.Object.FindObjectOfType<MainHeaderManager>().LblSoul.text);
		Assert.False(MainMenu.instance.SharePanel.activeSelf);
		Press("MainMenu.OpenShare", () => true);
		Assert.Equal(souls + 1, Basic.StockSoul);
		Press("MainMenu.ClickReview True", () => true);
		// The flag is read back from storage, so it is saved as soon as the review is clicked.
		Assert.True(StoredData.LoadData<UserStoredBasic>("UserStoredBasic").Reviewed);
		Assert.False(MainMenu.instance.ReviewPanel.activeSelf);
	}

	[Fact]
	public void RankingBoardShowsRankAndNameFromTheServer() {
		BootToLoadedTown();
		GameServers.Register("rivalA", "Rival A");
		GameServers.Register("rivalB", "Rival B");
		// On the cave's board both rivals score 900 and the player 500. Because of 900.0, every
		// score in the array is a double.
		foreach (var (user, score) in new[] { ("rivalA", 900.0), (Basic.LoginID, 500), ("rivalB", 900) }) {
			GameServers.PostRankingScore("Reach-D0000001", user, score);
		}
		GameServers.PostRankingScore("Reach", "rivalB", 1200);
		ToGate();
		// the cave's board: equal scores share a rank
		Press("DifficultyRankingRow.OnClickRanking", () => Rows<RankingRow>().Count == 3);
		// Rival A and Rival B share rank 1, so the player comes third; the player has no
		// registered name and is shown as No Name.
		Assert.Equal(new[] { "1 Rival A", "1 Rival B", "3 No Name" }, Rows<RankingRow>().Select(r => r.LblRank.text + " " + r.LblNames.text));
		Assert.False(LoadingPanel.Instance.gameObject.activeSelf);
		var tabs = UnityEngine.Object.FindObjectOfType<RankingListManager>().BtnTabs;
		Assert.Equal(new[] { true, true, true, true, false, true }, tabs.Select(b => b.interactable));
		// the best-score tab
		Press("RankingListManager.ResetList 0", () => Rows<RankingRow>().Count == 1);
		Assert.Equal("1 Rival B", Rows<RankingRow>().Select(r => r.LblRank.text + " " + r.LblNames.text).Single());
		// Tab 1 has no scores, and the loading panel still closes when the list is empty.
		Press("RankingListManager.ResetList 1", () => Rows<RankingRow>().Count == 0);
		Assert.False(LoadingPanel.Instance.gameObject.activeSelf);
	}
}
