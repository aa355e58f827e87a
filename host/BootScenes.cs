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
	/// Instance (a tower's among them), with the prefabs they instantiate (the four heroes, the
	/// rewards manager) and the fates with their videos; the game camera; the UI root with its 2D
	/// and 3D cameras, the panel manager (its containers, side bars, black slider, filter, screens
	/// and tooltip), the off-screen indicators and the HUD sticks. The panels that the boot asks for
	/// are put in the Resources. Returns the game manager.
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
		// The managers of a tower: pools, and the gold, trap and other cards.
		foreach (System.Type manager in new[] { typeof(scr_Pooler), typeof(scr_TrapCardManager), typeof(scr_GoldCardManager), typeof(scr_OtherCardManager) })
			Child(main, manager.Name.Substring(4)).AddComponent(manager);
		PowerInfoManager(Child(main, "PowerInfoManager"));
		// The deaths counted over all runs: the first death and the first run are told by it.
		Child(main, "StatsManager").AddComponent<scr_StatsManager>().statistics.Add(new scr_Stat { statName = "PlayerDieCount", global = true });
		Child(main, "PermanentBuffManager").AddComponent<scr_PermanentBuffManager>();
		scr_ScoreManager score = Child(main, "ScoreManager").AddComponent<scr_ScoreManager>();
		score.globalMultiplicatorPerLevel.AddRange(new float[] { 1, 1, 1, 1, 1, 1 });
		score.pointPerLevelCompletion.AddRange(new[] { 100, 100, 100, 100, 100, 100 });
		Child(main, "NetworkLeaderboard").AddComponent<NetworkLeaderboardManager>();
		scr_MiscellaneousManager misc = Child(main, "MiscellaneousManager").AddComponent<scr_MiscellaneousManager>();
		misc.healthBarPrefabs = new[] { Prefab("HealthBar") };
		misc.healthBarPrefabs[0].AddComponent<scr_HealthBar_V2>().fill = Child(misc.healthBarPrefabs[0], "Fill").transform;
		scr_LootManager loot = Child(main, "LootManager").AddComponent<scr_LootManager>();
		foreach (LoF.chestType type in System.Enum.GetValues(typeof(LoF.chestType)))
			foreach (string locked in new[] { "", "Locked" })
			{
				scr_Loot_Chest chest = Prefab("loot" + type + "Chest" + locked).AddComponent<scr_Loot_Chest>();
				chest.type = type;
				loot.chestPrefabs.Add(chest.gameObject);
			}
		loot.lootKey = Prefab("LootKey");
		loot.lootKey.AddComponent<scr_Loot>().lootType = LoF.lootType.Key;
		scr_FloatingTextManager texts = Child(main, "FloatingTextManager").AddComponent<scr_FloatingTextManager>();
		texts.parameters.myPanel = Child(main, "FloatingTexts").AddComponent<UIPanel>();
		// A text per resource, shown for a second.
		foreach (LoF.resourceType type in System.Enum.GetValues(typeof(LoF.resourceType)))
			texts.floatingTextType.Add(new FloatingResourcesParameters { myType = type, myDuration = 1f });
		texts.floatingTextPrefab = Prefab("FloatingText");
		scr_FloatingText text = texts.floatingTextPrefab.AddComponent<scr_FloatingText>();
		text.label = Child(text.gameObject, "Label").AddComponent<UILabel>();
		text.sprite = Child(text.gameObject, "Sprite").AddComponent<UISprite>();
		scr_Player player = Child(main, "Player").AddComponent<scr_Player>();
		player.rewardManagerPrefab = Prefab("RewardsManager");
		// The missions that each player level needs, and Aeon's reward for his first level: his skins.
		player.totalMissionsForLevel.AddRange(new[] { 1, 2, 4, 6, 8, 10, 12, 15, 18, 21, 24, 27, 30 });
		scr_UnlockColorSwap skins = ScriptableObject.CreateInstance<scr_UnlockColorSwap>();
		player.rewardManagerPrefab.AddComponent<scr_LevelUnlockManager>().aeonRewards.Add(skins);
		player.aeonPrefab = Avatar<scr_Avatar_Aeon>("Aeon").gameObject;
		player.bigMoPrefab = Avatar<scr_Avatar_BigMo>("BigMo").gameObject;
		scr_Avatar_Mukai mukai = Avatar<scr_Avatar_Mukai>("Mukai");
		player.mukaiPrefab = mukai.gameObject;
		mukai.attackSpirit = Child(mukai.gameObject, "AttackSpirit");
		scr_MukaiAttackSpirit spirit = mukai.attackSpirit.AddComponent<scr_MukaiAttackSpirit>();
		spirit.link = Child(mukai.attackSpirit, "Link");
		spirit.deathFxPrefab = Prefab("SpiritDeathFX");
		spirit.deathFxDummy = mukai.attackSpirit.transform;
		scr_Avatar_Rasimov rasimov = Avatar<scr_Avatar_Rasimov>("Rasimov");
		player.rasimovPrefab = rasimov.gameObject;
		// The life essence that each of his level ups takes; his shadow trail, his big shot's mesh
		// and charged effect, and his flames.
		rasimov.baseLevelUpEssence = new[] { 10, 20, 30 };
		rasimov.shadowTrail = Child(rasimov.gameObject, "ShadowTrail");
		rasimov.chargingBigMesh = Child(rasimov.gameObject, "BigShot");
		rasimov.chargedBigFx = Child(rasimov.gameObject, "BigShotCharged");
		rasimov.basicAttackParameters.muzzle = Child(rasimov.gameObject, "Muzzle").AddComponent<ParticleSystem>();
		UserInput(Child(main, "UserInput"));
		Child(main, "LocalNotificationManager").AddComponent<LocalNotificationManager>();
		Child(main, "ControlsPrefManager").AddComponent<ControlsPrefManager>();
		LoF_AudioManager audio = Child(main, "AudioManager").AddComponent<LoF_AudioManager>();
		audio.volumeParameters.musicIDString = "{7c1e5a0e-4f5d-4c3b-9a51-0a6f3b2d9e01}";
		audio.volumeParameters.sfxIDString = "{7c1e5a0e-4f5d-4c3b-9a51-0a6f3b2d9e02}";
		// The ambient brightness of the title, the controls tutorial and each level: neutral.
		Child(main, "RenderSettings").AddComponent<scr_RenderSettings>().brightnessPerLevel.AddRange(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f });
		Child(main, "DataManager").AddComponent<scr_DataManager>();
		Child(main, "CinematicManager").AddComponent<scr_CinematicManager>();
		scr_GameManager game = Child(main, "GameManager").AddComponent<scr_GameManager>();
		game.buildType = buildType;
		// The fates: three ending videos per hero, and the video manager with its movie player.
		FateManager fates = Child(main, "FateManager").AddComponent<FateManager>();
		scr_VideoManager videos = Child(main, "VideoManager").AddComponent<scr_VideoManager>();
		videos.videoPlayer = Child(videos.gameObject, "VideoPlayer").AddComponent<scr_VideoPlayerWindows>();
		videos.videoPaths = new string[12];
		for (int i = 0; i < videos.videoPaths.Length; i++)
		{
			FateData fate = ScriptableObject.CreateInstance<FateData>();
			fate.character = (LoF.CharacterEnum)(i / 3);
			fate.uniqueName = fate.character + "Fate" + (i % 3 + 1);
			fate.videoIndex = i;
			videos.videoPaths[i] = "Videos/" + fate.uniqueName + ".mp4";
			fates.fateList.Add(fate);
		}

		// The capture helper (its keys act in cheat mode only) and the cinematic camera.
		Child(main, "VideoCapture").AddComponent<scr_VideoCaptureHudSettings>();
		Child(Child(main, "CinematicCamera"), "Camera").AddComponent<Camera>();

		GameObject camera = Child(main, "GameCamera");
		camera.AddComponent<Camera>();
		scr_CameraScript cameraScript = camera.AddComponent<scr_CameraScript>();
		cameraScript.cursor = camera.AddComponent<scr_Cursor>();
		cameraScript.defaultInGameOffset = new Vector3(-10f, 14f, -10f);
		cameraScript.defaultInGameAngle = new Vector3(45f, 45f, 0f);
		cameraScript.cursor.cursor = Child(camera, "Cursor").AddComponent<UISprite>();
		// Its effects (bullet time, hit, death, weather...), each off until the game shows it.
		foreach (System.Reflection.FieldInfo field in typeof(scr_CameraScript).GetFields())
			if (field.FieldType == typeof(GameObject))
			{
				GameObject effect = Child(camera, field.Name);
				effect.SetActive(false);
				field.SetValue(cameraScript, effect);
			}
		cameraScript.level6Light = Prefab("Level6Light");
		Child(cameraScript.level6Light, "Light").AddComponent<Light>();

		GameObject ui = new GameObject("UI Root");
		ui.SetActive(false);
		ui.AddComponent<UIRoot>();
		scr_PanelManager panels = Child(ui, "PanelManager").AddComponent<scr_PanelManager>();
		panels.container2d = Child(ui, "Container2D");
		// The 3D kits' container, at the UI root's scale.
		panels.container3d = Child(ui, "Container3D");
		panels.container3d.transform.localScale = Vector3.one * 0.002f;
		panels.cinematic = Child(ui, "CinematicBars").AddComponent<scr_Panel_Cinematic>();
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
		foreach (UIPanel screen in new[] { panels.blackScreenPanel, panels.superBlackScreenPanel })
			Child(screen.gameObject, "Sprite").AddComponent<UISprite>();
		panels.blackFilterPanel.alpha = panels.blackScreenPanel.alpha = panels.superBlackScreenPanel.alpha = 0f;
		panels.blackFilterFadeInRate = panels.blackFilterFadeOutRate = panels.blackScreenFadeInRate = panels.blackScreenFadeOutRate = 4f;
		panels.superBlackScreenFadeInRate = panels.superBlackScreenFadeOutRate = 4f;
		panels.vignetingPanel = Child(ui, "Vignette").AddComponent<UIPanel>();
		panels.vignetingPanel.gameObject.AddComponent<scr_Vigneting>();
		panels.toolTipPanel = Child(ui, "ToolTip").AddComponent<scr_PanelToolTip>();
		panels.toolTipPanel.content = Child(panels.toolTipPanel.gameObject, "Content");
		panels.toolTipPanel.label = panels.toolTipPanel.content.AddComponent<UILabel>();
		panels.toolTipPanel.content.SetActive(false);
		Child(ui, "UICamera2D").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
		Child(ui, "UICamera3D").AddComponent<Camera>();
		Child(ui, "UICamera3DFX").AddComponent<Camera>();
		scr_OffScreen_Indicator_Manager indicators = Child(ui, "OffScreenIndicators").AddComponent<scr_OffScreen_Indicator_Manager>();
		indicators.indicatorContainer = indicators.gameObject;
		indicators.indicatorPrefab = Prefab("Indicator");
		indicators.indicatorPrefab.AddComponent<scr_OffScreen_Indicator>();
		foreach (IndicatorsTypeEnum type in System.Enum.GetValues(typeof(IndicatorsTypeEnum)))
			indicators.itemToDisplay.Add(new scr_OffScreen_Indicator_SubManager { type = type });
		Controller(ui, "LeftController");
		Controller(ui, "RightController");
		foreach (string panel in new[] { "Loading", "TitleScreen", "Continue", "TesterTitleScreen" })
			Resources.assets["Panels/Panel_" + panel] = Prefab("Panel_" + panel).AddComponent<UIPanel>().gameObject;
		TesterTitleScreen((GameObject)Resources.assets["Panels/Panel_TesterTitleScreen"]);

		main.SetActive(true);
		ui.SetActive(true);
		return game;
	}

	// The movement axes, on the keys of the "Up", "Down", "Left" and "Right" controls.
	public static scr_UserInput UserInput(GameObject go)
	{
		scr_UserInput input = go.AddComponent<scr_UserInput>();
		input.horizontalAxis.positiveKey = "Right";
		input.horizontalAxis.negativeKey = "Left";
		input.verticalAxis.positiveKey = "Up";
		input.verticalAxis.negativeKey = "Down";
		input.horizontalAxis.activeWeight = input.verticalAxis.activeWeight = 10f;
		input.horizontalAxis.deadWeight = input.verticalAxis.deadWeight = 10f;
		return input;
	}

	// The tester build's title: the buttons of its flows, the Next button of the scripted run and
	// the frame counter.
	static void TesterTitleScreen(GameObject panel)
	{
		scr_Panel_TesterTitleScreen script = panel.AddComponent<scr_Panel_TesterTitleScreen>();
		script.background = Child(panel, "Background");
		script.titleScreen = Child(panel, "TitleScreen");
		foreach (string flow in new[] { "StartTestLevel3", "StartTestLevel6", "StartVideo", "StartScripted", "StartNormaly" })
			Button(script.titleScreen, flow, script);
		script.scriptedScreen = Child(panel, "ScriptedScreen");
		script.nextButton = Button(script.scriptedScreen, "Next", script);
		script.frameCounter = Child(panel, "FrameCounter");
		script.frameCounterLabel = script.frameCounter.AddComponent<UILabel>();
	}

	static GameObject Button(GameObject parent, string handler, MonoBehaviour target)
	{
		GameObject button = Child(parent, "Button" + handler);
		button.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, handler));
		return button;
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

	// An avatar prefab: the player's body, the hero's script (with its hero), its animator and its
	// teleport effect.
	static T Avatar<T>(string name) where T : scr_Avatar
	{
		GameObject avatar = Prefab(name);
		avatar.tag = "Player";
		avatar.layer = LoF.Layer.Character;
		avatar.AddComponent<CharacterController>();
		T script = avatar.AddComponent<T>();
		script.currentCharacter = (LoF.CharacterEnum)System.Enum.Parse(typeof(LoF.CharacterEnum), name);
		script.animator = avatar.AddComponent<Animator>();
		script.teleportParameters.leftHandDummy = Child(avatar, "LeftHand");
		script.teleportParameters.rightHandDummy = Child(avatar, "RightHand");
		script.teleportParameters.enterTeleportFX = script.teleportParameters.exitTeleportFX = script.teleportParameters.teleportHandsFXPrefab = Prefab(name + "TeleportFX");
		script.originalMat = new Material((Shader)null);
		script.meshes.Add(Child(avatar, "Mesh"));
		script.meshes[0].AddComponent<MeshRenderer>().sharedMaterial = script.originalMat;
		script.playerSpeed = 6f;
		script.mobilityParameters.speed = 20f;
		script.mobilityParameters.chargePerRoom = 2;
		script.mobilityParameters.findSuitableTargetPrecision = 8;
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
