// Job 10, act end and ending: the lobby after the last tower of an act ends it (the avatar
// teleports out, or walks out through the exit-tower scene on floor 6); then the next act's lobby,
// or the ending: the fate video that FateManager picks and the victory panels.
using System;
using LoF;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job10_ActEndTests : GameTest
{
	// A panel prefab in the Resources.
	static GameObject Panel(string name)
	{
		GameObject panel = Prefab("Panel_" + name);
		panel.AddComponent<UIPanel>();
		Resources.assets["Panels/Panel_" + name] = panel;
		return panel;
	}

	// The panels that the lobby and the act's end show: the talent tree, the HUD, the subtitles,
	// and the victory panels: the plain one, and the result screen.
	static void Panels()
	{
		scr_TalentTree tree = Panel("TalentTree").AddComponent<scr_TalentTree>();
		tree.passiveTreePrefab = tree.attackTreePrefab = tree.mobilityTreePrefab = Prefab("Tree");
		HudPanel();
		MissionsPage();
		Panel("Victory");
		scr_SubtitlesManager subs = Panel("NPCSubs").AddComponent<scr_SubtitlesManager>();
		subs.subtitleLabel = subs.gameObject.AddComponent<UILabel>();
		ResultScreenPanel();
	}

	// The game booted to the title (each of the locked fates won by an achievement not yet
	// finished), then a run started in the lobby with the hero on the difficulty.
	static void StartRun(CharacterEnum hero, Difficulty difficulty, InTutorialEnum tutorial = InTutorialEnum.NotInTutorial, string lockedFates = "")
	{
		BootScenes.BuildStartScene();
		foreach (string fate in lockedFates.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			scr_Achievement achievement = new scr_Achievement(1) { achievementName = fate, goal = 5 };
			achievement.stats[0].statName = "MissionCompleted";
			achievement.stats[0].goal = 5;
			achievement.unlockable1 = (scr_Unlock)ScriptableObject.CreateInstance(typeof(scr_Unlock).Assembly.GetType("scr_UnlockFate"));
			achievement.unlockable1.selectedIndex = Array.IndexOf(FateManager.Instance.GetAllFateNames(), fate);
			scr_StatsManager.Instance.achievements.Add(achievement);
		}
		EngineLoop.sceneBuilders["Lobby"] = EndingLobby;
		Panels();
		// The player's levels as the scene holds them: the missions the first one needs, and the
		// hero's colours that it brings.
		scr_UnlockColorSwap colours = ScriptableObject.CreateInstance<scr_UnlockColorSwap>();
		colours.selectedIndex = (int)hero;
		scr_Player.Instance.rewardsManager.rewards[(int)hero].Add(colours);
		scr_Player.Instance.totalMissionsForLevel.Add(3);
		EngineLoop.RunFor(1);
		// The cards tutorial's run is set as the tutorial sets it.
		scr_GameManager.Instance.inTutorial = tutorial;
		scr_GOList.Instance.SetAvatar(hero);
		scr_GameManager.Instance.ChangeDifficulty((int)difficulty, hero);
		scr_GameManager.Instance.InitializePowerStatus(hero);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(2);
	}

	// The last tower of an act done: the level's end returns to the lobby.
	static void EndTower(int level)
	{
		scr_GameManager.levelIndex = level;
		scr_GameManager.Instance.ReturnToLobby();
	}

	// Runs the game for the given seconds; returns the movie that played meanwhile, if any.
	static string Run(float seconds)
	{
		string movie = null;
		for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end; EngineLoop.Step())
			if (movie == null && scr_VideoManager.Instance.videoPlayer.MovieInstance != null)
				movie = scr_VideoManager.Instance.videoPlayer.MovieInstance.path;
		return movie;
	}

	// The end of act 2: back in the lobby on floor 6, the avatar walks in at the door of the
	// exit-tower scene, which walks it out; returns the movie played.
	static string EndActTwo()
	{
		EndTower(6);
		EngineLoop.RunFor(3);
		scr_GOList.Instance.GetCurrentAvatarScript().tr.position = new Vector3(0, 0, 4);
		return Run(15);
	}

	// Rasimov, as the Start scene holds him: the next act's lobby saves the run.
	[Fact]
	public void ActOneLeadsToTheNextLobbyAndActTwoToAFateAndTheResultScreen()
	{
		StartRun(CharacterEnum.Rasimov, Difficulty.NormalMode);
		EndTower(3);
		Assert.Null(Run(6));
		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(2, scr_GameManager.actIndex);
		Assert.Null(scr_PanelManager.Instance.GetPanel("PostGameOver"));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "Save.State")));

		Assert.StartsWith("Videos/RasimovFate", EndActTwo());
		scr_PostGameOver result = scr_PanelManager.Instance.GetPanel("PostGameOver").GetComponent<scr_PostGameOver>();
		Assert.False(result.fromFirstDeath);
		Assert.Equal("ResultScreen_TitleVictory", result.titleLabel.text);
		Assert.True(result.leaveButton.activeSelf);
	}

	// The tutorial's run (NoobMode) has a single act: its first end plays a fate, then the plain
	// victory panel.
	[Fact]
	public void NoobModeEndsAfterOneAct()
	{
		StartRun(CharacterEnum.Aeon, Difficulty.NormalMode, InTutorialEnum.CardsTutorial);
		EndTower(3);
		Assert.StartsWith("Videos/AeonFate", Run(12));
		Assert.Equal(1, scr_GameManager.actIndex);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("Victory"));
		Assert.Null(scr_PanelManager.Instance.GetPanel("PostGameOver"));
	}

	// On hardcore too, act 1 leads to act 2. The fate is one of the hero's own that no unfinished
	// achievement still locks; with none left, no video plays and the result screen comes at once.
	[Theory]
	[InlineData("MukaiFate1 MukaiFate3", "Videos/MukaiFate2.mp4")]
	[InlineData("MukaiFate1 MukaiFate2 MukaiFate3", null)]
	public void FatePlayedIsAnUnlockedOneOfTheHero(string locked, string movie)
	{
		StartRun(CharacterEnum.Mukai, Difficulty.HardcoreMode, lockedFates: locked);
		EndTower(3);
		Run(6);
		Assert.Equal(2, scr_GameManager.actIndex);
		Assert.Equal(movie, EndActTwo());
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("PostGameOver"));
	}
}
