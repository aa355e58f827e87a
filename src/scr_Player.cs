/*
 * Tracks each character's level from completed missions, keeps karma and runs the avatar death
 * sequence, as one instance that persists across scenes. Awake creates the lists and the rewards
 * manager, and LoadData later fills the real levels and mission counts from the save or from
 * developer overrides, then copies them into separate "shown" lists. AddMission advances the real
 * values and AddShownMission the shown ones, while ResetShowLevel makes them match again; both
 * write through Save. ProcessCompletedMissionRewards turns reached levels into processed rewards.
 * The nested Karma object holds the karma balance and routes every change through SetKarmaChange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LoF;

/// <summary>
/// This is the module which manages the player level based on the number of missions completed. All datas related to statistic are loaded here.
/// </summary>
public class scr_Player : MonoBehaviour {
#region static
	/// <summary>
	/// Set by the first Awake to run; any later copy of this component destroys its own GameObject,
	/// so Instance always refers to the surviving one.
	/// </summary>
	static scr_Player _instance;
	public static scr_Player Instance {
		get { return _instance; }
	}
#endregion
#region ui
	/// <summary>
	/// Player level based on mission
	/// </summary>
	
	// The total of missions played at which a player start a new level. Actualy in use.
	public List<int> totalMissionsForLevel;

	// ==Rewards
	public scr_LevelUnlockManager rewardsManager;
	public GameObject rewardManagerPrefab;
	public int debugStarCount = 0;
	
	// Get Set variables
	public int playerLevel {get; private set;}
	/// <summary>
	/// Real level per character, indexed by the int value of CharacterEnum. A level equals the
	/// number of thresholds in totalMissionsForLevel already reached, so it ranges from 0 to
	/// totalMissionsForLevel.Count.
	/// </summary>
	public List<int> playerLevels {get; private set;}
	public List<int> missionCount {get; private set;}
	/// <summary>
	/// Shown level and mission count per character. They move only through AddShownMission and
	/// LevelUpShown, and ResetShowLevel copies the real lists into them.
	/// </summary>
	public List<int> playerLevelsShown {get; private set;}
	public List<int> missionCountShown {get; private set;}
	/// <summary>
	/// One entry per character, all false after InitLists; only indexes below the character count
	/// are valid for IsColorSwapUnlocked.
	/// </summary>
	public List<bool> colorsUnlocked { get; set; }

	private int _starCount = 0;
	public int StarCount { 
		get { return _starCount; } 
		private set { _starCount = value; } 
	}

	//Chalenge Talent stars
	public List<int> totalStarForLevel;

    public int showPlayerLevel { get; private set; }
    public int showStarCount { get; private set; }

	#region characters
	//render
	public GameObject aeonPrefab;
	public GameObject bigMoPrefab;
	public GameObject mukaiPrefab;
	public GameObject rasimovPrefab;
	#endregion

	/// <summary>
	/// Read from the "KarmaCanBeShown" save entry, or from a positive karma balance, and set true
	/// for good by the first karma change.
	/// </summary>
	public bool _karmaCanBeShown { get; private set; }
	public bool hasEnteredPassiveTree { get; private set; }
	public bool hasEnteredBasicTree { get; private set; }
	public bool hasEnteredMobilityTree { get; private set; }
	public Karma karma;
	//mission
	public int levelNeedingHard = 10;	//maximum mission level to get bonus for completing hard missions
	public int missionsNeededForHard = 18;

	public bool dontShowExitTutorial { get; set; }

	#endregion
	/// <summary>
	/// Needs scr_main.Instance and its managersParent to exist already, because the rewards manager
	/// is parented under them.
	/// </summary>
	void Awake() {
		if( _instance != null ) {
			Destroy( gameObject );
		} else {
			_instance = this;
			DontDestroyOnLoad(gameObject);
			// Creates the level and mission lists with capacity only, so they stay empty until
			// LoadData fills them; indexing them earlier throws.
			InitLists();
			// The prefab clone takes the prefab's name, which drops Unity's "(Clone)" suffix.
			rewardsManager = ((GameObject) Instantiate(rewardManagerPrefab, Vector3.zero, Quaternion.identity)).GetComponent<scr_LevelUnlockManager>();
			rewardsManager.gameObject.name = rewardManagerPrefab.name;
			rewardsManager.transform.parent = scr_main.Instance.managersParent.transform;
		}
	}

	#region setup
	private void InitLists(){
		int nPlayers = scr_CharacterUtils.QtyCharacters();
		playerLevels = new List<int>(nPlayers);
		missionCount = new List<int>(nPlayers);
		playerLevelsShown = new List<int>(nPlayers);
		missionCountShown = new List<int>(nPlayers);
		colorsUnlocked = new List<bool>(nPlayers);
		
		for( int i = 0; i < nPlayers; i++ ) {
			colorsUnlocked.Add( false );
		}
	}

	/// <summary>
	/// Throws if the character's index is not below the number of entries that InitLists added.
	/// </summary>
	public bool IsColorSwapUnlocked(CharacterEnum character) {
		return colorsUnlocked[(int)character] == true ? true : false;
	}

	//also called from scr_GOList
	public void InitAvatar(out Dictionary<CharacterEnum, scr_Avatar> avatars) {
		// Makes one inactive avatar for each of the four characters, keyed by its enum value and
		// parented under scr_main. A fresh dictionary is built on every call, so the Add calls
		// cannot hit a duplicate key.
		avatars = new Dictionary<CharacterEnum, scr_Avatar>();

		//Aeon
		GameObject avatar = ((GameObject) Instantiate(aeonPrefab, Vector3.zero, Quaternion.identity));
		avatar.name = aeonPrefab.name;
		avatar.transform.parent = scr_main.Instance.transform;
		avatars.Add(CharacterEnum.Aeon, avatar.GetComponent<scr_Avatar>());
		avatar.gameObject.SetActive(false);


		//Bigmo
		avatar = ((GameObject) Instantiate(bigMoPrefab, Vector3.zero, Quaternion.identity));
		avatar.name = bigMoPrefab.name;
		avatar.transform.parent = scr_main.Instance.transform;
		avatars.Add(CharacterEnum.BigMo, avatar.GetComponent<scr_Avatar>());
		avatar.gameObject.SetActive(false);

		//mukai
		avatar = ((GameObject)Instantiate(mukaiPrefab, Vector3.zero, Quaternion.identity));
		avatar.name = mukaiPrefab.name;
		avatar.transform.parent = scr_main.Instance.transform;
		avatars.Add(CharacterEnum.Mukai, avatar.GetComponent<scr_Avatar>());
		avatar.gameObject.SetActive(false);

		//rasimov
		avatar = ((GameObject)Instantiate(rasimovPrefab, Vector3.zero, Quaternion.identity));
		avatar.name = rasimovPrefab.name;
		avatar.transform.parent = scr_main.Instance.transform;
		avatars.Add(CharacterEnum.Rasimov, avatar.GetComponent<scr_Avatar>());
		avatar.gameObject.SetActive(false);
	}
	#endregion

	#region character
	/// <summary>
	/// When rendering a dead avatar, the death flag is cleared first. An avatar that is already
	/// active is only prepared for the room, while every other case, including hiding, goes through
	/// the coroutine.
	/// </summary>
	public void EnableChar(bool render) {
		if (scr_GOList.Instance.GetCurrentAvatarScript().GetDeath() && render) {
			scr_GOList.Instance.GetCurrentAvatarScript().SetDeath(false);
		}

		if (scr_GOList.Instance.GetCurrentAvatarScript().gameObject.activeInHierarchy && render) {
			scr_GOList.Instance.GetCurrentAvatarScript().PrepareForRoom();
		} else {
			StartCoroutine(EnableCharacterCo(render));
		}
	}

	/// <summary>
	/// Waits until the end of the frame so the avatar can reset before root motion, visibility and
	/// wings are all switched to the same value.
	/// </summary>
	public IEnumerator EnableCharacterCo( bool render ) {
		//wait a frame for avatar to reset before enabling it visual
		yield return new WaitForEndOfFrame();
		scr_GOList.Instance.GetCurrentAvatarScript().animator.applyRootMotion = render;
		scr_GOList.Instance.GetCurrentAvatar().SetActive(render);
		scr_GOList.Instance.GetCurrentAvatarScript().EnableWings(render);
	}
	/// <summary>
	/// The tutorial mode is read once into isTuto, but the checks that follow read
	/// scr_GameManager.Instance.inTutorial again at that moment.
	/// </summary>
	public IEnumerator AvatarDeath(bool naturalDeath = true) {

		//Analytics		
		InTutorialEnum isTuto = scr_GameManager.Instance.inTutorial;
		// In the controls tutorial, death only reports the phase and hands over to the tutorial
		// manager; none of the shaders, black screen or panels below run.
		if (isTuto == InTutorialEnum.ControlsTutorial) {
			scr_Analytic.Instance.TutorialDeath(scr_TutorialManager.Instance.currentPhase);
			
			// called again so it happens after AvatarDeath() 
			StartCoroutine(scr_TutorialManager.Instance.Tutorial_AvatarDeathInControlsTutorial());

		} else {


            LoF_AudioManager.Instance.StopAllMusic();
            LoF_AudioUtilities.StopAllCurrentSounds();
            scr_GOList.Instance.GetCurrentAvatarScript().onAvatarDie.Invoke();
			scr_GOList.Instance.DeleteAllProjectile();
			scr_OffScreen_Indicator_Manager.Instance.Reset();
	
			scr_PanelManager.Instance.HideGamePlayUIPanel(false);

			// The death shader is skipped on low-performance devices, and also during the cards
			// tutorial when its last-hit step is active.
			if( !scr_PerformanceManager.instance.isLowPerformance ) {
				if( scr_GameManager.Instance.inTutorial != InTutorialEnum.CardsTutorial
					|| !scr_TutorialManager.Instance.m_IsLastHitTuto ) {
					scr_GOList.Instance.GetCameraScript().ActiveDeathShader( true );
				}
			}

			// A natural death adds the black shader after one second. Outside tutorials the black
			// screen comes after two more seconds, while tutorials fade it in over 1f and wait a
			// total of 2.0 s.
			yield return new WaitForSeconds( 1.0f );

			if( naturalDeath ) {
				if( scr_GameManager.Instance.inTutorial != InTutorialEnum.CardsTutorial
					|| !scr_TutorialManager.Instance.m_IsLastHitTuto ) {
					scr_GOList.Instance.GetCameraScript().ActiveBlackShader( true );
				}
				
			}

			if( scr_GameManager.Instance.inTutorial == InTutorialEnum.NotInTutorial ) {
				yield return new WaitForSeconds( 2f );
				scr_PanelManager.Instance.EnableBlackScreen( true, true );
			} else {
				yield return new WaitForSeconds( 0.8f );
				scr_PanelManager.Instance.EnableBlackScreen( true, 1f );
				yield return new WaitForSeconds( 1.2f );
			}

			scr_PanelManager.Instance.DeletePanel( "Timer", true );

			yield return new WaitForSeconds( 0.1f );

			// The first death outside the cards tutorial leads to the "Victory" panel in demo
			// builds and to the "FirstDeath" scene otherwise; later deaths show "GameOver". In the
			// cards tutorial, the reported step is the current step plus 7 when BehaveLikeIOS is
			// set and plus 5 otherwise; for example, step 2 reports 9 or 7.
			if( isTuto != InTutorialEnum.CardsTutorial ) {
				if( scr_GameManager.Instance.IsFirstDeath() ) {
					scr_PanelManager.Instance.EnableBlackScreen( false, true );
					if( scr_GameManager.Instance.buildType == buildTypeEnum.Demo ) {
						scr_PanelManager.Instance.AddPanel( "Victory", true );
					} else {
						Application.LoadLevel( "FirstDeath" );
					}
				} else {
					scr_PanelManager.Instance.AddPanel( "GameOver", true );
				}
			} else {
				scr_PanelManager.Instance.AddPanel( "Tutorial_GameOver", true );
				scr_Analytic.Instance.TutorialDeath((scr_PerformanceManager.instance.BehaveLikeIOS ? 7 : 5) + scr_TutorialManager.Instance.currentTuto2Step);
			}

			yield return null;
			
			scr_StatsManager.Instance.AddStat( "PlayerDieCount", 1 );
			yield return null;

			// Both camera shaders are switched off again only after the panel or scene change has
			// been requested.
			scr_GOList.Instance.GetCameraScript().ActiveDeathShader(false);
			scr_GOList.Instance.GetCameraScript().ActiveBlackShader(false);
		}


	}
	
	#endregion

	#region Mission manager
	/// <summary>
	/// Both return the real level after CheatSetLevel has clamped it, so asking for a level below 0
	/// returns 0.
	/// </summary>
	public int CheatAddLevel(CharacterEnum character) {
		int charIdx = (int)character;
		CheatSetLevel(character, playerLevels[charIdx]+1 );
		return playerLevels[charIdx];
	}
	public int CheatRemoveLevel(CharacterEnum character) {
		int charIdx = (int)character;
		CheatSetLevel(character, playerLevels[charIdx]-1 );
		return playerLevels[charIdx];
	}

	/// <summary>
	/// Forces real and shown values to the same level, marks the session as cheating, reruns reward
	/// processing and saves.
	/// </summary>
	public void CheatSetLevel(CharacterEnum character, int level) {
		scr_Analytic.Instance.SetIsCheating();
		int charIdx = (int)character;
		// Level is clamped to 0..totalMissionsForLevel.Count; with four thresholds, a request for
		// 9 becomes 4.
		level = System.Math.Min(totalMissionsForLevel.Count, System.Math.Max(0, level));

		LevelUp(charIdx, level);
		LevelUpShown(charIdx, level);
		// The mission count is set one below the threshold of the next level. With thresholds
		// [1,3,6], level 1 gives 2 missions; at the top level, where no threshold is left, it is
		// 30.
		int missionCount = totalMissionsForLevel.Count > level ? totalMissionsForLevel[level]-1 : 30;
		this.missionCount[charIdx] = missionCount;
		this.missionCountShown[charIdx] = missionCount;
		ProcessCompletedMissionRewards();
		Save();
	}

	/// <summary>
	/// Returns -1 when the level is past the table, otherwise the missions still missing, never
	/// below 0. For example, a threshold of 6 with 4 real missions gives 2.
	/// </summary>
	public int GetMissionCountToReach(CharacterEnum character, int level) {
		if( level >= totalMissionsForLevel.Count ) {
			return -1;
		}
		int charIdx = (int)character;
		// A character index past the loaded list triggers a full LoadData, which also reloads
		// karma and resets the shown values.
		if( charIdx >= missionCount.Count ) {
			LoadData();
		}
		int missionCountForNextLevel = totalMissionsForLevel[level] - missionCount[charIdx];
		return Mathf.Max( 0, missionCountForNextLevel );
	}

	/// <summary>
	/// Applies to the current avatar's real values only; the shown values change later through
	/// AddShownMission.
	/// </summary>
	public void AddMission(bool hardMission) {
		int charIdx = (int) scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter;
		int playerLevel = playerLevels[charIdx];

		// A hard mission counts double only while the shown level is below levelNeedingHard, and
		// the result is capped at the last threshold. So once that cap is reached, the level can
		// reach totalMissionsForLevel.Count.
		missionCount[charIdx] += (hardMission && playerLevelsShown[charIdx] < levelNeedingHard) ? 2 : 1;
		missionCount[charIdx] = System.Math.Min(missionCount[charIdx], totalMissionsForLevel[totalMissionsForLevel.Count - 1]);

		// Climbs levels while the count meets each threshold. With thresholds [1,3,6], level 1 and
		// count 2, a hard mission makes 4, which passes 3 and stops below 6, giving level 2.
		while( playerLevel < totalMissionsForLevel.Count ) {
			if( missionCount[charIdx] < totalMissionsForLevel[playerLevel] ) {
				break;
			} else {
				++playerLevel;
			}
		}
		
		// The level is only ever raised here, never lowered.
		if( playerLevel > playerLevels[charIdx] ) {
			LevelUp(charIdx, playerLevel);
		}
		
		Save();
	}

	public void RemoveMission(int count) {
		
		int charIdx = (int) scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter;
		int playerLevel = playerLevels[charIdx];
		
		// Count is subtracted without a floor. For example, with thresholds [1,3,6], level 2 and
		// count 3, removing 1 leaves 2; level 1 does not pass (3 > 2) and level 0 does (1 <= 2),
		// so the level ends at 1.
		missionCount[charIdx] -= count;

		bool validate = false;
		// Step the real level down until the threshold at that level is reached by the new count
		// (or no level is left), then step back up one. This only lowers the level. Only
		// playerLevels changes here: the shown values and the save are left as they are.
		while(!validate) {
			playerLevels[charIdx]--;
			if (playerLevels[charIdx] < 0 || totalMissionsForLevel[playerLevels[charIdx]] <= missionCount[charIdx]) {
				playerLevels[charIdx]++;
				validate = true;
			}
		}
	}

	/// <summary>
	/// Returns exactly the hardBonus passed in.
	/// </summary>
	public bool AddShownMission(bool hardBonus) {
		bool hardMemory = false;
		int charIdx = (int) scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter;
		int playerLevel = playerLevelsShown[charIdx];
		// The bonus here depends only on the caller's flag, with no level check and no cap, unlike
		// AddMission.
		missionCountShown[charIdx] += hardBonus ? 2 : 1;
		hardMemory = hardBonus;
		while( playerLevel < totalMissionsForLevel.Count ) {
			if( missionCountShown[charIdx] < totalMissionsForLevel[playerLevel] ) {
				break;
			} else {
				++playerLevel;
			}
		}
		
		// Uses the same threshold walk as AddMission, applied to the shown lists.
		if( playerLevel > playerLevelsShown[charIdx] ) {
			LevelUpShown(charIdx, playerLevel);
		}
		
		Save();
		return hardMemory;
	}
	#endregion

	#region Stats
	private void LevelUp(int characterIdx, int targetLvl){
		playerLevels[characterIdx] = targetLvl;
	}

	private void LevelUpShown(int characterIdx, int targetLvl){
		playerLevelsShown[characterIdx] = targetLvl;
		
	}

	public int GetLevel() {
		return GetLevel(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter, false);
	}
	/// <summary>
	/// Demo builds read the level from scr_GameManager, and with load/save disabled every level
	/// reads as 0. Otherwise real selects playerLevels and the default selects playerLevelsShown.
	/// </summary>
	public int GetLevel( CharacterEnum character, bool real = false ) {
		//avoid to load anything during demo
		if( scr_GameManager.Instance.buildType == buildTypeEnum.Demo ) {
			return scr_GameManager.Instance.GetDemoCharacterLevel( character );
		}
		if( !scr_DevManager.Instance.enableLoadAndSave ) return 0;
		int charIdx = (int) character;
		return real ? playerLevels[charIdx] : playerLevelsShown[charIdx];
	}
	public int GetRealLevel() {
		return GetRealLevel(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter);
	}
	public int GetRealLevel( CharacterEnum character ){
		return GetLevel( character, true );
	}
	public int GetMissionsCount() {
		return GetMissionsCount(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter, false);
	}
	public int GetMissionsCount( CharacterEnum character, bool real = false ){
		if( !scr_DevManager.Instance.enableLoadAndSave ) return 0;

		int charIdx = (int) character;
		return real ? missionCount[charIdx] : missionCountShown[charIdx];
	}
	public int GetRealMissionsCount() {
		return GetMissionsCount(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter, true);
	}
	/// <summary>
	/// Sums the real counts of the four characters; each one is 0 when load/save is disabled.
	/// </summary>
	public int GetTotalMissionsCount() {
		int mLeft = GetMissionsCount(CharacterEnum.Aeon,true);
		int mBigMo = GetMissionsCount(CharacterEnum.BigMo,true);
		int mMukai = GetMissionsCount(CharacterEnum.Mukai,true);
		int mRasimov = GetMissionsCount(CharacterEnum.Rasimov,true);
		return mLeft+mBigMo+mMukai+mRasimov;
	}

	public scr_Unlock GetNextReward() {
		return GetNextReward(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter);
	}
	/// <summary>
	/// Real level n points at reward index n, the one earned next. Null is returned once the level
	/// is at or past the character's reward list, as at the top level.
	/// </summary>
	public scr_Unlock GetNextReward( CharacterEnum character ){
		int charPos = (int) character;
		//reward for max level player!
		if( GetRealLevel( character ) >= rewardsManager.rewards[(int) character].Count ){
			return null;
		}
		return rewardsManager.rewards[charPos][GetRealLevel(character)];
	}
	/// <summary>
	/// Counts the rewards of type "PermanentToken" among the levels already reached. For example,
	/// at real level 3, with such tokens at indexes 0 and 2, the result is 2.
	/// </summary>
	public int GetNextPermBuffIndex(CharacterEnum character) {
		int charPos = (int) character;

		int index = 0;
		// get all the buffs from previous levels
		for (int i = 0; i < Mathf.Min(rewardsManager.rewards[charPos].Count, GetRealLevel(character)); i++)
		{
			if (rewardsManager.rewards[charPos][i].TypeName == "PermanentToken") {
				index++;
			}
		}
		return index;
	}
	/// <summary>
	/// Uses the shown level minus one, so the shown level must be at least 1 or the index is -1.
	/// </summary>
	public scr_Unlock GetPreviousReward() {
		int charPos = (int) scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter;
		return rewardsManager.rewards[charPos][GetLevel(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter, false) - 1];
	}
	#endregion
	#region load

	/// <summary>
	/// Rebuilds the whole "PlayerMissions" object, two keys per character, on every call.
	/// </summary>
	void Save() {
		if( !scr_DevManager.Instance.enableLoadAndSave ) return;

		Boomlagoon.JSON.JSONObject jObj = new Boomlagoon.JSON.JSONObject();

		// Get missions info in order to not remove them if overriden
		Boomlagoon.JSON.JSONObject missions = scr_SaveManager.instance.GetJson("PlayerMissions");
		// For characters with an active developer override, the values already in the save are
		// written back, so the override never reaches the file. If there is no save yet, that
		// character gets no keys at all.
		for (int i = 0; i < playerLevels.Count; i++)
		{
			if(scr_DevManager.Instance.playerLevelsOverride[i] > 0) { //if set to 0 then it has been messed up.
				if(missions != null) {
					jObj.Add("PlayerLevelChar"+i, missions.ContainsKey("PlayerLevelChar"+i) ? (int)missions.GetNumber("PlayerLevelChar"+i) : 0);
					jObj.Add("PlayerMissionsChar"+i, missions.ContainsKey("PlayerMissionsChar"+i) ? (int)missions.GetNumber("PlayerMissionsChar"+i) : 0);
				}
			} else {
				jObj.Add("PlayerLevelChar"+i, playerLevels[i]);
				jObj.Add("PlayerMissionsChar"+i, missionCount[i]);
			}
		}

		scr_SaveManager.instance.SetJson("PlayerMissions", jObj);

	}
	
	/// <summary>
	/// Karma is loaded first because CheckIfKarmaCanBeShown reads its balance.
	/// </summary>
	public void LoadData() {
		// Karma
		karma.Load();
		_karmaCanBeShown = CheckIfKarmaCanBeShown();
		
		// Setup
		playerLevels = new List<int>(4);
		missionCount = new List<int>(4);

		if( !scr_DevManager.Instance.enableLoadAndSave ) {
			for(int i=0; i<playerLevels.Capacity; i++) {
				playerLevels.Add(scr_DevManager.Instance.playerLevelsOverride[i]);
				// An override level gets the mission count just short of its next threshold, or
				// the last threshold once it is at or past the table. With thresholds [1,3,6],
				// override 1 gives 2 and override 5 gives 6.
				missionCount.Add(scr_DevManager.Instance.playerLevelsOverride[i] >= totalMissionsForLevel.Count ? totalMissionsForLevel[totalMissionsForLevel.Count-1] : totalMissionsForLevel[scr_DevManager.Instance.playerLevelsOverride[i]]-1);
			}
		} else {
			
			Boomlagoon.JSON.JSONObject missions = scr_SaveManager.instance.GetJson("PlayerMissions");
			for(int i=0; i<playerLevels.Capacity; i++) {
				
				// A positive override takes precedence over the save and marks the session as
				// cheating.
				if(scr_DevManager.Instance.playerLevelsOverride[i] > 0) {
					playerLevels.Add(scr_DevManager.Instance.playerLevelsOverride[i]);
					missionCount.Add(scr_DevManager.Instance.playerLevelsOverride[i] >= totalMissionsForLevel.Count ? totalMissionsForLevel[totalMissionsForLevel.Count-1] : totalMissionsForLevel[scr_DevManager.Instance.playerLevelsOverride[i]]-1);
					scr_Analytic.Instance.SetIsCheating();
				} else {
					
					playerLevels.Add(0);
					missionCount.Add(0);
					
					// Missing save data or missing keys leave the level and count at 0.
					if(missions != null) {
						playerLevels[i] = missions.ContainsKey("PlayerLevelChar"+i) ? (int)missions.GetNumber("PlayerLevelChar"+i) : 0;
						missionCount[i] = missions.ContainsKey("PlayerMissionsChar"+i) ? (int)missions.GetNumber("PlayerMissionsChar"+i) : 0;
					}
					
				}

				// Stats are pushed with KeepNew for each character and then for the total, and
				// this happens only when load/save is enabled.
				scr_StatsManager.Instance.SetStat( "MissionCompleted", missionCount[i], (CharacterEnum) i, StatOverride.KeepNew );
			}
			scr_StatsManager.Instance.SetStat( "SteamStats_MissionCompleted", Instance.GetTotalMissionsCount(), StatOverride.KeepNew );
		}

		// After loading, the shown values match the real ones.
		ResetShowLevel();
	}
	#endregion
	#region save
	/// <summary>
	/// Creates new lists so that later shown updates do not change the real lists.
	/// </summary>
	public void ResetShowLevel(){
		playerLevelsShown = new List<int>(playerLevels);
		missionCountShown = new List<int>(missionCount);
	}

	/// <summary>
	/// The first pass calls Init on every non-null reward with its character and level index.
	/// </summary>
	public void ProcessCompletedMissionRewards() {
		for (int i = 0; i < rewardsManager.rewards.Count; i++)
		{
			for (int j = 0; j < rewardsManager.rewards[i].Count; j++)
			{
				if (rewardsManager.rewards[i][j] != null) {
					rewardsManager.rewards[i][j].Init( (CharacterEnum) i, j );
				}
			}
		}

		// Rewards are walked from the highest reached level downward. Once any
		// "Reward<character><index>" flag is found, hardMemory stays false for every lower reward.
		// For example, at level 3 with flags only for 0 and 1, reward 2 is processed with true,
		// reported and flagged, while 1 and 0 are processed with false.
		for (int i = 0; i < rewardsManager.rewards.Count; i++)
		{
			bool hardMemory = true;
			// Without a save state loading, the real level is used; while one is loading, the
			// shown level is used.
			bool dataFromFile = !scr_SaveManager.instance.saveStateLoading;
			CharacterEnum character = (CharacterEnum) i;
			int currentRewardsIndex = Mathf.Min( rewardsManager.rewards[i].Count, GetLevel(character, dataFromFile) );
			for (int j = currentRewardsIndex-1; j >= 0; j--)
			{
				if( hardMemory ) {
					hardMemory &= !scr_SaveManager.instance.GetBool("Reward"+character+j, false, false);
				}
				if (rewardsManager.rewards[i][j] != null) {
					rewardsManager.rewards[i][j].Process(hardMemory);
				}
				if( hardMemory ) {//if it did not find an object to process, it means it has never been loaded before
					scr_Analytic.Instance.UnlockMissionReward(character, j, rewardsManager.rewards[i][j], scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode );
					scr_SaveManager.instance.SetBool("Reward"+character+j, true, false);
				}
			}
		}
	}



		
	/// <summary>
	/// Only the mission counts go into a save state; levels and shown values are not included.
	/// </summary>
	public void SaveState(scr_SaveState save) {
		save.missionCount = new List<int>();
		for (int i = 0; i < missionCount.Count; i++)
		{
			save.missionCount.Add(missionCount[i]);
		}
	}

	/// <summary>
	/// Overwrites one entry for each loaded count, so missionCount must already hold at least that
	/// many entries.
	/// </summary>
	public void LoadState(scr_SaveState load) {

		for (int i = 0; i < load.missionCount.Count; i++)
		{
			missionCount[i] = load.missionCount[i];
		}

	}

	private void TryLoadState() {
		if (scr_SaveManager.instance.saveStateLoading) {
			LoadState(scr_SaveManager.instance.saveStateLoading);
		}
	}


	#endregion
	#region analytics
/// <summary>
/// Sets one flag per talent section; any other section is ignored.
/// </summary>
public void EnterTalentTree(TalentTree_SectionEnum section) {

	switch(section) {
		case TalentTree_SectionEnum.Basicattack:
				hasEnteredBasicTree = true;
				break;
		case TalentTree_SectionEnum.Mobility:
				hasEnteredMobilityTree = true;
				break;
		case TalentTree_SectionEnum.Passive:
				hasEnteredPassiveTree = true;
				break;
		default:
			return;
	} 
}
	#endregion
#region karma
	
	/// <summary>
	/// With load/save disabled, the answer is simply whether karma is positive. Otherwise a saved
	/// flag wins, and without one a positive balance decides.
	/// </summary>
	private bool CheckIfKarmaCanBeShown() {
		if( !scr_DevManager.Instance.enableLoadAndSave ) {
			return karma.karma > 0 ? true : false;
		}
		Boomlagoon.JSON.JSONObject jObj = scr_SaveManager.instance.GetJson("KarmaCanBeShown");
		if (jObj != null) {
			return jObj.GetBoolean ("_karmaCanBeShown");
		} else {
			if (karma.karma > 0) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Persists the flag, so later loads keep karma visible even at zero.
	/// </summary>
	public void EnableKarmaDisplay() {
		_karmaCanBeShown = true;

		Boomlagoon.JSON.JSONObject jObj = new Boomlagoon.JSON.JSONObject ();
		jObj.Add ("_karmaCanBeShown", _karmaCanBeShown);
		scr_SaveManager.instance.SetJson("KarmaCanBeShown", jObj);
	}

	public void UpdateKarmaCanBeShown() {
		_karmaCanBeShown = CheckIfKarmaCanBeShown ();
	}

#endregion
}

#region karma
/// <summary>
/// Holds the karma balance and its costs and rewards. Every change goes through SetKarmaChange, and
/// only Save writes the balance to disk.
/// </summary>
[System.Serializable]
public class Karma {
	public int startingKarma;
	public int actEndingKarma;
	public int playCostBigMo;
	public int playCostMukai; 
	public int playCostRasimov;
	[HideInInspector]
	public List<DifficultyInt> levelReachedKarma;
	public int restartRoomCost;

	public int karma { get; private set; }
	public bool freeBigMo { get; set; }
	public bool freeMukai { get; set; }
	public bool freeRasimov { get; set; }
	public int _MaxLevelCompletion { get; private set; }
	public int reserveKarmaFromAchievementCompletion { get; set; }
	public int reserveKarmaFromLoot { get; set; }

	public void AddEndActKarma() {
		SetKarmaChange(actEndingKarma, true);
	}


	#region save
	public void Save() {
		if( !scr_DevManager.Instance.enableLoadAndSave ) return;

		Boomlagoon.JSON.JSONObject jObj = new Boomlagoon.JSON.JSONObject();
		jObj.Add("Karma", karma);
		scr_SaveManager.instance.SetJson("Karma", jObj);
	}

	/// <summary>
	/// With load/save disabled the balance is fixed at 50; with no save yet it starts at
	/// startingKarma.
	/// </summary>
	public void Load() {
		if( !scr_DevManager.Instance.enableLoadAndSave ) {
			karma = 50;
			return;
		}
		Boomlagoon.JSON.JSONObject jObj = scr_SaveManager.instance.GetJson("Karma");
		if( jObj != null ) {
			karma = (int) jObj.GetNumber("Karma");
		} else {
			karma = startingKarma;
		}
	}

	#endregion
	#region buy
	/// <summary>
	/// A price of zero or below, or one that is not affordable, returns false and leaves karma
	/// unchanged.
	/// </summary>
	public bool BuyInShop(int price) {
		if( price>0) {
			if(karma >= price) {
				SetKarmaChange(-price, true);
				return true;
			}
		}
		return false;
	}
	#endregion
	#region room
	public bool CanRestartRoom() {
		return karma >= restartRoomCost;
	}

	public bool PayForRestartRoom() {
		if( CanRestartRoom() ) {
			SetKarmaChange(-restartRoomCost, true);
			return true;
		}
		return false;
	}
	#endregion
	#region loot
	public void LootKarma(int amount) {
		SetKarmaChange(amount, true); 
	}

	/// <summary>
	/// Gives the player karma upon death.
	/// </summary>
	/// <returns>The reward amount of karma the player was given</returns>
	
	public int GiveKarmaOnDeath() {
		// _MaxLevelCompletion n adds entry n-1 of levelReachedKarma, and the loot and achievement
		// reserves are added on top. The reserves are not cleared here, only by ResetGame; for
		// example, n=2 uses entry 1.
		int reward = 0;
		if( _MaxLevelCompletion>0 ) {
			reward += (int)levelReachedKarma[_MaxLevelCompletion-1];
		}
		//loot last level karma
		reward += reserveKarmaFromLoot;
		//achievements
		reward += reserveKarmaFromAchievementCompletion;
		
		SetKarmaChange(reward, true);
		return reward;
	}

	#endregion

	#region reset
	public void ResetGame() {
		_MaxLevelCompletion = 0;
		reserveKarmaFromAchievementCompletion = 0;
		reserveKarmaFromLoot = 0;
	}

	/// <summary>
	/// Clamped to the list size, so GiveKarmaOnDeath's index n-1 stays in range for any
	/// non-negative index.
	/// </summary>
	public void CompleteLevel(int index) {
		_MaxLevelCompletion = Mathf.Min(index, levelReachedKarma.Count);
	}

	#endregion
	#region achievements
	public void AddKarmaFromAchievement(int amount) {
		SetKarmaChange(amount, true);
	}
	
	#endregion

	#region set and get
	/// <summary>
	/// No lower bound is applied here, so affordability checks are left to the callers. Zero counts
	/// as a gain.
	/// </summary>
	public void SetKarmaChange(int amount, bool useFloating = true) {
		
		// The first karma change makes karma display permanent through EnableKarmaDisplay.
		if( !scr_GOList.Instance.playerScript._karmaCanBeShown ) {
			scr_GOList.Instance.playerScript.EnableKarmaDisplay();
		}
		
		karma += amount;
		if (amount < 0) {
			scr_StatsManager.Instance.AddStat( "ResourceUsed_Karma", amount );
			if( useFloating ) {
				scr_FloatingTextManager.instance.DisplayResourceUsage( resourceType.Karma, amount );
			}
		} else {
			scr_StatsManager.Instance.AddStat( "ResourceFound_Karma", amount );
			scr_ScoreManager.instance.GainResource( resourceType.Karma, amount );
		}
	}
	#endregion
	#region costs
	/// <summary>
	/// Aeon and any unlisted character cost nothing, and each free flag waives its own character's
	/// cost.
	/// </summary>
	public int GetKarmaCostForCharacter( CharacterEnum currCharacter ) {
		switch( currCharacter ) {
			case CharacterEnum.Aeon:
				return 0;
			case CharacterEnum.BigMo:
				return freeBigMo ? 0 : playCostBigMo;
			case CharacterEnum.Mukai:
				return freeMukai ? 0 : playCostMukai;
			case CharacterEnum.Rasimov:
				return freeRasimov ? 0 : playCostRasimov;
			default:
				return 0;
		}
	}
	#endregion
}
#endregion
