// Job 18, tester and developer tools: a tester build boots to its own title, whose scripted run
// plays a new run step by step on Next while each room visited has its frame times recorded; its
// test level deals the three test rooms; the cheat keys act only in cheat mode; a room tester in
// the scene sets a tower up to test one room. The test makes what the boot scenes, the panel and
// room prefabs and the lobby scene hold (the pathfinder's graph laid over the boss room); the game
// does the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using LoF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestScenes;
using Object = UnityEngine.Object;

public class Job18_TesterToolsTests : GameTest
{
	[Fact]
	public void ScriptedRunIsSteppedByNextFromTheTitleToTheEndingAndRecordsEachRoomsFrameTimes()
	{
		scr_Panel_TesterTitleScreen tester = StartTester(buildTypeEnum.Tester, BossRoom);
		UICamera.Click(tester.titleScreen.transform.Find("ButtonStartScripted").gameObject);
		EngineLoop.RunFor(2f);
		Assert.IsType<scr_TitleScreen>(scr_GameManager.Instance.currentGameState);
		Assert.True(tester.scriptedScreen.activeSelf && !tester.titleScreen.activeSelf);
		// The cards' intro clip ends with its event; the run then picks Aeon on its own and waits
		// there until Next is pressed.
		Object.FindObjectOfType<scr_Panel_3DCards_CharacterSelection>().SendMessage("EndIntro");
		EngineLoop.RunFor(10f);
		Assert.IsType<scr_CharacterSelection>(scr_GameManager.Instance.currentGameState);
		Next(tester);
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(CharacterEnum.Aeon, scr_GOList.Instance.currentCharacter);

		Next(tester);
		scr_Level level = Assert.IsType<scr_Level>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(1, level.levelIndex);
		Assert.Equal(buildTypeEnum.Tester, scr_GameManager.Instance.buildType);
		// In the shop it waits for the avatar; on Next it buys the altar's glyph key with half the
		// karma it gave.
		Next(tester);
		Assert.Equal(specialRoom.Shop, scr_GOList.Instance.GetCurrentRoomScript().myConfig.special);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		Next(tester);
		Assert.Equal(50, scr_Player.Instance.karma.karma);
		Assert.Equal(1, avatar.glyphKey);
		// Ten seconds of frames, all in the scripted run's own list, at the lowest quality.
		EngineLoop.RunFor(10f);
		List<float> frames = scr_Panel_TesterTitleScreen.listLvl1NoShadow;
		Assert.InRange(frames.Count, 595, 600);
		Assert.All(frames, time => Assert.Equal(EngineLoop.frameTime, time, 4));
		Assert.Equal("60", tester.frameCounterLabel.text);
		Assert.False(tester.frameCounter.activeSelf);
		Assert.Equal(0, QualitySettings.GetQualityLevel());

		// It leaves the shop and spends the key on the glyph card of the extra cards.
		Next(tester);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Next(tester);
		Assert.Equal(inGameState.UpgradeCard, level.currentLevelState);
		Assert.Equal(0, avatar.glyphKey);
		// The glyph card's talent tree: the mobility page, then its first skill free.
		Next(tester);
		scr_TalentTree tree = scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>();
		Next(tester);
		Assert.False(tree);
		Assert.True(scr_PowerInfoManager.instance.mobility.jump.IsActive);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);

		// The boss card, on one health and no longer invincible: the room's enemy kills the avatar.
		// The scene's pathfinder has its graph over the boss room.
		AstarPath pathfinder = Child(GameObject.Find("Main"), "Astar 1").AddComponent<AstarPath>();
		pathfinder.graphs[0].width = pathfinder.graphs[0].depth = 40;
		pathfinder.graphs[0].center = scr_GOList.Instance.rooms.Find(room => room.myConfig.HaveBoss).transform.position;
		Next(tester);
		Assert.True(avatar.GetDeath());
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("GameOver"));
		// Restarted, the room is entered again, the avatar invincible, and its recording starts
		// over; its enemies are killed.
		Next(tester);
		Assert.Equal("BossRoom", scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomTemplateIndex);
		Assert.True(scr_DevManager.Instance.cheatModeAvatar);
		Assert.InRange(frames.Count, 1, 300);
		Assert.NotEmpty(scr_GOList.Instance.nmes);
		Next(tester);
		Assert.Empty(scr_GOList.Instance.nmes);
		// The zones left are woken and the room ended; the avatar walks to the pillar.
		Next(tester);
		Assert.True(scr_GOList.Instance.GetCurrentRoomScript().endButtonActivated);
		Assert.All(Object.FindObjectsOfType<scr_AggroCylinder>(), zone => Assert.True(zone.IsAlreadyAggroed()));
		Next(tester);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("BossRuneFound"));
		// The rune's skill taken as on the last tower, back in the lobby its missions are completed
		// and the ending plays, to the result screen.
		Next(tester);
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		scr_Mission mission = scr_StatsManager.Instance.missions[0];
		Assert.Same(mission, scr_PanelManager.Instance.GetPanel("NextMissions").GetComponent<scr_Panel_NextMissions>().missionPanels[0].mission);
		Assert.False(mission.completed);
		Next(tester);
		Assert.True(mission.completed);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("PostGameOver"));
		// On Next, back to the tester build's title; the boss room's ten seconds of frames are kept.
		UICamera.Click(tester.nextButton);
		EngineLoop.RunFor(3f);
		Assert.IsType<scr_TesterState>(scr_GameManager.Instance.currentGameState);
		Assert.True(Object.FindObjectOfType<scr_Panel_TesterTitleScreen>().titleScreen.activeSelf);
		Assert.False(scr_Panel_TesterTitleScreen.scriptedSequenceActive);
		Assert.InRange(frames.Count, 595, 600);
		Assert.All(frames, time => Assert.Equal(EngineLoop.frameTime, time, 4));
	}

	// The test level: the three test rooms, the avatar invincible; the first one records into its
	// own list. At its table the glyph key cheat (G) and the capture's UI hiding (F1, the UI
	// cameras off once in a room) act only in cheat mode.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TestLevelDealsTheTestRoomsAndItsCheatKeysActOnlyInCheatMode(bool cheatMode)
	{
		scr_Panel_TesterTitleScreen tester = StartTester();
		UICamera.Click(tester.titleScreen.transform.Find("ButtonStartTestLevel3").gameObject);
		EngineLoop.RunFor(8f);
		scr_Level level = (scr_Level)scr_GameManager.Instance.currentGameState;
		Assert.Equal(new[] { 3, 4, 5 }, level.roomConfigList.ConvertAll(cfg => cfg.roomID));
		Assert.Equal(new[] { "3007_C", "3007_C", "6007_A" }, level.roomConfigList.ConvertAll(cfg => cfg.roomTemplateIndex));
		Assert.True(scr_DevManager.Instance.cheatModeAvatar);

		scr_DevManager.Instance.cheatMode = cheatMode;
		Input.SetKey(KeyCode.G, true);
		Input.SetKey(KeyCode.F1, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.G, false);
		Input.SetKey(KeyCode.F1, false);
		Assert.Equal(cheatMode ? 1 : 0, scr_GOList.Instance.GetCurrentAvatarScript().glyphKey);

		UICamera.Click(level.cardTable.FindCard(3).gameObject);
		EngineLoop.RunFor(3f);
		Assert.Equal(!cheatMode, scr_GOList.Instance.uiCamera2d.activeSelf);
		Assert.NotEmpty(scr_Panel_TesterTitleScreen.listLvl3NoShadow);
		Assert.Empty(scr_Panel_TesterTitleScreen.listLvl1NoShadow);
	}

	// The benchmark draws its graphs and hides the title until it is closed; the normal start
	// leaves the tester screens for the release title.
	[Fact]
	public void BenchmarkReturnsToTheTesterTitleAndTheNormalStartToTheReleaseTitle()
	{
		scr_Panel_TesterTitleScreen tester = StartTester();
		UICamera.Click(tester.titleScreen.transform.Find("ButtonStartTestLevel6").gameObject);
		EngineLoop.RunFor(1f);
		Assert.False(tester.titleScreen.activeSelf);
		Assert.NotNull(Drawing.lineTex);
		UICamera.Click(GameObject.Find("ButtonReturn"));
		EngineLoop.RunFor(1f);
		Assert.Null(scr_PanelManager.Instance.GetPanel("TesterBenchmark"));
		Assert.True(tester.titleScreen.activeSelf);

		UICamera.Click(tester.titleScreen.transform.Find("ButtonStartNormaly").gameObject);
		EngineLoop.RunFor(1f);
		Assert.IsType<scr_TitleScreen>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(new[] { "Panel_TitleScreen", "Panel_3DCards_CharacterSelection" }, scr_PanelManager.Instance.panels.ConvertAll(panel => panel.name));
	}

	// A room tester in the scene sets the towers up for its room: the level of its first digit,
	// every combat room its own, cheat mode on.
	[Fact]
	public void RoomTesterSetsTheTowerUpForItsRoom()
	{
		StartTester(buildTypeEnum.Release, () => Child(GameObject.Find("Main"), "RoomTester").AddComponent<scr_RoomTester>().Configure("3007_C", "B", 2));
		scr_GOList.Instance.SetAvatar(CharacterEnum.Aeon);
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Aeon);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(2f);
		scr_Level level = EnterTower();
		Assert.Equal(3, level.levelIndex);
		List<scr_RoomConfig> combat = level.roomConfigList.FindAll(cfg => cfg.roomType == roomTypeEnum.Combat);
		Assert.NotEmpty(combat);
		Assert.All(combat, cfg => Assert.Equal("3007_C/B", cfg.roomTemplateIndex + "/" + cfg.nmeConfig));
		Assert.True(scr_DevManager.Instance.cheatMode);
	}

	// The tester presses Next, and the run goes on until it shows Next again.
	static void Next(scr_Panel_TesterTitleScreen tester)
	{
		UICamera.Click(tester.nextButton);
		EngineLoop.Step();
		for (int i = 0; i < 3000 && !tester.nextButton.activeInHierarchy; i++)
			EngineLoop.Step();
	}

	// A tester build booted as the start program boots it, on the data an earlier session left (the
	// cards tutorial done).
	scr_Panel_TesterTitleScreen StartTester(buildTypeEnum build = buildTypeEnum.Tester, Action scene = null)
	{
		var data = new Dictionary<string, object> { { "DataVersion", scr_SaveManager.SAVED_DATA_VERSION }, { "CardsTutorialCompleted", 1 } };
		using (FileStream file = File.Create(Path.Combine(dataPath, "Save.LoF")))
			new BinaryFormatter().Serialize(file, data);
		BootScenes.Register();
		EngineLoop.sceneBuilders["Start"] = () =>
		{
			BootScenes.BuildStartScene(build);
			Prefabs();
			scene?.Invoke();
		};
		EngineLoop.sceneBuilders["Lobby"] = () =>
		{
			EndingLobby();
			Wire<scr_LobbyManager>(new GameObject("Lobby"));
		};
		SceneManager.Load(BootScenes.FirstScene, LoadSceneMode.Single);
		EngineLoop.RunFor(8f);
		return Object.FindObjectOfType<scr_Panel_TesterTitleScreen>();
	}

	// The tower's combat rooms: its boss room, with the rune's pillar, an aggro zone at the way in
	// whose enemy comes to hurt the avatar at a touch, and an empty one further on.
	static void BossRoom()
	{
		scr_DevManager.Instance.useSpecificRoom = true;
		scr_DevManager.Instance.roomForTest = "BossRoom";
		// The mission on the lobby's page asks for the second tower, which the run doesn't reach.
		FirstTowerMission();
		scr_StatsManager.Instance.missions[0].stats[0].subStatName = "2";
		GameObject room = RuneRoom("BossRoom");
		GameObject nme = Child(Zone(room, Vector3.zero), "Enemy");
		nme.transform.localPosition = new Vector3(0, 0, 6);
		nme.tag = "nme";
		nme.layer = Layer.EnemyGround;
		nme.AddComponent<CapsuleCollider>().isTrigger = true;
		nme.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		nme.AddComponent<Animator>();
		scr_NmeMain enemy = Wire<scr_NmeMain>(nme);
		enemy.healthParameters.healths = new List<float> { 30f, 30f, 30f };
		enemy.movingParameters.damageByCollider = true;
		enemy.movingParameters.speedByDifficulty.Add(new DifficultyToFloat { difficulty = Difficulty.NormalMode, value = 2f });
		enemy.generalParameters.meleeDamageDealedByDifficulty.Add(new DifficultyToInt { difficulty = Difficulty.NormalMode, value = 1 });
		// It walks up to the avatar.
		State_BurstCombatInArea chase = (State_BurstCombatInArea)Wire(nme, typeof(State_BurstCombatInArea));
		chase.burstMoveParameters.minRangeAroundAvatar = 0f;
		chase.burstMoveParameters.maxRangeAroundAvatar = 0.5f;
		enemy.behaviorList.Add(chase);
		Zone(room, new Vector3(0, 0, 20));
	}

	static GameObject Zone(GameObject room, Vector3 at)
	{
		GameObject zone = Child(room, "AggroZone");
		zone.transform.localPosition = at;
		CapsuleCollider area = zone.AddComponent<CapsuleCollider>();
		area.isTrigger = true;
		area.radius = 3f;
		zone.AddComponent<scr_AggroCylinder>();
		return zone;
	}

	// The project's prefabs that the runs reach: the shop room, its altar's page and the glyph key
	// it sells (drawn in from afar, held by the loot manager), the enemies' mana and the jump's
	// effects; the panels of the title, the character selection, the tower's end, the game over,
	// the result, the talent tree, the benchmark and the HUD; the card table with its carpet's
	// slots.
	static void Prefabs()
	{
		GameObject shop = Prefab("Shop");
		Resources.assets["Rooms/Shop"] = shop;
		scr_ShopAltar altar = Child(shop, "Altar").AddComponent<scr_ShopAltar>();
		altar.transform.localPosition = new Vector3(0, 0, 5);
		altar.priceType = resourceType.Karma;
		altar.itemEntry = new[] { (int)shopAltarItemType.GlyphKey, 1, 0, 50, 50 };
		Panel<scr_AltarShopButton>("Altar0");
		scr_Loot glyphKey = Prefab("LootGlyphKey").AddComponent<scr_Loot>();
		glyphKey.lootType = lootType.GlyphKey;
		glyphKey.vacuumRadius = 10f;
		Object.FindObjectOfType<scr_LootManager>().lootGlyphKey = glyphKey.gameObject;
		// The mana an enemy drops, the effects of the jump.
		Object.FindObjectOfType<scr_LootManager>().lootManaHighPerf = Prefab("LootMana");
		Wire<scr_Loot_Mana>(Object.FindObjectOfType<scr_LootManager>().lootManaHighPerf);
		scr_MobilityJump jump = Object.FindObjectOfType<scr_PowerInfoManager>().mobility.jump;
		jump.startFX = Prefab("JumpStartFX");
		jump.dynamicFX = Prefab("JumpFX");
		jump.landFX = Prefab("JumpLandFX");

		Panel<scr_Panel_TitleScreen>("TitleScreen").exitTween = Wire<TweenPosition>(Prefab("Tween"));
		scr_Panel_3DCards_CharacterSelection cards = Panel<scr_Panel_3DCards_CharacterSelection>("3DCards_CharacterSelection");
		cards.gameObject.AddComponent<Animator>();
		foreach (UIButton button in new[] { cards.buttonAeon, cards.buttonBigMo, cards.buttonMukai, cards.buttonRasimov })
		{
			button.tweenTarget = Child(button.gameObject, "Hover");
			button.gameObject.AddComponent<UIKeyNavigation>();
		}
		cards.buttonAeon.onClick.Add(new EventDelegate(cards, "ClickOnAeon"));
		scr_Panel_CharacterSelection selection = Panel<scr_Panel_CharacterSelection>("CharacterSelection");
		GameObject go = selection.gameObject;
		selection.tabs = new[] { Wire<scr_CharacterSelection_Tab>(Child(go, "TabUpgrades")), Wire<scr_CharacterSelection_Character>(Child(go, "TabCharacter")),
			Wire<scr_CharacterSelection_Skins>(Child(go, "TabSkins")), Wire<scr_CharacterSelection_Story>(Child(go, "TabStory")) };
		selection.tabButtons = Array.ConvertAll(selection.tabs, tab => Wire<UIButton>(Child(go, "Button" + tab.name)));
		selection.entrySlide.onFinished.Add(new EventDelegate(selection, "StopTween"));
		Panel<scr_Panel_Background>("Background");
		LevelEndPanels();
		AeonsFirstPillarLine();
		GameOverPanel();
		ResultScreenPanel();
		Resources.assets["Panels/Panel_TalentTree"] = TalentTreePanel();
		Resources.assets["Panels/TalentTree_3DKit"] = TalentTreeKit();
		scr_Panel_TesterBenchmark benchmark = Panel<scr_Panel_TesterBenchmark>("TesterBenchmark");
		Child(benchmark.gameObject, "ButtonReturn").AddComponent<UIButton>().onClick.Add(new EventDelegate(benchmark, "Return"));

		HudPanel();
		Panel<scr_LoadingScreen>("LoadingScreen");
		Panel<scr_PanelCard>("Card");
		Panel<scr_CardPowerButton>("PowerButton");
		GameObject kit = TowerKit();
		Resources.assets["Panels/Tower_3DKit"] = kit;
		scr_CardCarpet carpet = kit.GetComponent<scr_CardTable>().cardCarpet;
		carpet.cardPos = Array.ConvertAll(new int[4], i => Child(carpet.gameObject, "Slot").transform);
	}
}
