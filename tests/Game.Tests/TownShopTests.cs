/*
 * Drives the town's shops for a new player: free and gem packs, crafting and the fame exchange,
 * gifts sent from the server, quests, the bar's soul refills, and expeditions. The money checks
 * rest on the balances a new player has on reaching the town, which the assertions put at 1000
 * gold, 100 gems and 100 fame. Open and Reply serve presses whose result is ready within a frame
 * or two, while Press waits on a condition. Later lets hours of game time pass in ten-second
 * frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The town's shops and services, played as the program joins them: packs, crafts, gifts, quests, the bar, expeditions
public class TownShopTests {

	/// <summary>
	/// This is the live list of owned cards, so a count taken earlier can be compared with it after
	/// a purchase.
	/// </summary>
	static List<StoredCardData> Cards => UserData.Instance.CardData.PossCards;
	static bool Rewards => RewardListManager.Instance.Target.gameObject.activeSelf;
	/// <summary>
	/// Gold, gems, fame and souls, joined by spaces; tests compare it with StartsWith so that the
	/// soul count is not pinned.
	/// </summary>
	static string Header => string.Join(" ", new[] { H.LblGold, H.LblGem, H.LblFame, H.LblSoul }.Select(l => l.text));
	static MainHeaderManager H => Object.FindObjectOfType<MainHeaderManager>();

	// The reward list's rows (cards and currencies), as the list shows them
	static List<SelectionCard> RewardRows() {
		var grid = RewardListManager.Instance.Target.GridList.transform;
		// The children are read by index, so the rows keep the order the grid laid them out in,
		// and the pack and gift asserts compare against that order.
		return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<SelectionCard>()).ToList();
	}

	// The live rows of a kind (closed panels left out)
	static List<T> Rows<T>() where T : Component {
		return Object.FindObjectsOfType<T>().ToList();
	}

	static SelectionCard Card(SelectionCard.CARD_TYPE type) {
		// First throws when no live card of that type is shown.
		return Rows<SelectionCard>().First(c => c.ThisType == type);
	}

	// A town panel's button; the panel opens first
	static void Open(string panel) {
		Host.Press(panel + ".SetActive True");
		Player.Frame();
	}

	// A dialog's button: its answer runs on the next frame
	static void Reply(string button) {
		Host.Press("DialogPanel." + button);
		// The two frames give the answer time to run, so the asserts after Reply need no wait.
		Player.RunFrames(2);
	}

	// Game time goes by in long frames
	static void Later(float seconds) {
		float frame = Player.FrameTime;
		Player.FrameTime = 10f;
		try {
			Player.RunFor(seconds);
		} finally {
			// The frame time is restored in finally, so a failing run does not leave ten-second
			// frames behind.
			Player.FrameTime = frame;
		}
	}

	[Fact]
	public void DailyAndGemPacksAddCardsAndShowThem() {
		BootToLoadedTown();
		int owned = Cards.Count;
		Open("BuyPackManager");
		Press("BuyPackManager.OpenDailyPack", DialogOpen);
		Assert.Equal("Open today's free pack?", Body);
		Press("DialogPanel.OK", () => Rewards);
		Assert.False(Basic.CanGainDailyPack);
		Assert.Equal(owned + 5, Cards.Count);
		// The five reward rows are the five cards appended to the owned list, in the same order.
		Assert.Equal(Cards.Skip(owned), RewardRows().Select(r => r.ThisCard));
		Press("RewardListManager.OnClose", () => !Rewards);
		Assert.True(Basic.NeedSortCards);
		// 100 gems buy 5 cards of the pack's series; the quest "Gem pack" pays 20 gems
		Press("BuyPackManager.OpenGemPack #0", DialogOpen);
		Assert.Equal("Open Basic Pack?", Body);
		Press("DialogPanel.OK", () => Rewards);
		Assert.Equal(owned + 10, Cards.Count);
		Assert.All(Cards.Skip(owned + 5), c => Assert.Equal(1, c.ThisMaster().SeriesNo));
		// The 100 starting gems, less the 100-gem price, plus the 20 gems the quest pays.
		Assert.Equal(20, UserData.Instance.CurrentGem);
		Assert.Contains("Q0000007", Basic.ClearedQuests);
		// each new rare card is shown close up, one after another
		var closing = RewardListManager.Instance.Closing;
		var shown = new List<string>();
		// The press is the loop's step and runs no frame, so each close shows the next new card's
		// text at once, until the close-up panel hides.
		for (; closing.gameObject.activeSelf; Host.Press("ClosingCard.CloseCard")) {
			shown.Add(closing.LblCardText.text);
		}
		Assert.Equal(RewardRows().Where(r => r.ThisCard.ThisIsNew).Select(r => r.ThisCard.FullText()), shown);
		Press("RewardListManager.OnClose", () => !Rewards);
		// Read back from storage: all ten cards from both packs were saved.
		Assert.Equal(owned + 10, StoredData.LoadData<UserStoredCards>("UserStoredCards").PossCards.Count);
	}

	[Fact]
	public void PackRefusalsAndTheSkipConfirmToggle() {
		BootToLoadedTown();
		Open("BuyPackManager");
		// cancelled: the price shown while asked is not paid
		Press("BuyPackManager.OpenGemPack #1", DialogOpen);
		Assert.Equal("Open Advanced Pack?", Body);
		// While the dialog asks, the header already shows the balance less the price: 100 - 100 =
		// 0.
		Assert.Equal("0", H.LblGem.text);
		Reply("Cancel");
		Assert.Equal("100", H.LblGem.text);
		// "don't ask again": the pack opens at once
		Object.FindObjectOfType<BuyPackManager>().TglConfirm.isOn = true;
		Press("BuyPackManager.OpenGemPack #1", () => Rewards);
		Assert.False(DialogOpen());
		Assert.All(RewardRows(), r => Assert.Equal(2, r.ThisCard.ThisMaster().SeriesNo));
		Press("RewardListManager.OnClose", () => !Rewards);
		// The toggle skips only the confirmation; with the gems used up, the refusal still comes
		// as a dialog.
		Press("BuyPackManager.OpenGemPack #1", DialogOpen);
		Assert.Equal("Not enough gems.", Body);
		Reply("OK");
		// a full card box: the daily pack sends the player to the card box instead
		Basic.CardPossMax = Cards.Count;
		Press("BuyPackManager.OpenDailyPack", DialogOpen);
		Assert.Equal("Too many cards. Sort them out?", Body);
		Press("DialogPanel.OK", () => Rows<CardList>().Any(l => l.ListType == SelectionCard.CARD_TYPE.POSS_CARD));
		// The daily pack stays unclaimed, and the shop has given way to the card box.
		Assert.True(Basic.CanGainDailyPack);
		Assert.False(Find<BuyPackManager>());
	}

	[Fact]
	public void PurchasedGemsAreSpentAfterFreeOnesAndStaySpent() {
		string folder = BootToLoadedTown();
		GameServers.SetPurchasedCurrency(Basic.LoginID, 150);
		ReturnToTown(folder);
		// The 100 free gems plus the 150 bought gems that the restart reads from the server.
		Assert.Equal(250, UserData.Instance.CurrentGem);
		Open("BuyPackManager");
		Object.FindObjectOfType<BuyPackManager>().TglConfirm.isOn = true;
		Press("BuyPackManager.OpenGemPack #0", () => Rewards);
		Press("RewardListManager.OnClose", () => !Rewards);
		// the quest's 20 free gems go first, then 80 purchased ones
		Press("BuyPackManager.OpenGemPack #0", () => Rewards);
		Assert.Equal(0, Basic.Gem);
		Assert.Equal(70, UserData.Instance.CurrentGem);
		ReturnToTown(folder);
		Assert.Equal(70, UserData.Instance.CurrentGem);
	}

	[Fact]
	public void CraftWithStarsAndGoldThenExchangeFame() {
		BootToLoadedTown();
		UserData.Instance.AddCraftCard("C0000014");
		Open("TownCraftManager#0");
		Assert.Equal("<color=#FF0>★</color>10/10", TownCraftManager.Instance.LblStar.text);
		var craft = Card(SelectionCard.CARD_TYPE.CRAFT);
		// OnDecide is called on the widget itself and opens the dialog without a frame.
		craft.OnDecide();
		Assert.Equal("Craft for 400 gold and 2 stars?\nOwned: 0 (awakened 0)", Body);
		Press("DialogPanel.OK", () => Rewards);
		Assert.Equal("C0000014", Cards.Last().CardID);
		// The craft took 2 stars: 10 - 2 = 8.
		Assert.Equal(8, Basic.CraftStar);
		Assert.Equal("<color=#FF0>★</color>8/10", TownCraftManager.Instance.LblStar.text);
		// 1000 - 400 gold, and 100 from the quest "Craft a card"
		Assert.Equal("700", H.LblGold.text);
		Assert.Empty(Basic.CraftList);
		// Unity's == makes a destroyed component equal to null, so the crafted card's widget has
		// been removed.
		Assert.True(craft == null);
		Press("RewardListManager.OnClose", () => !Rewards);
		// fame buys the same card again and again
		Basic.Fame = 1000;
		Open("TownCraftManager#1");
		var fame = Card(SelectionCard.CARD_TYPE.FAME_CRAFT);
		Assert.Equal("C0000033", fame.ThisCard.CardID);
		// Each exchange costs 500 fame, and the dialog's owned count goes from 0 to 1. That leaves
		// 1000 - 2 × 500 = 0, so the third try only shows the toast.
		for (int owned = 0; owned < 2; owned++) {
			fame.OnDecide();
			Assert.Equal("Exchange for 500 fame?\nOwned: " + owned + " (awakened 0)", Body);
			Press("DialogPanel.OK", () => Rewards);
			Press("RewardListManager.OnClose", () => !Rewards);
		}
		Assert.Equal(0, Basic.Fame);
		Assert.Equal(2, Cards.Count(c => c.CardID == "C0000033"));
		fame.OnDecide();
		Assert.Equal("Not enough fame.", Toast);
		Assert.False(DialogOpen());
	}

	[Fact]
	public void CraftRefusalsAndCancelKeepTheCard() {
		BootToLoadedTown();
		UserData.Instance.AddCraftCard("C0000020");
		Open("TownCraftManager#0");
		var craft = Card(SelectionCard.CARD_TYPE.CRAFT);
		// a rarity-3 card needs 3 stars and 900 gold
		Basic.CraftStar = 2;
		// Stars are checked before gold. With 2 stars the toast names the stars, and only after 3
		// stars are set does 899 gold bring the gold toast.
		craft.OnDecide();
		Assert.Equal("Not enough craft stars.", Toast);
		Basic.CraftStar = 3;
		Basic.Gold = 899;
		craft.OnDecide();
		Assert.Equal("Not enough gold.", Toast);
		Assert.False(DialogOpen());
		Basic.Gold = 900;
		craft.OnDecide();
		Reply("Cancel");
		// Because of 900.0, both values in the array are doubles.
		Assert.Equal(new[] { 900.0, 3 }, new[] { Basic.Gold, Basic.CraftStar });
		Assert.Equal("900", H.LblGold.text);
		Assert.Equal(new[] { "C0000020" }, Basic.CraftList);
	}

	[Fact]
	public void GiftsInBulkThenOneByOne() {
		string folder = BootToLoadedTown();
		GameServers.AddMail(Basic.LoginID, new GameServers.Mail { title = "Welcome", body = "Thanks!", Gold = 500, Soul = 2 });
		GameServers.AddMail(Basic.LoginID, new GameServers.Mail { title = "A card", body = "For you", CardID = "C0000020" });
		GameServers.AddMail(Basic.LoginID, new GameServers.Mail { title = "Gems", body = "Some gems", Gem = 50, Fame = 30 });
		// The restart picks up the three mails queued on the server.
		ReturnToTown(folder);
		int souls = Basic.StockSoul;
		Open("GiftListManager");
		Assert.Equal(new[] { "Welcome", "A card", "Gems" }, Rows<GiftRow>().Select(r => r.LblBody.text));
		// in bulk: every gift that is not a card
		Press("GiftListManager.GainBulk", DialogOpen);
		Press("DialogPanel.OK", () => Rewards);
		Assert.Equal(new[] { "500 Gold", "50 Gem", "30 Fame", "2 Soul" }, RewardRows().Select(r => r.LblCardText.text));
		// Bulk takes every gift that is not a card: 1000 + 500 gold, 100 + 50 gems, 100 + 30 fame,
		// and two souls.
		Assert.Equal(new[] { 1500.0, 150, 130, souls + 2 }, new[] { Basic.Gold, Basic.Gem, Basic.Fame, Basic.StockSoul });
		Press("RewardListManager.OnClose", () => !Rewards);
		Assert.StartsWith("1,500 150 130", Header);
		Assert.Equal(new[] { "A card" }, Rows<GiftRow>().Select(r => r.LblBody.text));
		// one by one: the card
		Press("GiftRow.OnClickRow", DialogOpen);
		// The row's dialog is the mail's body followed by the question.
		Assert.Equal("For you\n\nReceive it?", Body);
		Press("DialogPanel.OK", () => Rewards);
		Assert.Equal("C0000020", Cards.Last().CardID);
		Assert.Equal("C0000020", RewardRows().Single().ThisCard.CardID);
		Assert.Empty(Rows<GiftRow>());
		// Read back from storage: no stocked mail is left after both ways of taking gifts.
		Assert.Empty(StoredData.LoadData<UserStoredBasic>("UserStoredBasic").StockedMails);
	}

	[Fact]
	public void QuestListAndAMetConditionPays() {
		BootToLoadedTown();
		Assert.True(Basic.NewQuest > 0);
		Open("QuestListManager");
		Assert.Equal(Basic.QuestList.Select(id => QuestMaster.GetByID(id).DispName), Rows<QuestRow>().Select(r => r.LblBody.text));
		Assert.Equal(0, Basic.NewQuest);
		Rows<QuestRow>().First(r => r.LblBody.text == "Name yourself").OnClickRow();
		Assert.Equal("<color=#FB0>[Main]</color> Name yourself\nChange your name in the settings.\nReward: 100 gold", Body);
		Reply("OK");
		// the settings change the name: the quest pays and leaves the list
		Press("ConfigPanel.Open", () => true);
		// The text after the button name is the value typed into the name field.
		Press("ConfigPanel.IPFName Alice", () => true);
		Press("ConfigPanel.CloseDialog", () => true);
		// The 1000 gold plus the quest's 100, written with a thousands separator.
		Assert.Equal("1,100", H.LblGold.text);
		Assert.DoesNotContain("Q0000003", Basic.QuestList);
		Assert.Contains("Q0000003", Basic.ClearedQuests);
		// The list is closed and opened again so that its rows are built afresh.
		Host.Press("QuestListManager.SetActive False");
		Open("QuestListManager");
		Assert.DoesNotContain("Name yourself", Rows<QuestRow>().Select(r => r.LblBody.text));
	}

	[Fact]
	public void BarRefillsSoulsWithGemsOrFame() {
		BootToLoadedTown();
		int souls = Basic.StockSoul;
		Open("BarDrinkManager");
		Press("BarDrinkManager.ConfirmDrinkGold", DialogOpen);
		Assert.Equal("Buy a drink with gems to fill your souls?", Body);
		Press("DialogPanel.OK", () => Toast == "Your souls are full!");
		// The drink named for gold is paid in gems: 100 - 70 = 30 of them, for BONUS_MAX souls.
		Assert.Equal(70, UserData.Instance.CurrentGem);
		Assert.Equal(souls + UserData.BONUS_MAX, Basic.StockSoul);
		Press("BarDrinkManager.ConfirmDrinkFame", DialogOpen);
		Reply("Cancel");
		Assert.Equal(100, Basic.Fame);
		Press("BarDrinkManager.ConfirmDrinkFame", DialogOpen);
		Reply("OK");
		// The fame drink also costs 30, so the 29 set below is one short.
		Assert.Equal(70, Basic.Fame);
		Assert.Equal(souls + 2 * UserData.BONUS_MAX, Basic.StockSoul);
		Basic.Fame = 29;
		Press("BarDrinkManager.ConfirmDrinkFame", () => Toast == "Not enough fame.");
		Assert.False(DialogOpen());
	}

	[Fact]
	public void ExpeditionSpendsSoulsAndPaysOnItsReturn() {
		BootToLoadedTown();
		Rows<LevelLoader>().First(l => l.LevelName == "menu-dungeon").DoAction();
		Until(() => Find<DungeonPrepareManager>());
		var gate = DungeonPrepareManager.Instance;
		Press("DungeonPrepareManager.OpenTravelDialog", () => gate.TravelPanel.activeSelf);
		// 16 hours cost 25 souls
		Press("DungeonPrepareManager.SelectTravelTime 3", DialogOpen);
		Press("DialogPanel.OK", () => Toast == "Not enough souls.");
		Assert.False(Basic.InExpedition);
		int souls = UserData.Instance.TotalBonusPoint;
		Press("DungeonPrepareManager.SelectTravelTime 0", DialogOpen);
		Assert.StartsWith("Spend 1 souls on a 1 hour expedition?", Body);
		Press("DialogPanel.OK", () => !gate.TravelPanel.activeSelf);
		Assert.StartsWith("The expedition set out.", Toast);
		Assert.Equal(souls - 1, UserData.Instance.TotalBonusPoint);
		Assert.True(Basic.InExpedition);
		// While the expedition is away, the travel button only says so.
		Press("DungeonPrepareManager.OpenTravelDialog", () => Toast.StartsWith("On an expedition."));
		int gold = (int)Basic.Gold, owned = Cards.Count;
		// An hour of game time, passed in ten-second frames.
		Later(3600);
		Press("DungeonPrepareManager.OpenTravelDialog", DialogOpen);
		Assert.Equal("The expedition is back!", Body);
		Press("DialogPanel.OK", () => Rewards);
		// The expedition's returns come in the reward list as 100 gold first, then the one new
		// card.
		Assert.Equal("100 Gold", RewardRows()[0].LblCardText.text);
		Assert.Equal(Cards.Last(), RewardRows()[1].ThisCard);
		Assert.Equal(new[] { gold + 100, owned + 1 }, new[] { (int)Basic.Gold, Cards.Count });
		Assert.False(Basic.InExpedition);
	}
}
