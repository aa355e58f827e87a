// Job 3: a tower's card table, from the lobby's way to the next tower to the rooms chosen on its
// cards. The test makes what the Start scene and the table's prefabs hold for this job; the level,
// its layout, the table, the cards, their rooms and the save are made by the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Job3_CardTableTests : GameTest
{
	[Fact]
	public void TowerIsDealtSavedRestoredAndALockedRoomOpenedWithAKey()
	{
		BuildStartScene(Difficulty.HardcoreMode);
		Random.InitState(SEED_MAIN);
		scr_Level level = EnterTower();
		scr_CardTable table = level.cardTable;
		List<scr_RoomConfig> layout = level.roomConfigList.FindAll(cfg => cfg.roomID < 1000);

		// A pyramid under card 0, each card under one of the two cards above it.
		Assert.Equal(0, layout[0].roomID);
		foreach (scr_RoomConfig cfg in layout.GetRange(1, layout.Count - 1))
			Assert.Contains(layout, up => Row(up.roomID) == Row(cfg.roomID) - 1 && cfg.roomID - up.roomID >= Row(up.roomID) && cfg.roomID - up.roomID <= Row(cfg.roomID));
		// Its rooms: the first one a fight; a shop, an upgrade and a locked mystery; on this
		// difficulty a resource or challenge room and a glyph key in a fight with a reward; one
		// boss rune in a medium fight from the third row down.
		Assert.Equal(roomTypeEnum.Combat, layout[0].roomType);
		foreach (roomTypeEnum special in new[] { roomTypeEnum.Shop, roomTypeEnum.Upgrade, roomTypeEnum.Mystery })
			Assert.Contains(layout, cfg => cfg.roomType == special);
		Assert.All(layout.FindAll(cfg => cfg.roomType == roomTypeEnum.Mystery), cfg => Assert.True(cfg.locked));
		Assert.Single(layout, cfg => cfg.roomType == roomTypeEnum.Ressource || cfg.containChallenge);
		Assert.InRange(layout.FindAll(cfg => cfg.roomType == roomTypeEnum.Combat && !cfg.containChallenge).Count, 6, 8);
		scr_RoomConfig key = Assert.Single(layout, cfg => cfg.containGlyphKey);
		Assert.True(key.roomType == roomTypeEnum.Combat && key.reward != rewardType.None && !key.containBossRune);
		scr_RoomConfig rune = Assert.Single(layout, cfg => cfg.containBossRune);
		Assert.True(rune.roomType == roomTypeEnum.Combat && rune.combat == combatType.Medium && rune.roomID >= 3);
		Assert.All(layout, cfg => Assert.Equal(colorType.lvl1, cfg.colorType));

		// Dealt: a card and a room for each, card 0 face up; three locked glyph cards aside.
		Assert.Equal(layout.Count, table.cards.Count);
		Assert.All(table.cards, card => Assert.Equal(card.config.roomID != 0, card.config.faceDown));
		Assert.All(layout, cfg => Assert.NotNull(scr_GOList.Instance.GetRoomScript(cfg.roomID)));
		Assert.Equal(3, table.extraCards.FindAll(card => card.config.roomType == roomTypeEnum.Glyph && card.config.locked).Count);

		UICamera.Click(table.FindCard(0).gameObject);
		EngineLoop.RunFor(3f);
		Assert.Equal(inGameState.Room, level.currentLevelState);
		Assert.True(scr_GOList.Instance.GetCurrentRoom().activeSelf);
		Assert.Equal(0, scr_GOList.Instance.GetCurrentRoomScript().myConfig.roomID);

		// Out through its exit, as the avatar leaves: the two cards under it turn.
		level.EndCurrentRoom(true, true);
		EngineLoop.RunFor(3f);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Assert.True(table.FindCard(1).config.faceUp && table.FindCard(2).config.faceUp);
		List<string> saved = Layout(table);
		WaitForSaveWritten();

		// The run continued from its save: the same table comes back.
		Assert.True(scr_SaveManager.instance.TryLoadState());
		scr_GameManager.levelIndex = scr_SaveManager.instance.saveStateLoading.currentLevel - 1;
		level = EnterTower();
		Assert.Equal(saved, Layout(level.cardTable));

		scr_Card locked = level.cardTable.FindCard(cfg => cfg.faceUp && cfg.locked && cfg.roomID < 1000);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		avatar.keys = 0;
		UICamera.Click(locked.gameObject);
		EngineLoop.RunFor(3f);
		Assert.True(locked.config.locked);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);

		avatar.keys = 1;
		UICamera.Click(locked.gameObject);
		EngineLoop.RunFor(3f);
		Assert.Equal(0, avatar.keys);
		Assert.False(locked.config.locked);
		Assert.Equal(inGameState.Room, level.currentLevelState);
		Assert.Same(locked.config, scr_GOList.Instance.GetCurrentRoomScript().myConfig);
	}

	[Fact]
	public void CardPowersAreSpentAndTheSkipCardEndsTheTower()
	{
		BuildStartScene(Difficulty.NormalMode);
		Resources.assets["Panels/Panel_PowerButton"] = PowerButton();
		Resources.assets["Panels/Panel_Confirm"] = Panel("Confirm", typeof(scr_PanelConfirmation));
		Resources.assets["Panels/Panel_ConfirmUseBossRevealer"] = Panel("ConfirmUseBossRevealer", typeof(scr_PanelConfirmation));
		Resources.assets["Panels/Panel_BossRuneFound"] = Panel("BossRuneFound", typeof(scr_Panel_BossRuneFound));
		// This run's first tower holds a skip card, as the run's start drew it.
		scr_OtherCardManager.Instance.affectedLevels[0].skipsChance = 100;
		scr_OtherCardManager.Instance.DistributeSpecialCards();
		Random.InitState(SEED_POWERS);
		scr_CardTable table = EnterTower().cardTable;
		scr_CardPowerManager powers = scr_CardPowerManager.instance;
		// Picked up in earlier rooms.
		powers.AddPower(cardPower.BypassCard);
		powers.AddPower(cardPower.Compass);
		powers.AddPower(cardPower.BossRuneRevealer);
		EngineLoop.RunFor(1f);

		// The bypass passes over card 0: it greys and the cards under it turn.
		UICamera.Click(powers.powers[cardPower.BypassCard].gameObject);
		UICamera.Click(table.FindCard(0).gameObject);
		EngineLoop.RunFor(2f);
		Assert.Equal(0, powers.bypassRoomCharge);
		Assert.False(table.FindCard(0).config.enterable);
		Assert.True(table.FindCard(1).config.faceUp && table.FindCard(2).config.faceUp);

		// The compass and the revealer act once confirmed.
		scr_Card rune = table.FindBossRuneCard();
		Confirm(powers.powers[cardPower.Compass], "Confirm");
		Assert.Equal(0, powers.compassCardCharge);
		Assert.True(rune.IsTranlucent());
		Confirm(powers.powers[cardPower.BossRuneRevealer], "ConfirmUseBossRevealer");
		Assert.Equal(0, powers.runeRevealerCharge);
		Assert.True(rune.overrideShowBossRune);

		// The skip card, once confirmed, ends the tower as if its rune were found.
		Confirm(table.FindCard(cfg => cfg.isSkip && cfg.faceUp), "Confirm");
		Assert.Equal(1, scr_GameManager.bossRuneFound);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("BossRuneFound"));
	}

	[Fact]
	public void TrapCardsFollowTheirRules()
	{
		BuildStartScene(Difficulty.NormalMode);
		scr_TrapCardManager traps = scr_TrapCardManager.Instance;
		scr_RoomConfig mystery = new scr_RoomConfig(1), shop = new scr_RoomConfig(2), upgrade = new scr_RoomConfig(3);
		mystery.ConfigureMystery(true, 0);
		upgrade.special = specialRoom.Upgrade;
		traps.ApplyMysteryMods(mystery);
		traps.ApplyShopMods(shop);
		traps.ApplyUpgradeMods(upgrade);
		Assert.True(mystery.isTrap && shop.isTrap && upgrade.isTrap);
		Assert.Equal(new[] { specialRoom.Baby, specialRoom.Prison, specialRoom.Upgrade }, new[] { mystery.special, shop.special, upgrade.special });

		// A run whose every tower holds a trap: one of its mystery, upgrade or shop rooms is one.
		scr_ResourceManager.Instance.trapCardQtyTickets = new[] { 0, 0, 0, 0, 0, 0, 1 };
		traps.DistributeTrapCards();
		Random.InitState(SEED_TRAPS);
		scr_Lobby.GoToNextTower();
		EngineLoop.RunFor(3f);
		scr_RoomConfig trap = Assert.Single(((scr_Level)scr_GameManager.Instance.currentGameState).roomConfigList, cfg => cfg.isTrap);
		Assert.Contains(trap.roomType, new[] { roomTypeEnum.Mystery, roomTypeEnum.Upgrade, roomTypeEnum.Shop });
		Assert.False(trap.isGold);

		// No trap at all in a hardcore run.
		scr_GameManager.Instance.currentDifficulty = Difficulty.HardcoreMode;
		traps.DistributeTrapCards();
		Assert.False(traps.LevelContainTrapCard(1));
	}

	// Seeds whose layouts put a locked mystery card, and the skip card, in the second row.
	const int SEED_MAIN = 1, SEED_POWERS = 3, SEED_TRAPS = 1;

	// A click on a power button or a card, then yes on the confirmation it opens.
	static void Confirm(Component button, string panel)
	{
		UICamera.Click(button.gameObject);
		EngineLoop.RunFor(1f);
		UICamera.Click(scr_PanelManager.Instance.GetPanel(panel).GetComponent<scr_PanelConfirmation>().buttonYes.gameObject);
		EngineLoop.RunFor(2f);
	}

	static int Row(int id)
	{
		int row = 1;
		while (id >= row * (row + 1) / 2)
			row++;
		return row;
	}

	static List<string> Layout(scr_CardTable table)
	{
		List<scr_Card> cards = new List<scr_Card>(table.cards);
		cards.AddRange(table.extraCards);
		cards.Sort((a, b) => a.config.roomID.CompareTo(b.config.roomID));
		return cards.ConvertAll(card => string.Join(" ", card.config.roomID, card.config.roomType, card.config.combat, card.config.reward, card.config.special, card.config.upgrade,
			card.config.locked, card.config.faceUp, card.config.visited, card.config.containBossRune, card.config.containGlyphKey, card.config.isGold, card.config.isTrap));
	}

	// The save is written on a thread of its own.
	static void WaitForSaveWritten()
	{
		string path = Path.Combine(Application.persistentDataPath, "Save.State");
		for (int i = 0; i < 100 && !File.Exists(path); i++)
		{
			EngineLoop.Step();
			System.Threading.Thread.Sleep(10);
		}
		System.Threading.Thread.Sleep(200);
	}

	// The Start scene booted to the title, with the prefabs of the Resources that a tower reaches;
	// then a run as Aeon on the difficulty, as the character selection starts it, in the lobby.
	static void BuildStartScene(Difficulty difficulty)
	{
		BootScenes.BuildStartScene();
		Resources.assets["Panels/Panel_LoadingScreen"] = Panel("LoadingScreen", typeof(scr_LoadingScreen));
		HudPanel();
		MissionsPage();
		Resources.assets["Panels/Panel_Card"] = Panel("Card", typeof(scr_PanelCard));
		Resources.assets["Panels/Tower_3DKit"] = TowerKit();
		Resources.assets["Panels/Panel_TalentTree"] = TalentTreePanel();
		EngineLoop.RunFor(1f);
		scr_GOList.Instance.SetAvatar(CharacterEnum.Aeon);
		scr_GameManager.Instance.ChangeDifficulty((int)difficulty, CharacterEnum.Aeon);
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Aeon);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(2f);
	}

	static GameObject PowerButton()
	{
		GameObject prefab = Prefab("Panel_PowerButton", typeof(BoxCollider));
		scr_CardPowerButton button = Wire<scr_CardPowerButton>(prefab);
		foreach (GameObject fx in new[] { button.changePushedFX, button.byPassPushedFX, button.compassPushedFX, button.mysteryPushedFX, button.revealerPushedFX })
		{
			fx.AddComponent<ParticleSystem>();
			fx.SetActive(false);
		}
		return prefab;
	}

	// A prefab asset of the shared holder, its components wired.
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = TestScenes.Prefab(name);
		foreach (Type t in components)
			Wire(go, t);
		return go;
	}

	static GameObject Panel(string name, Type script)
	{
		GameObject panel = Prefab("Panel_" + name, typeof(UIPanel));
		Wire(panel, script);
		return panel;
	}
}
