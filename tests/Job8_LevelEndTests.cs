// Job 8: a tower's end, from the boss rune's pillar to the lobby: the level's completion (stats,
// karma, missions, achievements, save), the skill the boss rune gives and the player level the
// missions bring. The test makes what the scenes and the prefabs hold; the game boots, starts the
// run, deals the tower and ends it.
using System;
using System.Collections.Generic;
using LoF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestScenes;

public class Job8_LevelEndTests : GameTest
{
	[Fact]
	public void PillarEndsTheTowerItsMissionRaisesThePlayerLevelAndTheRunGoesBackToTheLobby()
	{
		Boot();
		NewRunInTheLobby();
		scr_Panel_NextMissions page = scr_PanelManager.Instance.GetPanel("NextMissions").GetComponent<scr_Panel_NextMissions>();
		scr_Mission mission = scr_StatsManager.Instance.missions[0];
		Assert.Same(mission, Assert.Single(page.missionPanels).mission);
		Assert.Equal("CharSelectionUnlock_Colors", page.missionDots.unlockNameLabel.text);
		Assert.False(scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.BigMo));
		scr_GOList.Instance.GetLobby().GetComponent<scr_LobbyManager>().EnterTable(0);
		EnterRuneRoom();

		// The pillar stands a few steps ahead: the avatar walks in and holds still while its bar fills.
		scr_CinematicCylinder pillar = scr_GOList.Instance.GetCurrentRoom().GetComponentInChildren<scr_CinematicCylinder>();
		Input.SetKey(KeyCode.W, true);
		EngineLoop.RunFor(0.5f);
		Input.SetKey(KeyCode.W, false);
		EngineLoop.RunFor(2.5f);
		Assert.Equal(scr_CinematicCylinder.State.Conversation, pillar.currentState);
		Assert.Equal(1, scr_StatsManager.Instance.GetStat("LevelComplete_1", achievementPeriod.Global, CharacterEnum.Aeon));
		Assert.True(mission.completed);
		Assert.Equal(1, scr_Player.Instance.GetRealLevel(CharacterEnum.Aeon));
		Assert.True(scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.BigMo));

		// The skip button of the cinematic held down, then the first skill the rune offers taken.
		GameObject skip = scr_PanelManager.Instance.GetPanel("PressToSkip").GetComponentInChildren<scr_HoldToSkip>().gameObject;
		UICamera.Notify(skip, "OnPress", true);
		EngineLoop.RunFor(1.5f);
		scr_BossRuneSkill offer = scr_PanelManager.Instance.GetPanel("BossRuneFound").GetComponentInChildren<scr_BossRuneSkill>();
		UICamera.Click(offer.button.gameObject);
		EngineLoop.RunFor(4f);

		Assert.IsType<scr_Lobby>(scr_GameManager.Instance.currentGameState);
		Assert.Equal(1, scr_GameManager.bossRuneFound);
		Assert.True(offer.skill.IsActive);
		Assert.Equal(1, scr_Player.Instance.karma._MaxLevelCompletion);
		Assert.True(page.missionPanels[0].completedVisual.activeSelf);
		Assert.Equal("CharSelectionUnlock_Aeon_Character", page.missionDots.unlockNameLabel.text);

		// The next start reads it all back and grants the reward of the level reached.
		NewStart();
		Boot();
		Assert.Equal(1, scr_Player.Instance.GetRealLevel(CharacterEnum.Aeon));
		Assert.Equal(1, scr_StatsManager.Instance.GetStat("LevelComplete_1", achievementPeriod.Global, CharacterEnum.Aeon));
		Assert.True(scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.BigMo));
		Assert.True(scr_Player.Instance.IsColorSwapUnlocked(CharacterEnum.Aeon));
		Assert.False(scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.Mukai));
	}

	// Missions completed raise the level at each threshold reached ({1, 3, 6}), a hard one counting
	// twice; missions taken back lower it to the threshold the count still reaches.
	[Theory]
	[InlineData(3, false, 1, 2, 1)]
	[InlineData(2, true, 1, 2, 2)]
	[InlineData(6, false, 6, 3, 0)]
	public void MissionLevelFollowsTheThresholds(int missions, bool hard, int removed, int levelUp, int levelDown)
	{
		Boot();
		for (int i = 0; i < missions; i++)
			scr_Player.Instance.AddMission(hard);
		Assert.Equal(levelUp, scr_Player.Instance.GetRealLevel(CharacterEnum.Aeon));
		scr_Player.Instance.RemoveMission(removed);
		Assert.Equal(levelDown, scr_Player.Instance.GetRealLevel(CharacterEnum.Aeon));
	}

	// A level's reward is granted once the level is reached: the colours at level 1, Mukai at 2.
	[Theory]
	[InlineData(0, false, false)]
	[InlineData(1, true, false)]
	[InlineData(3, true, true)]
	public void LevelRewardGrantedOnlyOnceItsLevelIsReached(int missions, bool colours, bool mukai)
	{
		Boot();
		for (int i = 0; i < missions; i++)
			scr_Player.Instance.AddMission(false);
		scr_GameManager.Instance.InitializeUnlocked();
		Assert.Equal(colours, scr_Player.Instance.IsColorSwapUnlocked(CharacterEnum.Aeon));
		Assert.Equal(mukai, scr_GameManager.Instance.IsCharacterUnlocked(CharacterEnum.Mukai));
	}

	// An achievement follows its own period's count: the global one goes on from the saved count,
	// the run's and the tower's start at zero, and one that waits for its period's end completes
	// only when the tower ends. The player is not signed in: nothing is reported.
	[Theory]
	[InlineData(achievementPeriod.Global, 0.75, false, false)]
	[InlineData(achievementPeriod.Playthrough, 1, true, true)]
	[InlineData(achievementPeriod.Level, 1, false, true)]
	public void AchievementProgressPerPeriod(achievementPeriod period, double progress, bool completedInTower, bool completedAtTowerEnd)
	{
		Boot();
		scr_StatsManager stats = scr_StatsManager.Instance;
		scr_Achievement achievement = stats.achievements.Find(a => a.period == period && a.stats[0].statName == "RoomCleared_Any");
		stats.SetStat("RoomCleared_Any", 1);
		scr_GameManager.Instance.PrepareNewGame();
		stats.StartPhase(achievementPeriod.Level);
		stats.AddStat("RoomCleared_Any", 1);
		Assert.Equal(0.5, achievement.progress, 3);
		stats.AddStat("RoomCleared_Any", 1);
		Assert.Equal(progress, achievement.progress, 3);
		Assert.Equal(completedInTower, achievement.completed);
		stats.EndPhase(achievementPeriod.Level);
		Assert.Equal(completedAtTowerEnd, achievement.completed);
	}

	// A stat kept out of the tutorials is kept out for each of its types as well.
	[Theory]
	[InlineData(InTutorialEnum.NotInTutorial, 1)]
	[InlineData(InTutorialEnum.CardsTutorial, 0)]
	public void StatTypesCountOnlyOutsideTheTutorials(InTutorialEnum tutorial, int counted)
	{
		Boot();
		scr_GameManager.Instance.inTutorial = tutorial;
		scr_StatsManager.Instance.AddStat("LevelComplete_2", 1);
		Assert.Equal(counted, scr_StatsManager.Instance.GetStat("LevelComplete_2", achievementPeriod.Global));
	}

	// The last tower's completion keeps the run's time when it beats the best one.
	[Theory]
	[InlineData(0, 2000, true)]
	[InlineData(1000, 1000, false)]
	[InlineData(60000, 2000, true)]
	public void LastTowerKeepsTheBestCompletionTime(int best, int kept, bool record)
	{
		Boot();
		if (best > 0)
			scr_StatsManager.Instance.SetStat("CompletionTimeMilliSecond", best);
		scr_GameManager.Instance.StartTimer();
		EngineLoop.RunFor(2f);
		new scr_Level((levelsTypeEnum)6).CompleteLevel();
		Assert.InRange(scr_StatsManager.Instance.GetStat("CompletionTimeMilliSecond", achievementPeriod.Global), kept - 20, kept + 20);
		Assert.Equal(record, scr_StatsManager.Instance.currentTimeNewRecord);
	}

	// ---- the run

	// From the loader to the title, the Start scene holding this job's data.
	static void Boot()
	{
		BootScenes.Register();
		EngineLoop.sceneBuilders["Start"] = () =>
		{
			BootScenes.BuildStartScene();
			StartSceneData();
		};
		EngineLoop.sceneBuilders["Lobby"] = () => new GameObject("Lobby").AddComponent<scr_LobbyManager>();
		SceneManager.Load(BootScenes.FirstScene, LoadSceneMode.Single);
		EngineLoop.RunFor(8f);
	}

	// A new run as Aeon, as the character selection starts it.
	static void NewRunInTheLobby()
	{
		scr_GameManager.Instance.InitializePowerStatus(CharacterEnum.Aeon);
		scr_TitleScreen.GoToLobby();
		EngineLoop.RunFor(3f);
	}

	// Past the tower's loading screen until its cards are dealt; the boss rune's card is then
	// turned, as the tester's run does, and entered.
	static void EnterRuneRoom()
	{
		EngineLoop.RunFor(3f);
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		scr_CardTable table = scr_ResourceManager.Instance.currentLevel.cardTable;
		for (int i = 0; i < 1000 && !(table.arrayBuilt && table.CardEnterable()); i++)
			EngineLoop.Step();
		scr_Card rune = table.FindBossRuneCard();
		table.ForceUnlockSpecificCard(rune);
		EngineLoop.RunFor(2f);
		UICamera.Click(rune.gameObject);
		EngineLoop.RunFor(4f);
	}

	// ---- what the Start scene's objects and the Resources hold for this job

	// The PC build's controls and Aeon's speed; the test tower's rooms; the stats, a mission and an
	// achievement (unlocking BigMo) on the first tower, achievements on the rooms cleared per
	// period; the mission levels and their rewards; the pillar's line; the karma of the towers
	// reached.
	static void StartSceneData()
	{
		scr_DevManager dev = scr_DevManager.Instance;
		dev.forcePcControls = dev.forcePcInterface = dev.useSpecificRoom = true;
		dev.roomForTest = "RuneRoom";
		scr_Player player = scr_Player.Instance;
		player.aeonPrefab.GetComponent<scr_Avatar>().playerSpeed = 6f;
		scr_StatsManager stats = scr_StatsManager.Instance;
		FirstTowerMission();
		stats.statistics.Add(new scr_Stat { statName = "RoomCleared_Any", global = true, playthrough = true, level = true });
		stats.statistics.Add(new scr_Stat { statName = "CompletionTimeMilliSecond", global = true, defaultIsMax = true });
		stats.achievements.Add(Achievement(2, "LevelComplete_1", 1, achievementPeriod.Global));
		stats.achievements[0].unlockable1 = Unlock<scr_UnlockCharacter>(CharacterEnum.BigMo);
		stats.achievements.Add(Achievement(3, "RoomCleared_Any", 4, achievementPeriod.Global));
		stats.achievements.Add(Achievement(4, "RoomCleared_Any", 2, achievementPeriod.Playthrough));
		stats.achievements.Add(Achievement(5, "RoomCleared_Any", 2, achievementPeriod.Level));
		stats.achievements[3].onPeriodCompletionOnly = true;
		player.totalMissionsForLevel = new List<int> { 1, 3, 6 };
		player.rewardsManager.aeonRewards.Clear();
		player.rewardsManager.aeonRewards.Add(Unlock<scr_UnlockColorSwap>(CharacterEnum.Aeon));
		player.rewardsManager.aeonRewards.Add(Unlock<scr_UnlockCharacter>(CharacterEnum.Mukai));
		for (int i = 1; i <= 6; i++)
			player.karma.levelReachedKarma.Add(new DifficultyInt { normalMode = 10 * i });
		AeonsFirstPillarLine();
		Prefabs();
	}

	static scr_Achievement Achievement(int id, string stat, int goal, achievementPeriod period)
	{
		scr_Achievement achievement = new scr_Achievement(id) { googleID = "achievement" + id, period = period };
		achievement.stats[0].statName = stat;
		achievement.stats[0].goal = goal;
		return achievement;
	}

	static scr_Unlock Unlock<T>(CharacterEnum hero) where T : scr_Unlock
	{
		T unlock = ScriptableObject.CreateInstance<T>();
		unlock.selectedIndex = (int)hero;
		return unlock;
	}

	static void Prefabs()
	{
		scr_TalentTree tree = Panel<scr_TalentTree>("TalentTree", 1);
		tree.passiveTreePrefab = Prefab("PassiveTree");
		tree.attackTreePrefab = Prefab("AttackTree");
		tree.mobilityTreePrefab = Prefab("MobilityTree");
		// A passive that no boss rune offers has its place in the tree.
		Add<scr_SkillPoint>(tree.passiveTreePrefab, "BonusHealthOrb").powerInternalName = "bonusHealthOrb";
		Panel<UIPanel>("Background");
		Panel<scr_LoadingScreen>("LoadingScreen");
		Panel<scr_PanelCard>("Card");
		HudPanel();
		LevelEndPanels();
		TowerKit();
		RuneRoom("RuneRoom");
	}

	static void TowerKit()
	{
		GameObject tower = Prefab("Tower_3DKit");
		Resources.assets["Panels/Tower_3DKit"] = tower;
		scr_CardTable table = Wire(tower.AddComponent<scr_CardTable>());
		table.emptyCard = Prefab("Card");
		for (int i = 0; i < 5; i++)
			table.powerButtonEmplacement.Add(Child(tower, "PowerSlot" + i));
		scr_Card card = Wire(table.emptyCard.AddComponent<scr_Card>());
		card.glyphLockPrefab = Prefab("GlyphLock");
		Wire(card.glyphLockPrefab.AddComponent<scr_GlyphCard>());
		card.cardIcons_Params.iconsPosition = new Vector3[8];
		card.card.AddComponent<Animator>();
		card.cardAnimator = card.card.AddComponent<scr_CardAnimator>();
		foreach (GameObject face in new[] { card.recto, card.verso, card.translucentRecto })
			face.AddComponent<Renderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
	}
}
