/*
 * Covers what the town does on entry after a new day or week, the card box's paging, search,
 * selling and slot purchases, deck building and its limits, and the dungeon gate's choices and
 * refusals. Buttons of live objects are pressed under the "Class#n" names that Name builds from
 * the host's live lists, and the index is looked up when the press is made. Box opens the card box
 * and waits until it shows the owned cards, up to three pages. ToGate waits until the gate has
 * several dungeons or an open difficulty panel. The counts rest on a new player owning ten cards,
 * as the box's 10/150 shows, and Own adds copies to those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;
using static Play;

// The town's entry, card box, decks and dungeon gate, played as the program joins them
public class TownTests {

	static UserData U => UserData.Instance;
	static List<StoredCardData> Owned => U.CardData.PossCards;
	static DungeonPrepareManager Gate => DungeonPrepareManager.Instance;
	static bool Loading => LoadingPanel.Instance.gameObject.activeSelf;

	/// <summary>
	/// Messages are compared through LangManager, so the asserts follow the language table and not
	/// fixed text.
	/// </summary>
	static string Text(string key) {
		return LangManager.GetString(key);
	}

	// "Class#n", the name under which the host presses a live object's buttons
	static string Name(Component c) {
		// The index is taken in the live list of the object's exact runtime type.
		return c.GetType().Name + "#" + Host.Live(c.GetType()).IndexOf(c);
	}

	static T[] Rows<T>(GridPanelBase list) where T : Component {
		// GetComponentsInChildren leaves out inactive children, so only rows on built, active
		// pages are counted.
		return list.GridList.GetComponentsInChildren<T>();
	}

	// The town's button that loads a scene
	static void Go(string scene, Func<bool> then) {
		// The loader is found by the scene it loads, among the host's live loaders.
		Press("LevelLoader#" + Host.Live(typeof(LevelLoader)).FindIndex(l => ((LevelLoader)l).LevelName == scene) + ".DoAction", then);
	}

	static void Own(int count, string cardId) {
		for (int i = 0; i < count; i++) {
			// Each copy is a new instance, so the copies are separate cards with keys of their
			// own.
			U.AddNewCard(StoredCardData.NewInstance(cardId));
		}
	}

	// The card box, once it shows the owned cards (three pages at most)
	static CardList Box() {
		Go("menu-cards", () => Find<PossCardViewer>());
		var box = PossCardViewer.Instance.transform.parent.GetComponent<CardList>();
		// Pages hold 20 cards, so the wait is for min(owned, 60) rows: 10 for a new player, 45
		// with 35 more cards, and 60 with 71 more.
		Until(() => Shown(box, Math.Min(Owned.Count, 3 * box.PageListCount)));
		return box;
	}

	static bool Shown(CardList list, int count) {
		return !Loading && Rows<SelectionCard>(list).Length == count;
	}

	static SelectionCard View(CardList list, StoredCardData card) {
		return Rows<SelectionCard>(list).First(sc => sc.ThisCard == card);
	}

	static SelectionCard[] Page(CardList list, int page) {
		return Rows<CardPage>(list).Single(p => p.page == page).GetComponentsInChildren<SelectionCard>();
	}

	// The dungeon gate: the only dungeon of a new player is chosen at once
	static void ToGate() {
		// A new player's only dungeon opens its difficulty panel at once, which ends the wait;
		// with more dungeons, the list alone is enough.
		Go("menu-dungeon", () => Find<DungeonPrepareManager>() && (Basic.AvailableDungeons.Count > 1 || Gate.DiffPanel.activeSelf));
	}

	static void Choose(GridRowBase row, Func<bool> then) {
		// Deck rows take ClickDeck and all other rows take ClickRow.
		Press(Name(row) + (row is DeckRow ? ".ClickDeck" : ".ClickRow"), then);
	}

	[Fact]
	public void AWeekLaterTheTownRunsTheDealsClearsABrokenBattleAndBacksUp() {
		string folder = BootToLoadedTown();
		// With both dates far in the past, the start finds a new day and a new week.
		Basic.WeekStart = Basic.LastDay = new DateTime(2000, 1, 1);
		Basic.CanGainDailyPack = false;
		Basic.MasteryPlayed = 2;
		Basic.WeeklyBestScore = 900;
		Basic.BestScore = 1234;
		Basic.BonusDate = new DateTime(2000, 1, 1);
		// the battle's save went missing
		Basic.InBattle = true;
		Basic.BattleSaveKey = "lost";
		U.SaveBasic();
		ReturnToTown(folder);
		Assert.True(Basic.CanGainDailyPack);
		// New-week work resets the Master League plays.
		Assert.Equal(0, Basic.MasteryPlayed);
		// The best score of 1,234 stays, while the other two lines read 0.
		Assert.Equal("1,234\n0\n0", MainMenu.instance.LblScores.text);
		Assert.False(Basic.InBattle);
		Assert.Equal(UserData.BONUS_MAX - 1, U.BonusPoint);
		Assert.True(GameData.Instance.BestRanking >= 0);
		// The backup reaches the server's stock table later, so the test waits for its row.
		Until(() => GameServers.GetRows(GameServerHelper.StockTable, Basic.LoginID).Count == 1);
		// The row's body is a JSON object of strings, and its Basic entry holds the basic data as
		// JSON text.
		var backup = JsonSerializer.Deserialize<Dictionary<string, string>>(GameServers.GetRows(GameServerHelper.StockTable, Basic.LoginID)[0].body);
		Assert.Contains("\"BestScore\":1234", backup["Basic"]);
	}

	[Fact]
	public void ADayLaterOnlyTheDailyDealRunsAndAFirstClearShowsTheNewDungeonsOnce() {
		string folder = BootToLoadedTown();
		// Moving back one day only gives a new day inside the same week.
		Basic.LastDay = Basic.LastDay.AddDays(-1);
		Basic.CanGainDailyPack = false;
		Basic.MasteryPlayed = 2;
		// the day's quests done: the daily one comes back, the main one does not
		U.CheckQuestStates("Craft", "1");
		U.CheckQuestStates("ChangeName");
		Assert.DoesNotContain("Q0000006", Basic.QuestList);
		// a first clear too: the day's deal comes first, the new dungeons wait for the next visit
		Basic.ClearedDifficulty = 0;
		// and a cleared quest that the masters no longer hold
		Basic.ClearedQuests.Add("Q9999999");
		U.SaveBasic();
		ReturnToTown(folder);
		Assert.True(Basic.CanGainDailyPack);
		// It is the same week, so the two Master League plays still count.
		Assert.Equal(2, Basic.MasteryPlayed);
		// Q0000006 comes back as the day's quest, while the main quest Q0000003 stays cleared.
		Assert.Contains("Q0000006", Basic.QuestList);
		Assert.DoesNotContain("Q0000003", Basic.QuestList);
		// The first restart brings the day's deal. The second shows the new dungeon panel, and the
		// third does not show it again.
		Assert.False(MainMenu.instance.NewDungeonpanel.activeSelf);
		ReturnToTown(folder);
		Assert.True(MainMenu.instance.NewDungeonpanel.activeSelf);
		ReturnToTown(folder);
		Assert.False(MainMenu.instance.NewDungeonpanel.activeSelf);
	}

	[Fact]
	public void TheCardBoxPagesAndSearchesOwnedCardsAndShowsTheDictionary() {
		BootToLoadedTown();
		// The 10 starting cards plus 35 make 45, which is three pages of 20, 20 and 5, counted
		// against the limit of 100.
		Own(35, "C0000011");
		var box = Box();
		Assert.Equal("1/3", box.LblPage.text);
		Assert.Equal("<color=#FFF>45</color>/100", box.LblNum.text);
		// Moving from page 1 to page 2 keeps all three pages built, so 45 rows show.
		Press(Name(box) + ".ListPageNext", () => Shown(box, 45) && box.LblPage.text == "2/3");
		Assert.Equal(Owned.Skip(20).Take(20), Page(box, 2).Select(sc => sc.ThisCard));
		// two pages on, the first is put away and the last is built
		Press(Name(box) + ".ListPageNext", () => Shown(box, 25) && box.LblPage.text == "3/3");
		// Page 3 holds the last 45 - 40 = 5 cards, and the 25 rows are page 2 plus page 3.
		Assert.Equal(Owned.Skip(40), Page(box, 3).Select(sc => sc.ThisCard));
		// Going back builds page 1 again, so 45 rows show.
		Press(Name(box) + ".ListPagePrev", () => Shown(box, 45) && box.LblPage.text == "2/3");
		Assert.Equal(Owned.Take(20), Page(box, 1).Select(sc => sc.ThisCard));
		Press(Name(box) + ".ToggleSearchPanel", () => box.SearchPanel.activeSelf);
		// The text after the button name is the search term; one card matches, on a single page.
		Press(Name(box) + ".InitPagingDataSearch First Aid", () => Shown(box, 1));
		Assert.Equal("C0000003", Rows<SelectionCard>(box)[0].ThisCard.CardID);
		Assert.Equal("1/1", box.LblPage.text);
		// closing the search shows every card again
		Press(Name(box) + ".ToggleSearchPanel", () => Shown(box, 45));
		var dict = Host.Live(typeof(CardList)).Cast<CardList>().Single(l => l.ListType == SelectionCard.CARD_TYPE.DICT);
		// The dictionary shows 35 rows, and its non-blank rows are the player's DictCards in ID
		// order.
		Press(Name(dict) + ".SetActive True", () => Shown(dict, 35));
		Assert.Equal("11/35", dict.LblNum.text);
		Assert.Equal(Basic.DictCards.OrderBy(id => id), Rows<SelectionCard>(dict).Where(sc => !sc.IsBlank).Select(sc => sc.ThisCard.CardID));
	}

	[Fact]
	public void TheCardBoxJumpsThreePagesAndBuildsEachNewPageOnce() {
		BootToLoadedTown();
		// 71 more cards make 81, which is five pages, the fifth holding one card.
		Own(71, "C0000011");
		var box = Box();
		// the two pages left behind become pages 4 and 5
		Press(Name(box) + ".ListPageNext 3", () => Shown(box, 41) && box.LblPage.text == "4/5");
		// Pages 4 and 5 hold the last 81 - 60 = 21 cards, and the 41 rows are those 21 plus 20 on
		// another built page.
		Assert.Equal(Owned.Skip(60), Page(box, 4).Concat(Page(box, 5)).Select(sc => sc.ThisCard));
	}

	[Fact]
	public void AProtectedCardIsKeptWhileBulkAndMassSalesPayAndRemoveCards() {
		BootToLoadedTown();
		Own(5, "C0000011");
		// The five new copies are Owned[10] to Owned[14]; the awakened card makes 16 cards.
		var spare = Owned.Skip(10).ToList();
		var awakened = StoredCardData.NewInstance("C0000014", true, 0, "A0000001", 1);
		U.AddNewCard(awakened);
		var box = Box();
		double gold = Basic.Gold;
		Press(Name(box) + ".SwitchProtectMode True", () => box.ProtectPanel.activeSelf);
		Press(Name(View(box, spare[4])) + ".OnDecide", () => spare[4].Protected);
		Press(Name(box) + ".SwitchProtectMode False", () => !box.ProtectPanel.activeSelf);
		// the bulk sale: the copies beyond three, never the protected one
		Press(Name(box) + ".ConfirmBulkSell", DialogOpen);
		Press("DialogPanel.OK", () => Basic.Gold > gold && Shown(box, 14));
		// The bulk sale removes two cards, 16 to 14, for 20 gold, and the protected fifth spare
		// stays.
		Assert.Equal(gold + 20, Basic.Gold);
		Assert.Equal(14, Owned.Count);
		Assert.Contains(spare[4], Owned);
		// mass-sell mode: a deck card is refused and the protected card ignored
		Press(Name(box) + ".SwitchMassSellMode True", () => box.MassSellPanel.activeSelf);
		// Owned[0] is in the starter deck, so the sale is refused with a toast.
		Press(Name(View(box, Owned[0])) + ".OnDecide", () => Toast == Text("TEXT_ERROR_IN_DECK"));
		// Tapping the protected card marks nothing as sold, as the check below shows.
		Press(Name(View(box, spare[4])) + ".OnDecide", () => true);
		Press(Name(View(box, awakened)) + ".OnDecide", () => awakened.Sold);
		Assert.False(spare[4].Sold);
		Press(Name(box) + ".FinishMassSellMode", DialogOpen);
		Press("DialogPanel.OK", () => Shown(box, 13));
		// Only the awakened card goes, 14 to 13, for 40 more gold; ArousalStone ends at 2.
		Assert.Equal(gold + 20 + 40, Basic.Gold);
		Assert.Equal(2, Basic.ArousalStone);
		Press(Name(box) + ".OnCloseWindow", () => true);
		// After the box closes, the stored owned cards match the ones in memory, key for key.
		Assert.Equal(Owned.Select(c => c.OpenKey), StoredData.LoadData<UserStoredCards>("UserStoredCards").PossCards.Select(c => c.OpenKey));
	}

	[Fact]
	public void RewardCardsAreSoldAsTheyAreTappedInDirectSellMode() {
		BootToLoadedTown();
		Press("BuyPackManager.SetActive True", () => true);
		Press("BuyPackManager.OpenDailyPack", DialogOpen);
		Press("DialogPanel.OK", () => RewardListManager.Instance.Target.gameObject.activeSelf);
		var row = Rows<SelectionCard>(RewardListManager.Instance.Target)[0];
		var card = row.ThisCard;
		double gold = Basic.Gold;
		// asked the first time only
		Press("RewardListManager.SwitchDirectSellMode", DialogOpen);
		Press("DialogPanel.OK", () => RewardListManager.Instance.DirectSellMode);
		// In direct-sell mode a tap sells the card at once: it leaves the owned list and its
		// SellPrice is added to the gold.
		Press(Name(row) + ".OnDecide", () => !Owned.Contains(card));
		Assert.Equal(gold + card.SellPrice(), Basic.Gold);
		Assert.False(row.Selectable);
		// Turned off and on again, the mode does not ask a second time.
		Press("RewardListManager.SwitchDirectSellMode", () => !RewardListManager.Instance.DirectSellMode);
		Press("RewardListManager.SwitchDirectSellMode", () => RewardListManager.Instance.DirectSellMode);
		Assert.False(DialogOpen());
	}

	[Fact]
	public void GemsAndFameBuyMoreCardSlots() {
		BootToLoadedTown();
		var box = Box();
		Press(Name(box) + ".BuyCardLimit", DialogOpen);
		// The purchase raises the limit from 100 to 150 and uses up all of a new player's gems and
		// fame.
		Press("DialogPanel.OK", () => Basic.CardPossMax == 150);
		Assert.Equal(0, Basic.Gem);
		Assert.Equal(0, Basic.Fame);
		Assert.Equal("<color=#FFF>10</color>/150", box.LblNum.text);
		// Read back from storage: the new limit was saved.
		Assert.Equal(150, StoredData.LoadData<UserStoredBasic>("UserStoredBasic").CardPossMax);
	}

	[Fact]
	public void CardSlotsAreRefusedWhenGemsOrFameAreShortAndAtTheMaximum() {
		BootToLoadedTown();
		var box = Box();
		var header = UnityEngine.Object.FindObjectOfType<MainHeaderManager>();
		Basic.Gem = 50;
		Press(Name(box) + ".BuyCardLimit", DialogOpen);
		// 50 gems is short of the price, so OK brings the gem toast.
		Press("DialogPanel.OK", () => Toast == Text("TEXT_COST_LACK_GEM"));
		Basic.Gem = 100;
		Basic.Fame = 50;
		Press(Name(box) + ".BuyCardLimit", DialogOpen);
		// With 100 gems but 50 fame, the fame is now short and the limit stays at 100.
		Press("DialogPanel.OK", () => Toast == Text("TEXT_COST_LACK_FAME"));
		Assert.Equal(100, Basic.CardPossMax);
		// the header shows the balance again, not the price that was refused
		Assert.Equal("100 50", header.LblGem.text + " " + header.LblFame.text);
		Basic.CardPossMax = 2000;
		// At a limit of 2000 the purchase is refused at once, without a dialog.
		Press(Name(box) + ".BuyCardLimit", () => Toast == Text("TEXT_CARDS_LIMIT_IS_MAX"));
		Assert.False(DialogOpen());
	}

	[Fact]
	public void ANewDeckIsBuiltAutoFilledRenamedAndSaved() {
		BootToLoadedTown();
		var build = DeckBuildManager.Instance;
		// One deck gives two rows; the second starts a new deck, which then appears first of three
		// rows.
		Press("DeckList.SetActive True", () => Rows<DeckRow>(build.DeckList).Length == 2);
		Choose(Rows<DeckRow>(build.DeckList)[1], () => !Loading && Rows<SelectionCard>(build.PossCardList).Length == 10);
		Press(Name(View(build.PossCardList, Owned[2])) + ".OnDecide", () => Rows<SelectionCard>(build.DeckCardList).Length == 1);
		Press("DeckBuildManager.ConfirmAutoSelectDeck", DialogOpen);
		Press("DialogPanel.OK", () => Rows<SelectionCard>(build.DeckCardList).Length == 10);
		// Auto-fill keeps the card chosen by hand as the deck's first card.
		Assert.Equal(Owned[2], build.ThisDeck.Cards[0]);
		// All ten owned cards are now in the deck, so none can be chosen.
		Assert.All(Rows<SelectionCard>(build.PossCardList), sc => Assert.False(sc.Selectable));
		Press("DeckBuildManager.ClickEditName", () => build.IFName.gameObject.activeSelf);
		Press("DeckBuildManager.IFName Dragon Deck", () => true);
		// A second tap on the edit button closes the name field and keeps the typed name.
		Press("DeckBuildManager.ClickEditName", () => !build.IFName.gameObject.activeSelf);
		Press("DeckBuildManager.OnClose", () => !build.Dialog.activeSelf && Rows<DeckRow>(build.DeckList).Length == 3);
		Assert.Equal("Dragon Deck", Rows<DeckRow>(build.DeckList)[0].LblName.text);
		Press("DeckBuildManager.CloseDeckWindow", () => true);
		var saved = StoredData.LoadData<UserStoredDeckSet>("UserStoredDeckSet").Decks;
		// The saved decks keep the new deck first and the starter deck after it.
		Assert.Equal(new[] { "Dragon Deck", "Starter Deck" }, saved.Select(d => d.DeckName));
		Assert.Equal(build.ThisDeck.Cards.Select(c => c.OpenKey), saved[0].Cards.Select(c => c.OpenKey));
	}

	[Fact]
	public void DecksKeepTheCopyAndSizeLimitsAndAreDuplicatedAndDeleted() {
		BootToLoadedTown();
		// Owned[10] to Owned[13] are four C0000011 copies and Owned[14] and Owned[15] two C0000029
		// copies, so 16 cards are listed.
		Own(4, "C0000011");
		Own(2, "C0000029");
		var build = DeckBuildManager.Instance;
		Func<SelectionCard[]> deck = () => Rows<SelectionCard>(build.DeckCardList);
		Action<int, Func<bool>> add = (i, then) => Press(Name(View(build.PossCardList, Owned[i])) + ".OnDecide", then);
		Press("DeckList.SetActive True", () => Rows<DeckRow>(build.DeckList).Length == 2);
		Choose(Rows<DeckRow>(build.DeckList)[1], () => !Loading && Rows<SelectionCard>(build.PossCardList).Length == 16);
		for (int i = 10; i < 13; i++) {
			add(i, () => deck().Length == i - 9);
		}
		// A fourth C0000011 is refused, because three copies fill its limit.
		add(13, () => Toast == Text("TEXT_ALERT_DECK_SAME_FULL"));
		add(14, () => deck().Length == 4);
		// A second C0000029 is refused with a message of its own.
		add(15, () => Toast == Text("TEXT_ALERT_DECK_SAME_FULL_4"));
		// a card taken out can be chosen again
		Press(Name(deck()[0]) + ".OnDecide", () => deck().Length == 3);
		// The card taken out is Owned[10], which can be chosen again.
		Assert.True(View(build.PossCardList, Owned[10]).Selectable);
		Press("DeckBuildManager.ConfirmAutoSelectDeck", DialogOpen);
		Press("DialogPanel.OK", () => deck().Length == 10);
		// Auto-fill may put a third C0000011 back, so two or three copies are allowed.
		Assert.InRange(build.ThisDeck.Cards.Count(c => c.CardID == "C0000011"), 2, 3);
		Assert.Equal(1, build.ThisDeck.Cards.Count(c => c.CardID == "C0000029"));
		// Once the deck holds ten cards, any owned card outside it that is not a C0000029 is
		// refused.
		add(Owned.FindIndex(c => c.CardID != "C0000029" && !build.ThisDeck.Cards.Contains(c)), () => Toast == Text("TEXT_ALERT_DECK_FULL"));
		Press("DeckBuildManager.OnClose", () => Rows<DeckRow>(build.DeckList).Length == 3);
		// the copy goes first under a key of its own; the deck deleted leaves the copy and the starter deck
		Choose(Rows<DeckRow>(build.DeckList)[0], () => build.Dialog.activeSelf);
		var original = build.ThisDeck;
		Press("DeckBuildManager.ConfirmDuplicateDeck", DialogOpen);
		Press("DialogPanel.OK", () => Rows<DeckRow>(build.DeckList).Length == 4);
		// The copy sits at Decks[0] under a new OpenKey and holds the same cards.
		Assert.NotEqual(original.OpenKey, U.DeckData.Decks[0].OpenKey);
		Assert.Equal(original.Cards, U.DeckData.Decks[0].Cards);
		// Row 1 is now the original deck, and it is the one deleted.
		Choose(Rows<DeckRow>(build.DeckList)[1], () => build.Dialog.activeSelf);
		Press("DeckBuildManager.OnDeleteConfirm", DialogOpen);
		Press("DialogPanel.OK", () => Rows<DeckRow>(build.DeckList).Length == 3);
		Assert.DoesNotContain(original, U.DeckData.Decks);
		// a deck emptied is deleted when it closes
		Choose(Rows<DeckRow>(build.DeckList)[0], () => !Loading && Rows<SelectionCard>(build.DeckCardList).Length == 10);
		// Row 0, the copy, is emptied; it is deleted when it closes, which leaves only the starter
		// deck.
		Press("DeckBuildManager.ClearCardsFromDeck", () => build.ThisDeck.Cards.Count == 0);
		Press("DeckBuildManager.OnClose", () => Rows<DeckRow>(build.DeckList).Length == 2);
		Assert.Equal(new[] { "Starter Deck" }, U.DeckData.Decks.Select(d => d.DeckName));
	}

	[Fact]
	public void ADungeonDifficultyAndDeckAreChosenAndTheBattleStarts() {
		// a returning player: the first launch skips the dungeon's intro
		ReturnToTown(BootToTown());
		ToGate();
		// The only dungeon is chosen without a press.
		Assert.Equal("D0000001", Gate.ThisDungeon.ID);
		Choose(Rows<DifficultyRow>(Gate.Diffs)[0], () => Gate.DeckPanel.activeSelf && Rows<DeckRow>(Gate.Decks).Length == 1);
		Choose(Rows<DeckRow>(Gate.Decks)[0], () => Gate.ConfirmPanel.activeSelf);
		Assert.Equal("Starter Deck", Gate.LblDeck.text);
		Press("DungeonPrepareManager.StartAdventure", () => Find<BattleController>());
		Assert.Equal("D0000001", BattleController.InitDungeonID);
		Assert.Equal(0, BattleController.DungeonDifficulty);
		// The chosen deck's cards are copied into the current deck cards before the battle.
		Assert.Equal(U.DeckData.Decks[0].Cards, Basic.CurrentDeckCards);
		Assert.False(Find<MainMenu>());
		// the dungeon's intro, then the battle
		Assert.True(BossAppearPanelManager.Instance.DSTarget.activeSelf);
		Assert.Equal("Cave of Beginnings", BossAppearPanelManager.Instance.LblDungeonName.text);
		Until(BattleReady);
		Assert.False(BossAppearPanelManager.Instance.DSTarget.activeSelf);
		// The battle's own data carries the chosen dungeon and difficulty.
		Assert.Equal(("D0000001", 0), (BC.BasicData.DungeonID, BC.BasicData.Difficulty));
	}

	[Fact]
	public void ExtraModesChooseTheirDungeonsAndWarnWhenNoPlaysAreLeft() {
		BootToLoadedTown();
		Basic.ClearedDifficulty = 0;
		Basic.ClearedDungeon.Add("D0000001");
		Basic.AvailableDungeons.Add("D0000002");
		ToGate();
		// With difficulty 0 cleared, the first dungeon cleared and a second one open, the gate
		// lists two dungeons.
		Assert.Equal(2, Rows<DungeonRow>(Gate.Dungeons).Length);
		// the random dungeon: its difficulties, then a random deck
		Press("DungeonPrepareManager.ClickDungeonExtra 0", () => Gate.DiffPanel.activeSelf && Gate.ThisDungeon.Rogue);
		Choose(Rows<DifficultyRow>(Gate.Diffs)[0], () => Gate.ConfirmPanel.activeSelf);
		Assert.Equal("Random Deck", Gate.LblDeck.text);
		// the weekly rankings list their difficulties once the restricted cards are fetched
		Press("DungeonPrepareManager.ClickDungeonExtra 2", () => Basic.RankingRestrictCards != null && Rows<DifficultyRow>(Gate.Diffs).Length == 1);
		Press("DungeonPrepareManager.ClickDungeonExtra 5", () => Basic.NewRankingRestrictCards != null
			&& Rows<DifficultyRow>(Gate.Diffs).Select(r => r.difficulty).SequenceEqual(new[] { 4, 6, 8, 10, 12 }));
		// the notorious fort opens once ★1 is cleared, at its own difficulty
		Host.Press("DungeonPrepareManager.ClickDungeonExtra 3");
		Assert.Empty(Rows<DungeonRow>(Gate.Diffs));
		Basic.ClearedDifficulty = 4;
		// Clearing difficulty 4 opens the fort, and choosing it sets difficulty 6.
		Press("DungeonPrepareManager.ClickDungeonExtra 3", () => Rows<DungeonRow>(Gate.Diffs).Length == 1);
		Choose(Rows<DungeonRow>(Gate.Diffs)[0], () => Gate.ThisDungeon.Notorious && Gate.ThisDiff == 6);
		// the Master League goes straight to ★1; with no plays left it warns, and the start is refused
		Press("DungeonPrepareManager.ClickDungeonExtra 1", () => Gate.ThisDungeon.Mastery && Gate.ThisDiff == 4);
		Basic.MasteryPlayed = UserData.MASTERY_PLAY_NUM;
		// With the plays used up, choosing the league again brings the limit warning.
		Press("DungeonPrepareManager.ClickDungeonExtra 1", DialogOpen);
		Assert.Equal(Text("TEXT_BATTLE_ALERT_LIMIT"), Body);
		Press("DialogPanel.OK", () => !DialogOpen());
		Press("DungeonPrepareManager.StartAdventure", () => Toast == Text("TEXT_BATTLE_START_LIMIT"));
		Assert.False(Find<BattleController>());
	}

	[Fact]
	public void TheRecommendationAndTheRecentRunChooseForThePlayer() {
		BootToLoadedTown();
		Basic.ClearedDifficulty = 0;
		// After a first clear, the recommendation goes to a ranking dungeon with five
		// difficulties.
		Press("MainMenu.OpenDungeonRecommend", () => Find<DungeonPrepareManager>() && Rows<DifficultyRow>(Gate.Diffs).Length == 5);
		Assert.True(Gate.ThisDungeon.Ranking);
		// Row 1 is the run that ClickRecent brings back below, at difficulty 6.
		Choose(Rows<DifficultyRow>(Gate.Diffs)[1], () => Gate.DeckPanel.activeSelf && Rows<DeckRow>(Gate.Decks).Length == 1);
		Choose(Rows<DeckRow>(Gate.Decks)[0], () => Gate.ConfirmPanel.activeSelf);
		Press("DungeonPrepareManager.StartAdventure", () => Find<BattleController>() && BattleController.Instance.Interactive);
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", () => BattleResultPanel.Instance.Dialog.activeSelf);
		Press("BattleController.CloseResult", () => Find<MainMenu>() && !Loading);
		// the ranking played, the Master League is next: straight to its ★1 with a random deck
		Basic.NewRankingPlayed = 1;
		Press("MainMenu.OpenDungeonRecommend", () => Find<DungeonPrepareManager>() && Gate.ConfirmPanel.activeSelf);
		Assert.True(Gate.ThisDungeon.Mastery);
		Assert.Equal("Random Deck", Gate.LblDeck.text);
		// the last run again
		Press("DungeonPrepareManager.ClickRecent", () => Gate.ThisDungeon.Ranking && Gate.DeckPanel.activeSelf);
		Assert.Equal(6, Gate.ThisDiff);
	}

	[Fact]
	public void TheGateRefusesAShortDeckTooManyCopiesForbiddenRaritiesAndAFullCardBox() {
		BootToLoadedTown();
		Own(4, "C0000011");
		Own(1, "C0000020");
		var decks = U.DeckData.Decks;
		// Owned[0] to Owned[9] are the starting cards, Owned[10] to Owned[13] four C0000011 and
		// Owned[14] the C0000020. Short holds 3 cards, Copies the four C0000011, and Mixed
		// Owned[0] to Owned[8] plus the C0000020, ten in all.
		decks.Add(StoredDeckSet.NewInstance("Short", Owned.Take(3).ToList()));
		decks.Add(StoredDeckSet.NewInstance("Copies", Owned.Skip(10).Take(4).ToList()));
		decks.Add(StoredDeckSet.NewInstance("Mixed", Owned.Take(9).Concat(Owned.Skip(14)).ToList()));
		// Misty Woods takes no card of 3 stars or more
		Basic.AvailableDungeons.Add("D0000002");
		ToGate();
		Choose(Rows<DungeonRow>(Gate.Dungeons)[1], () => Gate.ThisDungeon.ID == "D0000002" && Gate.DiffPanel.activeSelf);
		// Four rows: the starter deck and the three added decks.
		Choose(Rows<DifficultyRow>(Gate.Diffs)[0], () => Rows<DeckRow>(Gate.Decks).Length == 4);
		var rows = Rows<DeckRow>(Gate.Decks);
		Choose(rows[1], () => Gate.LblDeck.text == "Short");
		// A deck of 3 cards is refused at the start, and the message names the 10 cards needed.
		Press("DungeonPrepareManager.StartAdventure", () => Toast == string.Format(Text("TEXT_BATTLE_START_LOWCARDS"), 10));
		// Four copies are refused as soon as the deck is chosen, and the chosen deck stays Short.
		Choose(rows[2], () => Toast == Text("TEXT_ERROR_DUNGEON_SAME_CARDS"));
		Assert.Equal("Short", Gate.LblDeck.text);
		Choose(rows[3], () => Gate.LblDeck.text == "Mixed");
		// The C0000020 in Mixed is refused under the rarity rule.
		Press("DungeonPrepareManager.StartAdventure", () => Toast == Text("TEXT_BATTLE_START_RARITY_RESTRICT"));
		// a full card box: the player is sent to the card box
		Basic.CardPossMax = Owned.Count;
		// With the box full, the start asks the player to sort cards, and OK goes to the card box
		// in place of the battle.
		Press("DungeonPrepareManager.StartAdventure", DialogOpen);
		Assert.Equal(Text("TEXT_ERROR_TOO_MANY_CARDS"), Body);
		Press("DialogPanel.OK", () => Find<PossCardViewer>() && !Find<DungeonPrepareManager>());
		Assert.False(Find<BattleController>());
	}

	[Fact]
	public void FameUnlocksTheNextDifficulty() {
		BootToLoadedTown();
		Basic.ClearedDifficulty = 0;
		Basic.Fame = 1000;
		ToGate();
		// The last difficulty row is the one offered for purchase.
		var buy = Rows<DifficultyRow>(Gate.Diffs).Last();
		Assert.True(buy.ForPurchase);
		Choose(buy, DialogOpen);
		Assert.Contains("300", Body);
		// Buying unlocks difficulty 1 for 300 fame, so 1000 - 300 = 700 remains, and the rows
		// become 0, 1 and 2.
		Press("DialogPanel.OK", () => Rows<DifficultyRow>(Gate.Diffs).Select(r => r.difficulty).SequenceEqual(new[] { 0, 1, 2 }));
		Assert.Equal(1, Basic.MaxDifficulty);
		Assert.Equal(700, Basic.Fame);
		// The new last row is the next purchase, labelled -600.
		Assert.Equal("-600", Rows<DifficultyRow>(Gate.Diffs)[2].LblDiff.text);
		Assert.Equal(1, StoredData.LoadData<UserStoredBasic>("UserStoredBasic").MaxDifficulty);
	}

	[Fact]
	public void ADifficultyIsNotUnlockedBeforeTheOneBelowIsClearedOrWithoutFame() {
		BootToLoadedTown();
		ToGate();
		var buy = Rows<DifficultyRow>(Gate.Diffs).Last();
		// Without a first clear, the purchase is refused with a dialog.
		Choose(buy, DialogOpen);
		Assert.Equal(Text("TEXT_ERROR_NEED_CLEAR"), Body);
		Press("DialogPanel.OK", () => !DialogOpen());
		Basic.ClearedDifficulty = 0;
		// Once a difficulty is cleared, the new player's 100 fame is short of the price, so
		// nothing changes.
		Choose(buy, () => Toast == Text("TEXT_COST_LACK_FAME"));
		Assert.Equal(0, Basic.MaxDifficulty);
		Assert.Equal(100, Basic.Fame);
	}
}
