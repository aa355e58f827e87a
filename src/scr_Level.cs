/*
 * Runs one level: the constructor fixes the level index and opens the score, stats and analytics
 * phases. Start launches StartLevelCo, which builds the card table, restores or generates the
 * rooms, waits on the loading screen and deals the cards. Rooms are scr_RoomConfig entries in
 * roomConfigList, keyed by roomID on a triangular tower where row r holds ids r*(r-1)/2 up to
 * r*(r+1)/2-1. Generation hands out ids through _EmptyRoomIndexList and then places special rooms,
 * combat rooms, the boss rune, a glyph key and modifiers; it is rerun whenever it returns false.
 * StartRoom and EndCurrentRoom move the player between the table and rooms, while CompleteLevel
 * and EndingOnTableCo close the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using System.Text;

public class scr_Level : scr_GameState {
	
	/// <summary>
	/// Matches mystery rooms. AssignTrapCard uses this predicate and the next two (upgrade, shop)
	/// to pick the room a trap card lands on, taking the first match in roomConfigList.
	/// </summary>
	System.Predicate<scr_RoomConfig> pred = delegate(scr_RoomConfig cfg) { return cfg.roomType == LoF.roomTypeEnum.Mystery; };
	
	System.Predicate<scr_RoomConfig> pred2 = delegate(scr_RoomConfig cfg) { return cfg.roomType == LoF.roomTypeEnum.Upgrade; };
	
	System.Predicate<scr_RoomConfig> pred3 = delegate(scr_RoomConfig cfg) { return cfg.roomType == LoF.roomTypeEnum.Shop; };

	/// <summary>
	/// Matches the tower's top card, id 0, which AssignFirstRoom always turns into the first combat
	/// room.
	/// </summary>
	System.Predicate<scr_RoomConfig> pred4 = delegate(scr_RoomConfig cfg) { return cfg.roomID == 0; };

	/// <summary>
	/// Candidates for the Chtulhu room: hard combat rooms below the first two rows (id above 2)
	/// that hold no boss rune, glyph key, gold mods or challenge. pred6 is the same test for medium
	/// rooms and is used only when no hard room qualifies.
	/// </summary>
	System.Predicate<scr_RoomConfig> pred5 = delegate(scr_RoomConfig cfg) { return cfg.combat == LoF.combatType.Hard && !cfg.containBossRune && !cfg.containGlyphKey && !cfg.isGold && cfg.roomID > 2 && !cfg.containChallenge; };

	System.Predicate<scr_RoomConfig> pred6 = delegate(scr_RoomConfig cfg) { return cfg.combat == LoF.combatType.Medium && !cfg.containBossRune && !cfg.containGlyphKey && !cfg.isGold && cfg.roomID > 2 && !cfg.containChallenge; };

	#region FIELDS
	public LoF.levelsTypeEnum levelName;

	public LoF.bossNamesEnum levelBoss;
	
	/// <summary>
	/// _StartTime is the unscaled time from which play time not yet reported is measured, and it is
	/// reset each time hours are reported. _LastHour is the last whole hour count sent, kept in the
	/// save under LastHourSent so a new level does not send it again.
	/// </summary>
	private float _StartTime = 0.0f;
	private int _LastHour = 0;
	
	public List<scr_RoomConfig> roomConfigList;
	
	public scr_CardTable cardTable;
	
	/// <summary>
	/// Ids of tower cards that exist but have no role yet. GetEmptyRoom removes and returns one per
	/// call, so every Assign step that needs a fresh card consumes from this list.
	/// </summary>
	protected List<int> _EmptyRoomIndexList = null;
	
	protected bool _Ended = false;
	/// <summary>
	/// Counts rooms entered for the first time; GoToRoomCo and EnterUpgradeRoom raise it only when
	/// the config was not yet visited.
	/// </summary>
	public int nbRoomEntered = 0;
	
	/// <summary>
	/// Number of tower rows passed to cardTable.Init in CreateCards; every configuration path sets
	/// it before the cards are created.
	/// </summary>
	protected int _CardRowNb;
	
	/// <summary>
	/// Which room kind receives the gold card's mods, as matched in the Assign methods: 0 combat, 1
	/// mystery, 2 upgrade, 3 shop, 5 challenge, 6 resource; -1 means none. _TrapCardType holds the
	/// kind last drawn in AssignTrapCard.
	/// </summary>
	private int _GoldCardType = -1;
	private int _TrapCardType = -1;
	public int goldCardType {
		get {
			return _GoldCardType;
		}
	}
	
	/// <summary>
	/// Set by EndingOnTableCo as the level winds down toward the lobby.
	/// </summary>
	private bool _CompletedSuccessfully = false;
	
	/// <summary>
	/// Set when the developer level index is negative. In this mode GetEmptyRoom hands out ids in
	/// list order instead of at random, and the upgrade and mystery assignments use their loop
	/// index.
	/// </summary>
	private bool _TestMode;
	
	/// <summary>
	/// Selects the fixed demo layout in CreateRoomsConfigurationForTest.
	/// </summary>
	private bool _Demo;
	
	/// <summary>
	/// Static, so it persists from one level to the next. It chooses whether the extra non-normal
	/// room is a resource room (true) or a challenge room (false), and it is also passed to the
	/// gold and trap card managers.
	/// </summary>
	private static bool _RessourceChallengeToggle = false;

	#endregion //FIELDS

	#region CONSTRUCTOR

	/// <summary>
	/// Loads the Empty scene, sets the in-game and card-table states and resolves the level index.
	/// It then opens the level phase in score, analytics and stats, and notifies two passive powers
	/// that a level has started.
	/// </summary>
	public scr_Level(LoF.levelsTypeEnum level) {
		SceneManager.LoadScene("Empty", LoadSceneMode.Single);
		
		name = "Level";
		UIname = "LoadingScreen";
		
		currentGlobalState = LoF.globalState.inGame;
		currentLevelState = LoF.inGameState.CardTable;

		levelName = level;

		// PryingEyes draws the toggle at random. Every other level flips it, so consecutive levels
		// alternate between a resource room and a challenge room.
		if(level == LoF.levelsTypeEnum.PryingEyes) {
			_RessourceChallengeToggle = Random.Range(0, 2) == 0;
		} else {
			_RessourceChallengeToggle = !_RessourceChallengeToggle;
		}
		
		// A negative developer level index turns on test mode and can encode a special layout. For
		// example, -13 gives the demo on index 3 (13 - 10), -42 gives the video layout on level 1,
		// and -20 gives the testing layout on level 1 and clears the specific-level flag. Any
		// other value keeps its absolute value.
		if(scr_DevManager.Instance.useSpecificLevel) {
			if(scr_DevManager.Instance.levelForTest < 0) {
				_TestMode = true;
				if(scr_DevManager.Instance.levelForTest >= -16 && scr_DevManager.Instance.levelForTest <= -11) {
					_Demo = true;
					scr_DevManager.Instance.levelForTest = Mathf.Abs(scr_DevManager.Instance.levelForTest) - 10;
				} else if(scr_DevManager.Instance.levelForTest == -42) {
					scr_DevManager.Instance.LevelForVideo = true;
					scr_DevManager.Instance.levelForTest = 1;
				} else if(scr_DevManager.Instance.levelForTest == -20) {
					scr_DevManager.Instance.LevelForTesting = true;
					scr_DevManager.Instance.levelForTest = 1;
					scr_DevManager.Instance.useSpecificLevel = false;
				}
			}
			// Max keeps the index at 1 or more, so a developer value of 0 plays level 1.
			levelIndex = Mathf.Max(1, Mathf.Abs(scr_DevManager.Instance.levelForTest));
		} else {
			levelIndex = (int)level;
		}
		scr_GameManager.levelIndex = levelIndex;
		scr_GameManager.falseLevelIndex = levelIndex;

		scr_ScoreManager.instance.LevelStart();

		scr_Analytic.Instance.BeginLevel();
		
		scr_StatsManager.Instance.StartPhase(LoF.achievementPeriod.Level);
		
		scr_PowerInfoManager.instance.passive.rasimovBloodierKarma.OnLevelStart();
		scr_PowerInfoManager.instance.passive.rasimovHardToKill.OnLevelStart();
	}
	
	#endregion //CONSTRUCTOR

	#region PROPERTIES

	public int levelIndex {get; set;}
	
	#endregion //PROPERTIES
	
	#region START / END
	/// <summary>
	/// Registers this level with the resource manager and counts the entry in the LevelEntered_
	/// stat. It then starts StartLevelCo on the game manager, which hosts this object's coroutines,
	/// prepares pools, brightness and performance settings for the level, and starts the play-time
	/// clock.
	/// </summary>
	public override void Start() {
		base.Start();

		scr_GOList.Instance.RenewGOList();
		
		scr_ResourceManager.Instance.currentLevel = this;
		
		scr_StatsManager.Instance.AddStat("LevelEntered_" + levelIndex, 1);
		
		scr_GameManager.Instance.StartCoroutine(StartLevelCo());
		
		// Tester builds outside the scripted title sequence prime the pools for levels 3 and 6
		// (the second call with false); all other builds prime only the current level.
		if(scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Tester && !scr_Panel_TesterTitleScreen.scriptedSequenceActive) {
			scr_Pooler.instance.EnsureMinimums(3);
			scr_Pooler.instance.EnsureMinimums(6, false);
		} else {
			scr_Pooler.instance.EnsureMinimums(levelIndex);
		}

		scr_RenderSettings.Instance.SetBrightnessForLevel();

		scr_PerformanceManager.instance.SetForLevel(levelIndex);
		
		_StartTime = Time.unscaledTime;
		_LastHour = scr_SaveManager.instance.GetInt("LastHourSent", 0, false);
	}
	
	public override void Update() {
		base.Update();
		ProcessHourTimer();
	}
	
	/// <summary>
	/// Every 100th frame, checks whether total play hours (the stored stat plus the time since
	/// _StartTime) have crossed a new whole hour. For example, 2.7 stored hours plus 0.35 elapsed
	/// gives floor(3.05) = 3, which beats a _LastHour of 2. So 0.35 hours are added to the stat,
	/// the clock restarts, and 3 is saved and sent to analytics.
	/// </summary>
	private void ProcessHourTimer() {
		if(Time.frameCount % 100 != 0) {
			return;
		}
		
		int currentHours = Mathf.FloorToInt(scr_StatsManager.Instance.gamePlayHours + GetElapsedHours());

		if(currentHours <= _LastHour) {
			return;
		}
		
		// Adding the time before resetting _StartTime means each stretch is counted once; End adds
		// whatever has built up since the last reset.
		scr_StatsManager.Instance.AddGamePlayHour(GetElapsedHours());
		_StartTime = Time.unscaledTime;
		_LastHour = currentHours;
		scr_SaveManager.instance.SetInt("LastHourSent", _LastHour, false);
		
		scr_Analytic.Instance.SendTimePlayed(_LastHour);
	}
	
	/// <summary>
	/// Hours since _StartTime, clamped to the range 0 to 1.1, so two hours away from the game count
	/// as 1.1 hours.
	/// </summary>
	public float GetElapsedHours() {
		return Mathf.Clamp((Time.unscaledTime - _StartTime) / 3600.0f, 0.0f, 1.1f);
	}

	/// <summary>
	/// Tears the level down: unregisters it, ends the camera's level mode, clears the glyph key,
	/// removes the table, refreshes object lists, resets pools, clears the
	/// ModificaterStartedStatsAlreadySet flag and banks the remaining play time.
	/// </summary>
	public override void End() {
		base.End();
		
		scr_ResourceManager.Instance.currentLevel = null;
		
		scr_GOList.Instance.GetCameraScript().EndLevel();
		scr_GOList.Instance.GetCurrentAvatarScript().ResetGlyphKey();
		
		scr_PanelManager.Instance.DeleteTable();
		scr_GOList.Instance.RenewGOList();
		scr_Pooler.instance.ResetPools();
	
		scr_SaveManager.instance.SetBool("ModificaterStartedStatsAlreadySet", false, false);
		
		scr_StatsManager.Instance.AddGamePlayHour((GetElapsedHours()));
	}
	
	/// <summary>
	/// The boss rune ends the level from inside a room, so the room's end stats are sent here
	/// first. EndStatSent stops a later EndCurrentRoom from counting them a second time.
	/// </summary>
	public void OnBossRuneLoot() {
		scr_Room currentRoom = scr_GOList.Instance.GetCurrentRoomScript();
		SendCurrentRoomEndStat(currentRoom.myConfig);
		
		CompleteLevel();
	}
	
	/// <summary>
	/// Records the level's completion. The glyph key state is read first, then karma and the
	/// LevelComplete_ stats are updated (plus a separate stat in hardcore). Analytics and score
	/// close the level, and the level stat phase ends except in the cards tutorial. The save is
	/// written last.
	/// </summary>
	public void CompleteLevel() {
		bool hasGlyphKey = scr_GOList.Instance.GetCurrentAvatarScript().glyphKeyFound;
		bool usedGlyphKey = scr_GOList.Instance.GetCurrentAvatarScript().glyphKeyUsed > 0;

		CheckForCardVisited();

		scr_GOList.Instance.GetPlayerScript().karma.CompleteLevel(levelIndex);
		
		scr_StatsManager.Instance.AddStat("LevelComplete_" + levelIndex, 1);
		if(scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode) {
			scr_StatsManager.Instance.AddStat("LevelCompleteInHardMode_" + levelIndex, 1);
		}
		
		scr_Analytic.Instance.EndLevel(levelIndex, hasGlyphKey, usedGlyphKey);
		
		scr_ScoreManager.instance.LevelEnd(levelIndex);

		if(scr_GameManager.Instance.inTutorial != LoF.InTutorialEnum.CardsTutorial) {
			scr_StatsManager.Instance.EndPhase(LoF.achievementPeriod.Level);
		}
		

		// Level 6 ends the playthrough. The timer in milliseconds is stored with StatOverride.Min
		// for the current difficulty, and a new record is flagged when the earlier stored time is
		// larger. For example, a stored 3,600,000 and a 3,000 s run (3,000,000 ms) set
		// currentTimeNewRecord. The run's time, kills and last hits are kept on the stats manager.
		if(levelIndex == 6) {
			int oldTime = 0;
			if(scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode) {
				oldTime = scr_StatsManager.Instance.GetStat("CompletionTimeHardMilliSecond", LoF.achievementPeriod.Global, LoF.CharacterEnum.All);
				scr_StatsManager.Instance.SetStat("CompletionTimeHardMilliSecond", Mathf.RoundToInt(scr_GameManager.Instance.GetPlaythroughTimer() * 1000.0f), StatOverride.Min);
			} else {
				oldTime = scr_StatsManager.Instance.GetStat("CompletionTimeMilliSecond", LoF.achievementPeriod.Global, LoF.CharacterEnum.All);
				scr_StatsManager.Instance.SetStat("CompletionTimeMilliSecond", Mathf.RoundToInt(scr_GameManager.Instance.GetPlaythroughTimer() * 1000.0f), StatOverride.Min);
			}
			scr_StatsManager.Instance.currentTimeNewRecord = oldTime > scr_GameManager.Instance.GetPlaythroughTimer() * 1000.0f;
			
			scr_StatsManager.Instance.lastPlaythroughTime = scr_GameManager.Instance.GetPlaythroughTimer();
			scr_StatsManager.Instance.lastPlaythroughTotalKills = scr_StatsManager.Instance.GetStat("AnyCreatureKilled", LoF.achievementPeriod.Playthrough, LoF.CharacterEnum.All);
			scr_StatsManager.Instance.lastPlaythroughTotalLastHits = scr_StatsManager.Instance.GetStat("LastHit", LoF.achievementPeriod.Playthrough, LoF.CharacterEnum.All);
		}
		
		scr_SaveManager.instance.Save();
	}
	
	/// <summary>
	/// Adds LevelCompletedWithAllRoomVisited only when every room with an id of 999 or less that is
	/// not a skip card has been visited; the loop stops at the first unvisited one.
	/// </summary>
	private void CheckForCardVisited() {
		bool allVisited = true;
		List<scr_Room> roomList = scr_GOList.Instance.rooms;
		for(int i = 0; i < roomList.Count; i++) {
			if(roomList[i].myConfig.isSkip) {
				continue;
			}
			if(roomList[i].myConfig.roomID > 999) {
				continue;
			}
			if(!roomList[i].myConfig.visited) {
				allVisited = false;
				break;
			}
		}
		
		if(allVisited) {
			scr_StatsManager.Instance.AddStat("LevelCompletedWithAllRoomVisited", 1);
		}
	}
	
	/// <summary>
	/// Marks the level as completed, destroys the table's cards and hides the cursor. After one
	/// frame it switches to menu music, allows pausing, re-enables the talent button collider if
	/// that button is shown, and returns to the lobby.
	/// </summary>
	public virtual IEnumerator EndingOnTableCo(float delay) {
		_CompletedSuccessfully = true;

		if(cardTable.cards != null) {
			cardTable.cards.ForEach(Object.Destroy);
		}
		
		scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Hidden);

		yield return null;
		
		LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.menuMusic, "lobby_status", 0);
		
		scr_InGamePauseButton.canPause = true;
		
		if(scr_PanelManager.Instance.GetPanelLevel() != null && scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.activeInHierarchy) {
			scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.SendMessage("EnableCollider");
		}
		
		scr_GameManager.Instance.ReturnToLobby();
	}

	public override bool UseControl() {
		return true;
	}
	
	/// <summary>
	/// Drives level loading frame by frame. The level panel stays at near-zero alpha while the
	/// table is built and shown; the level's enemies are then loaded, the lobby is destroyed and
	/// unused assets are freed. Rooms come from the save when it can be used, otherwise from
	/// CreateRoomsConfiguration, and scr_RoomGenerator builds them. After the player confirms on
	/// the loading screen, the level panel takes over and the cards are dealt.
	/// </summary>
	protected virtual IEnumerator StartLevelCo() {
		scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Hidden);
		
		StartTable();
		scr_PanelManager.Instance.GetOrAddPanel("Level").alpha = 0.01f;
		yield return null;
		
		scr_LoadingScreen loadingScript = scr_PanelManager.Instance.GetOrAddPanel("LoadingScreen").GetComponent<scr_LoadingScreen>();
		yield return null;
		yield return null;
		// Waits until the black screen has cleared before loading enemies.
		yield return ShowTable();
		scr_ResourceManager.Instance.LoadNMEForLevel(levelIndex);
		yield return null;
		Object.Destroy(scr_GOList.Instance.GetLobby());
		yield return null;
		Resources.UnloadUnusedAssets();
		
		// Test layouts never restore a save. A save taken in the lobby, or one whose room list
		// fails to load, is dropped as well, so each of these cases falls through to generation.
		if(_TestMode) {
			scr_SaveManager.instance.saveStateLoading = null;
		}
		
		if(scr_SaveManager.instance.saveStateLoading && scr_SaveManager.instance.saveStateLoading.inLobby) {
			scr_SaveManager.instance.saveStateLoading = null;
		}
		
		if(scr_SaveManager.instance.saveStateLoading && !LoadRoomsConfiguration()) {
			scr_SaveManager.instance.saveStateLoading = null;
		}

		// Generation is retried until it succeeds; it returns false when no reachable room can
		// take the boss rune.
		if(!scr_SaveManager.instance.saveStateLoading) {
			while(!CreateRoomsConfiguration()) {
			}
		}
		
		scr_RoomGenerator generator = new scr_RoomGenerator();
		generator.Init(roomConfigList);
		
		// Gives the generated rooms five frames before the cursor returns and the loading screen
		// asks the player to continue.
		for(int i =0; i  < 5; i++) {
			yield return null;
		}
		
		scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Reset);
		
		if(loadingScript) {
			loadingScript.SetToContinue();
		}
		
		Player p = ReInput.players.GetPlayer(0);
		
		// Waits for a mouse click, a touch, the Accept button of the first input player (through
		// ReInput) or the developer skip. Tester builds do not wait.
		while(!Input.GetMouseButtonDown(0)
			&& Input.touchCount <=0
			&& !p.GetButtonDown("Accept")
			&& !scr_DevManager.Instance.Skip
			&& scr_GameManager.Instance.buildType != LoF.buildTypeEnum.Tester) {

			yield return null;
		}
		
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.loadingScreen_TapToContinue);

		loadingScript.EmptyText();
		loadingScript.levelNameLabel.gameObject.SetActive(false);
		scr_PanelManager.Instance.GetPanelLevel().ForceActivateHardIndicator(false);
		yield return null;
		scr_PanelManager.Instance.GetOrAddPanel("Level").gameObject.SetActive(true);
		scr_PanelManager.Instance.GetOrAddPanel("Level").alpha = 1.0f;
		scr_PanelManager.Instance.GetOrAddPanel("Level").SetDirty();
		scr_PanelManager.Instance.DeletePanel("LoadingScreen");
		yield return null;
		// Cards are dealt only after the loading panel is removed, using the _CardRowNb value set
		// during room setup.
		CreateCards();
		
		scr_PowerInfoManager.instance.SendSkillCountStat();
		scr_GOList.Instance.GetCurrentAvatarScript().SendHealthStat();
		scr_ResourceManager.Instance.SendCurrentRessourceStat();
		
		// Obstacles in rooms already visited, as in a restored save, are broken over the following
		// frames.
		scr_GameManager.Instance.StartCoroutine(BreakObstacles());
		
		for(int i =0; i  < 5; i++) {
			yield return null;
		}
		scr_OffScreen_Indicator_Manager.Instance.Reset();
	}
	
	/// <summary>
	/// For each visited room, activates it for a frame so its destructibles can be found, breaks
	/// them at once, waits another frame and deactivates the room again. Rooms are handled one at a
	/// time.
	/// </summary>
	IEnumerator BreakObstacles() {
		foreach(scr_Room room in scr_GOList.Instance.rooms) {
			if(!room.myConfig.visited) {
				continue;
			}
			room.gameObject.SetActive(true);
			yield return null;
			scr_DestructibleObjects[] destructibles = room.GetComponentsInChildren<scr_DestructibleObjects>();
			foreach(scr_DestructibleObjects destructible in destructibles) {
				destructible.BreakObstacleInstant();
			}
			yield return null;
			room.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Restores roomConfigList from the loading save. It returns false on a missing or empty list
	/// or on any null entry, which makes StartLevelCo discard the save and generate a new layout.
	/// </summary>
	private bool LoadRoomsConfiguration() {
		int lastID = 0;
		roomConfigList = scr_SaveManager.instance.saveStateLoading.GetRoomConfigs();
		
		if(roomConfigList == null || roomConfigList.Count < 1) {
			return false;
		}
		foreach(scr_RoomConfig cfg in roomConfigList) {
			if(cfg == null) {
				return false;
			}
			
			// Tracks the highest id under 1000, because ids of 1000 and above do not count toward
			// the tower's rows. For example, a highest id of 14 gives GetRow(14) = 5 rows.
			if(cfg.roomID < 1000 && cfg.roomID > lastID) {
				lastID = cfg.roomID;
			}
			
			// Visited rooms that still hold loot or chests must spawn them again after loading.
			if(cfg.visited) {
				if(cfg.containedLoots.Count != 0 || cfg.containedChests.Count != 0) {
					cfg.mustSpawnLoot = true;
				}
			}
			
			// Cards saved face up are dealt face down and flagged to turn over again.
			if(cfg.faceUp) {
				cfg.faceDown = true;
				cfg.toFaceUp = true;
			}
		}
		
		_CardRowNb = GetRow(lastID);
		
		return true;
	}
	
	/// <summary>
	/// Builds a new level layout in roomConfigList. Developer and tutorial layouts take precedence,
	/// checked in the order testing, video, test, tutorial. Otherwise it lays out the tower, gives
	/// each card a role, places the boss rune and glyph key, and adds modifiers. It returns false
	/// when no reachable room can carry the boss rune, and StartLevelCo then calls it again.
	/// </summary>
	protected virtual bool CreateRoomsConfiguration() {
		if(scr_DevManager.Instance.LevelForTesting) {
			return CreateRoomsConfigurationForTesting();
		}
		else if(scr_DevManager.Instance.LevelForVideo) {
			return CreateRoomsConfigurationForVideo();
		} else if(_TestMode) {
			return CreateRoomsConfigurationForTest();
		} else if(scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.CardsTutorial) {
			return CreateRoomsConfigurationForTutorial();
		}
		
		scr_DevManager.Instance.testAllCombat = false;

		roomConfigList = new List<scr_RoomConfig>();
		
		_EmptyRoomIndexList = new List<int>();
		
		//  room Generation

		int numberOfSpecialRoom = scr_ResourceManager.Instance.GetNumberOfSpecialRoom(levelIndex);

		// Each special kind starts at one room, and each extra special room goes to a random kind.
		// For example, 5 special rooms give two extra increments, such as {2,1,2} for upgrade,
		// shop and mystery.
		int[] specialRoomsCount = {1,1,1};
		for(int i = 3; i < numberOfSpecialRoom; i++) {
			specialRoomsCount[Random.Range(0, specialRoomsCount.Length)]++;
		}
		
		int numberOfUpgradeRoom = specialRoomsCount[0];
		int numberOfShop = specialRoomsCount[1];
		int numberOfMystery = specialRoomsCount[2];
		
		// Non-normal difficulties reserve one more card for the resource or challenge room
		// assigned below.
		if(scr_GameManager.Instance.difficulty != Difficulty.NormalMode) {
			numberOfSpecialRoom++;
		}
		
		int numberOfModifiedRoom = LoF.scr_WorkManager.WeightedProbability(scr_ResourceManager.Instance.GetChallengeGenerationData(levelIndex));
		int numberOfCombatRoom = scr_ResourceManager.Instance.DrawNumberOfCombatRooms(levelIndex);
		int numberOfOtherCards = scr_OtherCardManager.Instance.GetOtherCardsTotalPerLevel(levelIndex);
		
		int numberOfRoom = numberOfCombatRoom + numberOfSpecialRoom + numberOfOtherCards;

		int remainingRoom = numberOfRoom;
		
		// possibleIndexList holds the ids reachable from cards placed in the row above;
		// nextPossibleIndexList gathers the ids for the next row.
		List<int> possibleIndexList = new List<int>(); 
		List<int> nextPossibleIndexList = new List<int>(); 
		
		possibleIndexList.Add(0); // always first room
		
		// Fills at most seven rows from the top. Card id in row r connects to id+r and id+r+1 in
		// row r+1, so every placed card hangs under one placed above it. For example, row 1 places
		// 0 and opens 1 and 2; picking 2 in row 2 opens 4 and 5.
		for(int currentRow = 1; currentRow <= 7; currentRow++) {
			
			if(remainingRoom == 0) {
				break;
			}
			
			_CardRowNb = currentRow;

			// The card count for each row is drawn by the resource manager. A row stops early when
			// no reachable id remains or when the total has been used up.
			int roomCountForCurrentRow = scr_ResourceManager.Instance.DrawCardNumberForRow(currentRow);
			for(int i = 0; i < roomCountForCurrentRow; i++) {
				if(possibleIndexList.Count == 0) {
					break;
				}
				if(remainingRoom == 0) {
					break;
				}
				remainingRoom--;
				int chosenID = possibleIndexList[Random.Range(0, possibleIndexList.Count)];
				
				
				_EmptyRoomIndexList.Add(chosenID);
				possibleIndexList.Remove(chosenID);
				
				//External connections
				
				if(!nextPossibleIndexList.Exists(delegate(int id) {
					return id == chosenID + currentRow;
				})) {
					nextPossibleIndexList.Add(chosenID + currentRow);
				}

				if(!nextPossibleIndexList.Exists(delegate(int id) {
					return id == chosenID + currentRow + 1;
				})) {
					nextPossibleIndexList.Add(chosenID + currentRow + 1);
				}
				
				
			}
			// Reachable ids not picked in this row are dropped, so later rows only grow under
			// cards that were placed.
			possibleIndexList = nextPossibleIndexList;
			nextPossibleIndexList = new List<int>();
		}
		
		// One config is created per placed id; the ids also stay in _EmptyRoomIndexList until a
		// role takes them.
		for(int i = 0; i < _EmptyRoomIndexList.Count; i++) {
			scr_RoomConfig config = new scr_RoomConfig(_EmptyRoomIndexList[i]);
			roomConfigList.Add(config);
		}
		
		//gold card

		if(scr_GoldCardManager.Instance.LevelContainGoldCard(levelIndex)) {
			_GoldCardType = scr_GoldCardManager.Instance.GetAffectedCard(_RessourceChallengeToggle);
		}
		
		// Tester builds always set gold card type 4.
		if(scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Tester) {
			_GoldCardType = 4;
		}
		
		List<scr_RoomConfig> combatRooms = new List<scr_RoomConfig>();
		
		// The order of these steps matters. The first room, the special rooms and the combat rooms
		// draw from the remaining empty ids; the trap card then marks an existing special room,
		// and the skip and sacrificial cards take ids that are left over.
		AssignFirstRoom(ref combatRooms);
		
		AssignShopRoom(numberOfShop);
		AssignMysteryRoom(numberOfMystery);
		AssignUpgradeRoom(numberOfUpgradeRoom);
		
		// assignresource challenge
		
		if(scr_GameManager.Instance.difficulty != Difficulty.NormalMode) {
			if(_RessourceChallengeToggle) {
				AssignRessourceRoom(1);
			} else {
				AssignChallengeRooms(1);
			}
		}
		
		AssignCombatRooms(numberOfCombatRoom, ref combatRooms);
		
		AssignTrapCard();
		AssignOtherCards();
		
		// Tints every card for levels 1 to 6; any other index keeps the default color.
		foreach(scr_RoomConfig cfg in roomConfigList) {
			switch(levelIndex) {
				case 1:
					cfg.SetColorType(LoF.colorType.lvl1);
					break;
				case 2:
					cfg.SetColorType(LoF.colorType.lvl2);
					break;
				case 3:
					cfg.SetColorType(LoF.colorType.lvl3);
					break;
				case 4:
					cfg.SetColorType(LoF.colorType.lvl4);
					break;
				case 5:
					cfg.SetColorType(LoF.colorType.lvl5);
					break;
				case 6:
					cfg.SetColorType(LoF.colorType.lvl6);
					break;
			} 
			
		}
		
		// Boss rune candidates are combat rooms at or below the first id of row bossRuneRow (row r
		// starts at r*(r-1)/2), starting no higher than row 3. For example, row 5 gives ids 10 and
		// up. If no combat room qualifies, the row moves up to 4 (ids 6 and up), and so on.
		List<int> bossRuneIndiceFolowingBoss = new List<int>();
		int bossRuneRow = Mathf.Max(scr_ResourceManager.Instance.GiveMe_BossRuneMiniRowPerLevel_Data(levelIndex), 3);
		
		do {
			int bossRuneRoomID = bossRuneRow * (bossRuneRow - 1) / 2;
			for(int i = 0; i < combatRooms.Count; i++) {
				if(combatRooms[i].roomID >= bossRuneRoomID) {
					bossRuneIndiceFolowingBoss.Add(combatRooms[i].roomID);
				}
			}
			bossRuneRow--;
		} while (bossRuneIndiceFolowingBoss.Count == 0 && bossRuneRow > 0);
		List<scr_RoomConfig> possibleConfigs = GetConfigs(bossRuneIndiceFolowingBoss);
		
		
		// Keeps only rooms that are not gold and have a path up to the first two rows through
		// unlocked, visible, non-trap cards.
		TestConfigs(ref possibleConfigs);
		if(possibleConfigs.Count == 0) {
			return false;
		}
		
		scr_RoomConfig bossRuneConfig;
		// Rooms already at the target difficulty are preferred; otherwise any remaining candidate
		// is taken, and its difficulty is then set to the target.
		List<scr_RoomConfig> possibleCombatRoom = FindBossPlausibleCombatRooms(possibleConfigs);
		if(possibleCombatRoom.Count > 0) {
			bossRuneConfig = possibleCombatRoom[Random.Range(0, possibleCombatRoom.Count)];
		} else {
			bossRuneConfig = possibleConfigs[Random.Range(0, possibleConfigs.Count)];
		}
		
		bossRuneConfig.combat = (levelIndex == 6) ? LoF.combatType.Easy : LoF.combatType.Medium;
		
		bossRuneConfig.containBossRune = true;
		
		// glyph key
		
		int tries = 0;
		while(scr_GameManager.Instance.difficulty != Difficulty.NormalMode) {
			int index = Random.Range(0, combatRooms.Count);
			if(combatRooms[index].reward != LoF.rewardType.None && !combatRooms[index].containBossRune) {
				combatRooms[index].containGlyphKey = true;
				break;
			} else {
				if(tries > 10 && !combatRooms[index].containBossRune) {
					combatRooms[index].reward = LoF.rewardType.Small;
					combatRooms[index].containGlyphKey = true;
					break;
				}
			}
			tries++;
		}
		
		// On level 3 in hardcore, with the avatar at full health, a single Chtulhu room replaces
		// the usual modifier rooms.
		if(levelIndex == 3 && scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode && scr_GOList.Instance.GetCurrentAvatarScript().IsFullHealth()) {
			AssignChtulhuRoom(ref combatRooms);
		} else {
			AssignModifierRooms(numberOfModifiedRoom, ref combatRooms);
		}
		
		
		return true;
	}
	
	/// <summary>
	/// Walks backwards so RemoveAt does not skip the entry that follows a removed one.
	/// </summary>
	private void TestConfigs (ref List<scr_RoomConfig> possibleConfigs) {
		for(int i = possibleConfigs.Count - 1; i >= 0; i--) {
			if(!TestConfig(possibleConfigs[i])) {
				possibleConfigs.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Returns the configs whose id is in the list, in roomConfigList order and each at most once.
	/// </summary>
	List<scr_RoomConfig> GetConfigs(List<int> possibleBossRuneRoomsList) {
		List<scr_RoomConfig> result = new List<scr_RoomConfig>();
		for(int i = 0; i < roomConfigList.Count; i++) {
			for(int j = 0; j < possibleBossRuneRoomsList.Count; j++) {
				if(roomConfigList[i].roomID == possibleBossRuneRoomsList[j]) {
					result.Add(roomConfigList[i]);
					break;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Filters to the boss rune's target difficulty: easy on level 6, medium elsewhere.
	/// </summary>
	private List<scr_RoomConfig> FindBossPlausibleCombatRooms(List<scr_RoomConfig> possibleConfigs) {
		LoF.combatType difficulty = (levelIndex == 6) ? LoF.combatType.Easy : LoF.combatType.Medium;
		List<scr_RoomConfig> result = new List<scr_RoomConfig>();
		for(int i = 0; i < possibleConfigs.Count; i++) {
			if(possibleConfigs[i].combat == difficulty) {
				result.Add(possibleConfigs[i]);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Fixed video layout on five rows. Test mode hands ids out in list order, so this assigns easy
	/// combat to id 0, shops to 1 through 3, hard combat to 4, a shop to 6, upgrades to 7, 8 and
	/// 10, the boss rune to 12 and a shop to 13.
	/// </summary>
	protected virtual bool CreateRoomsConfigurationForVideo() {
		roomConfigList = new List<scr_RoomConfig>();
		
		_CardRowNb = 5;
		
		_EmptyRoomIndexList = new List<int>() {0, 1, 2, 3, 4, 6, 7, 8, 10, 12, 13};
		
		for(int i = 0; i < _EmptyRoomIndexList.Count; i++) {
			roomConfigList.Add(new scr_RoomConfig(_EmptyRoomIndexList[i]));
			roomConfigList[i].colorType = LoF.colorType.lvl1;
		}
		
		List<scr_RoomConfig> combatRooms = new List<scr_RoomConfig>();
		
		//First Room
		
		scr_RoomConfig room = GetEmptyRoom();
		room.reward = LoF.rewardType.Medium;
		room.combat = LoF.combatType.Easy;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		combatRooms.Add(room);

		// Last Room
		
		AssignShopRoom(3);
		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Big;
		room.combat = LoF.combatType.Hard;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		combatRooms.Add(room);
		
		AssignShopRoom(1);
		AssignUpgradeRoom(3);
		
		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Medium;
		room.combat = LoF.combatType.Medium;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = true;
		combatRooms.Add(room);
		
		AssignShopRoom(1);
		
		return true;
	}
	
	/// <summary>
	/// The tutorial's tower: twelve cards, all face up (no card turns those below it in the
	/// tutorial), each its own step of the cards tutorial. Combat rooms but the upgrade (3), the
	/// mystery (5) and the shop (11); the last-hit room is 7 and the boss rune waits in the last
	/// room, 9.
	/// </summary>
	protected virtual bool CreateRoomsConfigurationForTutorial() {
		roomConfigList = new List<scr_RoomConfig>();
		
		_CardRowNb = 5;
		
		for(int i = 0; i < 12; i++) {
			scr_RoomConfig room = new scr_RoomConfig(i);
			room.m_Step = i;
			room.faceDown = false;
			room.colorType = LoF.colorType.lvl1;
			room.roomType = LoF.roomTypeEnum.Combat;
			room.combat = LoF.combatType.Easy;
			room.reward = LoF.rewardType.Small;
			roomConfigList.Add(room);
		}
		
		scr_RoomConfig upgrade = FindRoom(3);
		upgrade.roomType = LoF.roomTypeEnum.Upgrade;
		upgrade.special = LoF.specialRoom.Upgrade;
		upgrade.containUpgrade = true;
		upgrade.upgrade = (LoF.upgradeType)scr_RoomConfig.ChooseUpgradeCardType();
		
		FindRoom(5).ConfigureMystery(false, -1);
		
		scr_RoomConfig shop = FindRoom(11);
		shop.roomType = LoF.roomTypeEnum.Shop;
		shop.special = LoF.specialRoom.Shop;
		shop.containShop = true;
		
		// EndCurrentCoomCo marks the tutorial's last room done when room 9 ends.
		FindRoom(9).combat = LoF.combatType.Medium;
		FindRoom(9).containBossRune = true;
		
		return true;
	}
	
	/// <summary>
	/// Testing layout: clears its own flag so it runs only once, then fills ids 3 to 5 of row 3 in
	/// order with easy, medium and hard combat rooms. Each room is tied to a level through
	/// overrideLevelIndex and gets an enemy config named from its template.
	/// </summary>
	protected virtual bool CreateRoomsConfigurationForTesting() {
		scr_DevManager.Instance.LevelForTesting = false;
		roomConfigList = new List<scr_RoomConfig>();
		
		_CardRowNb = 4;
		
		_EmptyRoomIndexList = new List<int>() {3, 4, 5};
		
		for(int i = 0; i < _EmptyRoomIndexList.Count; i++) {
			roomConfigList.Add(new scr_RoomConfig(_EmptyRoomIndexList[i]));
		}
		
		List<scr_RoomConfig> combatRooms = new List<scr_RoomConfig>();
		
		scr_RoomConfig room = GetEmptyRoom();
		room.reward = LoF.rewardType.Small;
		room.combat = LoF.combatType.Easy;
		room.roomType = LoF.roomTypeEnum.Combat; 
		room.containBossRune = false;
		room.colorType = LoF.colorType.lvl3;
		room.overrideLevelIndex = 3;
		room.roomTemplateIndex = "3007_C";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;
		combatRooms.Add(room);

		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Medium;
		room.combat = LoF.combatType.Medium;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		room.colorType = LoF.colorType.lvl3;
		room.overrideLevelIndex = 3;
		room.roomTemplateIndex = "3007_C";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;
		combatRooms.Add(room);

		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Big;
		room.combat = LoF.combatType.Hard;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		room.colorType = LoF.colorType.lvl6;
		room.overrideLevelIndex = 6;
		room.roomTemplateIndex = "6007_A";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;

		combatRooms.Add(room);
		
		return true;
	}
	
	/// <summary>
	/// Test layout of 43 cards with random colors 1 to 3, filled in id order: a shop at 0, skip
	/// cards at 1 and 2 (1 hidden, both gold), upgrades at 3 to 9 with types 0 to 6, and mysteries
	/// at 10 to 18. Boss rooms for levels 1 to 6 follow at 19 to 24, then 18 combat rooms at 25 to
	/// 42. The combat test and demo layouts take over when their flags are set.
	/// </summary>
	private bool CreateRoomsConfigurationForTest() {
		
		if(scr_DevManager.Instance.testAllCombat) {
			return CreateRoomsConfigurationForCombatTest();
		}
		
		if(_Demo) {
			return CreateRoomsConfigurationForDemo();
		} 

		roomConfigList = new List<scr_RoomConfig>();
		
		_EmptyRoomIndexList = new List<int>();
		
		//  room Generation
		
		_CardRowNb = 8;

		for(int i = 0; i < 43; i++) {
			roomConfigList.Add(new scr_RoomConfig(i));
			roomConfigList[i].colorType = (LoF.colorType)Random.Range(1, 4);
			
			_EmptyRoomIndexList.Add(i);
		}

		List<scr_RoomConfig> combatRoomLogic = new List<scr_RoomConfig>(); 

		//shop
		
		AssignShopRoom(1);
		
		for(int i = 0; i < 2; i++) {
			scr_RoomConfig room = GetEmptyRoom();
			room.roomType = (i == 0) ? LoF.roomTypeEnum.Skip : LoF.roomTypeEnum.Skip;
			room.special = (i == 0) ? LoF.specialRoom.Skip : LoF.specialRoom.Skip;
			
			room.hidden = i == 0;
			room.colorType = LoF.colorType.Gold;
		}
		AssignUpgradeRoom(7);
		AssignMysteryRoom(9);
		
		for(int i = 0; i < 6; i++) {
			combatRoomLogic.Add(GetEmptyRoom());
			combatRoomLogic[i].SetBossRoom((i % 6) + 1);
		}
		
		// i / 6 gives difficulty 0 for the first six rooms, 1 for the next six and 2 for the last
		// six; i % 6 + 1 cycles through levels 1 to 6.
		for(int i = 0; i < 18; i++) {
			combatRoomLogic.Add(GetEmptyRoom());
			int difficulty = i / 6;
			combatRoomLogic[combatRoomLogic.Count - 1].overrideLevelIndex = (i % 6) + 1;
			combatRoomLogic[combatRoomLogic.Count - 1].SetRoomDifficulty(difficulty);
			combatRoomLogic[combatRoomLogic.Count - 1].roomType = LoF.roomTypeEnum.Combat;
		}
		
		// Colors follow the overridden level when one is set, otherwise the current level.
		foreach(scr_RoomConfig cfg in combatRoomLogic) {
			int transfoID = cfg.overrideLevelIndex > 0 ? cfg.overrideLevelIndex : levelIndex;
			switch(transfoID) {
			case 1:
				cfg.colorType = LoF.colorType.lvl1;
				break;
			case 2:
				cfg.colorType = LoF.colorType.lvl2;
				break;
			case 3:
				cfg.colorType = LoF.colorType.lvl3;
				break;
			case 4:
				cfg.colorType = LoF.colorType.lvl4;
				break;
			case 5:
				cfg.colorType = LoF.colorType.lvl5;
				break;
			case 6:
				cfg.colorType = LoF.colorType.lvl6;
				break;
			} 
			
		}
		
		
		return true;
	}
	
	/// <summary>
	/// Demo layout on six rows, filled in list order: easy combat at 0, medium combat at 1, a
	/// mobility upgrade at 2, and medium combat with the glyph key at 4. Then come a sacrificial
	/// card with a shop at 5, rewardless easy combat at 7, shops at 8 and 9, a mystery at 11, the
	/// boss rune room at 12 and shops at 14, 17 and 19.
	/// </summary>
	private bool CreateRoomsConfigurationForDemo() {
		roomConfigList = new List<scr_RoomConfig>();
		
		_CardRowNb = 6;
		
		_EmptyRoomIndexList = new List<int>() {0, 1, 2, 4, 5, 7, 8, 9, 11, 12, 14, 17, 19};
		
		for(int i = 0; i < _EmptyRoomIndexList.Count; i++) {
			roomConfigList.Add(new scr_RoomConfig(_EmptyRoomIndexList[i]));
		}
		
		//  room Generation

		List<scr_RoomConfig> combatRoomLogic = new List<scr_RoomConfig>(); 

		scr_RoomConfig room = GetEmptyRoom();
		room.reward = LoF.rewardType.Small;
		room.combat = LoF.combatType.Easy;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		room.roomTemplateIndex = "3007_C";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;
		combatRoomLogic.Add(room);

		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Small;
		room.combat = LoF.combatType.Medium;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		combatRoomLogic.Add(room);
		
		AssignUpgradeRoom(1);

		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Medium;
		room.combat = LoF.combatType.Medium;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		room.containGlyphKey = true;
		room.roomTemplateIndex = "3006_B";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;
		combatRoomLogic.Add(room);
		
		room = GetEmptyRoom();
		room.containShop = true;
		room.roomType = LoF.roomTypeEnum.Sacrificial;
		room.special = LoF.specialRoom.Sacrificial;
		
		room = GetEmptyRoom();
		room.reward = LoF.rewardType.None;
		room.combat = LoF.combatType.Easy;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = false;
		room.roomTemplateIndex = "3002_A";
		
		room.nmeConfig = "config_" + room.roomTemplateIndex + "_" + 1;
		combatRoomLogic.Add(room);
		
		AssignShopRoom(2);
		AssignMysteryRoom(1);
		
		room = GetEmptyRoom();
		room.reward = LoF.rewardType.Medium;
		room.combat = LoF.combatType.Medium;
		room.roomType = LoF.roomTypeEnum.Combat;
		room.containBossRune = true;
		room.roomTemplateIndex = "3008_B";

		room.nmeConfig = "config_" + room.roomTemplateIndex + "_boss_" + 1;
		combatRoomLogic.Add(room);
		
		AssignShopRoom(3);
		
		foreach(scr_RoomConfig cfg in roomConfigList) {
			switch(levelIndex) {
				case 1:
					cfg.SetColorType(LoF.colorType.lvl1);
					break;
				case 2:
					cfg.SetColorType(LoF.colorType.lvl2);
					break;
				case 3:
					cfg.SetColorType(LoF.colorType.lvl3);
					break;
				case 4:
					cfg.SetColorType(LoF.colorType.lvl4);
					break;
				case 5:
					cfg.SetColorType(LoF.colorType.lvl5);
					break;
				case 6:
					cfg.SetColorType(LoF.colorType.lvl6);
					break;
			} 
			
		}

		return true;
	}
	
	/// <summary>
	/// Fills the tower with rewardless rooms, all of the developer's combat type: 650 when
	/// testAllCombat is set, otherwise 153. The row count follows the last id, so GetRow(649) = 36
	/// and GetRow(152) = 17. testAllRoom forces level 1 and easy rooms.
	/// </summary>
	private bool CreateRoomsConfigurationForCombatTest() {
		roomConfigList = new List<scr_RoomConfig>();
		
		_EmptyRoomIndexList = new List<int>();
		
		if(scr_DevManager.Instance.testAllRoom) {
			scr_DevManager.Instance.levelForTest = 1;
			scr_DevManager.Instance.combatRoomType = LoF.combatType.Easy;
		}
		
		int rooms = scr_DevManager.Instance.testAllCombat ? 650 : 153;
		_CardRowNb = GetRow(rooms-1);
		
		for(int i = 0; i < rooms; i++) {
			roomConfigList.Add(new scr_RoomConfig(i));
			
			switch(levelIndex) {
				case 1:
					roomConfigList[i].colorType = LoF.colorType.lvl1;
					break;
				case 2:
					roomConfigList[i].colorType = LoF.colorType.lvl2;
					break;
				case 3:
					roomConfigList[i].colorType = LoF.colorType.lvl3;
					break;
				case 4:
					roomConfigList[i].colorType = LoF.colorType.lvl4;
					break;
				case 5:
					roomConfigList[i].colorType = LoF.colorType.lvl5;
					break;
				case 6:
					roomConfigList[i].colorType = LoF.colorType.lvl6;
					break;
			} 
			
			_EmptyRoomIndexList.Add(i);
		}
		
		//  room Generation

		List<scr_RoomConfig> combatRoomLogic = new List<scr_RoomConfig>(); 

		for(int i = 0; i < rooms; i++) {
			combatRoomLogic.Add(GetEmptyRoom());
			combatRoomLogic[i].reward = LoF.rewardType.None;
			combatRoomLogic[i].combat = scr_DevManager.Instance.combatRoomType;
			combatRoomLogic[i].roomType = LoF.roomTypeEnum.Combat;
			combatRoomLogic[i].containBossRune = false;
		}
		return true;
	}
	
	/// <summary>
	/// A boss rune room must not be gold and must be reachable.
	/// </summary>
	protected bool TestConfig(scr_RoomConfig cfg) {
		if(cfg.isGold) {
			return false;
		}
		return TestPrevious(cfg);
	}
	
	/// <summary>
	/// Recursively checks for a path upward. A card passes when it is not null, locked, hidden or a
	/// trap, and is either in the first two rows (ids 0 to 2) or has a parent that passes. The
	/// parents of id in row r are id-r and id-r+1, kept only when they lie in row r-1. For example,
	/// id 3 in row 3 gives 0 (row 1, rejected) and 1 (row 2).
	/// </summary>
	protected bool TestPrevious(scr_RoomConfig cfg) {
		if(cfg == null) {
			return false;
		}
		if(cfg.locked) {
			return false;
		}
		if(cfg.hidden) {
			return false;
		}
		if(cfg.isTrap) {
			return false;
		}
		if(cfg.roomID <= 2) {
			return true;
		}
		
		int row = GetRow(cfg.roomID);
		int id1 = cfg.roomID - row;
		int id2 = (cfg.roomID - row + 1);
		if(GetRow(id1) == (row - 1) && TestPrevious(FindRoom(id1))) {
			return true;
		}
		if(GetRow(id2) == (row - 1) && TestPrevious(FindRoom(id2))) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the 1-based tower row of an id: the smallest row with id &lt; row*(row+1)/2. For
	/// example, ids 3 to 5 give row 3 and id 6 gives row 4.
	/// </summary>
	protected int GetRow (int id) {
		int row = 1;
		while(true) {
			if(id < row * (row + 1) / 2) {
				return row;
			}
			row++;
		}
	}
	
	protected scr_RoomConfig FindRoom(int id) {
		return roomConfigList.Find(delegate(scr_RoomConfig cfg) { return cfg.roomID == id; });
	}
	
	/// <summary>
	/// Takes an unassigned id and returns its config: the first id in list order in test mode, a
	/// random one otherwise. The id leaves _EmptyRoomIndexList, so each card gets a single role.
	/// </summary>
	protected scr_RoomConfig GetEmptyRoom() {
		if(_TestMode) {
			int testIndex = _EmptyRoomIndexList[0];
			_EmptyRoomIndexList.RemoveAt(0);
			return roomConfigList.Find(delegate(scr_RoomConfig cfg) { return cfg.roomID == testIndex; });
		}
		
		if(_EmptyRoomIndexList.Count == 0) {
			Debug.LogError("No more empty room!");
		}
		int chosenIndexInList = Random.Range(0, _EmptyRoomIndexList.Count);
		int index = _EmptyRoomIndexList[chosenIndexInList];
		_EmptyRoomIndexList.RemoveAt(chosenIndexInList);
		return roomConfigList.Find(delegate(scr_RoomConfig cfg) { return cfg.roomID == index; });
	}
	
	/// <summary>
	/// Makes id 0 the first combat room: difficulty 0 on level 1 in normal mode, otherwise 0 or 1
	/// at random, with at least a small reward. Developer settings can then force a challenge, a
	/// modifier (with its reward, and a log of its possible rewards) or gold card mods onto it.
	/// </summary>
	protected void AssignFirstRoom(ref List<scr_RoomConfig> combatRooms) {
		combatRooms.Add(roomConfigList.Find(pred4));
		_EmptyRoomIndexList.Remove(0);
		combatRooms[0].roomType = LoF.roomTypeEnum.Combat;
		if(levelIndex == 1 && scr_GameManager.Instance.difficulty == Difficulty.NormalMode) {
			combatRooms[0].SetRoomDifficulty(0);
		} else {
			combatRooms[0].SetRoomDifficulty(Random.Range(0, 2));
		}
		
		if(combatRooms[0].reward == LoF.rewardType.None) {
			combatRooms[0].reward = LoF.rewardType.Small;
		}
		
		if(scr_DevManager.Instance.useChallenge) {
			combatRooms[0].containChallenge = true;
			combatRooms[0].challengeType = scr_DevManager.Instance.challenge;
			combatRooms[0].challengeReward = scr_DevManager.Instance.challengeReward;
		} 
		if(scr_DevManager.Instance.useModifier) {
			combatRooms[0].containModifier = true;
			combatRooms[0].modifierType = scr_DevManager.Instance.roomModifier;
			if(combatRooms[0].modifierType == LoF.modifierTypeEnum.Chtulhu) {
				scr_ModificatorChtulhu.ConfigureRoomConfig(combatRooms[0]);
			}
			if(scr_DevManager.Instance.forceModifierReward) {
				ModifierReward rew = new ModifierReward();
				rew.type = scr_DevManager.Instance.roomModifierReward;
				rew.qty = 1;
				combatRooms[0].modifierReward = rew;
			}
			
			scr_ChallengeData.ModifierDifficulty dif = scr_ChallengeData.instance.GetDifficulty(scr_DevManager.Instance.roomModifier);
			if(scr_DevManager.Instance.debugForcedModifier) {
				List<ModifierReward> possibleRewards = 
					dif == scr_ChallengeData.ModifierDifficulty.Beneficial ? null :
					dif == scr_ChallengeData.ModifierDifficulty.Mild ? scr_ChallengeData.instance.rewardsMild :
					dif == scr_ChallengeData.ModifierDifficulty.Tough ? scr_ChallengeData.instance.rewardsTough :
					scr_ChallengeData.instance.rewardsChtulhu;
				StringBuilder sb = new StringBuilder();
				sb.Append("Possible rewards are: \n");
				if(possibleRewards == null) {
					sb.Append("None");
				} else {
					for(int i = 0; i < possibleRewards.Count; i++) {
						sb.Append(possibleRewards[i].type);
						sb.Append("\n");
					}
				}
				Debug.Log("Modifier is:" + dif);
				Debug.Log(sb.ToString());
			}
		}
		
		if(scr_DevManager.Instance.useGoldCard) {
			if(scr_DevManager.Instance.useChallenge) {
				scr_GoldCardManager.Instance.ApplyChallengeMods(combatRooms[0]);
			} else {
				scr_GoldCardManager.Instance.ApplyCombatMods(combatRooms[0]);
			}
		}
	}
	
	/// <summary>
	/// Creates the remaining combat rooms; index 0 is the first room. Minimum counts per difficulty
	/// come from the resource manager, minus the first room's own difficulty. For example, {2,1,1}
	/// with an easy first room becomes {1,1,1}, so rooms 1 to 3 get easy, medium and hard and the
	/// rest are random. A combat gold card goes to a random room other than the first.
	/// </summary>
	protected void AssignCombatRooms(int numberOfCombatRoom, ref List<scr_RoomConfig> combatRooms) {
		int[] minimumCombat = scr_ResourceManager.Instance.GetMinimumCombatRoomDifficulty(numberOfCombatRoom);
		minimumCombat[(int)combatRooms[0].combat]--;
		
		for(int i = 1; i < numberOfCombatRoom; i++) {	
			combatRooms.Add(GetEmptyRoom());
			
			int difficulty = GetCombatDifficulty(ref minimumCombat);
			
			combatRooms[i].SetRoomDifficulty(difficulty);
			
			combatRooms[i].roomType = LoF.roomTypeEnum.Combat;
		}
		
		if(_GoldCardType == 0) {
			int roomIndex = Random.Range(1, combatRooms.Count);
			scr_GoldCardManager.Instance.ApplyCombatMods(combatRooms[roomIndex]);
		}
	}
	
	/// <summary>
	/// Uses up the lowest difficulty still owed; once all minimums are met, returns 0, 1 or 2 at
	/// random.
	/// </summary>
	private int GetCombatDifficulty(ref int[] minimumCombat) {
		for(int i = 0; i < minimumCombat.Length; i++) {
			if(minimumCombat[i] > 0) {
				minimumCombat[i]--;
				return i;
			}
		}
		int x = Random.Range(0, 3);
		return x;
	}
	
	/// <summary>
	/// Creates qty shops. With a shop gold card, one of them chosen at random also gets gold mods;
	/// otherwise roomIndex stays -1 and matches no loop index.
	/// </summary>
	protected void AssignShopRoom(int qty) {
		int roomIndex = -1;
		if(_GoldCardType == 3) {
			roomIndex = Random.Range(0, qty);
		} 
		
		for(int i = 0; i < qty; i++) {
			scr_RoomConfig cfg = GetEmptyRoom();
			cfg.roomType = LoF.roomTypeEnum.Shop;
			cfg.special = LoF.specialRoom.Shop;
			cfg.containShop = true;
			
			if(i == roomIndex) {
				scr_GoldCardManager.Instance.ApplyShopMods(cfg);
			}
		}
	}
	
	/// <summary>
	/// The first upgrade gets a type drawn before the loop and the others get a fresh draw each.
	/// Demo rooms are all mobility, and test mode uses type i. A gold card applies as it does for
	/// shops.
	/// </summary>
	protected void AssignUpgradeRoom(int qty) {
		int roomIndex = -1;
		if(_GoldCardType == 2) {
			roomIndex = Random.Range(0, qty);
		} 
		
		int guaranteedType = scr_RoomConfig.ChooseUpgradeCardType();
		for(int i = 0; i < qty; i++) {
			scr_RoomConfig cfg = GetEmptyRoom();
			cfg.roomType = LoF.roomTypeEnum.Upgrade;
			cfg.special = LoF.specialRoom.Upgrade;
			
			cfg.containUpgrade = true;
			
			if(_Demo) {
				cfg.upgrade = LoF.upgradeType.Mobility;
			} else if(_TestMode) {
				cfg.upgrade = (LoF.upgradeType)i;
			} else {
				if(i == 0) {
					cfg.upgrade = (LoF.upgradeType)guaranteedType;
				} else {
					cfg.upgrade = (LoF.upgradeType)scr_RoomConfig.ChooseUpgradeCardType();
				}
			}
			
			if(i == roomIndex) {
				scr_GoldCardManager.Instance.ApplyUpgradeMods(cfg);
			}
		}
	}
	
	/// <summary>
	/// Mystery rooms are set up by ConfigureMystery, passing index i in test mode and -1 otherwise;
	/// a gold mystery is chosen as for shops.
	/// </summary>
	protected void AssignMysteryRoom(int qty) {
		int roomIndex = -1;
		if(_GoldCardType == 1) {
			roomIndex = Random.Range(0, qty);
		}
		
		for(int i = 0; i < qty; i++) {
			scr_RoomConfig cfg = GetEmptyRoom();
			
			cfg.ConfigureMystery(true, _TestMode ? i : -1);
			
			
			if(i == roomIndex) {
				scr_GoldCardManager.Instance.ApplyMysteryMods(cfg);
			}
		}
	}
	
	/// <summary>
	/// Resource rooms carry no other content here; a resource gold card marks one of them.
	/// </summary>
	protected void AssignRessourceRoom(int numberOfRessourceroom) {
		int roomIndex = -1;
		if(_GoldCardType == 6) {
			roomIndex = Random.Range(0, numberOfRessourceroom);
		}
		
		for(int i = 0; i < numberOfRessourceroom; i++) {
			scr_RoomConfig cfg = GetEmptyRoom();
			cfg.roomType = LoF.roomTypeEnum.Ressource;
			cfg.special = LoF.specialRoom.Ressource;
			
			if(i == roomIndex) {
				scr_GoldCardManager.Instance.ApplyRessourceMods(cfg);
			}
		}
	}
	
	/// <summary>
	/// Each challenge room is a combat room whose difficulty is the challenge's difficulty from the
	/// resource manager, cast to the combat type, and it rewards max health.
	/// </summary>
	protected void AssignChallengeRooms(int numberOfChallenges) {
		int roomIndex = -1;
		if(_GoldCardType == 5) {
			roomIndex = Random.Range(0, numberOfChallenges);
		}
		
		
		for(int i = 0; i < numberOfChallenges; i++) {
			scr_RoomConfig cfg = GetEmptyRoom();
			
			LoF.challengeTypeEnum challenge = ChooseChallenge();
			int difficulty = scr_ResourceManager.Instance.GetChallengeDifficulty((int)challenge);
			
			LoF.combatType combatDifficulty = (LoF.combatType)difficulty;
			
			cfg.combat = combatDifficulty;
			cfg.roomType = LoF.roomTypeEnum.Combat;
			
			cfg.containChallenge = true;
			cfg.challengeType = challenge;
			cfg.challengeReward = LoF.challengeRewardEnum.MaxHealth;
			
			if(i == roomIndex) {
				scr_GoldCardManager.Instance.ApplyChallengeMods(cfg);
			}
		}
	}
	
	/// <summary>
	/// Forces ManaGenerator for characters other than Rasimov when no mana-drop challenge was
	/// started this playthrough, none was ever completed, fewer than three were ever started, and
	/// the global challenge count is odd. Otherwise it draws 0 to 3 for Rasimov and 0 to 4 for the
	/// others.
	/// </summary>
	private LoF.challengeTypeEnum ChooseChallenge() {
		int challengeManaDrop = scr_StatsManager.Instance.GetStat("ChallengeRoomStarted_ManaDrop", LoF.achievementPeriod.Playthrough, LoF.CharacterEnum.All);
		int nbChallengeStart = scr_StatsManager.Instance.GetStat("ChallengeRoomStarted_Any", LoF.achievementPeriod.Global, LoF.CharacterEnum.All);
		int completionChallengeManaDrop = scr_StatsManager.Instance.GetStat("ChallengeRoomCompleted_ManaDrop", LoF.achievementPeriod.Global, LoF.CharacterEnum.All);
		int startedChallengeManaDrop = scr_StatsManager.Instance.GetStat("ChallengeRoomStarted_ManaDrop", LoF.achievementPeriod.Global, LoF.CharacterEnum.All);

		if(scr_GOList.Instance.currentCharacter != LoF.CharacterEnum.Rasimov && challengeManaDrop == 0 && completionChallengeManaDrop == 0 && nbChallengeStart % 2 == 1 && startedChallengeManaDrop < 3) {
			return LoF.challengeTypeEnum.ManaGenerator;
		}
		
		int challenge = Random.Range(0, scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.Rasimov ? 4 : 5);
		
		return (LoF.challengeTypeEnum)challenge;
	}
	
	/// <summary>
	/// Adds numberOfModifier modifiers to combat rooms, but only once this level has been completed
	/// by the current character. The first room is left out, and so are boss rune rooms unless
	/// modifiers may affect bosses. Rooms are bucketed by difficulty, and a modifier type (0 to 10
	/// in hardcore, 0 to 5 otherwise) is redrawn until its bucket has a room. That room is then
	/// removed from the bucket, so it gets only one modifier.
	/// </summary>
	protected void AssignModifierRooms(int numberOfModifier, ref List<scr_RoomConfig> combatRooms) {
		if(numberOfModifier == 0) {
			return;
		}

		// always skip first level
		if(scr_StatsManager.Instance.GetStat("LevelComplete_" + levelIndex, LoF.achievementPeriod.Global, scr_GOList.Instance.currentCharacter) < 1) {
			return;
		}
		
		List<scr_RoomConfig> easyCombatRooms = new List<scr_RoomConfig>();
		List<scr_RoomConfig> mediumCombatRooms = new List<scr_RoomConfig>();
		List<scr_RoomConfig> hardCombatRooms = new List<scr_RoomConfig>();
		
		for(int i = 1; i < combatRooms.Count; i++) {
			if(combatRooms[i].containBossRune && !scr_ChallengeData.instance.canAffectBoss) {
				continue;
			}
			
			switch(combatRooms[i].combat) {
			case LoF.combatType.Easy:
				easyCombatRooms.Add(combatRooms[i]);
				break;
			case LoF.combatType.Medium:
				mediumCombatRooms.Add(combatRooms[i]);
				break;
			case LoF.combatType.Hard:
				hardCombatRooms.Add(combatRooms[i]);
				break;
			}
		}
		
		int maxModRange = scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode ? 11 : 6;
		
		scr_RoomConfig roomConfig = null;
		for(int i = 0; i < numberOfModifier; i++) {
			bool canPick = false;
			roomConfig = null;
			
			LoF.modifierTypeEnum modifierType;
			do {
				modifierType = (LoF.modifierTypeEnum)UnityEngine.Random.Range(0,maxModRange);
				
				switch(scr_ChallengeData.instance.GetCombatDifficulty(modifierType)) {
					case LoF.combatType.Easy:
						if(easyCombatRooms.Count > 0) {
							roomConfig = easyCombatRooms[Random.Range(0, easyCombatRooms.Count)];
							easyCombatRooms.Remove(roomConfig);
							canPick = true;
						}
						break;
					case LoF.combatType.Medium:
						if(mediumCombatRooms.Count > 0) {
							roomConfig = mediumCombatRooms[Random.Range(0, mediumCombatRooms.Count)];
							mediumCombatRooms.Remove(roomConfig);
							canPick = true;
						}
						break;
					case LoF.combatType.Hard:
						if(hardCombatRooms.Count > 0) {
							roomConfig = hardCombatRooms[Random.Range(0, hardCombatRooms.Count)];
							hardCombatRooms.Remove(roomConfig);
							canPick = true;
						}
						break;
				}
				
			} while(!canPick);
			
			roomConfig.containModifier = true;
			roomConfig.modifierType = modifierType;
			roomConfig.modifierReward = scr_ChallengeData.instance.GetReward(modifierType);
		}
	}
	
	/// <summary>
	/// Configures one Chtulhu room, chosen among the hard candidates or, when there are none, the
	/// medium ones; with no candidate at all, nothing happens.
	/// </summary>
	private void AssignChtulhuRoom(ref List<scr_RoomConfig> combatRooms) {
		List<scr_RoomConfig> possibleRooms = new List<scr_RoomConfig>();
		
		possibleRooms.AddRange(combatRooms.FindAll(pred5));
		
		if(possibleRooms.Count == 0) {
			possibleRooms.AddRange(combatRooms.FindAll(pred6));
		}
		
		if(possibleRooms.Count == 0) {
			return;
		}
		
		scr_RoomConfig roomConfig = possibleRooms[Random.Range (0, possibleRooms.Count)];
		
		scr_ModificatorChtulhu.ConfigureRoomConfig(roomConfig);	
	}
	
	/// <summary>
	/// Puts the trap card on a mystery (1), upgrade (2) or shop (3) room. Each draw excludes the
	/// types already tried. The first room of the drawn type is taken and rejected if it is gold,
	/// and the loop repeats until a room is found.
	/// </summary>
	private void AssignTrapCard() {
		if(!scr_TrapCardManager.Instance.LevelContainTrapCard(levelIndex)) {
			return;
		}
		
		List<int> generatedType = new List<int>();
		
		scr_RoomConfig result = null;
		
		do {
			_TrapCardType = scr_TrapCardManager.Instance.GetAffectedCard(_RessourceChallengeToggle, generatedType.ToArray());
			generatedType.Add(_TrapCardType);
			
			switch(_TrapCardType) {
				case 1:
					result = roomConfigList.Find(pred);
					break;
				case 2:
					result = roomConfigList.Find(pred2);
					break;
				case 3:
					result = roomConfigList.Find(pred3);
					break;
				default:
					Debug.Log("wrong type! " + _TrapCardType);
					break;
			}
			
			// no trap on gold room
			if(result != null && result.isGold) {
				result = null;
			}
		} while(result == null);
		
		switch(_TrapCardType) {
			case 1:
				scr_TrapCardManager.Instance.ApplyMysteryMods(result);
				break;
			case 2:
				scr_TrapCardManager.Instance.ApplyUpgradeMods(result);
				break;
			case 3:
				scr_TrapCardManager.Instance.ApplyShopMods(result);
				break;	
			}
	}
	
	/// <summary>
	/// Turns one spare card into a skip card and one into a sacrificial card when the level calls
	/// for them.
	/// </summary>
	private void AssignOtherCards() {
		if(scr_OtherCardManager.Instance.LevelContainSkipsCard(levelIndex)) {
			scr_RoomConfig cfg = GetEmptyRoom();
			
			scr_OtherCardManager.Instance.ApplySkipsMods(cfg);
		}
		
		if(scr_OtherCardManager.Instance.LevelContainSacrificialCard(levelIndex)) {
			scr_RoomConfig cfg = GetEmptyRoom();
			
			scr_OtherCardManager.Instance.ApplySacrificialMods(cfg);
		}
	}
	#endregion //START / END
	
	#region FUNCTIONS

	/// <summary>
	/// Replaces the table. The cards tutorial uses the TowerTutorial kit and makes sure a tutorial
	/// manager exists; other levels use the Tower kit. Table music starts with the level index as
	/// its parameter.
	/// </summary>
	protected virtual void CreateTable() {
		scr_PanelManager.Instance.DeleteTable();
		// The cards tutorial is played on the tutorial's table, which its manager follows.
		bool cardsTutorial = scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.CardsTutorial;
		GameObject table = scr_PanelManager.Instance.AddTable(cardsTutorial);
		cardTable = scr_PanelManager.Instance.Get3DKit(cardsTutorial ? "TowerTutorial" : "Tower").GetComponent<scr_CardTable>();
		if(cardsTutorial && scr_TutorialManager.Instance == null) {
			scr_GameManager.Instance.InstanciateTutorialManager();
		}
		
		if(table != null) {
			table.SetActive(true);
		}
		scr_PanelManager.Instance.tableMusicIsOn = true;
		LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.menuMusic, "lobby_status", scr_GameManager.levelIndex);
	}
	
	/// <summary>
	/// Unhides the table, sets the card-table state and the camera, and returns the coroutine that
	/// clears the black screen so callers can wait on it.
	/// </summary>
	public Coroutine ShowTable() {
		scr_PanelManager.Instance.UnhideTable();
		
		scr_GameManager.Instance.currentGameState.currentLevelState = LoF.inGameState.CardTable;
		scr_GOList.Instance.GetCameraScript().SetForTable();
		
		scr_PanelManager.Instance.blackSlider.HideSlider(false);
		return scr_PanelManager.Instance.EnableBlackScreen(false, false);
	}
	
	/// <summary>
	/// Builds the table, hides the UI not used on it and disables the player character; CreateCards
	/// deals the cards later.
	/// </summary>
	public void StartTable() {
		CreateTable();
		scr_PanelManager.Instance.HideUIElementForTable();
		scr_GOList.Instance.GetPlayerScript().EnableChar(false);
	}
	
	public virtual void CreateCards() {
		cardTable.Init(_CardRowNb);
	}
	#endregion MORE FUNCTION
	#region Enter/Leave Room functions
	
	/// <summary>
	/// Activates the room first so GoToRoomCo can find its objects.
	/// </summary>
	public void StartRoom(int roomId) {
		scr_GOList.Instance.ActivateRoom(roomId);
		
		scr_Room room = scr_GOList.Instance.GetRoomScript(roomId);
		scr_GameManager.Instance.StartCoroutine(GoToRoomCo(room));
	}
	
	/// <summary>
	/// Enters a room. On first entry the score opens the room; combat rooms also start analytics
	/// and a room stat phase with CurrentRoomDifficulty set to the combat value plus one, while
	/// other rooms count as visited at once. Off-screen indicators show for non-combat or visited
	/// rooms. After a frame the avatar is placed at the spawn point and the room manager starts;
	/// after 1.4 s the character is enabled and teleports in.
	/// </summary>
	protected IEnumerator GoToRoomCo(scr_Room room) {
		scr_AggroCylinder._CurrentActiveAggroAmount = 0;
		currentLevelState = LoF.inGameState.Room;
		scr_GOList.Instance.currentActiveRoom = room;
		if(!room.myConfig.visited) {
			scr_ScoreManager.instance.RoomStart(room.myConfig);
			
			if(room.myConfig.roomType == LoF.roomTypeEnum.Combat) {
				scr_Analytic.Instance.StartRoom();
				scr_StatsManager.Instance.StartPhase(LoF.achievementPeriod.Room);
				scr_StatsManager.Instance.SetStat("CurrentRoomDifficulty", (int)room.myConfig.combat + 1, StatOverride.KeepNew);
			} else {
				room.myConfig.visited = true;
			}
			nbRoomEntered++;
		} 
		
		scr_GOList.Instance.GetCameraScript().SetWeather(room);
		
		if(room.myConfig.roomType != LoF.roomTypeEnum.Combat || room.myConfig.visited) {
			scr_OffScreen_Indicator_Manager.Instance.ShowAll();
		}

		yield return new WaitForEndOfFrame();
		// Read only after waiting a frame, once the activated room's spawn point can be found.
		Vector3 pos = room.GetComponentInChildren<wrp_SpawnPoint>().transform.position;
		SpawnAvatar(pos);
		
		room.InitManager();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		scr_PanelManager.Instance.GetPanelLevel().ResetEndRoomButton();
		
		yield return new WaitForSeconds(1.4f);
		scr_GOList.Instance.GetPlayerScript().EnableChar(true);
		
		yield return new WaitForEndOfFrame();
		scr_GOList.Instance.GetCurrentAvatarScript().EnterTeleport();
		
		scr_PowerInfoManager.instance.SendSkillCountStat();
		scr_GOList.Instance.GetCurrentAvatarScript().SendHealthStat();
		scr_ResourceManager.Instance.SendCurrentRessourceStat();
	}
	
	/// <summary>
	/// Lifts the avatar 0.3 units above the spawn point.
	/// </summary>
	protected void SpawnAvatar(Vector3 pos) {
		pos.y += 0.3f;
		scr_GOList.Instance.GetCurrentAvatarScript().tr.position = pos;
	}
	
	/// <summary>
	/// Upgrade rooms open the talent tree instead of a room: once the black screen is up, the table
	/// and level panel are hidden and a first visit is counted.
	/// </summary>
	public IEnumerator EnterUpgradeRoom(scr_RoomConfig config) {
		yield return scr_PanelManager.Instance.EnableBlackScreen(true, false);
		scr_PanelManager.Instance.HideTable();
		scr_PanelManager.Instance.HideThisPanel("Level");
		if(!config.visited) {
			config.visited = true;
			nbRoomEntered++;
		}
		scr_PanelManager.Instance.GetOrAddPanel("TalentTree").GetComponent<scr_TalentTree>().ComeFromAltar(config);
	}
	
	/// <summary>
	/// Sends a room's end stats once, guarded by EndStatSent. Combat rooms also count hard rooms
	/// cleared without damage and the per-avatar streaks (no overheat for BigMo, shield kept for
	/// Mukai, no damage taken), and they end the analytics room. The room stat phase ends in every
	/// case.
	/// </summary>
	private void SendCurrentRoomEndStat(scr_RoomConfig config) {
		if(config.EndStatSent) {
			return;
		}
		config.EndStatSent = true;
		
		scr_StatsManager.Instance.AddStat("RoomCleared_Any", 1);
		if(config.roomType == LoF.roomTypeEnum.Combat) {
			scr_StatsManager.Instance.AddStat("RoomCleared_Combat", 1);
			if(scr_StatsManager.Instance.GetStat("DamageTaken", LoF.achievementPeriod.Room, LoF.CharacterEnum.All) == 0 && config.combat == LoF.combatType.Hard) {
				scr_StatsManager.Instance.AddStat("RoomHardClearedFullHealth", 1);
			} 
			
			scr_Avatar currentAvatarScript = scr_GOList.Instance.GetCurrentAvatarScript();
			
			if(currentAvatarScript is scr_Avatar_BigMo && scr_StatsManager.Instance.GetStat("OverheatCount", LoF.achievementPeriod.Room, LoF.CharacterEnum.All) == 0) {
				scr_StatsManager.Instance.AddStat("InARow_RoomCleared_Overheating", 1);
			}
			
			if(currentAvatarScript is scr_Avatar_Mukai && (currentAvatarScript as scr_Avatar_Mukai).CurrentShield != 0) {
				scr_StatsManager.Instance.AddStat("InARow_RoomCleared_ShieldLost", 1);
				scr_StatsManager.Instance.AddStat("RoomClearedWithShiedIntact", 1);
			}
			
			if(scr_StatsManager.Instance.GetStat("DamageTaken", LoF.achievementPeriod.Room, LoF.CharacterEnum.All) == 0) {
				scr_StatsManager.Instance.AddStat("InARow_RoomCleared_Damage", 1);
			}

			scr_Analytic.Instance.EndRoom();
		}
		scr_StatsManager.Instance.EndPhase(LoF.achievementPeriod.Room);
	}

	
	/// <summary>
	/// Runs the room ending on the game manager's coroutine host. showTable returns to the table,
	/// and withTransition waits for the card zoom-out first.
	/// </summary>
	public void EndCurrentRoom(bool showTable = true, bool withTransition = false) {
		scr_GameManager.Instance.StartCoroutine(EndCurrentCoomCo(showTable, withTransition));
	}
	
	/// <summary>
	/// The order of steps matters. The room's score closes and tutorial flags are set, then UI and
	/// sounds stop and the optional zoom-out runs. Loot is processed and the card's status updated
	/// before the room is deactivated, end stats are sent before the state is saved, and the
	/// character is disabled before the table returns. Room ids 0 and 9 mark the tutorial's first
	/// and last rooms as done.
	/// </summary>
	private IEnumerator EndCurrentCoomCo(bool showTable, bool withTransition) {
		if(scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.CardsTutorial && scr_TutorialManager.Instance.m_IsLastHitTuto) {
			scr_LastHit_Tutorial_Manager.Instance.EndLastHitTutorial();
		}
		
		scr_Room currentRoom = scr_GOList.Instance.GetCurrentRoomScript();
		
		scr_ScoreManager.instance.RoomEnd(currentRoom.myConfig);

		if(currentRoom.myConfig.containChallenge || currentRoom.myConfig.containModifier) {
			scr_PanelManager.Instance.DeletePanel("SecretRoom", true);
		}
		
		if(scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.CardsTutorial && currentRoom.myRoomIndex == 0) {
			scr_TutorialManager.Instance.firstRoomTutoAlreadyCompleted = true;
		}
		
		if(scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.CardsTutorial && currentRoom.myRoomIndex == 9) {
			scr_TutorialManager.Instance.lastRoomTutoAlreadyCompleted = true;
		}
		
		scr_PanelManager.Instance.HideUIElementForTable();
		scr_OffScreen_Indicator_Manager.Instance.HideAll();
		
		LoF_AudioUtilities.StopAllCurrentSounds();
		LoF_AudioManager.Instance.StopAllAmbiance();

		// Leaving a boss room for the table switches to the boss table music.
		if(currentRoom.myConfig.HaveBoss && showTable) {
			LoF_AudioManager.Instance.SetBossCardTableMusic();
		}
		
		if(withTransition) {
			scr_PanelManager.Instance.UnhideTable();
			yield return scr_GameManager.Instance.StartCoroutine(cardTable.ZoomOutCardCo());
		}

		scr_GOList.Instance.ClearRagdolls();
		
		currentRoom.ProcessLootOnRoomEnd();
		
		scr_Card card = cardTable.FindCard(currentRoom.myConfig.roomID);
		if(card) {
			card.SetCardStatus();
		}
		
		scr_GOList.Instance.GetCurrentRoom().SetActive(false);
		scr_OffScreen_Indicator_Manager.Instance.Reset();
		
		SendCurrentRoomEndStat(currentRoom.myConfig);
		scr_SaveManager.instance.SaveCurrentState();
		
		scr_GOList.Instance.GetPlayerScript().EnableChar(false);
		if(showTable) {
			ShowTable();
		}
		
		scr_GameManager.Instance.currentGameState.currentLevelState = LoF.inGameState.CardTable;
		
		Resources.UnloadUnusedAssets();
		
		scr_GOList.Instance.GetCurrentAvatarScript().OnRoomEnd();
		OnRoomEnd();
	}
	
	/// <summary>
	/// Hook for subclasses, run last when a room ends; it does nothing here.
	/// </summary>
	protected virtual void OnRoomEnd() {
		return;
	}
	#endregion	
}
