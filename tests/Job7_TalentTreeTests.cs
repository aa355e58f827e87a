// Job 7: the talent tree, the shop and permanent buffs. The Start scene is booted to the title, a
// run started as the character selection starts it and its first tower dealt; the tower's upgrade
// card opens the talent tree, whose buttons are clicked as a player would. The test makes what the
// Resources folders hold for this path (the tree and its 3D kit, the tower's panels and kit, the
// pause panel, the shop room and its altar's page) and the data the scene's managers hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;
using Object = UnityEngine.Object;

public class Job7_TalentTreeTests : GameTest
{
	// Seeds whose first tower holds an upgrade card for the passive tree, not gold; and one whose
	// upgrade card is a trap.
	const int SEED_PASSIVE_ALTAR = 4, SEED_TRAP = 2;

	[Fact]
	public void APowerBoughtAtTheAltarIsActivePaidInManaAndSaved()
	{
		scr_Level level = StartRun(CharacterEnum.Aeon, SEED_PASSIVE_ALTAR);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		scr_ResourceManager.Instance.SetResourceChanges(resourceType.Mana, 100 - avatar.mana);
		scr_TalentTree tree = OpenAltar(level);
		Buy(tree, tree.buttonParams.mainTreeButton.passiveButton, "maxHealth1");

		scr_PassiveManager passive = scr_PowerInfoManager.instance.passive;
		Assert.Equal(aptitudeStateEnum.Active, passive.maxHealth1.currentStatus);
		Assert.Equal(90, avatar.mana);
		// The next skill of its branch can be bought; the first buy of the tree raises the first
		// skills of its other branch to tier 2, a tier 0 buy the other trees' tier 0 skills to 1.
		Assert.Equal(aptitudeStateEnum.Purchasable, passive.maxHealth2.currentStatus);
		Assert.Equal(2, passive.speedIncrease.tier);
		Assert.Equal(1, scr_PowerInfoManager.instance.attack.extraDamage.tier);
		// Back at the table, the altar spent and the run saved.
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Assert.Null(scr_PanelManager.Instance.GetPanel("TalentTree"));
		Assert.True(level.roomConfigList.Find(cfg => cfg.roomType == roomTypeEnum.Upgrade).upgradePurchased);
		scr_SaveState saved = Saved();
		Assert.Equal(aptitudeStateEnum.Active, saved.passives["maxHealth1"].currentState);
		Assert.True(saved.hasBoughtPassiveSkill);
	}

	// Short of mana the altar warns, the buy button is not offered and its greyed one buys nothing;
	// the tree still answers.
	[Fact]
	public void TooLittleManaIsRefused()
	{
		scr_TalentTree tree = OpenAltar(StartRun(CharacterEnum.Aeon, SEED_PASSIVE_ALTAR));
		Assert.True(tree.buttonParams.notEnoughManaWarningPanel.activeSelf);
		Buy(tree, tree.buttonParams.mainTreeButton.passiveButton, "maxHealth1");
		TalentTree_ShopPanelParameters.ShopPanel shop = tree.shopPanel_Params.shopScript;
		Assert.False(shop.upgradeButton.gameObject.activeSelf);
		UICamera.Click(shop.upgradeButtonDesactivated.gameObject);
		EngineLoop.RunFor(3f);
		Assert.Equal(aptitudeStateEnum.Purchasable, scr_PowerInfoManager.instance.passive.maxHealth1.currentStatus);
		Assert.Equal(0, scr_GOList.Instance.GetCurrentAvatarScript().mana);
		UICamera.Click(Point(tree, "speedIncrease").gameObject);
		Assert.Equal("Skill_speedIncrease_Name", shop.powerNameLabel.text);
	}

	// Rasimov pays in health, and keeps his mana.
	[Fact]
	public void RasimovPaysInHealth()
	{
		scr_Level level = StartRun(CharacterEnum.Rasimov, SEED_PASSIVE_ALTAR);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		int health = avatar.health;
		int price = scr_PowerInfoManager.instance.passive.maxHealth1.GetPrice();
		scr_TalentTree tree = OpenAltar(level);
		Buy(tree, tree.buttonParams.mainTreeButton.passiveButton, "maxHealth1");
		Assert.Equal(aptitudeStateEnum.Active, scr_PowerInfoManager.instance.passive.maxHealth1.currentStatus);
		Assert.Equal(health - price, avatar.health);
		Assert.Equal(0, avatar.mana);
	}

	// A trap altar takes a skill: BigMo's starting one is offered and, once chosen, lost; it can be
	// bought again and the altar is spent.
	[Fact]
	public void TheTrapAltarTakesASkill()
	{
		scr_Level level = StartRun(CharacterEnum.BigMo, SEED_TRAP);
		scr_MobilityManager mobility = scr_PowerInfoManager.instance.mobility;
		Assert.True(mobility.bait.IsActive);
		scr_TalentTree tree = OpenAltar(level);
		scr_LoseSkillSection offer = tree.losePanel_Params.skillsSections[0];
		Assert.Same(mobility.bait, offer.skill);
		Assert.False(tree.losePanel_Params.skillsSections[1].gameObject.activeSelf);
		UICamera.Click(offer.gameObject);
		EngineLoop.RunFor(2f);
		Assert.Equal(aptitudeStateEnum.Purchasable, mobility.bait.currentStatus);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Assert.True(level.roomConfigList.Find(cfg => cfg.roomType == roomTypeEnum.Upgrade).upgradePurchased);
	}

	// From the HUD the tree opens on the paused game; a relic owned is shown in the relic section and
	// equipped; the way back to the pause shows the pause panel, the game still paused.
	[Fact]
	public void ARelicIsEquippedFromThePausedGame()
	{
		StartRun(CharacterEnum.Aeon, SEED_PASSIVE_ALTAR);
		scr_RelicManager relics = scr_GOList.Instance.GetCurrentAvatarScript().relics;
		// One more relic, as picked up in a room.
		scr_Relic found = relics.GetAllPower().Find(relic => relic != relics.currentRelic);
		relics.SetActive(found, false, 2);
		UICamera.Click(scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton);
		EngineLoop.RunFor(1f);
		scr_TalentTree tree = scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>();
		UICamera.Click(tree.buttonParams.mainTreeButton.relicButton.gameObject);
		EngineLoop.RunFor(1f);
		UICamera.Click(tree.relicPanel_Params.relicPanelContainer.transform.Find("Up").gameObject);
		Assert.Equal(found.GetLocalizedName(2), tree.relicPanel_Params.relicPanelScript.relicNameLabel.text);
		UICamera.Click(tree.relicPanel_Params.relicPanelContainer.transform.Find("Equip").gameObject);
		Assert.Same(found, relics.currentRelic);

		UICamera.Click(tree.buttonParams.backToMainTreeButton.gameObject);
		EngineLoop.RunFor(1f);
		UICamera.Click(tree.buttonParams.buttonBackToPause);
		EngineLoop.RunFor(1f);
		Assert.Null(scr_PanelManager.Instance.GetPanel("TalentTree"));
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Pause"));
		Assert.Equal(0f, Time.timeScale);
	}

	// A shop altar's price, drawn in its range (here 20), grows with the floor, (floor + 3) / 4, and
	// is halved on a gold shop card; the item bought is paid and dropped, Key x2 as two keys.
	[Theory]
	[InlineData(1, false, 20)]
	[InlineData(3, false, 30)]
	[InlineData(3, true, 15)]
	public void ShopPriceFollowsTheFloorAndTheGoldCard(int floor, bool gold, int price)
	{
		GameObject shop = Prefab("Shop");
		scr_ShopAltar altar = Child(shop, "Altar").AddComponent<scr_ShopAltar>();
		altar.itemEntry = new[] { (int)shopAltarItemType.Key, 2, 0, 20, 20 };
		Resources.assets["Rooms/Shop"] = shop;
		scr_Level level = StartRun(CharacterEnum.Aeon, SEED_PASSIVE_ALTAR, floor, gold);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		scr_ResourceManager.Instance.SetResourceChanges(resourceType.Mana, 100 - avatar.mana);
		scr_Card card = level.cardTable.FindCard(cfg => cfg.roomType == roomTypeEnum.Shop && cfg.isGold == gold);
		level.cardTable.ForceUnlockSpecificCard(card);
		EngineLoop.RunFor(2f);
		UICamera.Click(card.gameObject);
		EngineLoop.RunFor(5f);
		// The avatar came in on the altar, whose page is open.
		Assert.Equal(price, Object.FindObjectOfType<scr_ShopAltar>().item.price);
		int keys = avatar.keys;
		UICamera.Click(scr_PanelManager.Instance.GetPanel("Altar0").GetComponentInChildren<scr_AltarShopButton>().gameObject);
		EngineLoop.RunFor(2f);
		Assert.Equal(100 - price, avatar.mana);
		Assert.Equal(keys + 2, avatar.keys);
	}

	// A permanent buff won by the hero's level is applied at each run's start, once; unlocking them
	// all in a run applies each once, and a later token adds none past the hero's cap.
	[Fact]
	public void PermanentBuffsApplyOnce()
	{
		using (FileStream file = File.Create(Path.Combine(dataPath, "Save.LoF")))
			new BinaryFormatter().Serialize(file, new Dictionary<string, object> { { "DataVersion", scr_SaveManager.SAVED_DATA_VERSION },
				{ "CardsTutorialCompleted", 1 }, { "PlayerMissions", "{\"PlayerLevelChar3\":1}" } });
		BootScenes.BuildStartScene();
		Assets();
		// The Rasimov buffs of the buff manager, and his first level's reward: a buff token.
		for (int i = 0; i < 11; i++)
			scr_PermanentBuffManager.Instance.rasiBuff.Add(new scr_PermanentBuff { type = PermanentBuffType.Health, healthGiven = 3 });
		scr_Unlock token = Unlock("scr_UnlockPermanentBuffToken");
		scr_Player.Instance.rewardsManager.rasimovRewards.Add(token);
		EngineLoop.RunFor(1f);
		scr_GOList.Instance.SetAvatar(CharacterEnum.Rasimov);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		for (int run = 0; run < 2; run++)
		{
			scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Rasimov);
			Assert.Equal(avatar.startingHealth + 3, avatar.MaxHealth);
		}
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(1f);
		Unlock("scr_UnlockAllPermanentBuff").Process(true);
		token.Process(true);
		Assert.Equal(avatar.startingHealth + 11 * 3, avatar.MaxHealth);
	}

	// A reward of that kind, for Rasimov.
	static scr_Unlock Unlock(string kind)
	{
		scr_Unlock unlock = (scr_Unlock)ScriptableObject.CreateInstance(typeof(scr_Unlock).Assembly.GetType(kind));
		unlock.selectedIndex = (int)CharacterEnum.Rasimov;
		return unlock;
	}

	static scr_SkillPoint Point(scr_TalentTree tree, string power)
	{
		return Array.Find(tree.GetComponentsInChildren<scr_SkillPoint>(), point => point.powerInternalName == power);
	}

	// A section of the tree, one of its skills, then the buy button.
	static void Buy(scr_TalentTree tree, UIButton section, string power)
	{
		UICamera.Click(section.gameObject);
		EngineLoop.RunFor(2f);
		UICamera.Click(Point(tree, power).gameObject);
		UICamera.Click(tree.shopPanel_Params.shopScript.upgradeButton.gameObject);
		EngineLoop.RunFor(3f);
	}

	// The Start scene booted to the title; a run started for the hero as the character selection
	// starts it, through the lobby to its first tower, whose loading screen waits for a click.
	static scr_Level StartRun(CharacterEnum hero, int seed, int floor = 1, bool goldShops = false)
	{
		BootScenes.BuildStartScene();
		Assets();
		if (goldShops)
		{
			// Each floor's gold card is a shop.
			scr_GoldCardManager.Instance.goldCardQtyTickets = new[] { 0, 0, 0, 0, 0, 0, 1 };
			scr_GoldCardManager.Instance.cardTypeTickets = new[] { 0, 0, 0, 1, 0, 0, 0 };
		}
		EngineLoop.RunFor(1f);
		scr_GOList.Instance.SetAvatar(hero);
		scr_GameManager.Instance.InitializePowerStatus(hero);
		UnityEngine.Random.InitState(seed);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(3f);
		// The towers before this floor's were climbed.
		scr_GameManager.levelIndex = floor - 1;
		return EnterTower();
	}

	// The tower's upgrade card, turned over as the tester's tools turn one, then chosen.
	static scr_TalentTree OpenAltar(scr_Level level)
	{
		scr_Card card = level.cardTable.FindCard(cfg => cfg.roomType == roomTypeEnum.Upgrade);
		level.cardTable.ForceUnlockSpecificCard(card);
		EngineLoop.RunFor(2f);
		UICamera.Click(card.gameObject);
		EngineLoop.RunFor(2f);
		return scr_PanelManager.Instance.GetPanel("TalentTree").GetComponent<scr_TalentTree>();
	}

	// The run as the game saved it, written on a thread of its own.
	static scr_SaveState Saved()
	{
		string path = Path.Combine(Application.persistentDataPath, "Save.State");
		for (int i = 0; i < 100 && !File.Exists(path); i++)
			System.Threading.Thread.Sleep(10);
		System.Threading.Thread.Sleep(200);
		using (FileStream file = File.OpenRead(path))
			return (scr_SaveState)new BinaryFormatter().Deserialize(file);
	}

	// The prefabs that the Resources folders hold for this path.
	static void Assets()
	{
		Resources.assets["Panels/Panel_TalentTree"] = TalentTreePanel();
		Resources.assets["Panels/TalentTree_3DKit"] = TalentTreeKit();
		Resources.assets["Panels/Panel_LoadingScreen"] = Panel("LoadingScreen", typeof(scr_LoadingScreen));
		HudPanel();
		MissionsPage();
		scr_PanelLevel hud = ((GameObject)Resources.assets["Panels/Panel_Level"]).GetComponent<scr_PanelLevel>();
		scr_Button_HUD_TalentMan talentMan = hud.hudComponents.talentMenButton.AddComponent<scr_Button_HUD_TalentMan>();
		talentMan.collider = talentMan.gameObject.AddComponent<BoxCollider>();
		Resources.assets["Panels/Panel_Pause"] = Panel("Pause");
		Resources.assets["Panels/Panel_Card"] = Panel("Card", typeof(scr_PanelCard));
		GameObject kit = TowerKit();
		kit.GetComponent<scr_CardTable>().cardThrownSpeed = 400f;
		Resources.assets["Panels/Tower_3DKit"] = kit;
		Resources.assets["Panels/Panel_Altar0"] = Panel("Altar0", typeof(scr_AltarShopButton));
	}

	static GameObject Panel(string name, Type script = null)
	{
		GameObject panel = Prefab("Panel_" + name);
		panel.AddComponent<UIPanel>();
		if (script != null)
			Wire(panel, script);
		return panel;
	}
}
