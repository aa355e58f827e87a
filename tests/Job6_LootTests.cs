// Job 6: loot, destructibles, traps and room end.
using System;
using System.Collections.Generic;
using System.Reflection;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

/// <summary>
/// xUnit tests on a GameTest base. Each test builds the Start scene with StartScene, drives frames
/// through EngineLoop, and checks loot, pooled effects, breakable urns, traps and the end of a
/// room.
/// </summary>
public class Job6_LootTests : GameTest
{
	[Fact]
	public void KilledEnemyDropsManaThatIsPickedUpAndTheEndedRoomLeadsBackToTheTable()
	{
		StartScene();
		EnterFirstRoom();
		scr_Room room = scr_GOList.Instance.GetCurrentRoomScript();
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		scr_CameraScript cam = scr_GOList.Instance.GetCameraScript();
		// The camera is expected at the avatar's position plus the default in-game offset that
		// StartScene sets to (-10, 14, -10).
		Assert.Equal(avatar.tr.position + cam.defaultInGameOffset, cam.transform.position);

		int mana = avatar.mana;
		// A 5-damage basic attack on the enemy whose health entries RoomPrefab sets to 3 each; the
		// test expects true, and the mana loot and camera shakes checked next come from this hit.
		Assert.True(room.GetComponentInChildren<scr_NmeMain>().ReceiveDamage(new HitData(false, 5, sourceType: "BasicAttack")));
		Assert.NotEmpty(room.GetComponentsInChildren<scr_Loot_Mana>());
		Assert.NotEmpty(cam.CamShakes);
		// 1.5 s lets the dropped mana reach the avatar: its mana must rise and no mana loot may be
		// left in the room.
		EngineLoop.RunFor(1.5f);
		Assert.True(avatar.mana > mana);
		Assert.Empty(room.GetComponentsInChildren<scr_Loot_Mana>());
		Assert.True(room.endButtonActivated);
		// The chest can only come from loot.chestPrefabs, whose one entry is the lootSmallChest
		// prefab.
		Assert.NotNull(room.GetComponentInChildren<scr_Loot_Chest>());

		// the urn breaks and leaves a trap that hurts
		int health = avatar.health;
		// The urn has 2 hp, so one 5-damage hit breaks it; its hidden trap is a trigger sphere of
		// radius 3 around the urn at (-1, 0, 2) in the room, doing 1 damage on every difficulty.
		Assert.True(room.GetComponentInChildren<scr_DestructibleObjects>().ReceiveDamage(new HitData(false, 5)));
		EngineLoop.RunFor(0.5f);
		Assert.True(avatar.health < health);

		// both exit keys held: the avatar teleports out, its clip's event ends the room
		Input.SetKey(KeyCode.E, true);
		// After half a second with E held, the avatar's Teleport animator flag is expected.
		EngineLoop.RunFor(0.5f);
		Assert.True(avatar.animator.GetBool("Teleport"));
		// The prefab's Animator is given no controller, so no clip event fires; the message is
		// sent directly to reach the same handler.
		avatar.SendMessage("ActiveTeleportationGroundFX");
		Input.SetKey(KeyCode.E, false);
		// Three seconds for the room to close: the level must be back at the card table, the room
		// inactive and the table active.
		EngineLoop.RunFor(3);
		Assert.Equal(inGameState.CardTable, scr_GameManager.Instance.currentGameState.currentLevelState);
		Assert.False(room.gameObject.activeSelf);
		Assert.True(scr_ResourceManager.Instance.currentLevel.cardTable.gameObject.activeInHierarchy);
	}

	// A mana challenge lets go of the loot manager when its room ends, also in a room that holds
	// the boss rune, whose end does not clear the loot manager's listeners.
	[Fact]
	public void ManaChallengeLetsGoOfTheLootManagerWhenItsRoomEnds()
	{
		StartScene();
		// A camera named UICamera2D is added under the GOList's parent, which is the Main object
		// of StartScene.
		Add<Camera>(scr_GOList.Instance.transform.parent.gameObject, "UICamera2D");
		// The dev manager forces the mana-generator challenge into the room; the IsType check
		// below depends on it.
		scr_DevManager.Instance.useChallenge = true;
		scr_DevManager.Instance.challenge = challengeTypeEnum.ManaGenerator;
		new GameObject("ChallengeData").AddComponent<scr_ChallengeData>();
		Panel<scr_SecretRoom_PopUp>("SecretRoom");
		// The enemy manager goes on the room prefab asset before EnterFirstRoom, so the room that
		// the first card creates carries it.
		Child((GameObject)Resources.assets["Rooms/Job6Room"], "NmeManager").AddComponent<scr_EnemyManager>();
		EnterFirstRoom();
		scr_Room room = scr_GOList.Instance.GetCurrentRoomScript();
		Assert.IsType<scr_ChallengeGenerateMana>(room.roomChallenge);
		// Set after entering but before the kill, so the room that ends holds the boss rune.
		room.myConfig.containBossRune = true;
		Assert.True(room.GetComponentInChildren<scr_NmeMain>().ReceiveDamage(new HitData(false, 5, sourceType: "BasicAttack")));
		EngineLoop.RunFor(1.5f);
		Assert.True(room.endButtonActivated);
		Assert.True(room.roomChallenge.ended);
		// GetInvocationList on a null delegate throws, so manaSpawned must still hold other
		// listeners here; only the challenge's own listener has to be gone.
		Assert.DoesNotContain(scr_LootManager.instance.manaSpawned.GetInvocationList(), listener => listener.Target == room.roomChallenge);
	}

	[Theory]
	[InlineData(lootType.Key)]
	[InlineData(lootType.CardPowerBypass)]
	[InlineData(lootType.ExtraCardMystery)]
	[InlineData(lootType.Relic)]
	public void PickedUpLootGivesItsKind(lootType type)
	{
		StartScene();
		EnterFirstRoom();
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		// The relic at index 1 of the avatar's relics; its tier is counted in the sum below.
		scr_Relic relic = avatar.relics.GetAllPower()[1];
		// One sum over keys, bypass charges, extra cards and the relic's tier, so a rise in any of
		// them shows, whatever the loot kind.
		Func<int> owned = () => avatar.keys + scr_CardPowerManager.instance.bypassRoomCharge
			+ scr_ResourceManager.Instance.currentLevel.cardTable.extraCards.Count + relic.tier;
		int before = owned();
		// Only a relic gets an id, built with GetUniqueId(2), and the sum is expected to rise by 2
		// for it; every other kind is expected to add 1.
		scr_LootManager.instance.SpawnLoot(type, avatar.tr.position, type == lootType.Relic ? relic.GetUniqueId(2) : 0);
		EngineLoop.RunFor(2);
		Assert.Equal(type == lootType.Relic ? before + 2 : before + 1, owned());
	}

	[Fact]
	public void HealthStopsAtTheRoomCapAndTheFrameCapIsResetEvenWhileTIsHeld()
	{
		StartScene();
		// Twenty frames boot the scene without entering a room.
		EngineLoop.Run(20);
		scr_LootManager loot = scr_LootManager.instance;
		loot.InitRoom(new GameObject("Room").AddComponent<scr_Room>());
		// Far from the avatar, so no loot is picked up and every spawned object can still be
		// counted.
		Vector3 far = new Vector3(50, 0, 50);
		for (int i = 0; i < 3; i++) loot.SpawnLoot(lootType.Health, far);
		// A fourth health loot with extra arguments; the room cap set in StartScene is 2 on every
		// difficulty.
		loot.SpawnLoot(lootType.Health, far, 0, 2, true, true);
		Input.SetKey(KeyCode.T, true);
		// Seven mana loots spawned in one frame while T is held.
		for (int i = 0; i < 7; i++) loot.SpawnLoot(lootType.Mana, far);
		EngineLoop.Run(10);
		// With 10 loot objects, 7 of them mana, 3 of the 4 health requests produced an object.
		Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<scr_Loot>().Length);
		Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<scr_Loot_Mana>().Length);
	}

	[Fact]
	public void PooledEffectsGoBackToTheirOwnQueueAfterThePoolsAreEmptied()
	{
		StartScene();
		EngineLoop.Run(20);
		scr_Pooler pooler = scr_Pooler.instance;
		GameObject a = Prefab("FxA"), b = Prefab("FxB"), c = Prefab("FxC");
		pooler.InstantiateFXFromPool(a, Vector3.zero, Quaternion.identity);
		// The fifth argument is 0.5 for this effect; 1.5 s later it must be inactive even though
		// ResetPools ran in between.
		GameObject playing = pooler.InstantiateFXFromPool(b, Vector3.zero, Quaternion.identity, null, 0.5f);
		pooler.ResetPools();
		pooler.InstantiateFXFromPool(c, Vector3.zero, Quaternion.identity, null, 0f);
		EngineLoop.RunFor(1.5f);
		Assert.False(playing.activeSelf);
		// The next FxC request must return an FxC object, so the recycled FxB did not land in
		// FxC's queue.
		Assert.StartsWith("FxC", pooler.InstantiateFXFromPool(c, Vector3.zero, Quaternion.identity, null, 0f).name);
	}

	[Fact]
	public void ObstacleTakesHitsUntilItBreaksThenFreesItsGraphNodesAndDrops()
	{
		StartScene();
		EngineLoop.Run(20);
		// The obstacle-loot passive is made active and its drop chance set to 1, so breaking the
		// urn always drops loot.
		scr_PowerInfoManager.instance.passive.obstacleLoot.currentStatus = aptitudeStateEnum.Active;
		scr_PowerInfoManager.instance.passive.obstacleLoot.dropChance = 1;
		// One table row whose first value is the Mana loot type; with it the broken urn is
		// expected to leave two mana loots.
		scr_ResourceManager.Instance.obstacleLoot = new[] { new[] { (int)lootType.Mana, 2, 2, 1 } };
		GameObject urn = UnityEngine.Object.Instantiate(Urn(Prefab("Urn")), new Vector3(0, 0, 8), Quaternion.identity);
		// A graph centred on the urn, 8 by 8, whose mask is only the Obstacle layer that Urn gives
		// it, so the urn's node starts unwalkable.
		AstarPath astar = new GameObject("Astar 1").AddComponent<AstarPath>();
		astar.graphs[0].center = urn.transform.position;
		astar.graphs[0].width = astar.graphs[0].depth = 8;
		astar.graphs[0].mask = 1 << Layer.Obstacle;
		// One frame passes before the node is read.
		EngineLoop.Step();
		Func<bool> free = () => astar.GetNearest(urn.transform.position, null).node.Walkable;
		Assert.False(free());
		scr_DestructibleObjects breakable = urn.GetComponent<scr_DestructibleObjects>();
		// With 2 hp, the first 1-damage hit leaves the urn standing and the second breaks it; the
		// third gets false because it is already broken.
		Assert.False(breakable.ReceiveDamage(new HitData(false, 1)));
		Assert.True(breakable.ReceiveDamage(new HitData(false, 1)));
		Assert.False(breakable.ReceiveDamage(new HitData(false, 1)));
		EngineLoop.RunFor(2);
		// Two seconds later, the node under the urn must be walkable again, within the aStarBounds
		// of 2 that Urn sets.
		Assert.True(free());
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<scr_Loot_Mana>().Length);
	}

	// A new run as the character selection starts it, then the first card of the table.
	static void EnterFirstRoom()
	{
		// The steps of a new run: power status, new game, the avatar's start, then the next tower.
		EngineLoop.Run(20);
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Aeon);
		scr_GameManager.Instance.PrepareNewGame();
		scr_GOList.Instance.GetCurrentAvatarScript().StartGame();
		scr_Lobby.GoToNextTower();
		EngineLoop.Run(30);
		// The mouse button is held for exactly one frame, so the press and the release land in
		// separate frames.
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFor(6);
		// Card 0 of the table leads to Job6Room, because the dev manager forces that room.
		UICamera.Click(scr_ResourceManager.Instance.currentLevel.cardTable.FindCard(0).gameObject);
		EngineLoop.RunFor(5);
	}

	// ---- what the Start scene and the prefabs hold for this job

	static void StartScene()
	{
		// a new start of the game: the statics a quit leaves behind are as at launch
		scr_GameManager.gameQuitting = false;
		typeof(scr_CardPowerManager).GetField("_ApplicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		// Main stays inactive while it is filled, so its components wake only at SetActive(true),
		// after every field below is set.
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		main.AddComponent<scr_main>();
		var dev = Add<scr_DevManager>(main, "DevManager");
		// The forced room name must match the Resources key that RoomPrefab registers,
		// Rooms/Job6Room.
		dev.useSpecificRoom = true;
		dev.forcePcInterface = true;
		dev.roomForTest = "Job6Room";
		Add<scr_SaveManager>(main, "SaveManager");
		Add<scr_PerformanceManager>(main, "PerformanceManager");
		Add<scr_StatsManager>(main, "StatsManager");
		Add<scr_GameManager>(main, "GameManager").buildType = buildTypeEnum.Release;
		Add<scr_GOList>(main, "GOList");
		Add<scr_Analytic>(main, "Analytic");
		Add<scr_MiscellaneousManager>(main, "MiscellaneousManager").healthBarPrefabs = new[] { Prefab<scr_HealthBar_V2>("HealthBar") };
		// One global score multiplier of 1 for each of six levels.
		Add<scr_ScoreManager>(main, "ScoreManager").globalMultiplicatorPerLevel.AddRange(new[] { 1f, 1f, 1f, 1f, 1f, 1f });
		var powers = Add<scr_PowerInfoManager>(main, "PowerInfoManager");
		powers.manaPriceByTier = powers.healthPriceByTier = new[] { new Vector2(10, 20) };
		// Each power field of the four managers gets its field name as internalName, plus one
		// material and one prefab in every array field of those kinds.
		foreach (object manager in new object[] { powers.passive, powers.attack, powers.mobility, powers.relics })
			foreach (FieldInfo f in manager.GetType().GetFields())
				if (typeof(scr_Power).IsAssignableFrom(f.FieldType))
				{
					scr_Power power = (scr_Power)f.GetValue(manager);
					power.internalName = f.Name;
					// one look per hero: materials and effects
					foreach (FieldInfo a in power.GetType().GetFields())
						if (a.FieldType == typeof(Material[])) a.SetValue(power, new[] { new Material((Shader)null) });
						else if (a.FieldType == typeof(GameObject[])) a.SetValue(power, new[] { Prefab(a.Name) });
				}
		Add<scr_ResourceManager>(main, "ResourceManager");
		Add<LoF_AudioManager>(main, "AudioManager");
		Add<scr_Pooler>(main, "Pooler");
		var loot = Add<scr_LootManager>(main, "LootManager");
		// A room cap of 2 health loots on every difficulty, the cap that the health test counts
		// against.
		loot.maxHealthInRoom = new DifficultyInt { noobMode = 2, normalMode = 2, hardcoreMode = 2 };
		loot.lootManaLowPerf = loot.lootManaHighPerf = Loot<scr_Loot_Mana>(lootType.Mana);
		loot.lootHealth = Loot<scr_Loot>(lootType.Health);
		loot.lootKey = Loot<scr_Loot>(lootType.Key);
		loot.lootPower = Loot<scr_Loot>(lootType.Power);
		loot.lootKarma = Loot<scr_Loot>(lootType.Karma);
		loot.lootBigKarma = Loot<scr_Loot>(lootType.BigKarma);
		loot.lootCardPower = Loot<scr_Loot_CardPower>(lootType.CardPowerRandom);
		loot.lootExtraCard = Loot<scr_Loot_ExtraCard>(lootType.ExtraCardMystery);
		loot.lootRelic = Loot<scr_Loot_Relic>(lootType.Relic);
		loot.chestPrefabs = new List<GameObject> { Loot<scr_Loot_Chest>(lootType.Chest, "lootSmallChest") };
		Add<scr_PermanentBuffManager>(main, "PermanentBuffManager");
		Add<scr_OtherCardManager>(main, "OtherCardManager");
		Add<scr_GoldCardManager>(main, "GoldCardManager");
		Add<scr_TrapCardManager>(main, "TrapCardManager");
		var indicators = Wire(Add<scr_OffScreen_Indicator_Manager>(main, "OffScreenIndicatorManager"));
		indicators.indicatorPrefab = Prefab<scr_OffScreen_Indicator>("Indicator");
		// One indicator sub-manager for each value of IndicatorsTypeEnum.
		foreach (IndicatorsTypeEnum type in Enum.GetValues(typeof(IndicatorsTypeEnum)))
			indicators.itemToDisplay.Add(new scr_OffScreen_Indicator_SubManager { type = type });
		var player = Add<scr_Player>(main, "Player");
		player.rewardManagerPrefab = Prefab("RewardManager");
		player.rewardManagerPrefab.AddComponent<scr_LevelUnlockManager>();
		player.aeonPrefab = Avatar<scr_Avatar_Aeon>("Aeon", CharacterEnum.Aeon);
		player.bigMoPrefab = Avatar<scr_Avatar_BigMo>("BigMo", CharacterEnum.BigMo);
		player.mukaiPrefab = Avatar<scr_Avatar_Mukai>("Mukai", CharacterEnum.Mukai);
		player.rasimovPrefab = Avatar<scr_Avatar_Rasimov>("Rasimov", CharacterEnum.Rasimov);
		Add<ControlsPrefManager>(main, "ControlsPrefManager");
		Wire(Add<scr_UserInput>(main, "UserInput"));
		Wire(Add<ControllerScript>(main, "LeftController"));
		Wire(Add<ControllerScript>(main, "RightController"));
		var panels = Wire(Add<scr_PanelManager>(main, "PanelManager"));
		panels.sidebars.gameObject.AddComponent<UIPanel>();
		panels.container3d.transform.localScale = Vector3.one * 0.002f;
		panels.blackScreenFadeInRate = panels.blackScreenFadeOutRate = panels.superBlackScreenFadeInRate = panels.superBlackScreenFadeOutRate = 4;
		Child(main, "UICamera3D").AddComponent<Camera>();
		GameObject cam = Child(main, "GameCamera");
		cam.AddComponent<Camera>();
		scr_CameraScript camScript = Wire(cam.AddComponent<scr_CameraScript>());
		camScript.cinematicBlack.gameObject.SetActive(false);
		// The offset is the one the first test checks against the avatar's position.
		camScript.defaultInGameOffset = new Vector3(-10, 14, -10);
		camScript.defaultInGameAngle = new Vector3(45, 45, 0);
		Add<UIPanel>(main, "Vigneting").gameObject.AddComponent<scr_Vigneting>();
		// Eight brightness entries of 0.
		Add<scr_RenderSettings>(main, "RenderSettings").brightnessPerLevel.AddRange(new float[8]);
		// All the managers wake here in one go; the Resources prefabs below are registered before
		// any frame runs.
		main.SetActive(true);
		RoomPrefab();
		Panel<UIPanel>("Loading");
		Panel<UIPanel>("TitleScreen");
		Panel<scr_LoadingScreen>("LoadingScreen");
		Panel<scr_PanelCard>("Card");
		Panel<scr_CardPowerButton>("PowerButton");
		Panel<scr_TalentTree>("TalentTree", 1);
		HudPanel();
		GameObject tower = Prefab("Tower_3DKit");
		Resources.assets["Panels/Tower_3DKit"] = tower;
		scr_CardTable table = Wire(tower.AddComponent<scr_CardTable>());
		table.emptyCard = Prefab("Card");
		// Five power-button slots on the tower's card table.
		for (int i = 0; i < 5; i++) table.powerButtonEmplacement.Add(Child(tower, "PowerSlot" + i));
		scr_Card card = Wire(table.emptyCard.AddComponent<scr_Card>());
		card.glyphLockPrefab = Prefab<scr_GlyphCard>("GlyphLock");
		// Eight icon positions for the card.
		card.cardIcons_Params.iconsPosition = new Vector3[8];
		card.card.AddComponent<Animator>();
		card.cardAnimator = card.card.AddComponent<scr_CardAnimator>();
		foreach (GameObject face in new[] { card.recto, card.verso, card.translucentRecto })
			face.AddComponent<Renderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
	}

	/// <summary>
	/// A loot prefab whose default name is "loot" followed by the loot type, for example lootMana.
	/// </summary>
	static GameObject Loot<T>(lootType type, string name = null) where T : scr_Loot
	{
		GameObject go = Prefab(name ?? "loot" + type);
		go.AddComponent<T>().lootType = type;
		return go;
	}

	// The combat room the first card leads to: an enemy and a breakable urn near the spawn point.
	static void RoomPrefab()
	{
		GameObject room = Prefab("Job6Room");
		Resources.assets["Rooms/Job6Room"] = room;
		room.AddComponent<scr_Room>();
		Child(room, "SpawnPoint").AddComponent<wrp_SpawnPoint>();
		GameObject nme = Child(room, "Nme");
		// Tagged nme, with a rigidbody and a capsule collider, one unit off the room's origin.
		nme.tag = "nme";
		nme.transform.localPosition = new Vector3(1, 0, 1);
		nme.AddComponent<Rigidbody>();
		nme.AddComponent<CapsuleCollider>();
		scr_NmeMain nmeMain = Wire(nme.AddComponent<scr_NmeMain>());
		// Three health entries of 3, so the 5-damage hit in the tests exceeds any one of them.
		nmeMain.healthParameters.healths.AddRange(new[] { 3f, 3f, 3f });
		nmeMain.behaviorList.Add(Wire(nme.AddComponent<scr_BehaviorState>()));
		Urn(Child(room, "Urn")).transform.localPosition = new Vector3(-1, 0, 2);
	}

	// A breakable urn that leaves a trap (and frees its place on the enemies' graph).
	static GameObject Urn(GameObject urn)
	{
		// Tagged destructible and put on the Obstacle layer, the layer that the A* graph mask in
		// the obstacle test reads.
		urn.tag = "destructible";
		urn.layer = Layer.Obstacle;
		urn.AddComponent<BoxCollider>();
		urn.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		scr_DestructibleObjects breakable = Wire(urn.AddComponent<scr_DestructibleObjects>());
		breakable.hp = 2;
		// A full destruction after 2 hp, freeing a 2-unit box on the enemies' graph.
		breakable.fullDestruction = true;
		breakable.aStarBounds = Vector3.one * 2;
		breakable.damageParameters.continuousDamages = true;
		breakable.damageParameters.hiddenTrap.AddComponent<scr_Trap>();
		// A trigger sphere of radius 3, so the avatar standing near the urn is inside the trap.
		breakable.damageParameters.hiddenTrap.AddComponent<SphereCollider>().radius = 3;
		breakable.damageParameters.hiddenTrap.GetComponent<SphereCollider>().isTrigger = true;
		scr_Damager trap = breakable.damageParameters.hiddenTrap.AddComponent<scr_Damager>();
		trap.damageName = "Trap";
		trap.damageToAvatar = new DifficultyInt { noobMode = 1, normalMode = 1, hardcoreMode = 1 };
		return urn;
	}

	static GameObject Avatar<T>(string name, CharacterEnum character) where T : scr_Avatar
	{
		GameObject go = Prefab(name);
		go.tag = "Player";
		T avatar = go.AddComponent<T>();
		avatar.currentCharacter = character;
		avatar.animator = go.AddComponent<Animator>();
		avatar.originalMat = new Material((Shader)null);
		// Every hero starts with 5 health and one second of invincibility after a hit.
		avatar.startingHealth = 5;
		avatar.invincibilityTimeOnHit = 1;
		go.AddComponent<CharacterController>();
		avatar.meshes.Add(Child(go, "Mesh"));
		avatar.meshes[0].AddComponent<MeshRenderer>().sharedMaterial = avatar.originalMat;
		Wire(avatar);
		return go;
	}
}
