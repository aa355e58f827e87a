// Job 9, death and game over: a run started as the character selection starts it, from the Start
// scene through the lobby into the first room of a tower, where the avatar is hit to death; then
// the game over and its restart of the room, or the first death's result screen and the way back
// to the title. The test makes what the Resources and the FirstDeath scene hold for this path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;
using Object = UnityEngine.Object;

public class Job9_DeathTests : GameTest
{
	[Fact]
	public void DeathEndsTheRunAndTheRoomIsPlayedAgain()
	{
		scr_Level level = RunInFirstRoom(CharacterEnum.Mukai);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		scr_Room room = scr_GOList.Instance.GetCurrentRoomScript();
		scr_RoomConfig config = room.myConfig;
		Vector3 at = room.transform.position;
		scr_CameraScript camera = scr_GOList.Instance.GetCameraScript();
		// The run is saved; the room, built without enemies, has its fight over.
		Assert.True(File.Exists(StatePath));
		Assert.True(config.visited);

		// Two hits: the first breaks Mukai's shield, the second takes his last health.
		for (int i = 0; i < 2; i++)
		{
			avatar.ReceiveDamage(avatar.health, "Cultist");
			EngineLoop.RunFor(0.5f);
		}
		Assert.True(avatar.GetDeath());
		// The screen goes black: the death effect, then the black screen.
		EngineLoop.RunFor(1f);
		Assert.True(camera.deathBlackFX.activeSelf);
		EngineLoop.RunFor(2.5f);
		Assert.False(File.Exists(StatePath));
		Assert.Equal(1, scr_StatsManager.Instance.GetStat("PlayerDieCount", achievementPeriod.Global));
		Assert.Equal(1, scr_SaveManager.instance.GetInt("PlayerDieCount", 0, false));
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("GameOver"));
		Assert.Equal(1f, scr_PanelManager.Instance.blackScreenPanel.alpha);
		Assert.False(scr_PanelManager.Instance.GetPanelLevel().gameObject.activeSelf);
		Assert.False(camera.deathGrayFX.activeSelf || camera.deathBlackFX.activeSelf);

		UICamera.Click(scr_PanelManager.Instance.GetPanel("GameOver").transform.Find("RestartButton").gameObject);
		EngineLoop.RunFor(2f);
		WaitForStateThread();
		Assert.Null(scr_PanelManager.Instance.GetPanel("GameOver"));
		Assert.Equal(0f, scr_PanelManager.Instance.blackScreenPanel.alpha);
		Assert.Equal(inGameState.CardTable, level.currentLevelState);
		Assert.Equal(camStateEnum.onTable, camera.CameraState);
		// The room is built again from its card, where it stood, not yet fought.
		scr_Room again = scr_GOList.Instance.GetRoomScript(0);
		Assert.False(room);
		Assert.Same(config, again.myConfig);
		Assert.False(config.visited);
		Assert.Equal(at, again.transform.position);
		Assert.Equal(0, level.nbRoomEntered);
		Assert.False(avatar.GetDeath());
		Assert.Equal(avatar.MaxHealth, avatar.health);
		Assert.True(scr_SaveManager.instance.TryLoadState());
		Assert.True(scr_SaveManager.instance.saveStateLoading.continueUsed);
	}

	// Aeon's first death, when no run has ended in death yet: the screen clears on the FirstDeath
	// scene and its result screen, whose leave button goes back to the title.
	[Fact]
	public void FirstDeathShowsTheResultAndLeadsBackToTheTitle()
	{
		EngineLoop.sceneBuilders["FirstDeath"] = ResultScreen;
		RunInFirstRoom(CharacterEnum.Aeon);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		avatar.ReceiveDamage(avatar.health, "Cultist");
		EngineLoop.RunFor(4f);
		Assert.Equal("FirstDeath", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Null(scr_PanelManager.Instance.GetPanel("GameOver"));
		Assert.Equal(0f, scr_PanelManager.Instance.blackScreenPanel.alpha);
		Assert.True(scr_GameManager.Instance.InPostGameOver);
		scr_PostGameOver result = Object.FindObjectOfType<scr_PostGameOver>();
		Assert.Equal("ResultScreen_TitleDeath", result.titleLabel.text);

		EngineLoop.RunFor(3f);
		Assert.True(result.leaveButton.activeSelf);
		UICamera.Click(result.leaveButton);
		EngineLoop.RunFor(2f);
		Assert.IsType<scr_TitleScreen>(scr_GameManager.Instance.currentGameState);
		Assert.Equal("Start", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.False(scr_GameManager.Instance.InPostGameOver);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("TitleScreen"));
		Assert.Empty(scr_GOList.Instance.rooms);
		Assert.Equal(1, scr_StatsManager.Instance.GetStat("PlayerDieCount", achievementPeriod.Global));
	}

	// The FirstDeath scene: the result screen of the run, its level bar with the hero's first
	// reward node, and its leave button.
	static void ResultScreen()
	{
		GameObject go = new GameObject("Panel_PostGameOver");
		go.SetActive(false);
		go.AddComponent<UIPanel>();
		scr_PostGameOver result = Wire<scr_PostGameOver>(go);
		scr_LevelBar bar = result.levelBar;
		bar.nodeSocketList.Add(Child(bar.gameObject, "Socket"));
		bar.nodePrefab = Prefab("LevelNode");
		Wire<scr_LevelNode>(bar.nodePrefab);
		for (int i = 0; i < 4; i++)
		{
			bar.coloredOverdraw.Add(Child(bar.gameObject, "Overdraw" + i));
			Child(bar.coloredOverdraw[i], "FX").AddComponent<ParticleSystem>();
		}
		bar.characterColors.AddRange(new[] { Color.white, Color.white, Color.white, Color.white, Color.grey });
		result.leaveButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(result, "GoToMainMenu"));
		go.SetActive(true);
	}

	// Aeon's death is no first death after a death in an earlier session, nor in a tester build:
	// it ends on the game over.
	[Theory]
	[InlineData(buildTypeEnum.Release, 1)]
	[InlineData(buildTypeEnum.Tester, 0)]
	public void LaterDeathsEndOnTheGameOver(buildTypeEnum build, int earlierDeaths)
	{
		var data = new Dictionary<string, object> { { "DataVersion", scr_SaveManager.SAVED_DATA_VERSION }, { "PlayerDieCount", earlierDeaths } };
		using (FileStream file = File.Create(Path.Combine(dataPath, "Save.LoF")))
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, data);
		RunInFirstRoom(CharacterEnum.Aeon, build);
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		avatar.ReceiveDamage(avatar.health, "Cultist");
		EngineLoop.RunFor(4f);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("GameOver"));
		Assert.NotEqual("FirstDeath", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(earlierDeaths + 1, scr_StatsManager.Instance.GetStat("PlayerDieCount", achievementPeriod.Global));
	}

	string StatePath { get { return Path.Combine(dataPath, "Save.State"); } }

	// A new run as the character selection starts it, through the lobby to the first tower, into
	// the room of its first card.
	static scr_Level RunInFirstRoom(CharacterEnum hero, buildTypeEnum build = buildTypeEnum.Release)
	{
		BootScenes.BuildStartScene(build);
		Assets();
		EngineLoop.RunFor(1f);
		scr_GOList.Instance.SetAvatar(hero);
		scr_GameManager.Instance.ChangeDifficulty((int)Difficulty.NormalMode, hero);
		scr_GameManager.Instance.InitializePowerStatus(hero);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(2f);
		scr_Level level = EnterTower();
		UICamera.Click(level.cardTable.FindCard(0).gameObject);
		EngineLoop.RunFor(5f);
		WaitForStateThread();
		return level;
	}

	// The run's snapshot is written (or deleted) on a thread, started a frame or more after it is
	// asked.
	static void WaitForStateThread()
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		for (int i = 0; i < 60 && typeof(scr_SaveManager).GetField("_StateCo", flags).GetValue(scr_SaveManager.instance) != null; i++)
			EngineLoop.Step();
		System.Threading.Thread writer = (System.Threading.Thread)typeof(scr_SaveManager).GetField("_Writer", flags).GetValue(scr_SaveManager.instance);
		Assert.True(writer == null || writer.Join(5000));
	}

	// What the Resources folders hold for a tower and its game over: the panels and the table.
	static void Assets()
	{
		scr_TalentTree tree = Wire<scr_TalentTree>(Panel("TalentTree"));
		tree.passiveTreePrefab = tree.attackTreePrefab = tree.mobilityTreePrefab = Prefab("Tree");
		Wire<scr_LoadingScreen>(Panel("LoadingScreen"));
		scr_PanelLevel hud = Wire<scr_PanelLevel>(Panel("Level"));
		hud.hudComponents.resourcesKey.Add(Child(hud.gameObject, "Key1"));
		hud.hudComponents.resourcesKey.Add(Child(hud.gameObject, "Key2"));
		Wire<scr_PromptTarget>(hud.gameObject);
		foreach (scr_ExitButton exit in hud.GetComponentsInChildren<scr_ExitButton>(true))
			exit.levelPanel = hud;
		hud.hudMobilityScript.icon = hud.hudMobilityScript.gameObject.AddComponent<MeshRenderer>();
		Wire<scr_PanelCard>(Panel("Card"));
		Resources.assets["Panels/Tower_3DKit"] = TowerKit();
		GameOverPanel();
		MissionsPage();
	}

	static GameObject Panel(string name)
	{
		GameObject panel = Prefab("Panel_" + name);
		panel.AddComponent<UIPanel>();
		Resources.assets["Panels/Panel_" + name] = panel;
		return panel;
	}
}
