using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The battle's floors and its end, played as the program joins it: ambush, pick, boss, result, retire, views, autosave
public class BattleFlowTests {

	static bool ResultOpen() => BattleResultPanel.Instance.Dialog.activeSelf;

	/// <summary>
	/// Only components active in the hierarchy count, so hidden ones are skipped.
	/// </summary>
	static List<string> Texts<T>(System.Func<T, Text> label) where T : Component {
		return Host.Live(typeof(T)).Cast<T>().Where(c => c.gameObject.activeInHierarchy).Select(c => label(c).text).ToList();
	}

	[Fact]
	public void WonFloorOffersFiveCardsAndTheNextEnemy() {
		StartBattle();
		// EnemyList[0] is the floor 1 enemy, so items 1 to 3 are the enemies of the floors to
		// come.
		var next = BC.BasicData.EnemyList.Skip(1).Take(3).Select(id => EnemyMaster.GetByID(id)).ToList();
		// At 1 HP the single tap of C0000001 ends the floor.
		Foe.HP = 1;
		Press(Tap(InHand("C0000001")), () => BC.PickingCard && BC.Interactive);
		// the pick dialog, not covered by the loading panel: five cards and the next three enemies
		var offer = BattlePickCardManager.Instance.ListManager.GetComponentsInChildren<SelectionCard>();
		Assert.True(BattlePickCardManager.Instance.DialogTarget.activeSelf);
		Assert.False(LoadingPanel.Instance.gameObject.activeSelf);
		Assert.Equal(5, offer.Count(c => c.ThisType == SelectionCard.CARD_TYPE.PICK_CARD && c.ThisCard != null));
		Until(() => BattlePickCardManager.Instance.EnemyImages.All(i => i.texture != null));
		// Each texture here is named after its key, so the name shows which image was asked for:
		// the enemy's DispImage plus "s".
		Assert.Equal(next.Select(e => e.DispImage + "s"), BattlePickCardManager.Instance.EnemyImages.Select(i => i.texture.name));
		// the first tap shows the card, the second takes it
		var op = offer[3].GetComponent<SelectionCardOperater>();
		op.OnPointerClick(null);
		Assert.Equal(offer[3].ThisCard.FullText(), DescPanel.Instance.Lbl.text);
		op.OnPointerClick(null);
		Until(BattleReady);
		Assert.False(BattlePickCardManager.Instance.DialogTarget.activeSelf);
		Assert.Contains(offer[3].ThisCard, Me.CardList.DisCards);
		Assert.Contains(offer[3].ThisCard.CardID, StoredData.LoadData<UserStoredBasic>("UserStoredBasic").CraftList);
		// floor 2: a new enemy at full HP; the player's PP and hand go on as they were
		Assert.Equal((2, next[0].ID, 0), (BC.BasicData.CurrentFloor, Foe.ThisEnemy.ID, BC.BasicData.ThisBattleTurn));
		Assert.Equal(Foe.MaxHP, Foe.HP);
		// 20 PP less the 2 that C0000001 costs is 18; five in hand less the played card is 4; the
		// picked card brings the deck to 11.
		Assert.Equal((18d, 4, 11), (Me.PP, Me.CardList.HandCards.Count, Me.CardList.TotalCards().Count));
		Assert.Equal("Cave of Beginnings Easy 2F", Me.ThisParamCon.LblName.text);
	}

	[Fact]
	public void AwakenFloorOffersEachAwakeningAlike() {
		StartBattle();
		// Makes floor 1 an awakening floor, so the offer holds an awakened card.
		BC.BasicData.AwakenFloorList = new List<int> { 1 };
		// sixty runs started a second apart: one offered card is awakened; each of the seven good awakenings comes, none in a third of them
		var start = new System.DateTime(2025, 3, 3, 12, 0, 0);
		var awakened = Enumerable.Range(0, 60).Select(s => {
			// Only BattleStartTime changes between the runs, so it alone varies the offer.
			BC.BasicData.BattleStartTime = start.AddSeconds(s);
			return BC.SelectedPickCard().Single(c => c.Awaken).AwakeID;
		}).ToList();
		Assert.Equal(7, awakened.Distinct().Count());
		// 20 is a third of 60; an even spread would give about 8.6 each.
		Assert.InRange(awakened.GroupBy(id => id).Max(g => g.Count()), 1, 20);
	}

	[Fact]
	public void NinthFloorWinBringsTheBossIntroAndItsAmbush() {
		StartBattle("D0000002");
		// Winning floor 9 leads to floor 10, the boss floor.
		BC.BasicData.CurrentFloor = 9;
		WinFloor();
		Until(() => BossAppearPanelManager.Instance.BossTarget.activeSelf);
		Until(BattleReady);
		Assert.False(BossAppearPanelManager.Instance.BossTarget.activeSelf);
		// the Goblin Chief has Assault: its first action struck before the player's turn, which took a turn end
		Assert.Equal((10, "E0000102"), (BC.BasicData.CurrentFloor, Foe.ThisEnemy.ID));
		Assert.True(Foe.AilmentList.Is("Assault"));
		Assert.Equal((1, 1d), (BC.BasicData.ThisBattleTurn, BC.BasicData.UsedEndingTurn));
		Assert.Equal(new[] { 2, 3, 5 }, Foe.CardList.HandCards.Select(c => c.TurnCount));
		Assert.True(Me.HP < 20);
		// A row with a battler is rebuilt as the log shows it: the name in colour, then the body.
		Assert.Contains("<color=#F0F>Goblin Chief</color> Played Scratch", BC.LogList().Cast<BattleLogs.BattleLogRow>().Select(r => r.battler == null ? r.body : "<color=#F0F>" + r.name + "</color> " + r.body));
		Assert.Equal(5, Me.CardList.HandCards.Count);
	}

	[Fact]
	public void ClearingFloorFifteenScoresRewardsAndReturnsToTown() {
		StartBattle();
		// Floor 15 is the last, so winning it clears the dungeon and no pick is offered.
		BC.BasicData.CurrentFloor = 15;
		double gold = UserData.Instance.BasicData.Gold;
		Foe.HP = 1;
		Press(Tap(InHand("C0000001")), ResultOpen);
		Assert.Equal("You cleared Cave of Beginnings Easy!", BattleResultPanel.Instance.LblBody.text);
		// The score is 3,000,000 over the seconds played, rounded: 200 s gives 15,000.
		Assert.Equal(System.Math.Round(3000000 / BC.BasicData.PlayedTime), BC.Score);
		Assert.Contains("<color=#FF0>" + BC.Score.ToString("N0") + "</color>", BattleResultPanel.Instance.LblScore.text);
		Assert.Equal("<color=#0FF>---- Battle Data ----</color>", ((BattleLogs.BattleLogRow)BC.LogList()[0]).body);
		// the score kept and ranked, the next dungeon open
		var saved = StoredData.LoadData<UserStoredBasic>("UserStoredBasic");
		Assert.Equal(BC.Score, saved.BestScore);
		Assert.Contains("D0000002", saved.AvailableDungeons);
		Assert.Contains("D0000001-0", saved.ClearedDungeonDiffs);
		// The ranking post lands some frames later, so the test waits for it before reading the
		// board.
		Until(() => GameServers.GetBoard("Reach-D0000001", 1).Count > 0);
		Assert.Equal(BC.Score, GameServers.GetBoard("Reach-D0000001", 1)[0].Value);
		// a player with souls takes five treasures, already granted
		Press("BattleController.CloseResult", () => RewardListManager.Instance.Target.gameObject.activeSelf);
		var rewards = RewardListManager.Instance.Target.GetComponentsInChildren<SelectionCard>();
		Assert.Equal(5, rewards.Length);
		Assert.Equal(gold + rewards.Where(r => r.ThisReward == SelectionCard.REWARD_TYPE.GOLD).Sum(r => r.RewardValue), UserData.Instance.BasicData.Gold);
		Assert.All(rewards.Where(r => r.ThisReward == SelectionCard.REWARD_TYPE.CARD), r => Assert.Contains(r.ThisCard, UserData.Instance.CardData.PossCards));
		// At most one press per treasure; the loop stops once the closing card hides.
		for (int i = 0; i < 5 && RewardListManager.Instance.Closing.gameObject.activeSelf; i++) {
			Host.Press("ClosingCard.CloseCard");
		}
		Press("RewardListManager.OnClose", () => Find<MainMenu>());
		Until(() => !Find<BattleController>());
		// the town shows the new best score's rank (best, new ranking, weekly)
		Until(() => MainMenu.instance.LblRank.text == "1\n0\n0");
	}

	[Fact]
	public void MasterLeagueClearPaysTheRewardsOfItsScore() {
		StartBattle("D0200001");
		// the league's draft: twenty picks, ten of them dropped
		for (int i = 0; i < 20; i++) {
			Host.Press(Tap(BattlePickCardManager.Instance.ListManager.GetComponentsInChildren<SelectionCard>()[0].ThisCard));
			// A frame after each pick lets the list show the next offer.
			Player.Frame();
		}
		foreach (var card in Me.CardList.TotalCards().Take(10)) {
			Host.Press(Tap(card));
		}
		Press("BattlePickDeckManager.ClosePanel", BattleReady);
		// floor 15 cleared in 200 s: 15,000 points, between 10,000 and 30,000: 30 gold and 40 fame
		BC.BasicData.CurrentFloor = 15;
		BC.BasicData.PlayedTime = 200;
		var (gold, fame) = (UserData.Instance.BasicData.Gold, UserData.Instance.BasicData.Fame);
		Foe.HP = 1;
		Press(Tap(InHand("C0000001")), ResultOpen);
		// The range leaves room for the time that passes while the final tap plays.
		Assert.InRange(BC.Score, 14000, 15000);
		Press("BattleController.CloseResult", () => RewardListManager.Instance.Target.gameObject.activeSelf);
		Assert.Equal(new[] { "30 Gold", "40 Fame" }, RewardListManager.Instance.Target.GetComponentsInChildren<SelectionCard>().Select(c => c.LblCardText.text));
		Assert.Equal((gold + 30, fame + 40), (UserData.Instance.BasicData.Gold, UserData.Instance.BasicData.Fame));
	}

	[Fact]
	public void DeathEndsTheRunWithTheDefeat() {
		StartBattle();
		// The floor 1 enemy acts in two turns, so the player lives through the first turn end and
		// falls at the second.
		Me.HP = 1;
		Press("BattleController.FinishPlayerTurn", BattleReady);
		Press("BattleController.FinishPlayerTurn", ResultOpen);
		// dead on floor 1: no treasure; the town comes next
		Assert.Equal(0d, Me.HP);
		Assert.Equal(string.Format("You fell to {0} on floor 1 of Cave of Beginnings Easy.", Foe.DispName), BattleResultPanel.Instance.LblBody.text);
		Press("BattleController.CloseResult", () => Find<MainMenu>());
		// A death on floor 1 opens no treasure list.
		Assert.False(RewardListManager.Instance.Target.gameObject.activeSelf);
	}

	[Fact]
	public void RetireFromTheMenuEndsTheRun() {
		StartBattle();
		WinFloor();
		Until(BattleReady);
		WinFloor();
		// The test waits until an autosave exists, so the check below shows the retire deleting
		// it.
		Until(() => BattleReady() && SaveHelper.LoadData(BattleStoredBasic.StoredPlace()) != null);
		Host.Press("BattleController.OpenMenu");
		Assert.True(BC.MenuPanel.activeSelf);
		Press("BattleController.OpenRetire", DialogOpen);
		Assert.Equal("Give up this run?", DialogPanel.Instance.LblBody.text);
		// Cancel goes on with the battle
		Host.Press("DialogPanel.Cancel");
		// The game runs on a while, so a result opened by Cancel would show.
		Player.RunFor(1);
		Assert.True(BattleReady() && !ResultOpen());
		Press("BattleController.OpenRetire", DialogOpen);
		Press("DialogPanel.OK", ResultOpen);
		Assert.False(BC.MenuPanel.activeSelf);
		// Two won floors put the player on floor 3.
		Assert.Equal("You retired on floor 3 of Cave of Beginnings Easy.", BattleResultPanel.Instance.LblBody.text);
		// the autosaved run is gone: nothing to resume
		Assert.Null(SaveHelper.LoadData(BattleStoredBasic.StoredPlace()));
		Assert.False(StoredData.LoadData<UserStoredBasic>("UserStoredBasic").InBattle);
		// past floor 1 a player with souls takes one treasure
		Press("BattleController.CloseResult", () => RewardListManager.Instance.Target.gameObject.activeSelf);
		Assert.Single(RewardListManager.Instance.Target.GetComponentsInChildren<SelectionCard>());
	}

	[Fact]
	public void ViewsShowTheLogAilmentsDeckAndEnemyActions() {
		StartBattle();
		// Focus costs 1 PP (20 to 19) and gives Enpower.
		Press(Tap(InHand("C0000009")), () => BattleReady() && Me.AilmentList.Is("Enpower"));
		Host.Press("BattleController.OpenLog");
		Assert.True(BattleLogPanel.Instance.Target.activeSelf);
		Assert.Equal(new[] { "<color=#FB0>---- 1 Turn ----</color>", "<color=#0FF>You</color> <color=#FF0>PP -1</color>(20->19)", "<color=#0FF>You</color> Played Focus" },
			Texts<LogRow>(r => r.LblBody).Take(3));
		// the icon of the player's state and its details
		var icon = Me.ThisParamCon.Ailments[0].GetComponentsInChildren<AilmentIcon>().Single();
		Assert.Equal(("1", "3"), (icon.LblValue.text, icon.LblTurn.text));
		icon.GetComponent<AilmentIconHover>().OnPointerEnter(null);
		Assert.Equal("<color=#0FF>1Enpower/3Turn</color>\nNormal damage +X.", DescPanel.Instance.Lbl.text);
		// the full list of both sides
		Host.Press("BattleController.OpenStatements");
		Assert.True(BattleStatementPanel.Instance.Target.activeSelf);
		Assert.Equal("Enpower", BattleStatementPanel.Instance.PAilList[0].GetComponentsInChildren<AilmentIcon>().Single().Ailment.Key);
		Assert.Empty(BattleStatementPanel.Instance.EAilList[0].GetComponentsInChildren<AilmentIcon>());
		// the whole deck, in card order
		Host.Press("BattleController.OpenDeck");
		var deck = BattleDeckPanel.Instance.Cards.GetComponentsInChildren<SelectionCard>();
		Assert.Equal(Me.CardList.TotalCards(), deck.Select(c => c.ThisCard));
		Assert.All(deck, c => Assert.Equal(SelectionCard.CARD_TYPE.VIEW, c.ThisType));
		Assert.False(LoadingPanel.Instance.gameObject.activeSelf);
		// the enemy's next actions: every floor-1 enemy on Easy has one, due in 2 turns
		Host.Press("CheckEnemyAct.OnMouseOnEvent");
		var act = Foe.CardList.HandCards.Single().ThisMaster();
		Assert.Equal(string.Format("<color=#FB0>{0}</color> HP {1}/{1}\n{2} @2/2Turn <size=14>{3}</size>\n", Foe.DispName, Foe.HP, act.DispName, act.TextForEnemyAction()),
			DescPanel.Instance.Lbl.text);
	}

	[Fact]
	public void AutosaveWritesTheBattleEveryMinute() {
		StartBattle();
		Press(Tap(InHand("C0000001")), () => BattleReady() && Me.PP == 18);
		string place = BattleStoredBasic.StoredPlace();
		// Nothing is written at the start; the first autosave comes one minute in.
		Assert.Null(SaveHelper.LoadData(place));
		// a minute into the battle: the state of that moment
		Until(() => SaveHelper.LoadData(place) != null);
		var saved = StoredData.LoadData<BattleStoredBasic>(place);
		// The range allows for the frame or so the write may land either side of 60 s.
		Assert.InRange(saved.PlayedTime, 59, 61);
		Assert.Equal((18d, 4, 1, 0), (saved.PlayerBattlerData.PP, saved.PlayerBattlerData.HandCards.Count, saved.TotalPlayed, saved.ThisBattleTurn));
		Assert.Equal(Foe.HP, saved.EnemyBattlerData.HP);
		// a card alone marks no change: the next minute writes nothing
		Press(Tap(InHand("C0000009")), () => BattleReady() && Me.PP == 17);
		// Past 121 s the write at 120 s is due, yet PP stays at the 18 of the first save.
		Until(() => BC.BasicData.PlayedTime > 121);
		Assert.Equal(18d, StoredData.LoadData<BattleStoredBasic>(place).PlayerBattlerData.PP);
		// the turn end does: the minute after writes it
		Press("BattleController.FinishPlayerTurn", BattleReady);
		Until(() => StoredData.LoadData<BattleStoredBasic>(place).ThisBattleTurn == 1);
		saved = StoredData.LoadData<BattleStoredBasic>(place);
		// The turn end marks a change, so the write at 180 s takes it.
		Assert.InRange(saved.PlayedTime, 179, 181);
		// After the turn end the player is back at 20 PP with five cards.
		Assert.Equal((20d, 5), (saved.PlayerBattlerData.PP, saved.PlayerBattlerData.HandCards.Count));
	}
}
