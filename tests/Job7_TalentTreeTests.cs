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
		scr_PanelLevel hud = ((GameObject)Resources.assets["Panels/Panel_Level"]).GetComponent<scr_PanelLevel>();
		hud.hudComponents.resourcesKey.Add(Child(hud.gameObject, "Key1"));
		hud.hudComponents.resourcesKey.Add(Child(hud.gameObject, "Key2"));
		scr_Button_HUD_TalentMan talentMan = hud.hudComponents.talentMenButton.AddComponent<scr_Button_HUD_TalentMan>();
		talentMan.collider = talentMan.gameObject.AddComponent<BoxCollider>();
		Resources.assets["Panels/Panel_Pause"] = Panel("Pause");
		Resources.assets["Panels/Panel_Card"] = Panel("Card", typeof(scr_PanelCard));
		GameObject kit = TowerKit();
		kit.GetComponent<scr_CardTable>().cardThrownSpeed = 400f;
		Resources.assets["Panels/Tower_3DKit"] = kit;
		Resources.assets["Panels/Panel_Altar0"] = Panel("Altar0", typeof(scr_AltarShopButton));
	}

	static GameObject TalentTreePanel()
	{
		GameObject panel = Panel("TalentTree", typeof(scr_TalentTree));
		scr_TalentTree tree = panel.GetComponent<scr_TalentTree>();
		tree.passiveTreePrefab = SkillTree(TalentTree_SectionEnum.Passive, aptitudeCategoryEnum.Passive, "maxHealth1", "maxHealth2", null, "speedIncrease");
		tree.attackTreePrefab = SkillTree(TalentTree_SectionEnum.Basicattack, aptitudeCategoryEnum.BasicAttack, "extraDamage", "extraRange", null, "piercing");
		tree.mobilityTreePrefab = SkillTree(TalentTree_SectionEnum.Mobility, aptitudeCategoryEnum.Mobility, "jump", null, "bait");
		tree.prefabPassiveEnergy = tree.prefabAttackEnergy = tree.prefabMobilityEnergy = Prefab("EnergyLine");
		tree.prefabPassiveEnergy.AddComponent<scr_EnergyLine_Stretcher_TalentMan>().fillTime = 0.5f;
		TalentTree_ButtonParamaters buttons = tree.buttonParams;
		buttons.notEnoughManaWarningPanel.SetActive(false);
		buttons.buttonResume = tree.resumeButton;
		buttons.buttonResume.AddComponent<scr_UIKeyBindingRewired>();
		foreach (UIButton button in new[] { buttons.mainTreeButton.passiveButton, buttons.mainTreeButton.basicButton, buttons.mainTreeButton.mobilityButton, buttons.mainTreeButton.relicButton })
			button.gameObject.AddComponent<BoxCollider>();
		On(buttons.mainTreeButton.passiveButton.onClick, tree, "ClickOnPassive");
		On(buttons.mainTreeButton.basicButton.onClick, tree, "ClickOnBasic");
		On(buttons.mainTreeButton.mobilityButton.onClick, tree, "ClickOnMobility");
		On(buttons.mainTreeButton.relicButton.onClick, tree, "ClickOnRelic");
		On(tree.shopPanel_Params.shopScript.upgradeButton.onClick, tree, "BuyThisPower");
		On(tree.shopPanel_Params.shopScript.upgradeButtonDesactivated.onClick, tree, "ClickOnDisabledButton");
		On(tree.shopPanel_Params.shopScript.freeUpgradeButton.onClick, tree, "BuyFreeThisPower");
		// The tween players: the talent man's moves, then the section shown.
		foreach (UIPlayTween move in new[] { buttons.tweenPassive, buttons.tweenAttack, buttons.tweenMobility })
			On(move.onFinished, tree, "TweenChakraFinished");
		TalentTree_SectionEnum section = TalentTree_SectionEnum.Passive;
		foreach (UIPlayTween show in new[] { buttons.tweenShowPassive, buttons.tweenShowAttack, buttons.tweenShowMobility })
		{
			show.tweenTarget = tree.ui2D_Params.ui2dContainer;
			show.includeChildren = true;
			show.tweenGroup = (int)section++;
		}
		On(buttons.tweenShowPassive.onFinished, tree, "AutoSelectPassive");
		On(buttons.tweenShowAttack.onFinished, tree, "AutoSelectBasic");
		On(buttons.tweenShowMobility.onFinished, tree, "AutoSelectMobility");
		foreach (UIPlayTween shown in new[] { buttons.tweenShowPassive, buttons.tweenShowAttack, buttons.tweenShowMobility, buttons.tweenShowRelic, buttons.tweenBackToFull })
			On(shown.onFinished, tree, "UnlockTree");
		On(buttons.tweenBackToFull.onFinished, tree, "ShowMainTreeButtons");
		On(Button(tree.resumeButton), tree, "ClickOnBackToGame");
		On(Button(buttons.backToMainTreeButton.gameObject), tree, "ClickOnBackButton");
		On(Button(buttons.buttonBackToPause), tree, "ClickOnBackToPause");
		// The relic section's buttons: the next relic owned and the one shown equipped.
		On(Button(Child(tree.relicPanel_Params.relicPanelContainer, "Up")), tree, "ClickOnButtonUp");
		On(Button(Child(tree.relicPanel_Params.relicPanelContainer, "Equip")), tree, "EquipThisRelic");
		// The trap's panel: three skills to choose from.
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Child(tree.losePanel_Params.LoseSkillPanelContainer, "Skill" + i);
			scr_LoseSkillSection skill = (scr_LoseSkillSection)Wire(go, typeof(scr_LoseSkillSection));
			On(Button(go), skill, "LoseButton");
			tree.losePanel_Params.skillsSections.Add(skill);
		}
		return panel;
	}

	// A section's tree, faded in by its group's tween: one skill point per power, each after the
	// one before it; null starts a new branch.
	static GameObject SkillTree(TalentTree_SectionEnum section, aptitudeCategoryEnum type, params string[] powers)
	{
		GameObject root = Prefab(section + "Tree");
		root.AddComponent<UIPanel>();
		TweenAlpha fade = root.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.duration = 0.3f;
		fade.tweenGroup = (int)section;
		fade.enabled = false;
		root.AddComponent<UISkillTree>().powerType = type;
		scr_SkillPoint previous = null;
		for (int i = 0; i < powers.Length; i++)
		{
			if (powers[i] == null)
			{
				previous = null;
				continue;
			}
			GameObject go = Child(root, powers[i]);
			go.AddComponent<BoxCollider>();
			go.AddComponent<scr_UIKeyNavigationOverride>();
			scr_SkillPoint point = (scr_SkillPoint)Wire(go, typeof(scr_SkillPoint));
			point.upgradeType = type;
			point.powerInternalName = powers[i];
			point.parameters.id = i;
			point.parameters.myPreviousSkillPoint = previous;
			point.cachedElements.fxEnergyLineStartDummy.gameObject.AddComponent<scr_UIGameObjectWrapper>();
			previous = point;
		}
		return root;
	}

	static GameObject TalentTreeKit()
	{
		GameObject kit = Prefab("TalentTree_3DKit");
		scr_TalentTree_Kit3D_Wrapper wrapper = (scr_TalentTree_Kit3D_Wrapper)Wire(kit, typeof(scr_TalentTree_Kit3D_Wrapper));
		wrapper.talentMan.AddComponent<Animator>();
		wrapper.talentManMesh = Child(wrapper.talentMan, "Mesh").AddComponent<MeshRenderer>();
		wrapper.talentManMesh.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		wrapper.background = new Material((Shader)null);
		return kit;
	}

	static List<EventDelegate> Button(GameObject go)
	{
		return go.AddComponent<UIButton>().onClick;
	}

	static void On(List<EventDelegate> list, MonoBehaviour target, string method)
	{
		list.Add(new EventDelegate(target, method));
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
