/*
 * Drives a new run from the title's 3D cards through the character selection to the lobby.
 * BuildStartScene builds the Start scene's managers, camera and UI root, and registers panel
 * prefabs under the inactive static holder. SeedSave writes the save file those managers load.
 * StartToTitle runs the loop and fires the cards' animation events by message, and each fact then
 * clicks buttons and checks the game state, save keys and karma. The holder must exist before
 * Panel, Avatar or the panel builders run, so BuildStartScene creates it first. Per-hero fields
 * are filled by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

// Job 2, a new run: from the 3D character cards of the title, through the character selection,
// to the lobby. The tests build what the Start scene, the panel prefabs and the lobby scene hold
// for this path, start the game on the data an earlier session left, and click as a player would.
public class Job2_NewRunTests : GameTest
{
	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
	/// <summary>
	/// Puts the component on a new child named name under parent, so each call in a loop adds a
	/// fresh object rather than a second component on the same one.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

	// The project's assets (prefabs, and what its Resources folders hold) are kept out of the scene
	// under an inactive holder, so that only their copies run.
	static GameObject prefabs;

	// A panel prefab in the Resources folder, as scr_ResourceManager loads it.
	static GameObject Panel(string name)
	{
		// The panel sits under the inactive holder, so it does not run itself. It is registered
		// under the same key format, e.g. Panel("TitleScreen") is stored as
		// "Panels/Panel_TitleScreen".
		GameObject panel = Add<UIPanel>(prefabs, "Panel_" + name).gameObject;
		Resources.assets["Panels/Panel_" + name] = panel;
		return panel;
	}

	static T Avatar<T>(string name) where T : scr_Avatar
	{
		T avatar = Add<T>(prefabs, name);
		// The object's name must match a CharacterEnum member exactly: "BigMo" gives
		// CharacterEnum.BigMo, and any other name makes Enum.Parse throw ArgumentException.
		avatar.currentCharacter = (CharacterEnum)Enum.Parse(typeof(CharacterEnum), name);
		// The lobby test expects these two keys on BigMo after spawning.
		avatar.startingKey = 2;
		avatar.animator = Add<Animator>(avatar.gameObject, "Model");
		avatar.originalMat = new Material((Shader)null);
		// Three textures, one for each of the three skin buttons BuildCharacterSelection makes;
		// the lobby test picks the third, index 2.
		avatar.differentTextures.AddRange(new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) });
		avatar.meshes.Add(Add<SkinnedMeshRenderer>(avatar.animator.gameObject, "Mesh").gameObject);
		return avatar;
	}

	static void Set(object target, string field, object value)
	{
		// GetField finds only public fields by exact name. A misspelt name gives null, and the
		// SetValue call then throws NullReferenceException instead of silently skipping.
		target.GetType().GetField(field).SetValue(target, value);
	}

	// The 3D cards panel: a card, its button (clicked through ClickOn<hero>), tooltip and effects per hero.
	static void Build3DCards()
	{
		GameObject panel = Panel("3DCards_CharacterSelection");
		scr_Panel_3DCards_CharacterSelection cards = Add<scr_Panel_3DCards_CharacterSelection>(panel, "Cards");
		cards.gameObject.AddComponent<Animator>();
		cards.tweenPanelLeft = Add<TweenTransform>(cards.gameObject, "Left");
		cards.tweenPanelRight = Add<TweenTransform>(cards.gameObject, "Right");
		// Names are composed per hero, e.g. "BigMo" fills cardBigMo, tweenScaleBigMo, buttonBigMo
		// and selectionFxBigMo, and wires the click to ClickOnBigMo. The enum's "All" member has
		// no card and is skipped.
		foreach (string hero in Enum.GetNames(typeof(CharacterEnum)))
		{
			if (hero == "All") continue;
			GameObject card = Child(cards.gameObject, "Card" + hero);
			Set(cards, "card" + hero, card);
			Set(cards, "tweenScale" + hero, Add<TweenScale>(card, "Scale"));
			UIButton button = Add<UIButton>(card, "Button");
			button.gameObject.AddComponent<UIKeyNavigation>();
			button.tweenTarget = Child(button.gameObject, "Hover");
			button.onClick.Add(new EventDelegate(cards, "ClickOn" + hero));
			Set(cards, "button" + hero, button);
			Set(cards, "selectionFx" + hero, Child(card, "SelectionFx"));
			// Aeon gets no unlockFx or toolTip fields; every other hero gets both.
			if (hero == "Aeon") continue;
			Set(cards, "unlockFx" + hero, Child(card, "UnlockFx"));
			Set(cards, "toolTip" + hero, Add<scr_ToolTip_Zone>(card, "ToolTip"));
		}
	}

	// The character selection panel: its tabs, tab buttons, difficulty buttons (each starting the
	// run with itself as sender) and the entry slide that ends its tweening.
	static void BuildCharacterSelection()
	{
		scr_Panel_CharacterSelection panel = Add<scr_Panel_CharacterSelection>(Panel("CharacterSelection"));
		GameObject go = panel.gameObject;
		scr_CharacterSelection_Character character = Add<scr_CharacterSelection_Character>(go, "TabCharacter");
		character.roleLabel = Add<UILabel>(character.gameObject, "Role");
		foreach (string hero in new[] { "Aeon", "BigMo", "Mukai", "Rasimov" })
			Set(character, "card" + hero, Child(character.gameObject, "Card" + hero));
		foreach (string count in new[] { "healthCount", "keyCount", "powerCount" })
			Set(character.startingRessources, count, Add<UILabel>(character.gameObject, count));
		foreach (scr_CharacterSelection_Character.StartingPowersZone zone in new[] { character.startingMobility, character.startingGlyph })
		{
			// Both materials are one shared instance built with a null shader.
			zone.mat = zone.outlineMat = new Material((Shader)null);
			zone.myWrapper = Add<scr_UIGameObjectWrapper>(character.gameObject, "Wrapper");
			zone.myIconParent = zone.myWrapper.transform;
			zone.chargesTable = Add<UITable>(character.gameObject, "Charges");
			zone.powerName = Add<UILabel>(character.gameObject, "PowerName");
			zone.powerDescription = Add<UILabel>(character.gameObject, "PowerDescription");
			// Each zone offers the same four powers, named after the heroes, each with an icon
			// object kept under the holder.
			foreach (string hero in new[] { "Aeon", "BigMo", "Mukai", "Rasimov" })
				zone.possiblePowers.Add(new scr_CharacterSelection_Character.Power { name = hero, locKey = "Power_" + hero, mesh = Add<MeshRenderer>(prefabs, "Icon" + hero).gameObject });
		}
		foreach (scr_CharacterSelection_Character.StartingSpecialsZone zone in new[] { character.startingBasicAttack, character.startingSpecials })
		{
			zone.description = Add<UILabel>(character.gameObject, "Description");
			zone.zone = zone.description.gameObject;
		}
		// Only the basic attack zone is flagged; the specials zone keeps the default.
		character.startingBasicAttack.isBasic = true;
		scr_CharacterSelection_Skins skins = Add<scr_CharacterSelection_Skins>(go, "TabSkins");
		skins.characterModels = new[] { Child(go, "ModelAeon"), Child(go, "ModelBigMo"), Child(go, "ModelMukai"), Child(go, "ModelRasimov") };
		skins.skinButtons = new UIButton[3];
		skins.skinSprites = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			skins.skinButtons[i] = Add<UIButton>(skins.gameObject, "SkinButton (" + i + ")");
			skins.skinButtons[i].gameObject.AddComponent<scr_UIKeyNavigationAutoClick>();
			// Passing the button as sender lets SetSpecificColor know which skin was chosen.
			// Clicking "SkinButton (2)" is what leads the lobby test to read BigMoLastColor 2.
			Click(skins.skinButtons[i], skins, "SetSpecificColor");
			skins.skinSprites[i] = Add<UISprite>(skins.skinButtons[i].gameObject, "Sprite");
		}
		// Tab order is upgrades, character, skins, story. lockedTab stays out of this array, so it
		// gets a title label below but no tab button.
		panel.tabs = new[] { Add<scr_CharacterSelection_Tab>(go, "TabUpgrades"), character, skins, Add<scr_CharacterSelection_Story>(go, "TabStory") };
		panel.lockedTab = Add<scr_CharacterSelection_Locked>(go, "TabLocked");
		panel.lockedTab.unlockConditionLabel = Add<UILabel>(panel.lockedTab.gameObject, "Condition");
		foreach (scr_CharacterSelection_Tab tab in new List<scr_CharacterSelection_Tab>(panel.tabs) { panel.lockedTab })
			tab.titleLabel = Add<UILabel>(tab.gameObject, "Title");
		// Buttons are named "Button" plus the tab's object name, e.g. "ButtonTabSkins", which the
		// lobby test finds by that name.
		panel.tabButtons = Array.ConvertAll(panel.tabs, tab => Add<UIButton>(go, "Button" + tab.name));
		foreach (UIButton button in panel.tabButtons)
			button.onClick.Add(new EventDelegate(panel, "SwitchTo" + button.name.Substring("ButtonTab".Length)));
		panel.diffSection.diffUnlockedSection = Child(go, "DifficultyUnlocked");
		panel.diffSection.diffLockedSection = Child(go, "DifficultyLocked");
		// Both difficulty buttons hang under diffUnlockedSection and share the panel's StartButton
		// handler, told apart by the sender.
		panel.diffSection.normalButton = DifficultyButton(panel, "Button_Normal");
		panel.diffSection.hardButton = DifficultyButton(panel, "Button_Hard");
		panel.newIconSection.tabStoryIcon = Child(go, "StoryNew");
		panel.newIconSection.tabSkinIcon = Child(go, "SkinNew");
		panel.playSection = Child(go, "Play");
		panel.playSectionKeyboardDummy = Child(go, "PlayKeyboard");
		panel.playSectionControllerDummy = Child(go, "PlayController");
		// The refusal test uses this to move from BigMo to the next hero, Mukai.
		Add<UIButton>(go, "ButtonNext").onClick.Add(new EventDelegate(panel, "NextCharacter"));
		panel.entrySlide = Add<TweenPosition>(go, "Slide");
		panel.entrySlide.onFinished.Add(new EventDelegate(panel, "StopTween"));
	}

	static scr_DifficultyButton DifficultyButton(scr_Panel_CharacterSelection panel, string name)
	{
		scr_DifficultyButton difficulty = Add<scr_DifficultyButton>(panel.diffSection.diffUnlockedSection, name);
		GameObject go = difficulty.gameObject;
		difficulty.difficultyButton = go.AddComponent<UIButton>();
		Click(difficulty.difficultyButton, panel, "StartButton");
		difficulty.icon = Child(go, "Icon");
		difficulty.progressionSection = Child(go, "Progression");
		difficulty.unlockWithSection = Child(go, "UnlockWith");
		difficulty.unlockToolTipZone = Add<scr_ToolTip_Zone>(go, "ToolTip");
		difficulty.selectionHighlight = Child(go, "Highlight");
		// Six progression stars, named Star1 to Star6.
		for (int level = 1; level <= 6; level++)
			difficulty.levelProgressionStars.Add(Add<UISprite>(difficulty.progressionSection, "Star" + level));
		return difficulty;
	}

	// A button whose handler gets the button itself as sender.
	static void Click(UIButton button, MonoBehaviour target, string handler)
	{
		EventDelegate click = new EventDelegate(target, handler);
		// Fills the handler's first parameter with the button's object before the delegate is
		// added.
		click.parameters[0].obj = button.gameObject;
		button.onClick.Add(click);
	}

	// The Start scene's managers, camera and UI root, as the scene holds them for this path.
	static void BuildStartScene()
	{
		prefabs = new GameObject("[assets]");
		// The holder is inactive so that its contents never run, and DontDestroyOnLoad keeps it
		// when the Lobby scene loads.
		prefabs.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(prefabs);
		GameObject main = new GameObject("Main");
		// Main stays inactive while its components are added. Their Awake then runs only at
		// activation, after every field below is wired.
		main.SetActive(false);
		Add<scr_main>(main);
		Add<scr_SaveManager>(main);
		Add<scr_PerformanceManager>(main);
		Add<scr_DevManager>(main);
		// Hard mode of BigMo is won by an achievement; until then it stays locked.
		scr_Achievement hardBigMo = new scr_Achievement(1) { character = CharacterEnum.BigMo, goal = 5 };
		hardBigMo.stats[0].character = CharacterEnum.BigMo;
		hardBigMo.stats[0].statName = "MissionCompleted";
		hardBigMo.stats[0].goal = 5;
		// The unlock type is looked up by name in the game's assembly, and its index makes it
		// unlock hard mode. So BigMo's hard button stays locked until this five-goal achievement
		// is won.
		hardBigMo.unlockable1 = (scr_Unlock)ScriptableObject.CreateInstance(typeof(scr_Unlock).Assembly.GetType("scr_UnlockDifficulty"));
		hardBigMo.unlockable1.selectedIndex = (int)Difficulty.HardcoreMode;
		Add<scr_StatsManager>(main).achievements.Add(hardBigMo);
		Add<scr_GameManager>(main).buildType = buildTypeEnum.Release;
		Add<scr_GOList>(main);
		scr_Player player = Add<scr_Player>(main);
		// Aeon's rewards, held here, unlock BigMo and his color swaps. Together with the seeded
		// level 2, this makes BigMo playable.
		player.rewardManagerPrefab = Child(prefabs, "RewardManager");
		scr_UnlockCharacter unlockBigMo = ScriptableObject.CreateInstance<scr_UnlockCharacter>();
		unlockBigMo.selectedIndex = (int)CharacterEnum.BigMo;
		scr_UnlockColorSwap skinsBigMo = ScriptableObject.CreateInstance<scr_UnlockColorSwap>();
		skinsBigMo.selectedIndex = (int)CharacterEnum.BigMo;
		Add<scr_LevelUnlockManager>(player.rewardManagerPrefab).aeonRewards.AddRange(new scr_Unlock[] { unlockBigMo, skinsBigMo });
		// The lobby test expects karma to fall from the seeded 100 to 70 by this cost.
		player.karma.playCostBigMo = 30;
		player.aeonPrefab = Avatar<scr_Avatar_Aeon>("Aeon").gameObject;
		player.bigMoPrefab = Avatar<scr_Avatar_BigMo>("BigMo").gameObject;
		scr_Avatar_Mukai mukai = Avatar<scr_Avatar_Mukai>("Mukai");
		mukai.attackSpirit = Add<scr_MukaiAttackSpirit>(mukai.gameObject, "Spirit").gameObject;
		mukai.attackSpirit.GetComponent<scr_MukaiAttackSpirit>().link = Child(mukai.attackSpirit, "Link");
		player.mukaiPrefab = mukai.gameObject;
		player.rasimovPrefab = Avatar<scr_Avatar_Rasimov>("Rasimov").gameObject;
		// Each power of the power managers has its own name.
		scr_PowerInfoManager powers = Add<scr_PowerInfoManager>(main);
		// Both price tables share one array holding a single tier.
		powers.manaPriceByTier = powers.healthPriceByTier = new[] { new Vector2(10, 20) };
		powers.attack.berzerk.materials = new[] { new Material((Shader)null) };
		// Only public fields holding an scr_Power are renamed, e.g. a field jump gets the internal
		// name "jump"; other fields are skipped.
		foreach (object manager in new object[] { powers.passive, powers.mobility, powers.attack, powers.relics })
			foreach (System.Reflection.FieldInfo field in manager.GetType().GetFields())
				if (field.GetValue(manager) is scr_Power)
					((scr_Power)field.GetValue(manager)).internalName = field.Name;
		// BigMo's background video plays before his first run.
		FateData background = ScriptableObject.CreateInstance<FateData>();
		background.character = CharacterEnum.BigMo;
		background.uniqueName = "BigMoBackground";
		Add<FateManager>(main).backgrounds.Add(background);
		foreach (Type manager in new[] { typeof(LoF_AudioManager), typeof(scr_UserInput), typeof(scr_PermanentBuffManager), typeof(scr_Analytic), typeof(scr_RenderSettings),
			typeof(scr_VideoManager), typeof(scr_ScoreManager), typeof(scr_ResourceManager), typeof(scr_TrapCardManager), typeof(scr_GoldCardManager), typeof(scr_OtherCardManager),
			typeof(LocalNotificationManager), typeof(ControlsPrefManager) })
			main.AddComponent(manager);
		// The ambient brightness of the title, the controls tutorial and each level: neutral.
		main.GetComponent<scr_RenderSettings>().brightnessPerLevel.AddRange(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f });
		GameObject camera = new GameObject("GameCamera", typeof(Camera));
		camera.SetActive(false);
		// The cursor component and its sprite sit on children of the still-inactive camera.
		Add<scr_CameraScript>(camera).cursor = Add<scr_Cursor>(camera, "Cursor");
		camera.GetComponent<scr_CameraScript>().cursor.cursor = Add<UISprite>(camera, "CursorSprite");
		GameObject ui = new GameObject("UI Root");
		ui.SetActive(false);
		// The two on-screen controllers each get a background and knob sprite.
		foreach (string side in new[] { "LeftController", "RightController" })
		{
			ControllerScript controller = Add<ControllerScript>(ui, side);
			controller.background = Add<UISprite>(controller.gameObject, "Background");
			controller.knob = Add<UISprite>(controller.gameObject, "Knob");
		}
		Add<UICamera>(ui, "UICamera2D").gameObject.AddComponent<Camera>();
		scr_PanelManager panels = Add<scr_PanelManager>(ui);
		panels.container2d = Child(ui, "Container2D");
		panels.blackSlider = Add<scr_Panel_BlackSlider>(ui, "BlackSlider");
		panels.blackSlider.slider = Child(panels.blackSlider.gameObject, "Slider").transform;
		panels.sidebars = Add<scr_Panel_Cinematic>(ui, "Sidebars");
		Add<UIPanel>(panels.sidebars.gameObject);
		// Two black screen panels; only the first gets a sprite child.
		panels.blackScreenPanel = Add<UIPanel>(ui, "BlackScreen");
		panels.superBlackScreenPanel = Add<UIPanel>(ui, "SuperBlackScreen");
		Add<UISprite>(panels.blackScreenPanel.gameObject, "Sprite");
		scr_OffScreen_Indicator_Manager indicators = Add<scr_OffScreen_Indicator_Manager>(ui, "OffScreenIndicators");
		indicators.indicatorContainer = indicators.gameObject;
		indicators.indicatorPrefab = Add<scr_OffScreen_Indicator>(prefabs, "Indicator").gameObject;
		Panel("Loading");
		scr_Panel_TitleScreen title = Add<scr_Panel_TitleScreen>(Panel("TitleScreen"));
		title.exitTween = Add<TweenPosition>(title.gameObject);
		// The sigil is put on the registered Background prefab, found through its resource key.
		Add<scr_Panel_Background>(Panel("Background")).sigil = Child(Resources.assets["Panels/Panel_Background"] as GameObject, "Sigil");
		scr_TalentTree tree = Add<scr_TalentTree>(Panel("TalentTree"));
		// All three talent trees share one prefab object.
		tree.passiveTreePrefab = tree.attackTreePrefab = tree.mobilityTreePrefab = Child(prefabs, "Tree");
		HudPanel();
		MissionsPage();
		Build3DCards();
		BuildCharacterSelection();
		// Activating Main first wakes its managers before the camera and UI root components.
		main.SetActive(true);
		camera.SetActive(true);
		ui.SetActive(true);
	}

	// The lobby scene: its intro, its tables and the avatar's spawn point.
	static void BuildLobby()
	{
		GameObject lobby = new GameObject("Lobby");
		// The lobby is built inactive and activated once its intro, light and animator are set.
		lobby.SetActive(false);
		Add<scr_LobbyManager>(lobby);
		// The lobby test compares only x and z of the avatar's position with this point, (3, 5).
		Add<wrp_SpawnPoint>(lobby, "SpawnPoint").transform.position = new Vector3(3, 0, 5);
		scr_Intro intro = Add<scr_Intro>(lobby, "Intro");
		intro.lobbyLight = Add<Light>(lobby, "Light");
		intro.animator = intro.gameObject.AddComponent<Animator>();
		lobby.SetActive(true);
	}

	// What an earlier session left in the data folder: the tutorial done, Aeon at level 2 (whose
	// rewards unlock BigMo and his skins) and some karma.
	void SeedSave()
	{
		// DataVersion equals the save manager's constant. Mission progress and karma are stored as
		// JSON strings; the karma tests start from this 100.
		var data = new Dictionary<string, object> { { "DataVersion", scr_SaveManager.SAVED_DATA_VERSION }, { "CardsTutorialCompleted", 1 },
			{ "PlayerMissions", "{\"PlayerLevelChar0\":2}" }, { "Karma", "{\"Karma\":100}" } };
		// File.Create replaces any save an earlier test left.
		using (FileStream file = File.Create(Path.Combine(dataPath, "Save.LoF")))
			new BinaryFormatter().Serialize(file, data);
	}

	// Starts the game on that data and runs it to the title, where the cards play their intro and
	// the reveal of BigMo; the animator's events end both, as the clips would.
	scr_Panel_3DCards_CharacterSelection StartToTitle()
	{
		SeedSave();
		BuildStartScene();
		// Loading the Lobby scene then runs BuildLobby.
		EngineLoop.sceneBuilders["Lobby"] = BuildLobby;
		EngineLoop.RunFor(1);
		scr_Panel_3DCards_CharacterSelection cards = UnityEngine.Object.FindObjectOfType<scr_Panel_3DCards_CharacterSelection>();
		// SendMessage calls EndIntro on the cards' object in place of the intro clip's event. The
		// same is done with EndUnlock for BigMo's reveal.
		cards.SendMessage("EndIntro");
		EngineLoop.RunFor(1);
		cards.SendMessage("EndUnlock");
		EngineLoop.RunFor(1);
		return cards;
	}

	[Fact]
	public void AnUnlockedHeroOnNormalStartsARunInTheLobby()
	{
		scr_Panel_3DCards_CharacterSelection cards = StartToTitle();
		UICamera.Click(cards.buttonBigMo.gameObject);
		EngineLoop.RunFor(1.5f);
		UICamera.Click(GameObject.Find("ButtonTabSkins"));
		EngineLoop.RunFor(1);
		UICamera.Click(GameObject.Find("SkinButton (2)"));
		EngineLoop.RunFor(1);
		UICamera.Click(UnityEngine.Object.FindObjectOfType<scr_Panel_CharacterSelection>().diffSection.normalButton.gameObject);
		// Picks BigMo on the third skin at normal difficulty, then gives the run time to reach the
		// lobby.
		EngineLoop.RunFor(12);

		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.True(scr_GameManager.Instance.m_LobbyLoaded);
		Assert.Equal(CharacterEnum.BigMo, scr_GOList.Instance.currentCharacter);
		Vector3 spawned = scr_GOList.Instance.GetCurrentAvatar().transform.position;
		Assert.Equal(new Vector2(3, 5), new Vector2(spawned.x, spawned.z));
		Assert.Equal(2, scr_GOList.Instance.GetCurrentAvatarScript().keys);
		Assert.Equal((int)CharacterEnum.BigMo, scr_SaveManager.instance.GetInt("LastCharacterPlayed", -1, false));
		Assert.Equal((int)Difficulty.NormalMode, scr_SaveManager.instance.GetInt("LastDifficultyPlayed", -1, false));
		// After BigMo's first unlock this flag reads false, whatever the default passed here.
		Assert.False(scr_SaveManager.instance.GetBool("BigMoFirstUnlock", true, false));
		Assert.Equal(2, scr_SaveManager.instance.GetInt("BigMoLastColor", 0, false));
		// Set by BigMo's background video, the FateData named BigMoBackground built in the Start
		// scene.
		Assert.True(scr_SaveManager.instance.GetBool("BigMoBackground_Watched", false, false));
		Assert.Equal(100 - 30, scr_Player.Instance.karma.karma);
	}

	[Fact]
	public void LockedHeroesAndDifficultiesAreRefusedAndCostNoKarma()
	{
		scr_Panel_3DCards_CharacterSelection cards = StartToTitle();
		UICamera.Click(cards.buttonMukai.gameObject);
		EngineLoop.RunFor(1.5f);
		// Mukai is locked, so clicking his card opens no character selection panel.
		Assert.Null(UnityEngine.Object.FindObjectOfType<scr_Panel_CharacterSelection>());

		UICamera.Click(cards.buttonBigMo.gameObject);
		EngineLoop.RunFor(1.5f);
		scr_Panel_CharacterSelection selection = UnityEngine.Object.FindObjectOfType<scr_Panel_CharacterSelection>();
		// Hard mode is still locked for BigMo, so this click must not start a run.
		UICamera.Click(selection.diffSection.hardButton.gameObject);
		EngineLoop.RunFor(1);
		UICamera.Click(GameObject.Find("ButtonNext"));
		EngineLoop.RunFor(1);
		// NextCharacter moved the selection from BigMo to Mukai; a normal start on him is then
		// refused as well.
		Assert.Equal(CharacterEnum.Mukai, selection.currCharSelected);
		UICamera.Click(selection.diffSection.normalButton.gameObject);
		EngineLoop.RunFor(3);

		Assert.IsType<scr_CharacterSelection>(scr_GameManager.Instance.currentGameState);
		// The last hero stays the one just unlocked, as its first unlock saved it.
		Assert.Equal((int)CharacterEnum.BigMo, scr_SaveManager.instance.GetInt("LastCharacterPlayed", -1, false));
		// Karma stays at the seeded 100, since neither refusal spent BigMo's cost.
		Assert.Equal(100, scr_Player.Instance.karma.karma);
	}
}
