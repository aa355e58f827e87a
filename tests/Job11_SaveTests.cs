// Job 11, save and continue: the save store (Save.LoF and PlayerPrefs) and its data-version
// migration, the run snapshot (Save.State) written on a thread, and the Continue panel that resumes
// the saved run at the next start or deletes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job11_SaveTests : GameTest
{
	string StatePath { get { return Path.Combine(dataPath, "Save.State"); } }

	[Fact]
	public void DataAndRunAreReadBackAndTheRunResumedAtTheNextStart()
	{
		StartScene();
		scr_SaveManager.instance.SetInt("PlayerDieCount", 42, false);
		scr_SaveManager.instance.SetFloat("MusicVolume", 0.25f, true);
		SaveRunInActTwoLobby(avatar => avatar.health = 1);
		Application.Quit();

		NewStart();
		StartScene();
		Assert.Equal(42, scr_SaveManager.instance.GetInt("PlayerDieCount", 0, false));
		Assert.Equal(0.25f, scr_SaveManager.instance.GetFloat("MusicVolume", 1f, true));
		scr_Panel_Continue panel = GameObject.Find("Panel_Continue").GetComponent<scr_Panel_Continue>();
		Assert.Equal("You were playing Mukai_Special in Level 4", panel.label1.text);

		UICamera.Click(panel.transform.Find("YesButton").gameObject);
		EngineLoop.RunFor(2);
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(3, scr_GameManager.levelIndex);
		Assert.Equal(2, scr_GameManager.actIndex);
		Assert.Equal(CharacterEnum.Mukai, scr_GOList.Instance.currentCharacter);
		Assert.Equal(1, scr_GOList.Instance.GetCurrentAvatarScript().health);
		Assert.False(GameObject.Find("Panel_Continue"));
		Assert.Equal(0f, scr_PanelManager.Instance.superBlackScreenPanel.alpha);
		Assert.Equal(new Vector3(0, 2000, 0), scr_PanelManager.Instance.blackSlider.slider.localPosition);
		// The lobby's missions page shows the mission the run saved.
		scr_Panel_NextMissions missions = scr_PanelManager.Instance.GetPanel("NextMissions").GetComponent<scr_Panel_NextMissions>();
		Assert.True(missions.FirstLobbyWithSaveStateLoaded);
		Assert.Equal(1, missions.missionPanels[0].mission.uniqueID);
	}

	// A saved run naming a mission the game no longer holds is read back without it, so the next
	// snapshot is written.
	[Fact]
	public void MissionNoLongerHeldIsDroppedFromTheSavedRun()
	{
		StartScene();
		scr_SaveState state = new scr_SaveState { stats = new List<scr_SaveState.SavedStat>(), recentlyCompletedMissionsID = new List<int> { 1, 999 } };
		scr_StatsManager.Instance.LoadState(state, achievementPeriod.Playthrough);
		scr_StatsManager.Instance.SaveState(state);
		Assert.Equal(new List<int> { 1 }, state.recentlyCompletedMissionsID);
	}

	// A run that is not resumed is deleted at the next start: a dead one is not offered, a live
	// one can be declined.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RunNotResumedIsDeleted(bool dead)
	{
		StartScene();
		SaveRunInActTwoLobby(avatar => avatar.health = dead ? 0 : 2);
		Application.Quit();

		NewStart();
		StartScene();
		GameObject panel = GameObject.Find("Panel_Continue");
		Assert.Equal(!dead, (bool)panel);
		if (!dead)
			UICamera.Click(panel.transform.Find("NoButton").gameObject);
		// The title is assigned four frames after the delete is asked, which the game takes as
		// time enough for the delete thread.
		WaitForStateThread();
		EngineLoop.RunFor(1);
		Assert.IsType<scr_TitleScreen>(scr_GameManager.Instance.currentGameState);
		Assert.False(File.Exists(StatePath));
		Assert.False(GameObject.Find("Panel_Continue"));
	}

	// Data of the PlayerPrefs era (before version 9) is moved to the file, the listed settings
	// staying in PlayerPrefs, and before version 8 the progress is reset to the kept keys. Data of
	// a newer version is reset; a file reset by ResetDatas is of the current version, so the
	// PlayerPrefs are not migrated again.
	[Theory]
	[InlineData(7, "PlayerDieCount")]
	[InlineData(8, "PlayerDieCount Karma")]
	[InlineData(10, "")]
	[InlineData(0, "")]
	public void DataVersionMigration(int version, string kept)
	{
		bool playerPrefsEra = version == 7 || version == 8;
		if (!playerPrefsEra)
		{
			scr_SaveManager old = NewSaveManager();
			old.SetString("Karma", "{}", false);
			old.SetInt("PlayerDieCount", 3, false);
			old.SetInt("DataVersion", version, false);
			old.SaveFile();
			if (version == 0)
				scr_SaveManager.ResetDatas();
			NewStart();
		}
		PlayerPrefs.SetInt("DataVersion", playerPrefsEra ? version : 7);
		PlayerPrefs.SetString("PlayerPrefKeys", "{\"Count\":3,\"Key0\":\"MusicVolume\",\"Key1\":\"PlayerDieCount\",\"Key2\":\"Karma\"}");
		PlayerPrefs.SetFloat("MusicVolume", 0.5f);
		if (playerPrefsEra)
		{
			PlayerPrefs.SetInt("PlayerDieCount", 3);
			PlayerPrefs.SetString("Karma", "{}");
		}
		NewSaveManager();
		NewStart();

		scr_SaveManager save = NewSaveManager();
		Assert.Equal(scr_SaveManager.SAVED_DATA_VERSION, save.GetInt("DataVersion", 0, false));
		Assert.Equal(kept.Contains("PlayerDieCount") ? 3 : 0, save.GetInt("PlayerDieCount", 0, false));
		Assert.Equal(kept.Contains("Karma") ? "{}" : "", save.GetString("Karma", false));
		Assert.Equal(0.5f, save.GetFloat("MusicVolume", 1f, true));
		Assert.Equal(!playerPrefsEra, PlayerPrefs.HasKey("PlayerPrefKeys"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TwoAndThreeArgumentFormsReadTheSameStore(bool playerPref)
	{
		scr_SaveManager save = NewSaveManager();
		Assert.Equal("", save.GetString("Name", playerPref));
		Assert.Equal("Aeon", save.GetString("Name", "Aeon", playerPref));
		save.SetString("Name", "Mukai", playerPref);
		Assert.Equal("Mukai", save.GetString("Name", playerPref));
		Assert.Equal("Mukai", save.GetString("Name", "Aeon", playerPref));
		Assert.Equal(playerPref, PlayerPrefs.HasKey("Name"));
	}

	// A run as Mukai on normal, played through act 1 (the third tower left as the act's end leaves
	// it): the act 2 lobby saves it.
	void SaveRunInActTwoLobby(Action<scr_Avatar> hit)
	{
		scr_GOList.Instance.SetAvatar(CharacterEnum.Mukai);
		scr_GameManager.Instance.ChangeDifficulty((int)Difficulty.NormalMode, CharacterEnum.Mukai);
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Mukai);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(1);
		hit(scr_GOList.Instance.GetCurrentAvatarScript());
		scr_GameManager.levelIndex = 3;
		scr_GameManager.actIndex = 2;
		scr_GameManager.Instance.ReturnToLobby();
		EngineLoop.RunFor(1.5f);
		WaitForStateThread();
		Assert.True(File.Exists(StatePath));
	}

	// The snapshot is written (or deleted) on a thread, started a frame or more after it is asked.
	static void WaitForStateThread()
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		for (int i = 0; i < 60 && typeof(scr_SaveManager).GetField("_StateCo", flags).GetValue(scr_SaveManager.instance) != null; i++)
			EngineLoop.Step();
		Thread writer = (Thread)typeof(scr_SaveManager).GetField("_Writer", flags).GetValue(scr_SaveManager.instance);
		Assert.True(writer == null || writer.Join(5000));
	}

	static scr_SaveManager NewSaveManager()
	{
		return new GameObject("SaveManager", typeof(scr_SaveManager)).GetComponent<scr_SaveManager>();
	}

	// A prefab asset of the shared holder, with bare components.
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = TestScenes.Prefab(name);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	// What the Start scene holds for this job: the managers, the camera, the sticks, the UI root
	// with the panel manager's screens, and the prefabs they are given; then the game boots.
	static void StartScene()
	{
		GameObject root = new GameObject("Start");
		root.SetActive(false);
		Add<scr_SaveManager>(root, "SaveManager");
		Add<scr_main>(root, "Main");
		Add<scr_PerformanceManager>(root, "PerformanceManager");
		Add<LoF_AudioManager>(root, "AudioManager");
		Add<scr_RenderSettings>(root, "RenderSettings").brightnessPerLevel.AddRange(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f });
		Add<scr_DevManager>(root, "DevManager");
		Add<scr_DataManager>(root, "DataManager");
		Add<scr_GameManager>(root, "GameManager").buildType = buildTypeEnum.Release;
		Add<scr_ResourceManager>(root, "ResourceManager");
		Add<scr_GOList>(root, "GOList");
		scr_CameraScript camera = Add<scr_CameraScript>(root, "GameCamera");
		camera.gameObject.AddComponent<Camera>();
		camera.cursor = Add<scr_Cursor>(camera.gameObject, "Cursor");
		camera.cursor.cursor = camera.cursor.gameObject.AddComponent<UISprite>();
		camera.bulletTimeTorus = Child(camera.gameObject, "BulletTimeTorus");
		camera.bulletTimeHighPerf = camera.bulletTimeLowPerf = Child(camera.gameObject, "BulletTimeFX");
		scr_OffScreen_Indicator_Manager indicators = Add<scr_OffScreen_Indicator_Manager>(root, "OffScreenIndicators");
		indicators.indicatorContainer = indicators.gameObject;
		indicators.indicatorPrefab = Prefab("Indicator", typeof(scr_OffScreen_Indicator));
		Add<ControlsPrefManager>(root, "ControlsPref");
		foreach (string side in new[] { "LeftController", "RightController" })
		{
			ControllerScript stick = Add<ControllerScript>(root, side);
			stick.background = Add<UISprite>(stick.gameObject, "Background");
			stick.knob = Add<UISprite>(stick.gameObject, "Knob");
		}
		Add<scr_UserInput>(root, "UserInput");
		scr_Player player = Add<scr_Player>(root, "Player");
		player.rewardManagerPrefab = Prefab("RewardManager", typeof(scr_LevelUnlockManager));
		player.aeonPrefab = Avatar(CharacterEnum.Aeon, typeof(scr_Avatar));
		player.bigMoPrefab = Avatar(CharacterEnum.BigMo, typeof(scr_Avatar));
		player.mukaiPrefab = Avatar(CharacterEnum.Mukai, typeof(scr_Avatar));
		player.rasimovPrefab = Avatar(CharacterEnum.Rasimov, typeof(scr_Avatar_Rasimov));
		Add<scr_StatsManager>(root, "StatsManager");
		Add<scr_ScoreManager>(root, "ScoreManager");
		Add<scr_TrapCardManager>(root, "TrapCardManager");
		Add<scr_GoldCardManager>(root, "GoldCardManager");
		Add<scr_OtherCardManager>(root, "OtherCardManager");
		scr_PowerInfoManager powers = Add<scr_PowerInfoManager>(root, "PowerInfoManager");
		powers.manaPriceByTier = powers.healthPriceByTier = new[] { new Vector2(10, 20), new Vector2(20, 40), new Vector2(40, 60), new Vector2(60, 90) };
		powers.attack.berzerk.materials = new[] { new Material((Shader)null) };
		foreach (object manager in new object[] { powers.passive, powers.mobility, powers.attack, powers.relics })
			foreach (FieldInfo f in manager.GetType().GetFields())
				if (f.GetValue(manager) is scr_Power)
					((scr_Power)f.GetValue(manager)).internalName = f.Name;
		Add<scr_PermanentBuffManager>(root, "PermanentBuffManager");
		Add<scr_Analytic>(root, "Analytic");
		scr_PanelManager panels = Add<scr_PanelManager>(root, "UI Root");
		panels.container2d = Child(panels.gameObject, "Container2D");
		panels.container3d = Child(panels.gameObject, "Container3D");
		panels.blackSlider = Add<scr_Panel_BlackSlider>(panels.gameObject, "BlackSlider");
		panels.blackSlider.slider = panels.blackSlider.transform;
		panels.blackSlider.hiddenPosition = panels.blackSlider.slider.localPosition = new Vector3(0, 2000, 0);
		panels.sidebars = Add<scr_Panel_Cinematic>(panels.gameObject, "Sidebars");
		panels.sidebars.gameObject.AddComponent<UIPanel>();
		panels.superBlackScreenPanel = Add<UIPanel>(panels.gameObject, "SuperBlackScreen");
		panels.blackScreenPanel = Add<UIPanel>(panels.gameObject, "BlackScreen");
		panels.superBlackScreenPanel.alpha = panels.blackScreenPanel.alpha = 0;
		panels.superBlackScreenFadeInRate = panels.superBlackScreenFadeOutRate = panels.blackScreenFadeInRate = panels.blackScreenFadeOutRate = 4;
		Resources.assets["Panels/Panel_Continue"] = ContinuePanel();
		scr_Panel_Background background = Prefab("Panel_Background", typeof(UIPanel), typeof(scr_Panel_Background)).GetComponent<scr_Panel_Background>();
		background.sigil = Child(background.gameObject, "Sigil");
		Resources.assets["Panels/Panel_Background"] = background.gameObject;
		scr_TalentTree tree = Prefab("Panel_TalentTree", typeof(scr_TalentTree)).GetComponent<scr_TalentTree>();
		tree.passiveTreePrefab = Prefab("PassiveTree");
		tree.attackTreePrefab = Prefab("AttackTree");
		tree.mobilityTreePrefab = Prefab("MobilityTree");
		Resources.assets["Panels/Panel_TalentTree"] = tree.gameObject;
		foreach (string name in new[] { "Loading", "TitleScreen" })
			Resources.assets["Panels/Panel_" + name] = Prefab("Panel_" + name, typeof(UIPanel));
		HudPanel();
		MissionsPage();
		root.SetActive(true);
		FirstTowerMission();
		EngineLoop.Run(10);
	}

	// The Continue panel: its texts, a picture per hero and the two buttons wired to it.
	static GameObject ContinuePanel()
	{
		scr_Panel_Continue panel = Prefab("Panel_Continue", typeof(UIPanel), typeof(scr_Panel_Continue)).GetComponent<scr_Panel_Continue>();
		panel.header = Add<UILabel>(panel.gameObject, "Header");
		panel.label1 = Add<UILabel>(panel.gameObject, "Label1");
		panel.label2 = Add<UILabel>(panel.gameObject, "Label2");
		foreach (string hero in new[] { "Aeon", "BigMo", "Mukai", "Rasimov" })
			panel.avatars.Add(Add<UITexture>(panel.gameObject, hero).gameObject);
		foreach (string button in new[] { "YesButton", "NoButton" })
			Add<UIButton>(panel.gameObject, button).onClick.Add(new EventDelegate(panel, button));
		return panel.gameObject;
	}

	static GameObject Avatar(CharacterEnum hero, Type script)
	{
		GameObject go = Prefab(hero.ToString(), typeof(Animator), script);
		scr_Avatar avatar = (scr_Avatar)go.GetComponent(script);
		avatar.animator = go.GetComponent<Animator>();
		avatar.currentCharacter = hero;
		avatar.originalMat = new Material((Shader)null);
		return go;
	}
}
