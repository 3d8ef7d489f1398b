/*
 * Runs one dungeon run, from restoring or creating the save through every turn to the result
 * screen and rewards. Awake either resumes the stored BattleStoredBasic or builds a new run. After
 * that, each step calls the next step through callbacks: DoPrepare, then AutoDraw and
 * DrawingCards, then DoPlaying, which waits for input. From there PlayCard loops back to AutoDraw,
 * while FinishPlayerTurn runs the queued enemy actions and DoEndingTurn, which also returns to
 * AutoDraw. When a battler dies, DoPlaying branches either to game over or to DoEndBattle, card
 * picking and DoProgress onto the next floor, until the last floor leads to FinishBattle.
 * BasicData is the state shared by every step; SaveData only marks it dirty, and the autosave
 * coroutine, pause and quit write it out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Holds both battlers and all run state for the battle scene; other code reaches it through the
/// static Instance, and AddLog and DoPlaying read it that way too.
/// </summary>
public class BattleController : Singleton<BattleController> {
	/// <summary>
	/// Static access to the Singleton base field mInstance; the static WaitingForEffect property
	/// reads through it.
	/// </summary>
	public static BattleController Instance {
		get { return mInstance; }
		set{ mInstance = value; }
	}
	/// <summary>
	/// Static so it can be set before the scene loads; InitDungeon copies it into
	/// BasicData.Difficulty, and LoadDungeon writes it back from the save so the score and reward
	/// formulas see the resumed run's value.
	/// </summary>
	public static int DungeonDifficulty = 0;
	/// <summary>
	/// Recomputed at each turn end as 1 plus the player's Lucky count minus the Unlucky count.
	/// SelectedPickCard spends it in steps of LUCKY_RARITY_UP_LINE. For example, 6 Lucky gives 7,
	/// which is one rarity step up with 2 left over for a 40% extra roll.
	/// </summary>
	public int RecentLucky = 1;
	/// <summary>
	/// -1 means no forced rarity. IntoPickLoop sets it from PickRarityLoop, and SelectedPickCard
	/// uses it once and resets it to -1.
	/// </summary>
	public int RecentRarity = -1;
	/// <summary>
	/// True while effects play at normal pace. A click while input is closed, or the AutoEffectSkip
	/// setting, clears it, and DrawCardStepTime then shortens delays; DoPlaying and
	/// DoEnemyOneAction set it back to true.
	/// </summary>
	public bool WaitForEffect = true;
	/// <summary>
	/// Seconds between autosave checks in _WaitForSave; a write happens only if SaveData flagged a
	/// change since the last write.
	/// </summary>
	public float AutoSaveTime = 60f;
	public BattleStoredBasic BasicData;
	public BattlerData PlayerBattler;
	public BattlerData EnemyBattler;
	[Header("Data")]
	private List<StoredCardData> EnemyPlayingCards;
	/// <summary>
	/// Rewards already granted by GainBattleResult, kept so CloseResult can show them; stays null
	/// when the run had no treasure chance.
	/// </summary>
	private List<ListCardData> BonusStacks;
	public bool StopBattleWatch = false;
	public DateTime BattleEndTime;
	public double Score;
	/// <summary>
	/// Remaining rounds of the opening pick sequence; SelectPickCard keeps calling IntoPickLoop
	/// while it is above zero.
	/// </summary>
	public int PickLoop = 0;
	public bool FirstPick = false;
	/// <summary>
	/// Bag of rarities for the opening picks; each round removes one entry.
	/// </summary>
	public int[] PickRarityLoop;
	/// <summary>
	/// Cleared at every turn end by CommonEndTurn.
	/// </summary>
	public double DamageThisTurn = 0;
	/// <summary>
	/// Collects frame time and moves it into BasicData.PlayedTime once it passes 0.1 seconds, so
	/// the stored value changes in small batches, not every frame.
	/// </summary>
	private float TimerCounting;
	private bool BattleFinished = false;
	private bool ActionAlert = false;
	/// <summary>
	/// A card chosen while input was closed; DoPlaying plays it as soon as input reopens. PlayCard,
	/// FinishPlayerTurn, DoPickCard and ResetNextAction clear it.
	/// </summary>
	public SelectionCard PreparedCardTarget;
	/// <summary>
	/// A turn end requested while input was closed (only with the BattlePreplay setting); DoPlaying
	/// carries it out once input reopens.
	/// </summary>
	public bool PreparedTurnEnd = false;
	/// <summary>
	/// Dirty flag for the save: SaveData sets it, DoSaveDelayed clears it and writes, and
	/// FinishCommon clears it after deleting the save.
	/// </summary>
	private bool NeedAutoSave = false;
	public bool Interactive;
	/// <summary>
	/// While true, think time is not counted in Update; set during card picking and left true once
	/// FinishCommon runs.
	/// </summary>
	public bool PickingCard;
	/// <summary>
	/// Seconds since input last opened for a decision; PlayCard and FinishPlayerTurn reset it to 0.
	/// </summary>
	public float ConsideringTimer;

	[Header("Target")]
	public GameObject BattleParent;
	public RawImage RIBackground;
	public GameObject MenuPanel;
	public UILRSetManager LRSet;
	public GameObject LblCardNoEffect;

	[Header("Master")]
	public DungeonMaster _ThisDungeon;
	/// <summary>
	/// Looked up once from BasicData.DungeonID and cached, so BasicData must be loaded or created
	/// before the first read.
	/// </summary>
	public DungeonMaster ThisDungeon{ get {
			if(_ThisDungeon == null){
				this._ThisDungeon = DungeonMaster.GetByID(BasicData.DungeonID);
			}
			return _ThisDungeon;
		}
	}
	/// <summary>
	/// Returns null when the run has no state ID; otherwise it looks the ID up again on every read.
	/// </summary>
	public DungeonStateMaster ThisDungeonState{get{
			if(string.IsNullOrEmpty(BasicData.DungeonStateID)) return null;
			return DungeonStateMaster.GetByID(BasicData.DungeonStateID);
		}}

	public static string InitDungeonID = "D0000001";
	/// <summary>
	/// Number of cards offered per pick; SelectedPickCard fills up to and trims down to this count.
	/// </summary>
	public static int PICK_CARD_COUNT = 5;
	/// <summary>
	/// DoPickCard ends the run once CurrentFloor reaches this floor, and the loss score scales by
	/// (floor - 1)² over its square.
	/// </summary>
	public static int DUNGEON_FLOOR_MAX = 15;
	public static int AWAKEN_PLACED_FLOOR_MIN = 5;
	/// <summary>
	/// Number of treasures on a win with a bonus active, and also the cap on unique drop cards
	/// added by SetRewardCardsForCapture.
	/// </summary>
	public static int DUNGEON_TREASURE_BONUS = 5;
	public static int DUNGEON_TREASURE_BONUS_LOSE = 2;
	public static int DUNGEON_TREASURE_NORMAL = 1;
	/// <summary>
	/// Seconds used as the numerator of the time factor in the score: a run of exactly this length
	/// keeps the base score unchanged.
	/// </summary>
	public static float SCORE_RATE_BASE_SEC = 300;
	/// <summary>
	/// Runs with PlayedTime under this many seconds get +1 on the reward group before it is
	/// tripled.
	/// </summary>
	public static float SCORE_REWARD_IMPROVE = 900;
	/// <summary>
	/// Luck points per one-step rarity shift in SelectedPickCard.
	/// </summary>
	public static int LUCKY_RARITY_UP_LINE = 5;
	public static int DAILY_MASTERY_TREASURE_NUM = 5;
	public static int CAPTURE_TREASURE_RATE = 8;
	public static int NO_CAPTURE_TREASURE_RATE = 1;


	[Header("Logs")]
	private List<BattleLogs.BattleLogRow> ThisTurnLog = new List<BattleLogs.BattleLogRow>();
	private List<BattleLogs.BattleLogRow> LastTurnLog = new List<BattleLogs.BattleLogRow>();
	private List<BattleLogs.BattleLogRow> OldTurnLog = new List<BattleLogs.BattleLogRow>();
	/// <summary>
	/// Enemy display names that shift in step with the three logs, so enemy rows show the name the
	/// enemy had in that turn.
	/// </summary>
	public string ThisTurnEnemy = string.Empty;
	public string LastTurnEnemy = string.Empty;
	public string OldTurnEnemy = string.Empty;

	public static bool WaitingForEffect{
		get{ return Instance.WaitForEffect; }
	}

	/// <summary>
	/// Init runs before the autosave coroutine starts, so BasicData exists before the first timed
	/// save.
	/// </summary>
	private void Awake(){
		Init();
		StartCoroutine(this._WaitForSave());
	}
	/// <summary>
	/// Endless loop; WaitForSeconds uses scaled time, so the interval stretches if Time.timeScale
	/// drops.
	/// </summary>
	IEnumerator _WaitForSave(){
		while(true){
			yield return new WaitForSeconds(AutoSaveTime);
			this.DoSaveDelayed();
		}
	}

	void Update(){
		// A tap while input is closed switches the current effects to fast mode.
		if(Input.GetMouseButtonDown(0) && !this.Interactive && WaitForEffect){
			WaitForEffect = false;
		}
		if(WaitForEffect && UserData.Instance.BasicData.AutoEffectSkip){
			WaitForEffect = false;
		}
		// Counts think time only while the player can act outside a pick, and only while
		// WaitTimeSum is not negative. The frame whose timer crosses one second adds a flat 1 plus
		// that frame's deltaTime, and each later frame adds its deltaTime. With 0.5-second frames,
		// the sum reads 1.5 after one second and 2.0 after 1.5 seconds.
		if(this.Interactive && !PickingCard && BasicData.WaitTimeSum >= 0){
			if(ConsideringTimer < 1f && ConsideringTimer + Time.deltaTime >= 1f){
				BasicData.WaitTimeSum += 1;
			}
			ConsideringTimer += Time.deltaTime;
			if(ConsideringTimer >= 1f){
				BasicData.WaitTimeSum += Time.deltaTime;
			}
		}
		// Play time stops counting once FinishCommon sets BattleFinished, so the score is taken
		// from a fixed value.
		if(!BattleFinished){
			TimerCounting += Time.deltaTime;
			if(TimerCounting > 0.1f){
				BasicData.PlayedTime += TimerCounting;
				TimerCounting = 0f;
			}
		}
	}

	/// <summary>
	/// A save on disk means a run in progress, which is resumed; otherwise a fresh run starts.
	/// </summary>
	private void Init(){
		LoadingPanel.Close();
		if(this.LoadData()){
			this.LoadDungeon();
		}else{
			this.InitDungeon();
		}
	}

	/// <summary>
	/// Builds a fresh run record and marks the user as in battle before any battler data is
	/// created, so the save key and flag are stored first.
	/// </summary>
	private void InitDungeon(){
		this.BasicData = new BattleStoredBasic {
			DungeonID = BattleController.InitDungeonID,
			Difficulty = BattleController.DungeonDifficulty,
			CurrentFloor = 1,
			PlayerBattlerData = PlayerBattler.BasicData,
			EnemyBattlerData = EnemyBattler.BasicData,
			BattleStartTime = GameData.RealTime,
			WaitTimeSum = 0,
			UsedEndingTurn = 0
		};

		//初回バトル判定
		if(UserData.Instance.GetFreeFlg("FirstBattle") <= 0){
			UserData.Instance.SetFreeFlg("FirstBattle", 1);
		}

		UserData.Instance.BasicData.InBattle = true;
		// The same random 8-character key goes into both the user data and the run record, and
		// SaveBasic writes it at once.
		this.BasicData.BattleSaveKey = UserData.Instance.BasicData.BattleSaveKey = StringHelper.RandomString(8);
		UserData.Instance.SaveBasic();

		// Must come before InitForEnemy below, because it fills EnemyList and EliteFloorList,
		// which the enemy lookup and IsEliteFloor read.
		this.InitDungeonState();

		// Each battler gets a new stored record that is also put into BasicData, and the card
		// lists are linked to it before the battlers initialise.
		PlayerBattler.BasicData = this.BasicData.PlayerBattlerData = new BattlerStoredData();
		EnemyBattler.BasicData = this.BasicData.EnemyBattlerData = new BattlerStoredData();
		PlayerBattler.CardList.LinkBattlerStoredData(PlayerBattler.BasicData);
		EnemyBattler.CardList.LinkBattlerStoredData(EnemyBattler.BasicData);
		PlayerBattler.InitForPlayer();
		// Floors are 1-based and EnemyList is 0-based, so floor 1 uses EnemyList[0].
		EnemyBattler.InitForEnemy(
			DungeonDifficulty,
			EnemyMaster.GetByID(BasicData.EnemyList[BasicData.CurrentFloor-1]),
			this.IsEliteFloor(),
			this.ThisDungeon
		);
		PlayerBattler.ThisEffectTarget.Prepare();
		EnemyBattler.ThisEffectTarget.Prepare();

		// Rogue runs start with picks at floor 0. After the picks, DoPrepareProgress checks
		// EnemyList[0], and DoProgress raises the floor to 1 and loads EnemyList[0] again for the
		// first fight.
		if(ThisDungeon.Rogue){
			FirstPick = true;
			this.BasicData.CurrentFloor = 0;
		}

		this.InitCommon();
	}

	/// <summary>
	/// Later checks overwrite earlier ones: Mastery or Rogue beats Ranking, which beats
	/// ScoreByRealtime. A dungeon flagged both Ranking and Mastery ends up with a mastery state.
	/// </summary>
	private void InitDungeonState(){
		this.BasicData.EnemyList = ThisDungeon.EnemyStockList();
		this.BasicData.EliteFloorList = ThisDungeon.EliteFloorList();
		this.BasicData.AwakenFloorList = ThisDungeon.AwakenFloor();
		this.BasicData.PickPoolList = ThisDungeon.PickCardPool(UserData.Instance.BasicData.CurrentDeckCards);
		this.BasicData.DungeonStateID = ThisDungeon.DungeonStateID;
		if(ThisDungeon.ScoreByRealtime){
			this.BasicData.DungeonStateID = DungeonStateMaster.RandomForRanking().ID;
		}
		if(ThisDungeon.Ranking){
			this.BasicData.DungeonStateID = DungeonStateMaster.RandomForNewRanking().ID;
		}
		if(ThisDungeon.Mastery){
			this.BasicData.DungeonStateID = DungeonStateMaster.RandomForMastery().ID;
		}else if(ThisDungeon.Rogue){
			this.BasicData.DungeonStateID = DungeonStateMaster.CompletelyRandom().ID;
		}
	}

	/// <summary>
	/// Restores the static dungeon ID and difficulty from the save so that scoring and rewards use
	/// the resumed run's values, then rebuilds cards and ailments from the stored battler records.
	/// </summary>
	private void LoadDungeon(){
		BattleController.InitDungeonID = this.BasicData.DungeonID;
		BattleController.DungeonDifficulty = this.BasicData.Difficulty;
		PlayerBattler.BasicData = this.BasicData.PlayerBattlerData;
		EnemyBattler.BasicData = this.BasicData.EnemyBattlerData;
		PlayerBattler.CardList.LoadForPlayer(this.BasicData);
		EnemyBattler.CardList.LoadForEnemy(this.BasicData);
		PlayerBattler.AilmentList.LoadData(this.BasicData.PlayerBattlerData);
		EnemyBattler.AilmentList.LoadData(this.BasicData.EnemyBattlerData);
		// The ailment lists were just reloaded, so their calculated lists are reset before effect
		// targets are prepared.
		PlayerBattler.AilmentList.ResetCalcedList();
		EnemyBattler.AilmentList.ResetCalcedList();
		PlayerBattler.ThisEffectTarget.Prepare();
		EnemyBattler.ThisEffectTarget.Prepare();

		this.InitCommon(false);
	}

	/// <summary>
	/// Sets up the UI, background and hand display, then starts the flow. A resumed run, or one on
	/// the first launch, skips the start banner. FirstPick is set only by InitDungeon, so a resumed
	/// run always goes on to DoPrepare.
	/// </summary>
	private void InitCommon(bool BattleFirst = true){
		ThisTurnEnemy = EnemyBattler.ThisEnemy.DispName;
		this.SetUILR();
		this.SetDungeonBackground();
		// Only a new battle sets DrawableNext here; a resumed run keeps its saved value.
		this.SetFirstHands(BattleFirst);

		if(!BattleFirst || GameData.Instance.ThisIsFirstLaunch){
			if(FirstPick){
				this.DoFirstPick();
			}else{
				this.DoPrepare(BattleFirst);
			}
		}else{
			this.OpenDungeonStartEffect();
		}


	}

	private void OpenDungeonStartEffect(){
		this.PlayBGM();
		// When the banner closes, the start time is reset, so the banner time is left out of
		// BattleStartTime, which later picks the ranking week and seeds awakenings.
		BossAppearPanelManager.Instance.OpenDSPanel(ThisDungeon, delegate(bool t){
			BasicData.BattleStartTime = GameData.RealTime;
			if(FirstPick){
				this.DoFirstPick();
			}else{
				this.DoPrepare();
			}
		});
	}

	/// <summary>
	/// Opening pick for Rogue runs: twice DECK_INCLUDE_CARD_MAX rounds, with rarities drawn from a
	/// 20-entry bag of ten 1s, six 2s, three 3s and one 4.
	/// </summary>
	private void DoFirstPick(){
		this.PlayBGM();
		PickLoop = (int)(UserData.DECK_INCLUDE_CARD_MAX * 2);
		PickRarityLoop = new int[]{1,1,1,1,1,1,1,1,1,1, 2,2,2,2,2,2, 3,3,3, 4};
		// OrderBy computes one random key per element, so this shuffles the bag.
		PickRarityLoop = PickRarityLoop.OrderBy(p=> UnityEngine.Random.Range(0,100)).ToArray();
		this.IntoPickLoop();
	}

	/// <summary>
	/// Starts one pick round: the bag and the pick pool are reshuffled, the first bag entry becomes
	/// RecentRarity and is removed, and DoPickCard opens the choice using it.
	/// </summary>
	private void IntoPickLoop(){
		PickLoop--;
		PickRarityLoop = PickRarityLoop.OrderBy(p=> UnityEngine.Random.Range(0,100)).ToArray();
		this.BasicData.PickPoolList = this.BasicData.PickPoolList.OrderBy(c => UnityEngine.Random.Range(-100,100)).ToList();
		RecentRarity = PickRarityLoop.First();
		PickRarityLoop = PickRarityLoop.Skip(1).ToArray();
		this.DoPickCard(true);
	}

	/// <summary>
	/// Sets up a battle turn: refreshes the enemy image and stats, reshuffles the pick pool for a
	/// new floor, marks the run for saving, then either lets the enemy strike first or starts the
	/// player's draw.
	/// </summary>
	private void DoPrepare(bool BattleFirst = true){
		EnemyFigurePanel.Instance.SetNewImage(EnemyBattler.ThisEnemy, EnemyBattler.IsElite);
		PlayerBattler.ThisParamCon.SetAllImmediate(PlayerBattler);
		EnemyBattler.ThisParamCon.SetAllImmediate(EnemyBattler);

		if(BattleFirst){
			this.BasicData.PickPoolList = this.BasicData.PickPoolList.OrderBy(c => UnityEngine.Random.Range(-100,100)).ToList();
		}

		this.SaveData();
		this.PlayBGM();

		// The enemy strikes first if the enemy has Assault or the player has Indark. Player
		// Vigilance or a floor of 1 or lower cancels it, and only turn 0 of a battle can start
		// with it. For example, on floor 3 with enemy Assault and player Vigilance, play goes
		// straight to AutoDraw.
		bool DoAssalt = false;
		if(EnemyBattler.AilmentList.Is("Assault")){
			DoAssalt = true;
		}
		if(PlayerBattler.AilmentList.Is("Indark")){
			DoAssalt = true;
		}
		if(PlayerBattler.AilmentList.Is("Vigilance")){
			DoAssalt = false;
		}
		if(BasicData.CurrentFloor <= 1){
			DoAssalt = false;
		}

		if(BasicData.ThisBattleTurn == 0 && DoAssalt){
			this.DoEnemyAssalt();
		}else{
			this.AutoDraw();
		}

	}

	/// <summary>
	/// Turns the pending DrawableNext into an actual draw. The count is capped so the hand stays
	/// within HandMax and floored at 0, then reset to 0 before drawing so it is used only once.
	/// </summary>
	private void AutoDraw(){
		int val = 0;
		Debug.Log("Draw Number = " + BasicData.DrawableNext);

		// For example, with a hand of 3, HandMax of 5 and DrawableNext of 4, only 2 cards are
		// drawn.
		if(this.PlayerBattler.CardList.HandCards.Count + BasicData.DrawableNext
		> this.PlayerBattler.HandMax && BasicData.DrawableNext > 0)
		{
			BasicData.DrawableNext = this.PlayerBattler.HandMax - this.PlayerBattler.CardList.HandCards.Count;
		}
		if(BasicData.DrawableNext < 0) BasicData.DrawableNext = 0;
		val = BasicData.DrawableNext;
		BasicData.DrawableNext = 0;

		this.DrawingCards(val);
	}

	/// <summary>
	/// Draw animation chained through AsyncManager delays. Blank placeholders appear 0.15 seconds
	/// apart. After val × 0.15 seconds the real cards are built, kept off the hand layout, and the
	/// blanks close. After 0.6 seconds they are moved into the hand, after 0.1 more they fade in,
	/// and after another 0.6 seconds DoPlaying runs. With no cards to draw, DoPlaying runs at once.
	/// </summary>
	private void DrawingCards(int val){
		if(val > 0){
			var cards = PlayerBattler.CardList.DrawCards(val);
			for(int i=0; i<cards.Count; i++){
				AsyncManager.AddDelayedAction(DrawCardStepTime(i*0.15f), ()=> {
					BattleHandCardManager.Instance.AddBlankCard(
						cards.Skip(i).FirstOrDefault()
					);
				});
			}
			AsyncManager.AddDelayedAction(DrawCardStepTime(val * 0.15f), ()=>{
				this.PlayerBattler.ThisParamCon.SetCardCounts(PlayerBattler);
				var sclist = new List<SelectionCard>();
				for(int i=0; i<cards.Count; i++){
					SelectionCard sc = BattleHandCardManager.Instance.AddCard(
						cards.Skip(i).FirstOrDefault()
					);
					// Real cards stay detached until the blanks are cleared, so the two sets never
					// show in the hand together.
					sc.transform.SetParent(null);
					sclist.Add(sc);
				}
				BattleHandCardManager.Instance.CloseAllBlankCards();
			
				AsyncManager.AddDelayedAction(DrawCardStepTime(0.6f), ()=>{
					BattleHandCardManager.Instance.ClearAllBlanks();
					AudioManager.PlaySE("hand");
					sclist.ForEach(sc=> sc.transform.SetParent(BattleHandCardManager.Instance.Target.transform));
					AsyncManager.AddDelayedAction(DrawCardStepTime(0.1f), ()=>{
						BattleHandCardManager.Instance.OpenAllCardsFade();
						AsyncManager.AddDelayedAction(DrawCardStepTime(0.6f), ()=>{
							cards.Clear();
							cards = null;
							sclist.Clear();
							sclist = null;
							this.DoPlaying();
						});
					});
				});
			});
		}else{
			this.DoPlaying();
		}
	}

	/// <summary>
	/// In fast mode each delay shrinks to 40%, so 0.6 seconds becomes 0.24.
	/// </summary>
	private float DrawCardStepTime(float val){
		if(!WaitForEffect) return val * 0.4f;
		return val;
	}

	/// <summary>
	/// Point where each player decision starts. After updating counts it either ends the battle,
	/// when a battler died, or opens input, then takes the first of: an auto-play card, a queued
	/// card, a queued turn end, or waiting for the player.
	/// </summary>
	private void DoPlaying(){
		PlayerBattler.ThisParamCon.SetCardCounts(PlayerBattler);
		BattleHandCardManager.Instance.SetAllUsable();
		// Player death wins over enemy death when both died, and sends the run to game over after
		// one second.
		if(this.BattleEnd){
			if(PlayerBattler.IsDeath){
				AsyncManager.AddDelayedAction(1f, this.FinishByGameOver);
			}else{
				this.DoEndBattle();
			}
		}else{
			///Tutorial
			if(PlayerBattler.CardList.PileCards.Count <= 0){
				UserData.Instance.OpenTutorial(9, 4);
			}
			UserData.Instance.OpenTutorial(4, 3);
			UserData.Instance.OpenTutorial(2, 1);
			UserData.Instance.OpenTutorial(1, -1);
			if(Instance.BasicData.CurrentFloor > 10){
				UserData.Instance.OpenTutorial(17, 4);
			}
			AudioManager.PlaySE("ready");
			WaitForEffect = true;
			LblCardNoEffect.SetActive(PlayerBattler.CantAffectUsingCard());
			SetInteractive(true);
			// The warning sound plays at most once per turn; CommonEndTurn resets ActionAlert.
			if(EnemyBattler.IsActCaution() && !ActionAlert){
				AudioManager.PlaySE("rare2");
				ActionAlert = true;
			}

			// The first auto-play card in hand is played without input. Its SelectionCard is found
			// among the scene objects by OpenKey, and if none is found input simply stays open.
			StoredCardData AutoPlayed = PlayerBattler.CardList.HandCards.Where( c=> c.ThisMaster().AutoPlay ).FirstOrDefault();
			if(AutoPlayed != null){
				SelectionCard sc = FindObjectsOfType<SelectionCard>().Where( ac=> ac.ThisCard.OpenKey == AutoPlayed.OpenKey ).FirstOrDefault();
				if(sc != null){
					this.PlayCard(sc);
				}else{
					LoadingPanel.Close();
				}
			}else if(this.PreparedCardTarget != null){
				this.PlayCard(this.PreparedCardTarget);
			}else if(this.PreparedTurnEnd){
				this.PreparedTurnEnd = false;
				this.FinishPlayerTurn();
			}else{
				LoadingPanel.Close();
			}
		}
	}

	/// <summary>
	/// Plays one hand card. It returns silently if input is closed. A card no longer in hand or one
	/// that can't be afforded (which shows a toast) returns to DoPlaying. Otherwise the card leaves
	/// the hand, its cost is paid, and its BattleAction runs with AutoDraw continuing the loop.
	/// </summary>
	public void PlayCard( SelectionCard card ){
		if(!Interactive) return ;

		this.PreparedCardTarget = null;
		this.PreparedTurnEnd = false;
		DescPanel.CloseDesc();
		NextActionLabelManager.CloseLabel();
		UserData.Instance.CloseTutorial();
		SetInteractive(false);
		ConsideringTimer = 0;
		// The action is built before the checks below, but it runs only if all of them pass.
		BattleAction BA = new BattleAction(PlayerBattler, card.ThisCard);

		if(!PlayerBattler.CardList.HandCards.Contains(card.ThisCard)){
			DoPlaying();
			return ;
		}

		if(!card.CanUse(this.PlayerBattler)){
			DialogPanel.OpenToast(LangManager.GetString("TEXT_BATTLE_NO_PP"));
			this.DoPlaying();
			return ;
		}

		BasicData.TotalPlayed++;
		card.CardsParent.FadeoutRealCard(card);

		// Where the card goes: it is removed for good under Trashing or OnceOnly (unless Plating
		// is active) or when the deck is over DECK_CARD_LIMIT. Otherwise Return shuffles it into
		// the pile, and anything else goes to the discard pile. Removal is checked before Return.
		bool isTrashing = false;
		bool goReturn = false;
		if(PlayerBattler.AilmentList.Is("Trashing") && !PlayerBattler.AilmentList.Is("Plating")){
			isTrashing = true;
		}
		if(card.ThisCard.ThisMaster().OnceOnly && !PlayerBattler.AilmentList.Is("Plating")){
			isTrashing = true;
		}
		if(PlayerBattler.CardList.TotalCards().Count > BattlerCardList.DECK_CARD_LIMIT){
			isTrashing = true;
		}
		if(PlayerBattler.AilmentList.Is("Return")){
			goReturn = true;
		}

		if(isTrashing){
			PlayerBattler.CardList.RemoveCardFromHand(card.ThisCard);
		}else if(goReturn){
			PlayerBattler.CardList.MoveFromHandToPileShuffle(card.ThisCard);
		}else{
			PlayerBattler.CardList.MoveFromHandToDiscard(card.ThisCard);
		}

		if(isTrashing){
			UserData.Instance.OpenTutorial(11, 9);
		}

		// Riskblood pays the card cost with HP instead of PP; the cost is read after the card has
		// already left the hand.
		if(PlayerBattler.AilmentList.Is("Riskblood")){
			PlayerBattler.ReduceHP(card.ThisCard.RealPPCost(PlayerBattler));
		}else{
			PlayerBattler.ReducePP(card.ThisCard.RealPPCost(PlayerBattler));
		}
		PlayerBattler.ThisParamCon.SetCardCounts(PlayerBattler);

		PlayerBattler.AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_PLAY"), card.ThisCard.ThisMaster().DispName));

		BattleHandCardManager.Instance.SetAllUsable();

		// After the effect resolves, the displays are refreshed and AutoDraw draws whatever the
		// card put into DrawableNext; with 0, it goes straight back to DoPlaying.
		BA.OnAction(delegate(bool t){
			BattleHandCardManager.Instance.SetAllUsable();
			PlayerBattler.ThisParamCon.SetPointsJustNow(PlayerBattler);
			EnemyBattler.ThisParamCon.SetPointsJustNow(EnemyBattler);
			PlayerBattler.ThisParamCon.SetAilmentList(PlayerBattler);
			EnemyBattler.ThisParamCon.SetAilmentList(EnemyBattler);
			AddLog(string.Empty);
			Debug.Log("drawable next = " + BasicData.DrawableNext);
			AutoDraw();
		});
	}

	/// <summary>
	/// Ends the player's turn and starts the enemy phase. If input is closed, it only queues the
	/// turn end for DoPlaying, and only when BattlePreplay is on and nothing else is queued.
	/// </summary>
	public void FinishPlayerTurn(){
		if(!Interactive){
			if(PreparedCardTarget == null && !this.PreparedTurnEnd && UserData.Instance.BasicData.BattlePreplay){
				NextActionLabelManager.OpenLabel("Turn Ending...");
				this.PreparedTurnEnd = true;
			}
			return ;
		}

		DescPanel.CloseDesc();
		NextActionLabelManager.CloseLabel();
		this.PreparedCardTarget = null;
		this.PreparedTurnEnd = false;

		AudioManager.PlaySE("turnend");
		UserData.Instance.CloseTutorial();
		UserData.Instance.OpenTutorial(8, 3);
		SetInteractive(false);
		ConsideringTimer = 0;
		PlayerBattler.ThisParamCon.SetPointsBeforeFade(PlayerBattler, 0.6f);
		EnemyBattler.ThisParamCon.SetPointsBeforeFade(EnemyBattler, 0.6f);
		this.AddLog(PlayerBattler, "<color=#FB0>---- End Turn! ----</color>");

		this.DoEnemyAction();
	}

	/// <summary>
	/// The pre-emptive version of the enemy phase: only the turn-advance call differs from
	/// DoEnemyAction, and both end in DoEndingTurn, so the player's first turn follows a full end
	/// of turn.
	/// </summary>
	private void DoEnemyAssalt(){
		EnemyBattler.PastTurnForAssalt();
		EnemyPlayingCards = EnemyBattler.EnableEnemyActionCards();
		this.DoEnemyOneAction();
	}

	private void DoEnemyAction(){
		EnemyBattler.PastTurnForEnemyAct();
		EnemyPlayingCards = EnemyBattler.EnableEnemyActionCards();
		this.DoEnemyOneAction();
	}

	/// <summary>
	/// Plays the enemy queue one card at a time: it takes the head, logs it, shows the speech,
	/// waits 0.3 seconds, resolves it, and calls itself again from the callback. An empty queue
	/// refreshes the displays and moves on to DoEndingTurn.
	/// </summary>
	private void DoEnemyOneAction(){
		WaitForEffect = true;
		if(EnemyPlayingCards.Count > 0){
			StoredCardData card = EnemyPlayingCards.First();
			card.SetTurnCount(EnemyBattler);
			EnemyPlayingCards = EnemyPlayingCards.Skip(1).ToList();
			BattleAction action = new BattleAction(EnemyBattler, card);
			EnemyBattler.AddLog(string.Format(LangManager.GetString("TEXT_BATTLELOG_PLAY"), card.ThisMaster().DispName));
			EnemyBattler.ThisEffectTarget.DoSerif(card.ThisMaster().DispName);
			AsyncManager.AddDelayedAction(0.3f, ()=>{
				action.OnAction( delegate(bool t){
					this.DoEnemyOneAction();
				}
				);
			});
		}else{
			PlayerBattler.ThisParamCon.SetPointsJustNow(PlayerBattler);
			EnemyBattler.ThisParamCon.SetPointsJustNow(EnemyBattler);
			PlayerBattler.ThisParamCon.SetAilmentList(PlayerBattler);
			EnemyBattler.ThisParamCon.SetAilmentList(EnemyBattler);
			PlayerBattler.ThisParamCon.SetPointsBeforeFade(PlayerBattler, 0.6f);
			EnemyBattler.ThisParamCon.SetPointsBeforeFade(EnemyBattler, 0.6f);
			this.DoEndingTurn();
		}
	}

	/// <summary>
	/// Runs the player's end-of-turn effects, then the enemy's, then common bookkeeping, sets the
	/// save flag and calls AutoDraw, which starts the next player turn.
	/// </summary>
	private void DoEndingTurn(){
		BattleAction playerAct = new BattleAction(PlayerBattler, null);
		BattleAction enemyAct = new BattleAction(EnemyBattler, null);
		///	Use a ending turn
		BasicData.UsedEndingTurn ++;

		playerAct.OnTurnEndAct(delegate(bool t1){
			enemyAct.OnTurnEndAct(delegate(bool t2){
				this.CommonEndTurn();
				EnemyBattler.PastTurnForStatement();
				PlayerBattler.ThisParamCon.SetAllPerPlay(PlayerBattler);
				EnemyBattler.ThisParamCon.SetAllPerPlay(EnemyBattler);
				this.SaveData();
				GC.Collect();
				this.AutoDraw();
			}
			);
		}
		);
	}

	/// <summary>
	/// Turn bookkeeping shared by a normal turn end and a battle end: luck is recomputed, counters
	/// advance, logs rotate and per-turn flags reset.
	/// </summary>
	private void CommonEndTurn(){
		RecentLucky = 1;
		RecentLucky += (int)PlayerBattler.AilmentList.Has("Lucky");
		RecentLucky -= (int)PlayerBattler.AilmentList.Has("Unlucky");

		PlayerBattler.PastTurnForStatement();
		PlayerBattler.ThisParamCon.SetPointsBeforeFade(PlayerBattler, 0.6f);
		EnemyBattler.ThisParamCon.SetPointsBeforeFade(EnemyBattler, 0.6f);
		this.BasicData.ThisBattleTurn++;
		this.BasicData.TotalTurn++;
		this.AddLog("Turn End");
		this.AddLog(string.Empty);
		OldTurnLog.Clear();
		// ToList makes copies, so clearing ThisTurnLog afterwards leaves LastTurnLog filled.
		OldTurnLog = LastTurnLog.ToList();
		LastTurnLog = ThisTurnLog.ToList();
		ThisTurnLog.Clear();
		OldTurnEnemy = LastTurnEnemy;
		LastTurnEnemy = ThisTurnEnemy;
		ThisTurnEnemy = EnemyBattler.ThisEnemy.DispName;
		ActionAlert = false;
		this.DamageThisTurn = 0;
	}

	/// <summary>
	/// Resolves the battle-end effects for the player, records the defeated enemy, and plays the
	/// exit animation before DoPickCard. EliteBonus gets +1 for an elite and +2 for a boss; elite
	/// is checked first, so an elite boss gets +1.
	/// </summary>
	private void DoEndBattle(){
		BattleAction playerAct = new BattleAction(PlayerBattler, null);
		playerAct.OnFinishBattleAct( delegate(bool t1){
			this.CommonEndTurn();
			this.BasicData.ThisBattleTurn = 0;
			UserData.Instance.AddNewEnemy(EnemyBattler.ThisEnemy);
			if(EnemyBattler.IsElite){
				this.BasicData.EliteBonus ++;
			}else if(EnemyBattler.ThisEnemy.IsBoss){
				this.BasicData.EliteBonus += 2;
			}
			if(EnemyBattler.IsElite || EnemyBattler.ThisEnemy.IsBoss){
				EnemyFigurePanel.Instance.DisappearBoss(this.DoPickCard);
				return ;
			}else{
				EnemyFigurePanel.Instance.Disappear(this.DoPickCard);
			}
		}
		);
	}

	/// <summary>
	/// Offers post-battle cards: at DUNGEON_FLOOR_MAX the run is finished instead, NoPick dungeons
	/// skip straight on, and otherwise the picker opens with input enabled and PickingCard pausing
	/// think time.
	/// </summary>
	private void DoPickCard(bool val = true){
		this.PreparedCardTarget = null;
		this.PreparedTurnEnd = false;
		NextActionLabelManager.CloseLabel();
		if(BasicData.CurrentFloor >= DUNGEON_FLOOR_MAX){
			AsyncManager.AddDelayedAction(1f, this.FinishBattle);
			return ;
		}
		if(ThisDungeon.NoPick){
			this.SkipPickCard();
			return ;
		}
		PickingCard = true;
		var cards = this.SelectedPickCard();
		BattlePickCardManager.Instance.OpenPickCard(cards);
		UserData.Instance.OpenTutorial(3, -1);
		cards.ForEach(c=> {
			if(c.Awaken){
				UserData.Instance.OpenTutorial(18, 3);
			}
		});
		this.SetInteractive(true);
	}

	/// <summary>
	/// No choice to wait for, so it waits one second and moves to the next floor.
	/// </summary>
	private void SkipPickCard(){
		UserData.Instance.CloseTutorial();
		AsyncManager.AddDelayedAction(1f, this.DoPrepareProgress);
	}

	/// <summary>
	/// Takes a picked card. During the opening pick it goes only into the deck; otherwise it is
	/// also added to the craft collection. Next comes another opening round, then the
	/// deck-selection panel that removes unselected cards, or a normal move to the next floor after
	/// 1.6 seconds.
	/// </summary>
	public void SelectPickCard( SelectionCard card ){
		UserData.Instance.CloseTutorial();
		this.SetInteractive(false);
		PickingCard = false;
		BattlePickCardManager.Instance.ListManager.CloseUnPickedCard(0.6f);
		if(!this.FirstPick){
			UserData.Instance.AddCraftCard(card.ThisCard.CardID);
		}
		PlayerBattler.CardList.AddCardAsNewPick(card.ThisCard);
		if(PickLoop > 0){
			IntoPickLoop();
		}else if(FirstPick){
			FirstPick = false;
			BattlePickCardManager.Instance.ClosePickCard();
			PlayerBattler.CardList.SortByCardOrder();
			BattlePickDeckManager.Instance.OpenPanel(delegate(bool t) {
				PlayerBattler.CardList.RemoveAllUnselectedCards();
				AsyncManager.AddDelayedAction(0.6f, this.DoPrepareProgress);
			});
		}else{
			AsyncManager.AddDelayedAction(1.6f, this.DoPrepareProgress);
		}
	}

	/// <summary>
	/// EnemyList is 0-based while CurrentFloor is 1-based, so EnemyList[CurrentFloor] is the next
	/// floor's enemy; on floor 4 it reads index 4, the floor-5 enemy. A boss gets its banner first.
	/// </summary>
	private void DoPrepareProgress(){
		DescPanel.CloseDesc();
		BattlePickCardManager.Instance.ClosePickCard();

		EnemyMaster next = EnemyMaster.GetByID(BasicData.EnemyList[BasicData.CurrentFloor]);
		if(next.IsBoss){
			BossAppearPanelManager.Instance.OpenPanel(delegate(bool t) {
				this.DoProgress();
			});
		}else{
			this.DoProgress();
		}
	}

	/// <summary>
	/// Advances the floor, then builds the new enemy from it; IsEliteFloor reads the updated floor,
	/// so the order matters. DoPrepare then reshuffles the pick pool.
	/// </summary>
	private void DoProgress(){
		GameData.RefreshMemory();
		this.BasicData.CurrentFloor++;
		EnemyMaster enemy = EnemyMaster.GetByID(BasicData.EnemyList[BasicData.CurrentFloor-1]);
		EnemyBattler.InitForEnemy(DungeonDifficulty, enemy, this.IsEliteFloor(), ThisDungeon);
		ThisTurnEnemy = EnemyBattler.ThisEnemy.DispName;
		this.DoPrepare();
	}

	/// <summary>
	/// FinishCommon runs first, so Score is set before the clear is recorded and before rewards are
	/// rolled from it.
	/// </summary>
	private void FinishBattle(){
		AudioManager.PlayBGM("win");
		FinishCommon( true );
		// The clear-by-difficulty quest is not updated for EasyOnly dungeons.
		if(!ThisDungeon.EasyOnly){
			UserData.Instance.CheckQuestStates("ClearDiff", DungeonDifficulty.ToString());
		}
		UserData.Instance.CheckQuestStates("Clear", ThisDungeon.ID);
		ParseUserManager.SendAnalytics(UserData.ANALYTICS_CLEAR, new Dictionary<string, string>(){
			{ "Dungeon", ThisDungeon.ID },
			{ "Difficulty", DungeonDifficulty.ToString() },
		});

		UserData.Instance.ClearDungeon(ThisDungeon, BattleController.DungeonDifficulty);
		GainBattleResult(true);
		SetInteractive(true);
		BattleResultPanel.Instance.OpenResult(this);
	}
	/// <summary>
	/// Ends the run with bookkeeping and the escape screen, but with no rewards and no music
	/// change.
	/// </summary>
	private void FinishByEscape(){
		FinishCommon( false );
		SetInteractive(true);
		BattleResultPanel.Instance.OpenEscape(this);
	}
	/// <summary>
	/// The player quits through OpenRetire; rewards are still rolled, so a bonus past floor 1 can
	/// still give treasure.
	/// </summary>
	private void FinishByRetire(){
		AudioManager.PlayBGM("gameover");
		FinishCommon( false );
		GainBattleResult();
		UserData.Instance.SaveBasic();
		SetInteractive(true);
		BattleResultPanel.Instance.OpenRetire(this);
	}
	private void FinishByGameOver(){
		AudioManager.PlayBGM("gameover");
		FinishCommon( false );
		GainBattleResult();
		UserData.Instance.SaveBasic();
		SetInteractive(true);
		BattleResultPanel.Instance.OpenGameOver(this);
	}
	/// <summary>
	/// Final bookkeeping for every ending: stops the timers, computes the score, submits at most
	/// one ranking entry, updates play counts, and deletes the save. It also clears InBattle so the
	/// next launch starts fresh.
	/// </summary>
	private void FinishCommon(bool win){
		PickingCard = true;
		BattleFinished = true;
		UserData.Instance.CheckQuestStates("Challenge", "1");
		ParseUserManager.SendAnalytics(UserData.ANALYTICS_CHALLENGE, new Dictionary<string, string>(){
			{ "Dungeon", ThisDungeon.ID },
			{ "Difficulty", DungeonDifficulty.ToString() },
		});

		StopBattleWatch = true;
		BattleEndTime = GameData.RealTime;
		Score = GetLastScore(win);
		double playedTime = BasicData.PlayedTime;
		if(win)
		{
			UserData.Instance.CheckQuestStates("TotalSec", ((int)playedTime).ToString());
			UserData.Instance.CheckQuestStates("ThinkSec", ((int)BasicData.WaitTimeSum).ToString());
			UserData.Instance.CheckQuestStates("TotalTurn", ((int)BasicData.UsedEndingTurn).ToString());
		}

		// Compared with the all-time best before any ranking branch runs; it may be turned off
		// below.
		bool send_analytics = Score > UserData.Instance.BasicData.BestScore;
		
		// Only the first branch that matches submits; each branch records the new best and sets
		// the cached ranking to -1. Ranking-limited boards also require plays left under
		// RANKING_PLAY_NUM.
		if(Score > UserData.Instance.BasicData.WeeklyBestScore
		&& ThisDungeon.ScoreByRealtime
		&& UserData.Instance.BasicData.RankingPlayed < UserData.RANKING_PLAY_NUM)
		{
			UserData.Instance.BasicData.WeeklyBestScore = Score;
			GameData.Instance.WeeklyRanking = -1f;

			// The board key comes from the week of BattleStartTime, not of the end time, so a run
			// that crosses a week boundary counts for the week it started.
			string weekStr = ParseUserManager.GetDateString(UserData.GetWeekStartDate(this.BasicData.BattleStartTime));
			ParseUserManager.SendRankingScore(weekStr, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}else if(Score > UserData.Instance.BasicData.NewRankingBestScore
		&& ThisDungeon.Ranking
		&& UserData.Instance.BasicData.NewRankingPlayed < UserData.RANKING_PLAY_NUM){
			UserData.Instance.BasicData.NewRankingBestScore = Score;
			GameData.Instance.NewRanking = -1f;

			string weekStr = ParseUserManager.PREFIX_RANKING_REACH+"-"+ParseUserManager.GetDateString(UserData.GetWeekStartDate(this.BasicData.BattleStartTime));
			ParseUserManager.SendRankingScore(weekStr, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}else if(Score > UserData.Instance.BasicData.MasteryBestScore
		&& ThisDungeon.Mastery){
			UserData.Instance.BasicData.MasteryBestScore = Score;
			GameData.Instance.MasteryRanking = -1f;

			string weekStr = ParseUserManager.PREFIX_RANKING_MASTERY+ParseUserManager.GetDateString(UserData.GetWeekStartDate(this.BasicData.BattleStartTime));
			ParseUserManager.SendRankingScore(weekStr, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}else if(Score > UserData.Instance.BasicData.NotoriousBestScore
		&& ThisDungeon.Notorious && !UserData.Instance.BasicData.NotoriousCleared){
			UserData.Instance.BasicData.NotoriousBestScore = Score;
			GameData.Instance.NotoriousRanking = -1f;

			string weekStr = ParseUserManager.PREFIX_RANKING_NOTORIOUS+ParseUserManager.GetDateString(UserData.GetWeekStartDate(this.BasicData.BattleStartTime));
			ParseUserManager.SendRankingScore(weekStr, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}else if(!ThisDungeon.Challenge && !ThisDungeon.Mastery && !ThisDungeon.Notorious && Score > 0){
			string thisDungeonID = ParseUserManager.PREFIX_RANKING_REACH+"-"+ThisDungeon.ID;
			ParseUserManager.SendRankingScore(thisDungeonID, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}

		// Play counts are checked here before they are raised below, so the run that uses the last
		// allowed play can still submit.
		if(ThisDungeon.ScoreByRealtime && UserData.Instance.BasicData.RankingPlayed >= UserData.RANKING_PLAY_NUM){
			send_analytics = false;
		}
		if(ThisDungeon.Ranking && UserData.Instance.BasicData.NewRankingPlayed >= UserData.RANKING_PLAY_NUM){
			send_analytics = false;
		}
		if(ThisDungeon.Notorious && UserData.Instance.BasicData.NotoriousCleared){
			send_analytics = false;
		}

		if(send_analytics){
			UserData.Instance.BasicData.BestScore = Score;

			UserData.Instance.BasicData.SendAnalytics = true;
			GameData.Instance.BestRanking = -1f;
			ParseUserManager.SendRankingScore(ParseUserManager.PREFIX_RANKING_REACH, Score, ThisDungeon.ID, DungeonDifficulty, playedTime, PlayerBattler.CardList.TotalCardIDs());
		}

		// Counts are capped at RANKING_PLAY_NUM, and the dungeon is removed from the available
		// list once it is reached; Bonus dungeons are removed after a single run.
		if(ThisDungeon.ScoreByRealtime){
			UserData.Instance.BasicData.RankingPlayed++;
			if(UserData.Instance.BasicData.RankingPlayed >= UserData.RANKING_PLAY_NUM){
				UserData.Instance.BasicData.RankingPlayed = UserData.RANKING_PLAY_NUM;
				this.RemoveThisDungeon();
			}
		}else if(ThisDungeon.Ranking){
			UserData.Instance.BasicData.NewRankingPlayed++;
			if(UserData.Instance.BasicData.NewRankingPlayed >= UserData.RANKING_PLAY_NUM){
				UserData.Instance.BasicData.NewRankingPlayed = UserData.RANKING_PLAY_NUM;
				this.RemoveThisDungeon();
			}
		}else if(ThisDungeon.Bonus){
			this.RemoveThisDungeon();
		}


		// The save is deleted and the dirty flag cleared, so no later autosave, pause or quit
		// writes the finished run back.
		SaveHelper.Delete(BattleStoredBasic.StoredPlace());
		this.NeedAutoSave = false;
		UserData.Instance.BasicData.InBattle = false;
		UserData.Instance.SaveBasic();
	}

	/// <summary>
	/// Rolls and grants rewards. A win, or an active bonus past floor 1, makes the run eligible.
	/// Mastery pays by score, Notorious pays only until first cleared, and the rest use
	/// RandomRewards. All rewards are already in the user data before the result panel opens.
	/// </summary>
	private void GainBattleResult(bool win = false){
		GameData.Instance.CanActionOnBattleEnd = true;
		
		bool treasure_chancable = false;
		if(win) treasure_chancable = true;
		if(UserData.Instance.HasBonus && BasicData.CurrentFloor > 1){
			treasure_chancable = true;
		}
		if(treasure_chancable){
			if(this.ThisDungeon.Mastery){
				if(UserData.Instance.GetRewardForMaster(Score)){
				}
				this.BonusStacks = this.RandomMasteryRewards(this.Score);
			}else if(this.ThisDungeon.Notorious){
				if(!UserData.Instance.BasicData.NotoriousCleared){
					this.BonusStacks = this.RandomNotoriousRewards(win);
				}
			}else{
				this.BonusStacks = this.RandomRewards(win);
			}
		}
		// A bonus point is spent on every run except Mastery and Notorious, whether or not the run
		// was eligible.
		if(!this.ThisDungeon.Mastery && !this.ThisDungeon.Notorious){
			UserData.Instance.UseBonusPoint(1);
		}

		UserData.Instance.SaveTotalImmediately();
	}

	/// <summary>
	/// Sets the treasure count: 1 without a bonus, DUNGEON_TREASURE_BONUS on a bonus win, and on a
	/// bonus loss 1, 2, 3 or 4 for floors up to 5, over 5, over 10 and over 15. Captured cards are
	/// added first and random rolls fill up to the count. For example, a bonus loss on floor 8 with
	/// one captured card gives 1 captured and 1 random reward.
	/// </summary>
	private List<ListCardData> RandomRewards(bool win = false){
		var list = new List<ListCardData>();
		int treasure = DUNGEON_TREASURE_NORMAL;
		bool has_dig_item = UserData.Instance.HasBonus;
		if(UserData.Instance.HasBonus && win){
			treasure = DUNGEON_TREASURE_BONUS;
		}else if(UserData.Instance.HasBonus && !win){
			treasure = 1;
			if(BasicData.CurrentFloor > 15){
				treasure = 4;
			}else if(BasicData.CurrentFloor > 10){
				treasure = 3;
			}else if(BasicData.CurrentFloor > 5){
				treasure = 2;
			}
		}
		this.SetRewardCardsForCapture(list);
		// Starts at the current list size, so captured cards count toward the total; if they
		// already fill or exceed it, no random reward is added.
		for(int i=list.Count; i<treasure; i++){
			list.Add(this.RandomRewardCard());
		}
		return list;
	}

	/// <summary>
	/// A loss gives nothing. A win marks the dungeon cleared before granting, so each Notorious
	/// reward is paid once. Every positive reward amount is granted immediately and listed.
	/// </summary>
	private List<ListCardData> RandomNotoriousRewards(bool win = false){
		if(!win) return new List<ListCardData>();
		UserData.Instance.BasicData.NotoriousCleared = true;
		var list = new List<ListCardData>();
		if(ThisDungeon.NotoriousRewardGold > 0){
			var rew = new ListCardData(){
				RewardValue = ThisDungeon.NotoriousRewardGold,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			UserData.Instance.GainGold(rew.RewardValue);
			list.Add(rew);
		}
		if(ThisDungeon.NotoriousRewardGem > 0){
			var rew = new ListCardData(){
				RewardValue = ThisDungeon.NotoriousRewardGem,
				ThisReward = SelectionCard.REWARD_TYPE.GEM,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			UserData.Instance.GainGem(rew.RewardValue);
			list.Add(rew);
		}
		if(ThisDungeon.NotoriousRewardFame > 0){
			var rew = new ListCardData(){
				RewardValue = ThisDungeon.NotoriousRewardFame,
				ThisReward = SelectionCard.REWARD_TYPE.FAME,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			UserData.Instance.GainFame(rew.RewardValue);
			list.Add(rew);
		}
		if(ThisDungeon.NotoriousRewardCard > 0){
			for(int i=0; i<ThisDungeon.NotoriousRewardCard; i++){
				// Candidates are pool cards with SeriesNo -1 that are neither random drops nor
				// treasure-only. The index is below Count, and an empty pool gives null, which is
				// skipped.
				var cards = ThisDungeon.CardPoolList.Where( m=> m.SeriesNo == -1 && !m.DropByRandom && !m.ForTreasure ).ToList();
				int rn = UnityEngine.Random.Range(0, cards.Count);
				var card = cards.Skip(rn).FirstOrDefault();
				if(card == null){
					card = cards.FirstOrDefault();
				}
				if(card != null){
					var rew = new ListCardData(){
						ThisReward = SelectionCard.REWARD_TYPE.CARD,
						ThisCard = UserData.Instance.PublishGainedCard(card.ID, false)
					};
					rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
					list.Add(rew);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Scales by a percentage rate: 200 at a rate of 150 gives 300.
	/// </summary>
	private int RatedNotoriousReward(int value){
		return Mathf.RoundToInt((float)value * (float)ThisDungeon.NotoriousRewardRate/100f);
	}

	/// <summary>
	/// Publishes up to DUNGEON_TREASURE_BONUS stored unique drop cards as card rewards and marks
	/// each one new if AddNewCard reports it new.
	/// </summary>
	private void SetRewardCardsForCapture(List<ListCardData> list){
		if(this.BasicData.UniqueDropCards != null && this.BasicData.UniqueDropCards.Count > 0){
			foreach(var c in this.BasicData.UniqueDropCards.Take(DUNGEON_TREASURE_BONUS)){
				ListCardData rew;
				list.Add(rew = new ListCardData(){
					ThisReward = SelectionCard.REWARD_TYPE.CARD,
					ThisCard = UserData.Instance.PublishGainedCard(c, false)
				});
				rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			}
		}
	}

	/// <summary>
	/// Tiered by score, with base amounts scaled by MasteryRewardRatedValue. At 100000 or more: 120
	/// gold, 30 gems, 100 fame. At 60000 or more: 90, 10, 80. At 30000 or more: 60 gold and 60
	/// fame. At 10000 or more: 30 gold and 40 fame. Below that: 20 fame. Each tier builds new
	/// entries, so list items are separate objects.
	/// </summary>
	private List<ListCardData> RandomMasteryRewards(double SumScore){
		var list = new List<ListCardData>();
		ListCardData rew = new ListCardData(){
			RewardValue = 10,
			ThisReward = SelectionCard.REWARD_TYPE.GOLD,
			ThisType = SelectionCard.CARD_TYPE.REWARD
		};
		if(SumScore >= 100000){
			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};

			rew.RewardValue = MasteryRewardRatedValue(120);
			UserData.Instance.GainGold(rew.RewardValue);
			rew.ThisReward = SelectionCard.REWARD_TYPE.GOLD;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(30);
			UserData.Instance.GainGem( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.GEM;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(100);
			UserData.Instance.GainFame( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			list.Add(rew);
		}else if(SumScore >= 60000){
			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};

			rew.RewardValue = MasteryRewardRatedValue(90);
			UserData.Instance.GainGold(rew.RewardValue);
			rew.ThisReward = SelectionCard.REWARD_TYPE.GOLD;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(10);
			UserData.Instance.GainGem( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.GEM;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(80);
			UserData.Instance.GainFame( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			list.Add(rew);
		}else if(SumScore >= 30000){
			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};

			rew.RewardValue = MasteryRewardRatedValue(60);
			UserData.Instance.GainGold(rew.RewardValue);
			rew.ThisReward = SelectionCard.REWARD_TYPE.GOLD;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(60);
			UserData.Instance.GainFame( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			list.Add(rew);
		}else if(SumScore >= 10000){
			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};

			rew.RewardValue = MasteryRewardRatedValue(30);
			UserData.Instance.GainGold(rew.RewardValue);
			rew.ThisReward = SelectionCard.REWARD_TYPE.GOLD;
			list.Add(rew);

			rew = new ListCardData(){
				RewardValue = 10,
				ThisReward = SelectionCard.REWARD_TYPE.GOLD,
				ThisType = SelectionCard.CARD_TYPE.REWARD
			};
			rew.RewardValue = MasteryRewardRatedValue(40);
			UserData.Instance.GainFame( rew.RewardValue );
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			list.Add(rew);
		}else{
			rew.RewardValue = MasteryRewardRatedValue(20);
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			UserData.Instance.GainFame( rew.RewardValue );
			list.Add(rew);
		}
		return list;
	}

	/// <summary>
	/// From master league rank 2 up, the multiplier is 1 + 0.5 × (rank - 1), rounded. Rank 2 turns
	/// 30 into 45, and rank 3 turns 120 into 240; lower ranks keep the value.
	/// </summary>
	public static int MasteryRewardRatedValue(int value){
		float rate = 1f;
		if(UserData.Instance.BasicData.MasterLeagueRank >= 2){
			rate += 0.5f * (UserData.Instance.BasicData.MasterLeagueRank - 1);
			value = Mathf.RoundToInt((float)value * rate);
		}
		return value;
	}

	/// <summary>
	/// Bonus dungeons use their own tables, checked in the order Card, Fame, Gold.
	/// </summary>
	private ListCardData RandomRewardCard(){
		if(ThisDungeon.BonusCard){
			return RandomRewardCardForBonusCard();
		}
		if(ThisDungeon.BonusFame){
			return RandomRewardCardForBonusFame();
		}
		if(ThisDungeon.BonusGold){
			return RandomRewardCardForBonusGold();
		}
		// Difficulty 4 and up counts extra. For example, difficulty 5 gives 5 + 2 = 7, plus 1 for
		// a fast run = 8, times 3 = 24, plus an EliteBonus of 2 = 26.
		int group = DungeonDifficulty + ( DungeonDifficulty >= 4 ? DungeonDifficulty - 4 + 1 : 0 );
		if(BasicData.PlayedTime < SCORE_REWARD_IMPROVE){
			group += 1;
		}
		group *= 3;
		if(ThisDungeon.Ranking){
			group += 5;
		}

		group += BasicData.EliteBonus;

		// There are eleven bands, each as wide as a base value plus group. The bases add up to
		// 1000, so the bands fill exactly 0 to 1000 + 11 × group, and rarity 4 takes the last 1 +
		// group. With group 26 the cut points are 426, 632, 667, 733, 769, 875, 921, 1147, 1223,
		// 1259 and 1286.
		int rn = UnityEngine.Random.Range(0, 1000 + (group*11));
		ListCardData rew = new ListCardData(){
			RewardValue = 10,
			ThisReward = SelectionCard.REWARD_TYPE.GOLD,
			ThisType = SelectionCard.CARD_TYPE.REWARD
		};
		int prob = 400 + (group);
		if(rn < prob){ 
			UserData.Instance.GainGold(rew.RewardValue);
			return rew;
		}
		prob += 180 + (group);
		if(rn < prob){
			rew.RewardValue = 30;
			UserData.Instance.GainGold(rew.RewardValue);
			return rew;
		}
		prob += 9 + (group);
		if(rn < prob){
			rew.RewardValue = 100;
			UserData.Instance.GainGold(rew.RewardValue);
			return rew;
		}
		prob += 40 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.GEM;
			rew.RewardValue = 10;
			UserData.Instance.GainGem(rew.RewardValue);
			return rew;
		}
		prob += 10 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.GEM;
			rew.RewardValue = 50;
			UserData.Instance.GainGem(rew.RewardValue);
			return rew;
		}

		prob += 80 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			rew.RewardValue = 10;
			UserData.Instance.GainFame(rew.RewardValue);
			return rew;
		}
		prob += 20 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.FAME;
			rew.RewardValue = 50;
			UserData.Instance.GainFame(rew.RewardValue);
			return rew;
		}

		int rarity = 1;
		// The candidate card for each rarity band is drawn before its band is tested, and only
		// used if rn lands in it.
		var cards = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity ).ToList();
		int rn2 = UnityEngine.Random.Range(0, cards.Count);
		var c = cards.Skip(rn2).FirstOrDefault();
		prob += 200 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}

		rarity = 2;
		cards = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity ).ToList();
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 50 + (group);
		if(rn < prob){
			// In Season dungeons there is a 25% chance to swap the card for a random SeriesNo -1
			// card of the same rarity.
			if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
				c = cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
			}
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}

		rarity = 3;
		cards = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity ).ToList();
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 10 + (group);
		if(rn < prob){
			if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
				c = cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
			}
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}
		rarity = 4;
		cards = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity ).ToList();
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 1 + (group);
		if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
			c = cards.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
		}
		rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
		rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
		rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
		cards.Clear();
		cards = null;
		return rew;
	}

	/// <summary>
	/// Card-only table with the same group formula but no Ranking term. Bands are 400, 300 and 200
	/// plus group for rarities 1 to 3, and rarity 4 takes everything above them. With group 0 that
	/// is 40%, 30%, 20% and 10%.
	/// </summary>
	private ListCardData RandomRewardCardForBonusCard(){
		int group = DungeonDifficulty + ( DungeonDifficulty >= 4 ? DungeonDifficulty - 4 + 1 : 0 );
		if(BasicData.PlayedTime < SCORE_REWARD_IMPROVE){
			group += 1;
		}
		group *= 3;
		group += BasicData.EliteBonus;

		int rn = UnityEngine.Random.Range(0, 1000 + (group*11));
		ListCardData rew = new ListCardData(){
			RewardValue = 10,
			ThisReward = SelectionCard.REWARD_TYPE.GOLD,
			ThisType = SelectionCard.CARD_TYPE.REWARD
		};

		int rarity = 1;
		// Candidates come from every card master that is both a random drop and treasure-eligible;
		// the Season swap below draws from this dungeon's pool instead.
		var cards = Masters.GetByCond<CardMaster>(m=> m.Rarity == rarity && m.DropByRandom && m.ForTreasure);
		int rn2 = UnityEngine.Random.Range(0, cards.Count);
		var c = cards.Skip(rn2).FirstOrDefault();
		int prob = 400 + (group);
		if(rn < prob){
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}

		rarity = 2;
		cards = Masters.GetByCond<CardMaster>(m=> m.Rarity == rarity && m.DropByRandom && m.ForTreasure);
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 300 + (group);
		if(rn < prob){
			if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
				c = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
			}
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}

		rarity = 3;
		cards = Masters.GetByCond<CardMaster>(m=> m.Rarity == rarity && m.DropByRandom && m.ForTreasure);
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 200 + (group);
		if(rn < prob){
			if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
				c = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
			}
			rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
			rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
			rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
			cards.Clear();
			cards = null;
			return rew;
		}
		rarity = 4;
		cards = Masters.GetByCond<CardMaster>(m=> m.Rarity == rarity && m.DropByRandom && m.ForTreasure);
		rn2 = UnityEngine.Random.Range(0, cards.Count);
		c = cards.Skip(rn2).FirstOrDefault();
		prob += 100 + (group);
		if(ThisDungeon.Season && UnityEngine.Random.Range(0, 100) < 25 && ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).Count() > 0){
			c = ThisDungeon.CardPoolList.Where( m=> m.Rarity == rarity && m.SeriesNo == -1 ).OrderBy( m=> UnityEngine.Random.Range(0,100) ).FirstOrDefault();
		}
		rew.ThisReward = SelectionCard.REWARD_TYPE.CARD;
		rew.ThisCard = UserData.Instance.PublishGainedCard(c.ID, false);
		rew.ThisCard.ThisIsNew = UserData.Instance.AddNewCard(rew.ThisCard);
		cards.Clear();
		cards = null;
		return rew;
	}

	/// <summary>
	/// Gold-only table: under 600 + group gives 100, the next 300 + group gives 300, and the rest
	/// gives 1000. With group 0 that is 60%, 30% and 10%.
	/// </summary>
	private ListCardData RandomRewardCardForBonusGold(){
		int group = DungeonDifficulty + ( DungeonDifficulty >= 4 ? DungeonDifficulty - 4 + 1 : 0 );
		if(BasicData.PlayedTime < SCORE_REWARD_IMPROVE){
			group += 1;
		}
		group *= 3;
		group += BasicData.EliteBonus;

		int rn = UnityEngine.Random.Range(0, 1000 + (group*11));
		ListCardData rew = new ListCardData(){
			RewardValue = 100,
			ThisReward = SelectionCard.REWARD_TYPE.GOLD,
			ThisType = SelectionCard.CARD_TYPE.REWARD
		};

		int prob = 600 + (group);
		if(rn < prob){
			UserData.Instance.GainGold(rew.RewardValue);
			return rew;
		}
		prob += 300 + (group);
		if(rn < prob){
			rew.RewardValue = 300;
			UserData.Instance.GainGold(rew.RewardValue);
			return rew;
		}
		prob += 100 + (group);
		rew.RewardValue = 1000;
		UserData.Instance.GainGold(rew.RewardValue);
		return rew;
	}

	/// <summary>
	/// Fame-only table: under 670 + group gives 50, and the rest gives 200; with group 0 that is
	/// 67% and 33%.
	/// </summary>
	private ListCardData RandomRewardCardForBonusFame(){
		int group = DungeonDifficulty + ( DungeonDifficulty >= 4 ? DungeonDifficulty - 4 + 1 : 0 );
		if(BasicData.PlayedTime < SCORE_REWARD_IMPROVE){
			group += 1;
		}
		group *= 3;
		group += BasicData.EliteBonus;

		int rn = UnityEngine.Random.Range(0, 1000 + (group*11));
		ListCardData rew = new ListCardData(){
			RewardValue = 50,
			ThisReward = SelectionCard.REWARD_TYPE.FAME,
			ThisType = SelectionCard.CARD_TYPE.REWARD
		};

		int prob = 670 + (group);
		if(rn < prob){
			UserData.Instance.GainFame(rew.RewardValue);
			return rew;
		}
		prob += 330 + (group);
		rew.RewardValue = 200;
		UserData.Instance.GainFame(rew.RewardValue);
		return rew;
	}

	/// <summary>
	/// Flattens the result text to one line and adds the score with thousands separators before
	/// sharing.
	/// </summary>
	public void OpenShareResult(){
		string DisplayText = BattleResultPanel.Instance.LblBody.text.Replace("\n", " ");
		DisplayText += 
			" Score:" + this.Score.ToString("N0") +
			" ";
		WebHelper.ShareIntentCommon( DisplayText );
	}

	/// <summary>
	/// The rewards were already granted, so this only shows them, if any, before returning to the
	/// main menu.
	/// </summary>
	public void CloseResult(){
		UserData.Instance.CloseTutorial();
		if(BonusStacks != null && BonusStacks.Count > 0){
			RewardListManager.Instance.OpenRewards(BonusStacks, delegate(bool t) {
				UserData.Instance.CloseTutorial();
				this.FinishBattleGotoMain();
			});
		}else{
			this.FinishBattleGotoMain();
		}
	}

	/// <summary>
	/// Loads the menu scene additively, then destroys the battle root object.
	/// </summary>
	private void FinishBattleGotoMain(){
		LoadingPanel.Open(string.Empty);
		Application.LoadLevelAdditiveAsync("menu-init");
		Destroy(this.BattleParent);
	}

	/// <summary>
	/// Shows the current hand right away; a new battle sets DrawableNext so the first AutoDraw
	/// fills the hand up to POSS_HAND_MAX.
	/// </summary>
	private void SetFirstHands(bool BattleFirst = true){
		foreach(StoredCardData card in (this.PlayerBattler.CardList.HandCards)){
			BattleHandCardManager.Instance.AddCard(card);
		}
		BattleHandCardManager.Instance.OpenAllCardsImmediate();
		if(BattleFirst){
			this.BasicData.DrawableNext = BattlerData.POSS_HAND_MAX - this.PlayerBattler.CardList.HandCards.Count;
		}
	}

	public bool InBossBattle{ get{ return EnemyBattler.ThisEnemy.IsBoss; } }
	public bool InLastBattle{ get{ return EnemyBattler.ThisEnemy.IsLastBoss; } }

	/// <summary>
	/// True when either side is dead; DoPlaying checks it after every draw.
	/// </summary>
	public bool BattleEnd{ get{ return PlayerBattler.IsDeath || EnemyBattler.IsDeath; } }

	public enum BATTLE_END_TYPE{
		NONE = 0,
		CLEAR = 1,
		DEATH = 2
	}
	/// <summary>
	/// Never returns NONE: any state with the player alive reads as CLEAR, even mid-battle.
	/// </summary>
	public BATTLE_END_TYPE ThisEndType{ get {
			if(PlayerBattler.IsDeath) return BATTLE_END_TYPE.DEATH;
			return BATTLE_END_TYPE.CLEAR;
		}
	}

	/// <summary>
	/// Keeps the flag and the battle buttons in step; every input handler here checks Interactive
	/// first.
	/// </summary>
	public void SetInteractive( bool value ){
		this.Interactive = value;
		BattleButtonEnableManager.Instance.SetEnable(value);
	}

	/// <summary>
	/// Challenge, EasyOnly, Mastery and Notorious dungeons leave out the difficulty name, giving
	/// "&lt;name&gt; &lt;floor&gt;F" instead of "&lt;name&gt; &lt;difficulty&gt; &lt;floor&gt;F".
	/// </summary>
	public string FullDungeonName{ get {
			if(ThisDungeon.Challenge || ThisDungeon.EasyOnly || ThisDungeon.Mastery || ThisDungeon.Notorious){
				return ThisDungeon.DispName + " " + BasicData.CurrentFloor.ToString() + "F";
			}else{
				return ThisDungeon.DispName + " " + DifficultyName + " " + BasicData.CurrentFloor.ToString() + "F";
			}
		}
	}
	public string DungeonEasyName{ get {
			if(ThisDungeon.Challenge || ThisDungeon.EasyOnly || ThisDungeon.Mastery || ThisDungeon.Notorious){
				return ThisDungeon.DispName;
			}else{
				return ThisDungeon.DispName + " " + DifficultyName;
			}
		}
	}

	public string DifficultyName{ get {
			return DungeonMaster.DifficultyName(this.BasicData.Difficulty);
		}
	}

	/// <summary>
	/// Reads CurrentFloor as it is now, so callers update the floor first, as DoProgress does.
	/// </summary>
	public bool IsEliteFloor(){
		return this.BasicData.EliteFloorList.Contains(this.BasicData.CurrentFloor);
	}

	public void OpenMenu(){
		if(!Interactive) return ;
		///Tutorial
		UserData.Instance.CloseTutorial();
		MenuPanel.SetActive(true);
	}

	public void CloseMenu(){
		this.SetUILR();
	}
	public void SetUILR(){
		LRSet.SetUILR();
	}

	
	/// <summary>
	/// Builds the cards offered after a fight. The base rarity is 1, or 2 for elites and 3 for
	/// bosses. Luck shifts it, then a forced RecentRarity and the dungeon rarity rules override it.
	/// Up to four cards of that rarity come from the run's pool, plus one card from the higher
	/// rarity_up, plus the captured drop, padded or trimmed to PICK_CARD_COUNT.
	/// </summary>
	public List<StoredCardData> SelectedPickCard(){
		int rarity = 1;
		if(EnemyBattler.ThisEnemy.IsBoss){
			rarity = 3;
		}else if(EnemyBattler.IsElite){
			rarity = 2;
		}
		// Each full LUCKY_RARITY_UP_LINE of luck moves rarity one step and uses up that luck. A
		// value of 11 gives two steps up with 1 left.
		while(this.RecentLucky >= LUCKY_RARITY_UP_LINE && rarity < CardMaster.CARD_RARITY_MAX*2){
			rarity ++;
			this.RecentLucky = this.RecentLucky - (LUCKY_RARITY_UP_LINE);
		}
		while(this.RecentLucky <= -LUCKY_RARITY_UP_LINE && rarity > 1){
			rarity --;
			this.RecentLucky = this.RecentLucky + (LUCKY_RARITY_UP_LINE);
		}

		// The seed mixes the floor, the used turn count and the deck size, so every roll below,
		// including the shuffle order, follows from those values.
		System.Random r = NumberHelper.GetRandomSeedByUniqueDay(789132+BasicData.CurrentFloor+(int)BasicData.UsedEndingTurn+PlayerBattler.CardList.TotalCards().Count);
		// Leftover luck gives a 20% chance per point of one more step: +2 gives 40% up, and -3
		// gives 60% down. The result is then clamped to 1 to CARD_RARITY_MAX.
		if(this.RecentLucky > 0 && r.Next(0, 100) < 20 * this.RecentLucky) rarity ++;
		if(this.RecentLucky < 0 && r.Next(0, 100) < -20 * this.RecentLucky) rarity --;
		if(rarity < 1) rarity = 1;
		if(rarity > CardMaster.CARD_RARITY_MAX) rarity = CardMaster.CARD_RARITY_MAX;

		// The opening-pick rarity replaces the luck result and is used only once; the dungeon
		// rules below can still override it.
		if(this.RecentRarity > 0){
			rarity = RecentRarity;
			this.RecentRarity = -1;
		}

		// Applied in order, so later rules win: an Equal flag overrides any Below cap, and
		// Rarity4Equal overrides all.
		if(ThisDungeon.Rarity1Below) rarity = 1;
		if(ThisDungeon.Rarity2Below && rarity > 2) rarity = 2;
		if(ThisDungeon.Rarity3Below && rarity > 3) rarity = 3;
		if(ThisDungeon.Rarity1Equal) rarity = 1;
		if(ThisDungeon.Rarity2Equal) rarity = 2;
		if(ThisDungeon.Rarity3Equal) rarity = 3;
		if(ThisDungeon.Rarity4Equal) rarity = 4;

		int rarity_up = NumberHelper.Range(1, rarity+1, CardMaster.CARD_RARITY_MAX);

		var result = new List<StoredCardData>();
		var totalList = this.TotalPickList();
		var randPoolList = this.RandomPickList();
		randPoolList = randPoolList.OrderBy(c => r.Next()).ToList();
		var RandomPickListIds = new List<string>();
		randPoolList.ForEach( m => RandomPickListIds.Add( m.ID ) );

		// Rogue runs fill the main slots from the seeded random pool instead of the stored pick
		// pool.
		if(ThisDungeon.Rogue){
			totalList = randPoolList;
		}

		foreach(var c in totalList.Where(m=>m.Rarity == rarity).Take(4)){
			result.Add(StoredCardData.NewInstance(c.ID, false));
		}
		if(ThisDungeon.EasyOnly){
			randPoolList = totalList;
			RandomPickListIds.Clear();
			randPoolList.ForEach( m => RandomPickListIds.Add( m.ID ) );
		}
		foreach(var c in RandomPickListIds.Where(m=>CardMaster.GetByID(m).Rarity == rarity_up).OrderBy( m=> r.Next(0,100) ).Take(1)){
			result.Add(StoredCardData.NewInstance(c, false));
		}

		///	Get Captured card if AL.CAPTURE
		if(EnemyBattler.AilmentList.Is("Capture")){
			result.Add(StoredCardData.NewInstance(EnemyBattler.ThisEnemy.DropCard, false));
		}

		// Shortfalls are filled with random-pool cards of the main rarity placed at the front, so
		// trimming from the front later drops them first.
		if(result.Count < PICK_CARD_COUNT){
			foreach(var c in RandomPickListIds.Where(m=>CardMaster.GetByID(m).Rarity == rarity).OrderBy( m=> r.Next(0,100) ).Take(PICK_CARD_COUNT-result.Count)){
				result.Insert(0, StoredCardData.NewInstance(c, false));
			}
		}

		// Trims from the front, keeping the last five. With 4 main cards, 1 higher-rarity card and
		// 1 captured card, the first main card is dropped.
		if(result.Count > PICK_CARD_COUNT){
			result = result.Skip(result.Count - PICK_CARD_COUNT).ToList();
		}

		// On an awakening floor, one offered card may get an awakening.
		if(this.BasicData.AwakenFloorList.Contains(BasicData.CurrentFloor)){
			this.SetPickCardsAwaken(result);
		}

		return result;
	}

	/// <summary>
	/// Shuffles the non-harmful awakenings with a seed from the floor, turns and start time, and
	/// rolls a level from 1 to 4. One random offered card gets the first awakening only if its
	/// value at that level is positive; otherwise no card changes.
	/// </summary>
	private void SetPickCardsAwaken(List<StoredCardData> cards){
		System.Random r = NumberHelper.GetRandomSeedByUniqueDay(652389+BasicData.CurrentFloor+(int)BasicData.UsedEndingTurn+BasicData.BattleStartTime.Second, true, BasicData.BattleStartTime.ToString());
		var enables = Masters.GetByCond<CardAwakenMaster>( m=> !m.BadStatus);
		enables = enables.OrderBy( m=> r.Next() ).ToList();
		int level = r.Next(0, 4) + 1;
		var awaken = enables.First();
		if(awaken.GetValueByLevel(level) > 0){
			int rn = r.Next(0, cards.Count);
			var c = cards[rn];
			c.Awaken = true;
			c.AwakeID = enables.First().ID;
			c.AwakenLevel = level;
		}
	}

	/// <summary>
	/// Turns the stored pick pool IDs into masters, keeping the order from the latest shuffle.
	/// </summary>
	public List<CardMaster> TotalPickList(){
		var results = new List<CardMaster>();
		foreach(string id in BasicData.PickPoolList){
			results.Add(CardMaster.GetByID(id));
		}
		return results;
	}
	/// <summary>
	/// Asks the dungeon for its random pick pool, given an empty card list.
	/// </summary>
	public List<CardMaster> RandomPickList(){
		var results = new List<CardMaster>();
		foreach(string id in ThisDungeon.PickCardPoolRandom(new List<StoredCardData>())){
			results.Add(CardMaster.GetByID(id));
		}
		return results;
	}

	#region Log
	public void OpenLog(){
		if(!Interactive) return ;
		BattleLogPanel.Open();
	}
	public void OpenStatements(){
		if(!Interactive) return ;
		BattleStatementPanel.Open();
	}
	public void OpenDeck(){
		if(!Interactive) return ;
		BattleDeckPanel.Open();
	}
	/// <summary>
	/// The run ends only when the player confirms; cancelling leaves the menu open.
	/// </summary>
	public void OpenRetire(){
		if(!Interactive) return ;
		DialogPanel.OpenConfirm(LangManager.GetString("TEXT_ASK_RETIRE"), LangManager.GetString("WORD_OK"), LangManager.GetString("WORD_CANCEL"), delegate(bool t) {
			if(t){
				this.MenuPanel.SetActive(false);
				this.FinishByRetire();
			}
		});
	}
	public void OpenConfig(){
		if(!Interactive) return ;
		ConfigPanel.Open();
	}
	#endregion

	#region Logs
	/// <summary>
	/// Enemy rows use the name stored at the start of the turn, so a row keeps the name of the
	/// enemy that acted.
	/// </summary>
	public void AddLog(BattlerData battler, string body){
		ThisTurnLog.Add(new BattleLogs.BattleLogRow(){
			battler = battler,
			body = body,
			name = battler.IsEnemy ? Instance.ThisTurnEnemy : battler.DispName
		});
	}
	/// <summary>
	/// Rows with no battler act as headers or spacers; an empty body gives a blank line.
	/// </summary>
	public void AddLog( string body ){
		ThisTurnLog.Add(new BattleLogs.BattleLogRow{
			battler = null,
			body = body
		});
	}

	/// <summary>
	/// Per-turn average to two decimals, counting the current turn: 250 damage after 4 turns gives
	/// 250 × 100 / 5 = 5000, shown as "50.00".
	/// </summary>
	private string ValueForBattleAnalytics( double value ){
		return (Mathf.Round((float)(value * 100 / (BasicData.TotalTurn+1) )) / 100f).ToString("0.00");
	}
	/// <summary>
	/// Turns per shuffle to two decimals: 9 finished turns and 4 shuffles give 10 × 100 / 4 = 250,
	/// shown as "2.50".
	/// </summary>
	private string ShuffleFrequency(){
		return (Mathf.Round((float)((BasicData.TotalTurn+1) * 100f / BasicData.TotalShuffled )) / 100f).ToString("0.00");
	}

	/// <summary>
	/// Builds the log view. The stats block appears only once FinishCommon has set a non-zero
	/// score. After it come the current turn, then the two previous turns, each under its
	/// turn-number header.
	/// </summary>
	public List<RowDataBase> LogList(){
		var result = new List<RowDataBase>();
		if(Score != 0){
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>---- Battle Data ----</color>"
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Think Time: </color>\t" + BasicData.WaitTimeSum.ToString("0.00") + "Sec"
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Used Turn: </color>\t\t" + BasicData.UsedEndingTurn + "Turn"
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Deal Damage: </color>\t" + BasicData.TotalDamage 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Take Damage: </color>\t" + BasicData.TotalDealtDamage 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Guard: </color>\t\t" + BasicData.TotalGuard 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Shield: </color>\t\t" + BasicData.TotalShield 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Heal: </color>\t\t" + BasicData.TotalHeal 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Used PP: </color>\t\t" + BasicData.TotalUsedPP 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Healed PP: </color>\t" + BasicData.TotalHealPP 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Played Card: </color>\t" + BasicData.TotalPlayed 
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Total Shuffle Count: </color>" + BasicData.TotalShuffled
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Damage Per Turn(DPT): </color>\t\t" + ValueForBattleAnalytics(BasicData.TotalDamage)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Guard Per Turn(GPT): </color>\t\t" + ValueForBattleAnalytics(BasicData.TotalGuard)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Shield Per Turn(SPT): </color>\t\t" + ValueForBattleAnalytics(BasicData.TotalShield)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Heal Per Turn(HPT): </color>\t\t" + ValueForBattleAnalytics(BasicData.TotalHeal)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Played Card Per Turn(PCPT): </color>" + ValueForBattleAnalytics(BasicData.TotalPlayed)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Used PP Per Turn(UPPT): </color>\t" + ValueForBattleAnalytics(BasicData.TotalUsedPP)
			});
			result.Add(new BattleLogs.BattleLogRow(){
				body = "<color=#0FF>Shuffle Frequency(SF): </color>\t\t1/" + ShuffleFrequency() + "Turn"
			});
		}
		result.Add(new BattleLogs.BattleLogRow(){
			body = string.Format("<color=#FB0>---- {0} Turn ----</color>", BasicData.TotalTurn+1)
		});
		foreach(var row in this.ThisTurnLog){
			result.Add(row);
		}

		// Earlier-turn sections are added only if that many turns have passed, so an early battle
		// shows fewer sections.
		if(BasicData.TotalTurn > 0){
			result.Add(new BattleLogs.BattleLogRow(){
				body = string.Format("<color=#FB0>---- {0} Turn ----</color>", BasicData.TotalTurn)
			});
			foreach(var row in this.LastTurnLog){
				result.Add(row);
			}
		}

		if(BasicData.TotalTurn > 1){
			result.Add(new BattleLogs.BattleLogRow(){
				body = string.Format("<color=#FB0>---- {0} Turn ----</color>", BasicData.TotalTurn-1)
			});
			foreach(var row in this.OldTurnLog){
				result.Add(row);
			}
		}

		return result;
	}
	#endregion

	double GetLastScore(bool win){
		return GetLastScoreForTimeAttack(win);
	}

	/// <summary>
	/// Decreases as think time grows: 0 seconds gives 2.0, 150 gives 1.0 and 450 gives 0.5.
	/// </summary>
	public float GetWaitTimeScoreRate(){
		return 300 / (float)(150 + BasicData.WaitTimeSum);
	}
	/// <summary>
	/// Turns over 30 lower the rate: 60 turns gives 60 / 60 = 1.0, and 90 gives 60 / 90 ≈ 0.67.
	/// </summary>
	public float GetUsedTurnScoreRate(){
		float diff = NumberHelper.Range(0, (float)(BasicData.UsedEndingTurn-30), float.MaxValue);
		return 60 / (30 + diff);
	}

	/// <summary>
	/// Base is (difficulty + 1)² × 10000, times SCORE_RATE_BASE_SEC / PlayedTime. A loss is scaled
	/// by (floor - 1)² / 15², and EasyOnly divides by 3. For example, difficulty 2 won in 600
	/// seconds gives 90000 × 300 / 600 = 45000, and a loss on floor 11 scales that to 45000 × 100 /
	/// 225 = 20000.
	/// </summary>
	double GetLastScoreForTimeAttack(bool win){
		double result = Mathf.Pow(DungeonDifficulty+1,2) * 10000;
		double time = BasicData.PlayedTime;
		result = result * BattleController.SCORE_RATE_BASE_SEC / time;

		if(!win){
			result = result * Mathf.Pow(BasicData.CurrentFloor-1,2) / Mathf.Pow(DUNGEON_FLOOR_MAX,2);
		}
		if(ThisDungeon.EasyOnly){
			result /= 3;
		}
		return Mathf.Round((float)result);
	}

	/// <summary>
	/// The track name is the encounter type plus the dungeon BGM number; number 3 becomes 0 for
	/// last boss, boss and elite tracks, and elites use the boss track.
	/// </summary>
	public void PlayBGM(){
		int bgm = ThisDungeon.BGMNo;
		if(EnemyBattler.ThisEnemy.IsLastBoss){
			if(bgm == 3) bgm = 0;
			AudioManager.PlayBGM("lastboss" + bgm);
		}else if(EnemyBattler.ThisEnemy.IsBoss){
			if(bgm == 3) bgm = 0;
			AudioManager.PlayBGM("boss" + bgm);
		}else if(EnemyBattler.IsElite){
			if(bgm == 3) bgm = 0;
			AudioManager.PlayBGM("boss" + bgm);
		}else{
			AudioManager.PlayBGM("battle" + bgm);
		}
	}

	/// <summary>
	/// Ranking dungeons show the image of the run's dungeon state; all others use the dungeon's own
	/// image.
	/// </summary>
	private void SetDungeonBackground(){
		if(ThisDungeon.Ranking){
			StartCoroutine(TextureManager.SetImage(RIBackground, ThisDungeonState.DispImage, Color.white));
		}else{
			StartCoroutine(TextureManager.SetImage(RIBackground, ThisDungeon.DispImage, Color.white));
		}
	}

	/// <summary>
	/// Only marks the run as dirty; the write happens on the next autosave tick, on pause or on
	/// quit.
	/// </summary>
	public void SaveData(){
		this.NeedAutoSave = true;
	}

	/// <summary>
	/// Copies the live player piles and ailments, and the enemy's ailments and hand, into the
	/// stored records, then writes BasicData, but only when it is flagged dirty.
	/// </summary>
	private void DoSaveDelayed(){
		if(NeedAutoSave){
			this.NeedAutoSave = false;
			this.PlayerBattler.BasicData.PileCards = PlayerBattler.CardList.PileCards;
			this.PlayerBattler.BasicData.HandCards = PlayerBattler.CardList.HandCards;
			this.PlayerBattler.BasicData.DisCards = PlayerBattler.CardList.DisCards;
			this.PlayerBattler.BasicData.Passives = PlayerBattler.AilmentList.Passives;
			this.PlayerBattler.BasicData.TempAilments = PlayerBattler.AilmentList.TempAilments;
			this.BasicData.PlayerBattlerData = this.PlayerBattler.BasicData;
			this.EnemyBattler.BasicData.Passives = EnemyBattler.AilmentList.Passives;
			this.EnemyBattler.BasicData.TempAilments = EnemyBattler.AilmentList.TempAilments;
			this.EnemyBattler.BasicData.HandCards = EnemyBattler.CardList.HandCards;
			this.BasicData.EnemyBattlerData = this.EnemyBattler.BasicData;
			this.BasicData.SaveData(BattleStoredBasic.StoredPlace());
		}
	}

	/// <summary>
	/// A null result means no run is stored, and Init then starts a new one.
	/// </summary>
	public bool LoadData(){
		this.BasicData = StoredData.LoadData<BattleStoredBasic>(BattleStoredBasic.StoredPlace());
		if(BasicData == null){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears RecentSet and removes this dungeon from the available list; FinishCommon calls it
	/// when the play limit is reached or after a Bonus run.
	/// </summary>
	public void RemoveThisDungeon(){
		UserData.Instance.BasicData.RecentSet = false;
		UserData.Instance.BasicData.AvailableDungeons.Remove( this.ThisDungeon.ID );
	}

	/// <summary>
	/// Clears any queued card or turn end and hides the label.
	/// </summary>
	public void ResetNextAction(){
		Instance.PreparedCardTarget = null;
		Instance.PreparedTurnEnd = false;
		NextActionLabelManager.CloseLabel();
	}

	/// <summary>
	/// Forces any pending save on pause instead of waiting for the timer.
	/// </summary>
	void OnApplicationPause( bool paused ){
		if(paused){
			this.DoSaveDelayed();
		}
	}

	/// <summary>
	/// Same write on quit, so a flagged change is not lost.
	/// </summary>
	void OnApplicationQuit(){
		this.DoSaveDelayed();
	}
}
