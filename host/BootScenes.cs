// What the boot scenes hold, built as the engine would load them: each object inactive while its
// components are added and their references set, then activated (Awake, OnEnable).
using UnityEngine;

public static class BootScenes
{
	public const string FirstScene = "Loader";

	public static void Register()
	{
		EngineLoop.sceneBuilders[FirstScene] = BuildLoader;
		EngineLoop.sceneBuilders["LOADSCENE"] = BuildLoadingScene;
		EngineLoop.sceneBuilders["Start"] = () => BuildStartScene();
	}

	// The first scene: the loader with its three panels, hidden by its Awake.
	static void BuildLoader()
	{
		GameObject loader = new GameObject("Loader");
		loader.SetActive(false);
		scr_minimalistLoader script = loader.AddComponent<scr_minimalistLoader>();
		script.downloaderPrompt = Child(loader, "DownloaderPrompt");
		script.background = Child(loader, "Background");
		script.error = Child(loader, "Error");
		loader.SetActive(true);
	}

	// LOADSCENE: the loading manager, its video manager, the UI root and the two prefabs it adds.
	static void BuildLoadingScene()
	{
		GameObject root = new GameObject("UI Root");
		GameObject manager = new GameObject("LoadingSceneManager");
		manager.SetActive(false);
		scr_loadingSceneManager script = manager.AddComponent<scr_loadingSceneManager>();
		script.videoManager = new GameObject("VideoManager").AddComponent<scr_VideoManager>();
		script.UIRoot = root;
		script.fontCacherPrefab = Prefab("FontCacher");
		script.panelLoadingPrefab = Prefab("Panel_Loading");
		manager.SetActive(true);
	}

	/// <summary>
	/// The Start scene: the game manager and the managers that the game finds through their
	/// Instance, with the prefabs they instantiate (the four heroes, the rewards manager, a key); the
	/// game camera; the UI root with its cameras, the panel manager (its side bars, black slider,
	/// filter, screens, tooltip and 3D container), the off-screen indicators and the HUD sticks. The
	/// panels that the boot asks for are put in the Resources. Returns the game manager.
	/// </summary>
	public static scr_GameManager BuildStartScene(LoF.buildTypeEnum buildType = LoF.buildTypeEnum.Release)
	{
		GameObject main = new GameObject("Main");
		main.SetActive(false);
		main.AddComponent<scr_main>();
		Child(main, "SaveManager").AddComponent<scr_SaveManager>();
		Child(main, "PerformanceManager").AddComponent<scr_PerformanceManager>();
		Child(main, "DevManager").AddComponent<scr_DevManager>();
		Child(main, "Analytic").AddComponent<scr_Analytic>();
		Child(main, "GOList").AddComponent<scr_GOList>();
		Child(main, "ResourceManager").AddComponent<scr_ResourceManager>();
		PowerInfoManager(Child(main, "PowerInfoManager"));
		Child(main, "StatsManager").AddComponent<scr_StatsManager>();
		Child(main, "PermanentBuffManager").AddComponent<scr_PermanentBuffManager>();
		Child(main, "ScoreManager").AddComponent<scr_ScoreManager>();
		Child(main, "NetworkLeaderboard").AddComponent<NetworkLeaderboardManager>();
		Child(main, "Pooler").AddComponent<scr_Pooler>();
		Child(main, "MiscellaneousManager").AddComponent<scr_MiscellaneousManager>();
		scr_LootManager loot = Child(main, "LootManager").AddComponent<scr_LootManager>();
		loot.lootKey = Prefab("LootKey");
		loot.lootKey.AddComponent<scr_Loot>().lootType = LoF.lootType.Key;
		Child(main, "TrapCardManager").AddComponent<scr_TrapCardManager>();
		Child(main, "GoldCardManager").AddComponent<scr_GoldCardManager>();
		Child(main, "OtherCardManager").AddComponent<scr_OtherCardManager>();
		scr_Player player = Child(main, "Player").AddComponent<scr_Player>();
		player.rewardManagerPrefab = Prefab("RewardsManager");
		player.rewardManagerPrefab.AddComponent<scr_LevelUnlockManager>();
		player.aeonPrefab = Avatar<scr_Avatar_Aeon>("Aeon").gameObject;
		player.bigMoPrefab = Avatar<scr_Avatar_BigMo>("BigMo").gameObject;
		scr_Avatar_Mukai mukai = Avatar<scr_Avatar_Mukai>("Mukai");
		player.mukaiPrefab = mukai.gameObject;
		mukai.attackSpirit = Child(mukai.gameObject, "AttackSpirit");
		mukai.attackSpirit.AddComponent<scr_MukaiAttackSpirit>().link = Child(mukai.attackSpirit, "Link");
		scr_Avatar_Rasimov rasimov = Avatar<scr_Avatar_Rasimov>("Rasimov");
		player.rasimovPrefab = rasimov.gameObject;
		// The life essence that each of his level ups takes.
		rasimov.baseLevelUpEssence = new[] { 10, 20, 30 };
		Child(main, "UserInput").AddComponent<scr_UserInput>();
		Child(main, "ControlsPrefManager").AddComponent<ControlsPrefManager>();
		LoF_AudioManager audio = Child(main, "AudioManager").AddComponent<LoF_AudioManager>();
		audio.volumeParameters.musicIDString = "{7c1e5a0e-4f5d-4c3b-9a51-0a6f3b2d9e01}";
		audio.volumeParameters.sfxIDString = "{7c1e5a0e-4f5d-4c3b-9a51-0a6f3b2d9e02}";
		// The ambient brightness of the title, the controls tutorial and each level: neutral.
		Child(main, "RenderSettings").AddComponent<scr_RenderSettings>().brightnessPerLevel.AddRange(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f });
		scr_GameManager game = Child(main, "GameManager").AddComponent<scr_GameManager>();
		game.buildType = buildType;

		GameObject camera = Child(main, "GameCamera");
		camera.AddComponent<Camera>();
		scr_CameraScript cameraScript = camera.AddComponent<scr_CameraScript>();
		cameraScript.cursor = camera.AddComponent<scr_Cursor>();
		cameraScript.cursor.cursor = Child(camera, "Cursor").AddComponent<UISprite>();

		GameObject ui = new GameObject("UI Root");
		ui.SetActive(false);
		scr_PanelManager panels = Child(ui, "PanelManager").AddComponent<scr_PanelManager>();
		panels.container2d = Child(ui, "Container2D");
		panels.sidebars = Child(ui, "Sidebars").AddComponent<scr_Panel_Cinematic>();
		panels.sidebars.gameObject.AddComponent<UIPanel>();
		panels.sidebars.forSideBars = true;
		scr_PanelSideBars sideArt = panels.sidebars.gameObject.AddComponent<scr_PanelSideBars>();
		sideArt.leftBar = Child(ui, "LeftBar").AddComponent<UITexture>();
		sideArt.rightBar = Child(ui, "RightBar").AddComponent<UITexture>();
		panels.blackSlider = Child(ui, "BlackSlider").AddComponent<scr_Panel_BlackSlider>();
		panels.blackSlider.slider = Child(panels.blackSlider.gameObject, "Slider").transform;
		panels.blackFilterPanel = Child(ui, "BlackFilter").AddComponent<UIPanel>();
		panels.blackScreenPanel = Child(ui, "BlackScreen").AddComponent<UIPanel>();
		panels.superBlackScreenPanel = Child(ui, "SuperBlackScreen").AddComponent<UIPanel>();
		Child(panels.blackScreenPanel.gameObject, "Sprite").AddComponent<UISprite>();
		Child(panels.superBlackScreenPanel.gameObject, "Sprite").AddComponent<UISprite>();
		panels.blackFilterPanel.alpha = panels.blackScreenPanel.alpha = panels.superBlackScreenPanel.alpha = 0f;
		panels.blackFilterFadeInRate = panels.blackFilterFadeOutRate = panels.blackScreenFadeInRate = panels.blackScreenFadeOutRate = 4f;
		panels.superBlackScreenFadeInRate = panels.superBlackScreenFadeOutRate = 4f;
		panels.container3d = Child(ui, "Container3D");
		panels.toolTipPanel = Child(ui, "ToolTip").AddComponent<scr_PanelToolTip>();
		panels.toolTipPanel.content = Child(panels.toolTipPanel.gameObject, "Content");
		panels.toolTipPanel.label = panels.toolTipPanel.content.AddComponent<UILabel>();
		panels.toolTipPanel.content.SetActive(false);
		Child(ui, "UICamera2D").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
		Child(ui, "UICamera3D").AddComponent<Camera>();
		scr_OffScreen_Indicator_Manager indicators = Child(ui, "OffScreenIndicators").AddComponent<scr_OffScreen_Indicator_Manager>();
		indicators.indicatorContainer = indicators.gameObject;
		indicators.indicatorPrefab = Prefab("Indicator");
		indicators.indicatorPrefab.AddComponent<scr_OffScreen_Indicator>();
		Controller(ui, "LeftController");
		Controller(ui, "RightController");
		foreach (string panel in new[] { "Loading", "TitleScreen", "Continue", "TesterTitleScreen" })
			Resources.assets["Panels/Panel_" + panel] = Prefab("Panel_" + panel).AddComponent<UIPanel>().gameObject;

		main.SetActive(true);
		ui.SetActive(true);
		return game;
	}

	// The powers, each named as the game knows it and with its materials, and the talent tree's
	// prices by tier (mana, and health for Rasimov).
	static void PowerInfoManager(GameObject go)
	{
		scr_PowerInfoManager powers = go.AddComponent<scr_PowerInfoManager>();
		foreach (object manager in new object[] { powers.passive, powers.mobility, powers.attack, powers.relics })
			foreach (System.Reflection.FieldInfo field in manager.GetType().GetFields())
			{
				object value = field.GetValue(manager);
				if (value is scr_Power)
					((scr_Power)value).internalName = field.Name;
				else if (value is scr_Relic)
					((scr_Relic)value).internalName = field.Name;
				// The materials that a power holds per hero.
				if (value != null)
					foreach (System.Reflection.FieldInfo materials in value.GetType().GetFields())
						if (materials.FieldType == typeof(Material[]))
							materials.SetValue(value, new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) });
			}
		powers.manaPriceByTier = new[] { new Vector2(10, 10), new Vector2(20, 30), new Vector2(40, 50), new Vector2(60, 70) };
		powers.healthPriceByTier = new[] { new Vector2(1, 1), new Vector2(2, 2), new Vector2(3, 3), new Vector2(4, 4) };
	}

	// An avatar prefab: the hero's script, its hero and its animator.
	static T Avatar<T>(string name) where T : scr_Avatar
	{
		GameObject avatar = Prefab(name);
		T script = avatar.AddComponent<T>();
		script.currentCharacter = (LoF.CharacterEnum)System.Enum.Parse(typeof(LoF.CharacterEnum), name);
		script.animator = avatar.AddComponent<Animator>();
		return script;
	}

	// A HUD stick: its background and knob.
	static void Controller(GameObject ui, string name)
	{
		GameObject stick = Child(ui, name);
		ControllerScript script = stick.AddComponent<ControllerScript>();
		script.background = stick.AddComponent<UISprite>();
		script.knob = Child(stick, "Knob").AddComponent<UISprite>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// A prefab asset: kept out of the scene under an inactive holder, so that only its clones run.
	static GameObject prefabs;
	static GameObject Prefab(string name)
	{
		if (prefabs == null)
		{
			prefabs = new GameObject("[prefabs]");
			prefabs.SetActive(false);
			Object.DontDestroyOnLoad(prefabs);
		}
		return Child(prefabs, name);
	}
}
