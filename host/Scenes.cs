using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes Unity would load from scene files: each is built here with the objects and the inspector values
/// that the scripts read; every other unassigned object field gets a blank placeholder of its type.
/// </summary>
public static class Scenes {

	// Name of the inactive holder of an object's prefab templates (outside the scene: found by nothing, never run)
	public const string PREFABS = "(prefabs)";

	// "Class.Field" of a GameObject field: a prefab that the scripts instantiate, with these components
	// (and -Field: a field left unassigned in it); of a component field: more components on the placeholder;
	// "Class": components that come with that class
	static readonly Dictionary<string, string> Parts = new Dictionary<string, string> {
		{ "CardList.RowPrefab", "SelectionCard" }, { "CardList.BlankPrefab", "SelectionCard -LblCardText" }, { "CardList.PagePrefab", "CardPage" },
		{ "DeckList.RowPrefab", "DeckRow" }, { "DeckList.BlankRowPrefab", "DeckRow" },
		{ "DifficultyList.RowPrefab", "DifficultyRow" }, { "DifficultyList.AddDiffRow", "DifficultyRow" },
		{ "DifficultyList.DungeonRow", "DungeonRow" }, { "DifficultyList.BlankRow", "" },
		{ "DungeonList.RowPrefab", "DungeonRow" }, { "DungeonList.PrefabRowNotorious", "DungeonRow" }, { "DungeonList.BlankRow", "" },
		{ "BattleAilmentListManager.RowPrefab", "AilmentIcon" }, { "BattleAilmentListManager.OpenListPrefab", "AilmentIcon" },
		{ "BattleLogs.RowPrefab", "LogRow" }, { "RankingList.RowPrefab", "RankingRow" }, { "QuestListManager.RowPrefab", "QuestRow" },
		{ "GiftListManager.RowPrefab", "GiftRow" }, { "ChatList.RowPrefab", "ChatRow" }, { "LoginBonusList.RowPrefab", "LoginBonusRow" },
		{ "EffectList.RowPrefab", "" }, { "EffectList.BlankPrefab", "" },
		{ "CardListManager.RowPrefab", "SelectableCard" }, { "CardListManager.BlankCard", "" },
		{ "CardPageManager.PagePrefab", "CardListManager OneSelectGridManager" },
		{ "RewardListManager.GoldPrefab", "SelectionCard" }, { "RewardListManager.GemPrefab", "SelectionCard" },
		{ "RewardListManager.FamePrefab", "SelectionCard" }, { "RewardListManager.SoulPrefab", "SelectionCard" },
		{ "BattleEffectTarget.EffectText", "Text" }, { "BattleEffectTarget.EffectSerif", "Image Text" },
		{ "BattleEffectTarget.EffectDmg", "" }, { "BattleEffectTarget.EffectFDmg", "" }, { "BattleEffectTarget.EffectHeal", "" },
		{ "BattleEffectTarget.EffectGuard", "" }, { "BattleEffectTarget.EffectShield", "" },
		{ "BattleEffectTarget.EffectBad", "" }, { "BattleEffectTarget.EffectGood", "" },
		{ "EnemyFigurePanel.EnemyFigurePrefab", "EnemyFigure" },
		{ "EnemyFigure.ImageTarget", "Outline" },
		{ "SelectionCard", "SelectionCardOperater" }, { "SelectableCard", "SelectableCardOperater" }, { "AilmentIcon", "AilmentIconHover" },
	};

	// Fields the scripts set while running, where null means "none" to them
	static readonly string[] RunTime = { "CardsParent", "ListParent", "GridManager", "PreparedCardTarget", "TargetFigure" };

	static List<GameObject> roots;

	// The game's static fields as a new process has them (a test process boots many times); its caches start empty
	static Dictionary<FieldInfo, object> statics;

	// A fresh start: the game's statics, Application paths, then the init scene. Later scenes are built when the scripts load them.
	public static void Boot(string persistentPath) {
		statics = statics ?? typeof(MainMenu).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
		foreach (var field in statics) {
			field.Key.SetValue(null, field.Value);
			(field.Value as System.Collections.IDictionary)?.Clear();
			if (field.Value is System.Collections.IList list && !list.IsFixedSize) {
				list.Clear();
			}
		}
		Player.Reset();
		Application.dataPath = Path.Combine(RepoRoot(), "src", "Assets");
		Directory.CreateDirectory(persistentPath);
		Application.persistentDataPath = persistentPath;
		Player.SceneLoader = Load;
		Load("init", false);
	}

	// Above the program, the current folder or (for builds kept elsewhere) this source file
	static string RepoRoot([CallerFilePath] string source = "") {
		foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(source) }) {
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln")) || Directory.Exists(Path.Combine(dir.FullName, "src", "Assets"))) {
					return dir.FullName;
				}
			}
		}
		throw new DirectoryNotFoundException("no Game.sln above " + Directory.GetCurrentDirectory());
	}

	static void Load(string name, bool additive) {
		Debug.Log("[scene] " + name + (additive ? " (additive)" : ""));
		roots = new List<GameObject>();
		switch (name) {
		case "init": Init(); break;
		case "opening": Add<OpeningController>().gameObject.AddComponent<LevelLoader>().LevelName = "title"; break;
		case "title": Add<TitleController>(); break;
		case "transport": Add<TransportManager>(); break;
		case "menu-init": Town(); break;
		case "menu-dungeon": DungeonPrepare(); break;
		case "menu-cards": CardBox(); break;
		case "menu-town-gold": Add<BuyGemManager>(); break;
		case "menu-town-ranking": Ranking(); break;
		case "battle": Battle(); break;
		default: Debug.LogWarning("[scene] no scene " + name); return;
		}
		foreach (var root in roots) {
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) {
				Fill(c, 0);
			}
		}
		foreach (var root in roots) {
			root.SetActive(true);
		}
	}

	static void Init() {
		Add<ControllerInit>();
		var data = Add<GameData>();
		data.ThisMode = GameData.EXEC_MODE.GAMEPLAY;
		data.DebugMode = true;
		data.BinaryVersion = "2.0.0";
		data.TipsMemo = Resources.Load<TextAsset>("TipsMemo");
		data.AdmobController = Panel(data.gameObject, "AdmobController");
		data.AdmobController.AddComponent<AdMobManager>();
		Add<Masters>().MasterNames = new[] { "Card", "CardAwaken", "Enemy", "Dungeon", "DungeonState", "Statement", "Quest", "CardPack" };
		Add<LangManager>();
		Add<AudioManager>();
		Add<TextureManager>();
		Add<UserData>();
		Add<ParseUserManager>().gameObject.AddComponent<ServerStateManager>();
		Add<NotificationManager>();
		Add<LoadingPanel>();
		var dialog = Add<DialogPanel>();
		dialog.Window = Panel(dialog.gameObject, "Window");
		// the window's buttons make their click sounds; the back key presses Cancel
		Add<OKButtonSound>(dialog.Window, "BtnOK");
		var back = Add<BackButtonApplyHandler>(dialog.Window, "BtnCancel");
		back.gameObject.AddComponent<CancelButtonSound>();
		back.Target = dialog.gameObject;
		back.Action = "Cancel";
		dialog.BtnCancel = back.gameObject;
		Add<DescPanel>();
		Add<ConfigPanel>();
		// the reward list and its close-up of a new card open when there are rewards
		var rewards = Add<RewardListManager>();
		rewards.Target = Closed<CardList>(rewards.gameObject);
		rewards.Closing = rewards.Target.closing = Closed<ClosingCard>(rewards.gameObject);
	}

	// The town: the menu with its panels (closed ones open with Class.SetActive True)
	static void Town() {
		var menu = Add<MainMenu>();
		menu.Controller = true;
		var town = menu.gameObject;
		menu.NewDungeonpanel = Panel(town, "NewDungeonpanel");
		Add<MainHeaderManager>(town);
		foreach (LabelAlertTown.ALERT_TYPE type in Enum.GetValues(typeof(LabelAlertTown.ALERT_TYPE))) {
			Add<LabelAlertTown>(town, "Alert" + type).ThisType = type;
		}
		Add<OpenConfig>(town);
		var deck = Add<DeckBuildManager>(town);
		deck.Dialog = Panel(town, "DeckDialog");
		deck.DeckCardList = Cards(deck.Dialog, "DeckCardList", SelectionCard.CARD_TYPE.DECK_CARD);
		deck.PossCardList = Cards(deck.Dialog, "PossCardList", SelectionCard.CARD_TYPE.DECK_POOL);
		deck.DeckList = Closed<DeckList>(town);
		Closed<GiftListManager>(town);
		Closed<QuestListManager>(town);
		Closed<BarDrinkManager>(town);
		Closed<TownCraftManager>(town).ThisType = SelectionCard.CARD_TYPE.CRAFT;
		Closed<TownCraftManager>(town).ThisType = SelectionCard.CARD_TYPE.FAME_CRAFT;
		var shop = Closed<BuyPackManager>(town);
		shop.BlankCards = Enumerable.Range(0, 5).Select(i => (RectTransform)Child(shop.gameObject, "BlankCard" + i).transform).ToArray();
		foreach (var pack in Masters.GetAll<CardPackMaster>()) {
			Add<CardPackRow>(shop.gameObject, "Pack" + pack.SeriesNo).SeriesNo = pack.SeriesNo;
		}
		// the town's buttons to the card box (LevelLoader#0) and the dungeon gate (LevelLoader#1)
		foreach (var scene in new[] { "menu-cards", "menu-dungeon" }) {
			var loader = Add<LevelLoader>(town, scene);
			loader.LevelName = scene;
			loader.Additive = true;
		}
		Add<MainOtherManager>();
	}

	static void DungeonPrepare() {
		var prepare = Add<DungeonPrepareManager>();
		var root = prepare.gameObject;
		prepare.DungeonPanel = Child(root, "DungeonPanel");
		prepare.Dungeons = Add<DungeonList>(prepare.DungeonPanel);
		prepare.DiffPanel = Panel(root, "DiffPanel");
		prepare.Diffs = Add<DifficultyList>(prepare.DiffPanel);
		Add<DifficultyRankingRow>(prepare.DiffPanel, "RankingButton");
		prepare.DeckPanel = Panel(root, "DeckPanel");
		prepare.Decks = Add<DeckList>(prepare.DeckPanel);
		prepare.Decks.ListType = DeckRow.OBJECT_TYPE.FOR_ADVENTURE;
		prepare.ConfirmPanel = Panel(root, "ConfirmPanel");
		prepare.ConfirmDungeon = Add<DungeonList>(prepare.ConfirmPanel, "ConfirmDungeon");
		prepare.ConfirmDiff = Add<DifficultyList>(prepare.ConfirmPanel, "ConfirmDiff");
		prepare.ConfirmDiff.OneOnly = true;
		prepare.ConfirmCards = Cards(prepare.ConfirmPanel, "ConfirmCards", SelectionCard.CARD_TYPE.VIEW);
		prepare.RegulationPanel = Panel(root, "RegulationPanel");
		prepare.RegulationCardList = Cards(prepare.RegulationPanel, "RegulationCardList", SelectionCard.CARD_TYPE.RANKING_RESTRICT);
	}

	// The card box: the list fills itself once the scene has started
	static void CardBox() {
		var list = Cards(null, "CardList", SelectionCard.CARD_TYPE.POSS_CARD);
		list.SearchPanel = Panel(list.gameObject, "SearchPanel");
		Add<PossCardViewer>(list.gameObject);
		var start = list.gameObject.AddComponent<MsgThrower>();
		start.Target = list.gameObject;
		start.Action = "InitPagingData";
		start.wait = 0.1f;
		// the dictionary tab: opened with CardList#n.SetActive True, it fills itself
		var dict = Cards(Root("Dictionary"), "DictList", SelectionCard.CARD_TYPE.DICT);
		dict.gameObject.SetActive(false);
		start = dict.gameObject.AddComponent<MsgThrower>();
		start.Target = dict.gameObject;
		start.Action = "InitDictPagingData";
		start.wait = 0.1f;
	}

	static void Ranking() {
		var ranking = Add<RankingListManager>();
		ranking.BtnTabs = Enum.GetNames(typeof(RankingList.ListCategory)).Select(n => Add<Button>(ranking.gameObject, "Tab" + n)).ToArray();
	}

	// The battle: everything under one parent, which the controller destroys at the end; the controller wakes last
	static void Battle() {
		var root = Root("Battle");
		var player = Battler(root, "Player", false);
		var enemy = Battler(root, "Enemy", true);
		player.Opponent = enemy;
		enemy.Opponent = player;
		Add<BattleHandCardManager>(root);
		// the popups start closed, each with its list inside
		var pick = Add<BattlePickCardManager>(root);
		pick.DialogTarget = Panel(pick.gameObject, "Dialog");
		pick.ListManager = Cards(pick.DialogTarget, "PickCards", SelectionCard.CARD_TYPE.PICK_CARD);
		pick.EnemyImages = Enumerable.Range(0, 3).Select(i => Add<RawImage>(pick.DialogTarget, "EnemyImage" + i)).ToArray();
		var result = Add<BattleResultPanel>(root);
		result.Dialog = Panel(result.gameObject, "Dialog");
		var log = Add<BattleLogPanel>(root);
		log.Target = Panel(log.gameObject, "Panel");
		log.Logs = Add<BattleLogs>(log.Target, "Logs");
		var deck = Add<BattleDeckPanel>(root);
		deck.Target = Panel(deck.gameObject, "Panel");
		deck.Cards = Cards(deck.Target, "DeckCards", SelectionCard.CARD_TYPE.VIEW);
		var statements = Add<BattleStatementPanel>(root);
		statements.Target = Panel(statements.gameObject, "Panel");
		statements.PAilList = new List<BattleAilmentListManager> { Add<BattleAilmentListManager>(statements.Target, "PlayerAilments") };
		statements.EAilList = new List<BattleAilmentListManager> { Add<BattleAilmentListManager>(statements.Target, "EnemyAilments") };
		statements.PAilList[0].ViewAll = statements.EAilList[0].ViewAll = true;
		Add<BattleButtonEnableManager>(root);
		Add<EnemyFigurePanel>(root);
		var boss = Add<BossAppearPanelManager>(root);
		boss.DSTarget = Panel(boss.gameObject, "DSTarget");
		boss.BossTarget = Panel(boss.gameObject, "BossTarget");
		Add<BattlePickDeckManager>(root);
		Add<NextActionLabelManager>(root);
		Add<CheckEnemyAct>(root);
		Add<BattleTimer>(root, "PlayedTime");
		Add<BattleTimer>(root, "ThinkTime").ThisType = BattleTimer.TimerType.WAIT;
		var controller = Add<BattleController>(root);
		controller.BattleParent = root;
		controller.MenuPanel = Panel(root, "MenuPanel");
		controller.PlayerBattler = player;
		controller.EnemyBattler = enemy;
	}

	// A battler's object carries its card piles, ailments, effects and gauges (wired as siblings by Fill)
	static BattlerData Battler(GameObject parent, string name, bool isEnemy) {
		var battler = Add<BattlerData>(parent, name);
		battler.IsEnemy = isEnemy;
		var go = battler.gameObject;
		go.AddComponent<BattlerCardList>();
		go.AddComponent<BattlerAilmentList>();
		go.AddComponent<BattleEffectTarget>();
		go.AddComponent<BattleParamController>().Ailments = new[] { Add<BattleAilmentListManager>(go, "Ailments") };
		return battler;
	}

	static CardList Cards(GameObject parent, string name, SelectionCard.CARD_TYPE type) {
		var list = Add<CardList>(parent, name);
		list.ListType = type;
		return list;
	}

	// A new object carrying T: a scene root (built inactive, woken when the scene is complete) or a child
	static T Add<T>(GameObject parent = null, string name = null) where T : Component {
		name = name ?? typeof(T).Name;
		return (T)AddPart(parent == null ? Root(name) : Child(parent, name), typeof(T));
	}

	static GameObject Root(string name) {
		var go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	// A closed panel: opened by the scripts (or by Class.SetActive True)
	static GameObject Panel(GameObject parent, string name) {
		var go = Child(parent, name);
		go.SetActive(false);
		return go;
	}

	static T Closed<T>(GameObject parent) where T : Component {
		return (T)AddPart(Panel(parent, typeof(T).Name), typeof(T));
	}

	static Component AddPart(GameObject go, Type type) {
		var c = go.AddComponent(type);
		if (Parts.TryGetValue(type.Name, out var more)) {
			AddParts(go, more);
		}
		return c;
	}

	static void AddParts(GameObject go, string names) {
		foreach (var name in names.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(n => n[0] != '-')) {
			AddPart(go, typeof(MainMenu).Assembly.GetType(name) ?? typeof(Text).Assembly.GetType("UnityEngine.UI." + name));
		}
	}

	// Unity's part for unassigned inspector fields: strings are empty, arrays and lists are empty, and each object
	// field gets a blank placeholder (a sibling component of that game class if the object has one)
	static void Fill(Component c, int depth, string parts = "") {
		if (depth > 6) {
			return;
		}
		for (var t = c.GetType(); t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType) {
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) != null || (" " + parts + " ").Contains(" -" + f.Name + " ")) {
					continue;
				}
				var ft = f.FieldType;
				if (ft == typeof(string)) {
					f.SetValue(c, string.Empty);
				} else if (ft.IsArray) {
					f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				} else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(c, Activator.CreateInstance(ft));
				} else if ((ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && !typeof(MasterBase).IsAssignableFrom(ft) && !ft.IsAbstract && !RunTime.Contains(f.Name)) {
					f.SetValue(c, Placeholder(c, ft, f.Name, depth));
				}
			}
		}
	}

	static UnityEngine.Object Placeholder(Component owner, Type type, string field, int depth) {
		Parts.TryGetValue(owner.GetType().Name + "." + field, out var parts);
		if (type == typeof(GameObject) && parts == null) {
			return Child(owner.gameObject, field);
		}
		if (type != typeof(GameObject) && type.Assembly != typeof(MonoBehaviour).Assembly) {
			var sibling = owner.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
			if (sibling != null) {
				return sibling;
			}
		}
		GameObject go;
		if (type == typeof(GameObject)) {
			// a prefab template: kept under an inactive holder, so it is outside the scene
			GameObject holder = null;
			for (int i = 0; i < owner.transform.childCount; i++) {
				if (owner.transform.GetChild(i).name == PREFABS) {
					holder = owner.transform.GetChild(i).gameObject;
				}
			}
			go = Child(holder ?? Panel(owner.gameObject, PREFABS), field);
			AddParts(go, parts);
		} else {
			go = Child(owner.gameObject, field);
			AddPart(go, type);
			AddParts(go, parts ?? string.Empty);
		}
		foreach (var part in go.GetComponents<MonoBehaviour>()) {
			Fill(part, depth + 1, parts ?? string.Empty);
		}
		return type == typeof(GameObject) ? (UnityEngine.Object)go : go.GetComponents<Component>().First(type.IsInstanceOfType);
	}
}
