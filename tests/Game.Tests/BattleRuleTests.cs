using System;
using System.Linq;
using Xunit;
using static Play;

// The battle's rules, as a battle started in the host's battle scene runs them: cards played from the hand, turns ended
public class BattleRuleTests {


	// A card dealt into the hand and played, with PP to pay for it
	static void PlayCard(string id) {
		// Tap looks the card up among the live card widgets, so the card is given to the hand's
		// widget manager as well as to the hand list.
		var card = StoredCardData.NewInstance(id);
		Me.CardList.HandCards.Add(card);
		BattleHandCardManager.Instance.AddCard(card);
		// 20 PP covers the cost whatever earlier plays spent.
		Me.PP = 20;
		// Until checks its condition before running any frame, so waiting on BattleReady alone
		// would pass at once; waiting for the card to leave the hand waits for the play itself.
		Press(Tap(card), () => BattleReady() && !Me.CardList.HandCards.Contains(card));
	}

	/// <summary>
	/// Lasts 3 turns unless told otherwise; value is the state's strength.
	/// </summary>
	static void Give(BattlerData battler, string key, double value, double turn = 3) {
		battler.AilmentList.AddTemp(BattlerAilmentData.NewInstance(key, turn, value));
	}

	static void ToughFoe() {
		// Max HP is raised with HP, so the hits below count down from 100.
		Foe.BasicData.MaxHP = Foe.HP = 100;
	}

	[Fact]
	public void DamageIsRaisedByEnpowerAndCutByGuardAndShield() {
		StartBattle();
		ToughFoe();
		PlayCard("C0000001");
		// 100 - 96: this card deals 4.
		Assert.Equal(96d, Foe.HP);
		// Shield takes any damage first and is used up
		Give(Foe, "Shield", 5);
		PlayCard("C0000002");
		// This card deals 3 and the Shield of 5 takes all of it: HP stays 96 and 2 Shield is left.
		Assert.Equal((96d, 2d), (Foe.HP, Foe.AilmentList.Has("Shield")));
		PlayCard("C0000001");
		// 4 damage, 2 taken by what is left of the Shield: 96 - 2 = 94.
		Assert.Equal(94d, Foe.HP);
		Assert.DoesNotContain(Foe.AilmentList.TempAilments, a => a.Key == "Shield");
		// normal damage: + the attacker's Enpower - the target's Guard; fixed damage ignores both
		Give(Me, "Enpower", 1);
		Give(Foe, "Guard", 2);
		PlayCard("C0000001");
		// 4 + 1 Enpower - 2 Guard = 3: 94 - 3 = 91.
		Assert.Equal(91d, Foe.HP);
		PlayCard("C0000002");
		// Still 3 with Enpower 1 and Guard 2: 91 - 3 = 88.
		Assert.Equal(88d, Foe.HP);
		// the player's hit keeps 1 through any Guard
		Give(Foe, "Guard", 10);
		PlayCard("C0000001");
		// 4 + 1 - 10 is below 1, so 1 gets through: 88 - 1 = 87.
		Assert.Equal(87d, Foe.HP);
		// the enemy's hit can be guarded to nothing
		Give(Me, "Guard", 10);
		// An action at 1 turn is due at this turn end.
		Foe.CardList.HandCards.Single().TurnCount = 1;
		Press("BattleController.FinishPlayerTurn", BattleReady);
		Assert.Equal(20d, Me.HP);
		Assert.Contains(BC.LogList().Cast<BattleLogs.BattleLogRow>(), r => r.battler == Me && r.body == "<color=#F99>HP -0</color>(20->20)");
	}

	[Fact]
	public void AilmentsMergeByTurnsExpireAndBadOnesCanBeStopped() {
		StartBattle();
		ToughFoe();
		// Focus: Enpower 1 for 3 turns; the same state with the same turns left adds up in one entry
		PlayCard("C0000009");
		PlayCard("C0000009");
		// Both plays made a 3-turn entry, so there is one entry of 2.
		Assert.Equal(new[] { (2d, 3d) }, Me.AilmentList.TempAilments.Where(a => a.Key == "Enpower").Select(a => (a.Value, a.Turn)));
		Press("BattleController.FinishPlayerTurn", BattleReady);
		PlayCard("C0000009");
		// The first entry is down to 2 turns, so the new 3-turn one stays apart.
		Assert.Equal(new[] { (2d, 2d), (1d, 3d) }, Me.AilmentList.TempAilments.Where(a => a.Key == "Enpower").Select(a => (a.Value, a.Turn)).OrderBy(a => a.Item2));
		// Has adds up the values (2 + 1); LastTurn is the most turns left (3).
		Assert.Equal((3d, 3d), (Me.AilmentList.Has("Enpower"), Me.AilmentList.LastTurn("Enpower")));
		// each turn end takes a turn off; at 0 the entry is gone
		Press("BattleController.FinishPlayerTurn", BattleReady);
		Press("BattleController.FinishPlayerTurn", BattleReady);
		// The 2-turn entry went 1 then 0 and is gone; the newer one has 1 turn left.
		Assert.Equal((1d, 1d), (Me.AilmentList.Has("Enpower"), Me.AilmentList.LastTurn("Enpower")));
		var icon = Me.ThisParamCon.Ailments[0].GetComponentsInChildren<AilmentIcon>().Single();
		Assert.Equal(("1", "<color=#F00>1</color>"), (icon.LblValue.text, icon.LblTurn.text));
		Press("BattleController.FinishPlayerTurn", BattleReady);
		Assert.False(Me.AilmentList.Is("Enpower"));
		Assert.Empty(Me.ThisParamCon.Ailments[0].GetComponentsInChildren<AilmentIcon>());
		// Resist stops one bad state and is used up: in the Dark Cave each floor's enemy starts with Resist 1
		StartBattle("D0000003");
		PlayCard("C0000008");
		// The first dart's Poison was stopped, and the Resist went with it.
		Assert.Equal((false, false), (Foe.AilmentList.Is("Poison"), Foe.AilmentList.Is("Resist")));
		PlayCard("C0000008");
		Assert.Equal(2d, Foe.AilmentList.Has("Poison"));
		// Immune stops them all, before Resist is used: the Lich, the cave's last boss, is Immune
		BC.BasicData.CurrentFloor = 14;
		WinFloor();
		Until(BattleReady);
		PlayCard("C0000008");
		PlayCard("C0000008");
		Assert.Equal(("E0000202", false, true), (Foe.ThisEnemy.ID, Foe.AilmentList.Is("Poison"), Foe.AilmentList.Is("Resist")));
	}

	[Fact]
	public void EnemyActionsCountDownActInOrderAndStartAgain() {
		// the notorious fort is played at difficulty 6; its floor-10 boss, the Spider Queen, has Venom Spit, Sweep and Bite every 2, 4 and 2 turns
		StartBattle("D0500001", 6);
		// WinFloor moves on one floor, so a win from 9 reaches the floor-10 boss.
		BC.BasicData.CurrentFloor = 9;
		WinFloor();
		Until(BattleReady);
		Assert.Equal("E0000103", Foe.ThisEnemy.ID);
		// from difficulty 6 each countdown is one turn shorter (never below half): Venom Spit and Bite are both due at once
		var master = Foe.ThisEnemy.EnemyActionList(6, Foe.IsElite);
		// Each countdown is the master's "at" less 1, at least 1: 2, 4, 2 become 1, 3, 1.
		Assert.Equal(master.Select(a => Math.Max(1, (int)a["at"] - 1)), Foe.CardList.HandCards.Select(c => c.DefaultCount));
		Assert.Equal(new[] { 1, 3, 1 }, Foe.CardList.HandCards.Select(c => c.TurnCount));
		Assert.True(Foe.IsActCaution());
		Assert.StartsWith("<color=#F00><size=24>Caution!</size></color>", Foe.ThisParamCon.LblAction.text);
		// both act, in their order, at the difficulty's rate (1 and 3 x 1.44), then the Poison they left (2, and 1 by her Venom) ticks;
		// they count again from the start while Sweep counts down
		Press("BattleController.FinishPlayerTurn", BattleReady);
		var played = BC.LogList().Cast<BattleLogs.BattleLogRow>().Where(r => r.battler == Foe && r.body.StartsWith("Played")).Select(r => r.body);
		Assert.Equal(new[] { "Played Venom Spit", "Played Bite" }, played);
		Assert.Equal(20d - 1 - 4 - 3, Me.HP);
		// The two that acted are back at their full count of 1; Sweep went from 3 to 2.
		Assert.Equal(new[] { 1, 2, 1 }, Foe.CardList.HandCards.Select(c => c.TurnCount));
	}

	[Fact]
	public void EnemyStrikesFirstWithIndarkUnlessVigilant() {
		// the Dark Cave keeps the player Indark
		StartBattle("D0000003");
		WinFloor();
		Until(BattleReady);
		// floor 2: the enemy's first action came before the player's turn (2 damage on Easy)
		Assert.Equal((2, 1, 18d), (BC.BasicData.CurrentFloor, BC.BasicData.ThisBattleTurn, Me.HP));
		// a card awakened with Vigilance in the deck keeps the player from the ambush
		BootToTitle();
		var card = UserData.Instance.DeckData.Decks[0].Cards[0];
		(card.Awaken, card.AwakeID, card.AwakenLevel) = (true, "A0000008", 1);
		BattleController.InitDungeonID = "D0000003";
		Press("TitleController.ClickStartGame", BattleReady);
		WinFloor();
		Until(BattleReady);
		// Turn 0 and full HP: no ambush.
		Assert.Equal((2, 0, 20d), (BC.BasicData.CurrentFloor, BC.BasicData.ThisBattleTurn, Me.HP));
	}

	[Fact]
	public void FloorsAndScoreFollowTheDifficulty() {
		StartBattle(difficulty: 2);
		// fifteen floors: the bosses on 10 and 15, elites on 3, 5, 7, 11 and 14, awakened picks on 1 to 3 of floors 5-14
		var floors = BC.BasicData.EnemyList.Select(id => EnemyMaster.GetByID(id)).ToList();
		Assert.Equal(15, floors.Count);
		Assert.Equal(new[] { 10, 15 }, Enumerable.Range(1, 15).Where(f => floors[f - 1].IsBoss));
		Assert.Equal((10, 20), (floors[9].Rank, floors[14].Rank));
		Assert.Equal(new[] { 3, 5, 7, 11, 14 }, BC.BasicData.EliteFloorList);
		Assert.InRange(BC.BasicData.AwakenFloorList.Count, 1, 3);
		Assert.All(BC.BasicData.AwakenFloorList, f => Assert.InRange(f, 5, 14));
		// difficulty 2: the enemy has 1.25 times its HP and hits 0.9 times as hard
		Assert.Equal(Math.Round(Foe.ThisEnemy.HP * 1.25), Foe.HP);
		Assert.Equal(0.9, Foe.DamageRate, 5);
		// a run given up on floor 4 after 10 minutes scores (2+1)^2 x 10,000 x 300 s / 600 s x (4-1)^2/15^2
		BC.BasicData.CurrentFloor = 4;
		BC.BasicData.PlayedTime = 600;
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", () => BattleResultPanel.Instance.Dialog.activeSelf);
		// (2+1)^2 = 9 and (4-1)^2 = 9: 9 x 10,000 x 300 / 600 x 9 / 225 = 1,800.
		Assert.Equal(Math.Round(9 * 10000 * 300 / BC.BasicData.PlayedTime * 9 / 225), BC.Score);
		Assert.InRange(BC.Score, 1790, 1800);
	}
}
