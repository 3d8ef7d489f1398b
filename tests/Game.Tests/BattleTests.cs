using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The battle, played as the program joins it: a run's start, resume, draft, turns and cards
public class BattleTests {

	/// <summary>
	/// Only shown widgets of this type that hold a card; hidden or empty ones do not count.
	/// </summary>
	static List<SelectionCard> Widgets(SelectionCard.CARD_TYPE type) {
		return Host.Live(typeof(SelectionCard)).Cast<SelectionCard>().Where(s => s.ThisType == type && s.ThisCard != null && s.gameObject.activeInHierarchy).ToList();
	}

	// A returning player goes from the title to the dungeon gate
	static void ToDungeonGate(string folder) {
		ReturnToTown(folder);
		Press("LevelLoader#1.DoAction", () => Find<DungeonPrepareManager>());
	}

	[Fact]
	public void TitleStartsTheFirstBattle() {
		StartBattle();
		var saved = StoredData.LoadData<UserStoredBasic>("UserStoredBasic");
		Assert.True(saved.InBattle);
		// The save marks the battle and its key, so a restart can find the battle again.
		Assert.Equal(BC.BasicData.BattleSaveKey, saved.BattleSaveKey);
		Assert.Equal(1, UserData.Instance.GetFreeFlg("FirstBattle"));
		Assert.Equal(("D0000001", 1, 0), (BC.BasicData.DungeonID, BC.BasicData.CurrentFloor, BC.BasicData.ThisBattleTurn));
		Assert.Equal(BC.BasicData.EnemyList[0], Foe.ThisEnemy.ID);
		// the player has 20 HP and PP, and draws 5 of the deck's 10
		Assert.Equal((20d, 20d, 5, 5), (Me.HP, Me.PP, Me.CardList.HandCards.Count, Me.CardList.PileCards.Count));
		// Sorted on both sides, as the draw order is random.
		Assert.Equal(saved.CurrentDeckCards.Select(c => c.CardID).OrderBy(id => id), Me.CardList.TotalCardIDs().OrderBy(id => id));
		Assert.Equal("Cave of Beginnings Easy 1F", Me.ThisParamCon.LblName.text);
		Assert.Equal(5, Widgets(SelectionCard.CARD_TYPE.BATTLE_HAND).Count);
	}

	[Fact]
	public void SavedBattleGoesOnAfterARestart() {
		string folder = StartBattle();
		Press(Tap(InHand("C0000008")), BattleReady);
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// One tuple, so a single Assert compares every field after the restart; the joined keys
		// also keep the hand's order.
		var before = (BC.BasicData.ThisBattleTurn, Me.HP, Me.PP, Foe.ThisEnemy.ID, Foe.HP, Foe.AilmentList.Has("Poison"), Foe.CardList.HandCards[0].TurnCount,
			string.Join(",", Me.CardList.HandCards.Select(c => c.OpenKey)), Me.CardList.PileCards.Count);
		Host.Quit();
		// one finger on the screen at start asks to give the battle up; Cancel goes on with it
		Scenes.Boot(folder);
		Player.TouchCount = 1;
		Until(DialogOpen);
		// The finger is lifted as soon as the dialog shows.
		Player.TouchCount = 0;
		Press("DialogPanel.Cancel", BattleReady);
		Assert.Equal(before, (BC.BasicData.ThisBattleTurn, Me.HP, Me.PP, Foe.ThisEnemy.ID, Foe.HP, Foe.AilmentList.Has("Poison"), Foe.CardList.HandCards[0].TurnCount,
			string.Join(",", Me.CardList.HandCards.Select(c => c.OpenKey)), Me.CardList.PileCards.Count));
		Assert.Equal(5, Widgets(SelectionCard.CARD_TYPE.BATTLE_HAND).Count);
		// the enemy still hits at the Easy rate: every floor-1 enemy's first action deals 2 (3 x 0.7, or 2 x 2 x 0.7)
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// 20 - 2 = 18.
		Assert.Equal(18d, Me.HP);
	}

	[Fact]
	public void RogueDraftPicksTwentyCardsAndKeepsTen() {
		string folder = BootToTown();
		UserData.Instance.BasicData.ClearedDungeon.Add("D0000001");
		UserData.Instance.SaveBasic();
		ToDungeonGate(folder);
		Host.Press("DungeonPrepareManager.ClickDungeonExtra 0");
		Host.Press("DifficultyRow#0.ClickRow");
		Press("DungeonPrepareManager.StartAdventure", () => Find<BattleController>() && BC.PickingCard);
		// The rogue run starts on floor 0 with an empty deck, before any floor is fought.
		Assert.Equal(("D0100001", 0), (BC.BasicData.DungeonID, BC.BasicData.CurrentFloor));
		Assert.Empty(Me.CardList.TotalCards());
		var picked = new List<StoredCardData>();
		for (int i = 0; i < 20; i++) {
			var offer = Widgets(SelectionCard.CARD_TYPE.PICK_CARD);
			Assert.Equal(5, offer.Count);
			// i % 5 takes each place of the offer in turn.
			picked.Add(offer[i % 5].ThisCard);
			Host.Press(Tap(picked[i]));
			Player.Frame();
		}
		// Every pick went into the deck.
		Assert.Equal(picked.OrderBy(c => c.OpenKey), Me.CardList.TotalCards().OrderBy(c => c.OpenKey));
		// the draft panel: the tapped cards are dropped; it closes only with 10 kept
		var draft = Widgets(SelectionCard.CARD_TYPE.DRAFT);
		Assert.Equal(20, draft.Count);
		var dropped = draft.Take(10).Select(s => s.ThisCard).ToList();
		// Nine of the first ten are dropped, so 11 are kept and the label shows 11 in red.
		dropped.Skip(1).ToList().ForEach(c => Host.Press(Tap(c)));
		Assert.Equal("<color=#F00>11</color>/10", BattlePickDeckManager.Instance.LblNum.text);
		Host.Press("BattlePickDeckManager.ClosePanel");
		// With 11 kept the panel does not close.
		Assert.True(BattlePickDeckManager.Instance.Target.activeSelf);
		// The tenth drop leaves 10, so the next close goes on to floor 1.
		Host.Press(Tap(dropped[0]));
		Press("BattlePickDeckManager.ClosePanel", BattleReady);
		Assert.Equal(1, BC.BasicData.CurrentFloor);
		Assert.Equal(picked.Except(dropped).OrderBy(c => c.OpenKey), Me.CardList.TotalCards().OrderBy(c => c.OpenKey));
		Assert.Equal(5, Me.CardList.HandCards.Count);
	}

	[Fact]
	public void TurnStartDrawsAndACurseCardPlaysItself() {
		StartBattle();
		Press(Tap(InHand("C0000001")), BattleReady);
		var curse = StoredCardData.NewInstance("C0000035");
		// At the top of the pile, the curse is the next card drawn.
		Me.CardList.PileCards.Insert(0, curse);
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// the turn end drew the one card missing from the hand, the curse, and it played by itself (1 damage to the player)
		Assert.Equal(1, BC.BasicData.ThisBattleTurn);
		Assert.Equal(19d, Me.HP);
		Assert.Contains(curse, Me.CardList.DisCards);
		// The hand is back to 4, since the drawn curse played itself; the pile went from 6 back to
		// 5.
		Assert.Equal((4, 5), (Me.CardList.HandCards.Count, Me.CardList.PileCards.Count));
	}

	[Fact]
	public void PlayedCardPaysItsCostAndItsEffectsApply() {
		StartBattle();
		double foeHP = Foe.HP;
		var dart = InHand("C0000008");
		// Waits for the card in the discards; BattleReady alone may hold before the play starts.
		Press(Tap(dart), () => BattleReady() && Me.CardList.DisCards.Contains(dart));
		// Poison Dart: 2 PP, 1 damage, Poison 2 for 3 turns on the enemy
		Assert.Equal((18d, foeHP - 1, 2d, 3d), (Me.PP, Foe.HP, Foe.AilmentList.Has("Poison"), Foe.AilmentList.LastTurn("Poison")));
		Assert.Equal(4, Me.CardList.HandCards.Count);
		Assert.Equal("18/20", Me.ThisParamCon.LblPP.text);
	}

	[Fact]
	public void CardsAreRefusedTrashedOrPaidInHPByTheirRules() {
		StartBattle();
		// not enough PP: refused with its message
		Me.PP = 1;
		var slash = InHand("C0000001");
		Host.Press(Tap(slash));
		// A refused card brings no ready change to wait for, so one second is run for the toast.
		Player.RunFor(1);
		Assert.Equal(LangManager.GetString("TEXT_BATTLE_NO_PP"), DialogPanel.Instance.LblToast.text);
		Assert.Contains(slash, Me.CardList.HandCards);
		// A refused tap is not counted as played.
		Assert.Equal((1d, 0), (Me.PP, BC.BasicData.TotalPlayed));
		Assert.True(BattleReady());
		// Blood Pact (0 PP) brings Riskblood: the cost is paid in HP
		Press(Tap(InHand("C0000036", 1)), BattleReady);
		Press(Tap(slash), () => BattleReady() && Me.CardList.DisCards.Contains(slash));
		// Slash cost 20 - 18 = 2 HP; PP stays at 1.
		Assert.Equal((18d, 1d), (Me.HP, Me.PP));
		// a once-only card leaves the deck
		Me.PP = 20;
		var epiphany = InHand("C0000032");
		Press(Tap(epiphany), () => BattleReady() && !Me.CardList.HandCards.Contains(epiphany));
		Assert.DoesNotContain(epiphany, Me.CardList.TotalCards());
	}

	[Fact]
	public void PrePlayQueuesTheNextCardAndTheTurnEnd() {
		StartBattle();
		var cards = new[] { "C0000001", "C0000002", "C0000003", "C0000009" }.Select((id, i) => InHand(id, i)).ToList();
		// without the option a tap while a card plays is lost
		Host.Press(Tap(cards[0]));
		Host.Press(Tap(cards[1]));
		Until(BattleReady);
		// The second tap came while the first card played and was lost.
		Assert.Contains(cards[1], Me.CardList.HandCards);
		Host.Press("BattleController.OpenConfig");
		Host.Press("ConfigPanel.ChangeBattlePreplay true");
		Host.Press("ConfigPanel.CloseDialog");
		Host.Press(Tap(cards[1]));
		Host.Press(Tap(cards[2]));
		// With the option on, the tap is queued and named on the label.
		Assert.Equal("Next Use: First Aid", NextActionLabelManager.Instance.LblLabel.text);
		Until(BattleReady);
		Assert.Contains(cards[2], Me.CardList.DisCards);
		Assert.False(NextActionLabelManager.Instance.gameObject.activeSelf);
		// the turn end waits for the card too
		Host.Press(Tap(cards[3]));
		Host.Press("BattleController.FinishPlayerTurn");
		// The turn end is held back while the card plays.
		Assert.True(BC.PreparedTurnEnd);
		Until(BattleReady);
		Assert.Contains(cards[3], Me.CardList.DisCards);
		Assert.Equal(1, BC.BasicData.ThisBattleTurn);
	}

	[Fact]
	public void TurnEndLetsTheDueEnemyActionsRunAndTicksAilments() {
		StartBattle();
		// floor 1 on Easy: the enemy has one action, due in 2 turns
		var act = Foe.CardList.HandCards.Single();
		// Due and full count are both 2 here.
		Assert.Equal((2, 2), (act.TurnCount, act.DefaultCount));
		Press(Tap(InHand("C0000008")), BattleReady);
		double foeHP = Foe.HP;
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// the poison ticks, the player gets PP back and draws up to 5
		Assert.Equal((1, foeHP - 2, 2d), (act.TurnCount, Foe.HP, Foe.AilmentList.LastTurn("Poison")));
		Assert.Equal((20d, 20d, 5), (Me.HP, Me.PP, Me.CardList.HandCards.Count));
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// The action ran, hit for 2, and counts again from 2.
		Assert.Equal(2, act.TurnCount);
		Assert.Equal(18d, Me.HP);
		Assert.Equal("18/20", Me.ThisParamCon.LblHP.text);
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// Three ticks of 2 = 6; the 3-turn Poison is then gone.
		Assert.Equal((foeHP - 6, false), (Foe.HP, Foe.AilmentList.Is("Poison")));
		// Turn 3, and the action is again 1 from due.
		Assert.Equal((3, 1), (BC.BasicData.ThisBattleTurn, act.TurnCount));
	}
}
