/*
 * Keeps one persistent manager object that drives the game's state flow. Awake keeps only the
 * first instance and starts a silent Google Play Games sign-in. Start wires the resolution and
 * audio handlers, then runs PrepareFirstGameCo, which loads stats, player data and options,
 * applies cheat and demo unlocks, and ends on the title screen or a Continue panel. Each frame,
 * Update forwards to the current scr_GameState and polls resolution, language and focus, raising
 * events only on change. The static level, act and rune counters are reset or restored from a save
 * in PrepareNewGame, and written back in SaveState. Two dictionaries hold the per-character
 * hardcore and character unlocks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class scr_GameManager : MonoBehaviour {

 #region Events
  /// <summary>
  /// Raised once by Start after two handlers are subscribed, then by CheckResolution whenever the
  /// screen size differs from the stored one. It has no initializer, so it needs a subscriber
  /// before it is invoked.
  /// </summary>
  public event Action OnResolutionChange;
  /// <summary>
  /// Raised by CheckLanguage without a null check and with no initializer, so it relies on a
  /// handler being attached before the language first changes.
  /// </summary>
  public event Action OnLanguageChange;

  /// <summary>
  /// Starts as an empty lambda so that RestartGame can call it without a null check. Because it is
  /// a public field, assigning to it replaces the handler rather than adding one.
  /// </summary>
  public Action onGameRestart = () => { };

   // When property in not null : true, when application gain focus, false when it's lost focus
  public event Action<bool> OnApplicationFocusChange = focus => { };

  /// <summary>
  /// A second focus channel that Start subscribes to LoF_AudioManager's handler. Every path that
  /// fires OnApplicationFocusChange fires this one with the same value.
  /// </summary>
  public event Action<bool> OnApplicationFocusChangeAudioManager = focus => { };
 #endregion events

  private static scr_GameManager _instance;
  public static scr_GameManager Instance { get { return _instance; } }
  /// <summary>
  /// Set to true in OnDisable and never reset here, so it stays true once the manager has been
  /// disabled.
  /// </summary>
  public static bool gameQuitting;

	/// <summary>
	/// PrepareNewGame resets this to 0, or to the saved currentLevel minus 1 when a save state is
	/// loaded. SaveState writes it back, adding 1 when the player is in the lobby.
	/// </summary>
	private static int _LevelIndex;
	public static int levelIndex {  get { return _LevelIndex; } set { _LevelIndex = value; } }
	public static int falseLevelIndex { get; set; }
	public static int bossRuneFound { get; set;}

	/// <summary>
	/// Holds 1 or 2. PrepareNewGame derives it from the saved level, giving 2 when currentLevel is
	/// above 3. EndActCo adds 1 when moving on to the next lobby.
	/// </summary>
	private static int _ActIndex;
	public static int actIndex { get { return _ActIndex; } set { _ActIndex = value; } }

	/// <summary>
	/// The raw stored difficulty. SaveState and the playthrough stat read it directly, so they
	/// bypass the tutorial and NoobMode rules in the difficulty getter.
	/// </summary>
	public Difficulty currentDifficulty;
	/// <summary>
	/// InitHardUnlock fills this with true for every character index, and LockDifficulty is the
	/// only method here that writes false. IsHardUnlocked indexes it directly, so it needs an entry
	/// for each character it is asked about.
	/// </summary>
	private Dictionary<LoF.CharacterEnum, bool> _HardUnlockedByCharacter = new Dictionary<LoF.CharacterEnum, bool>();
	/// <summary>
	/// A character with no entry counts as locked. RePrepareFirstGame replaces this with an empty
	/// dictionary before the unlocks are applied again.
	/// </summary>
	private Dictionary<LoF.CharacterEnum, bool> _UnlockedCharacter = new Dictionary<LoF.CharacterEnum, bool>();
	/// <summary>
	/// Both cheat flags are applied in PrepareFirstGameCo and in RePrepareFirstGame. Each time one
	/// is applied, it also reports cheating to analytics.
	/// </summary>
	public bool cheatHardUnlockedForAll;
	public bool cheatAllCharactersUnlocked;

	/// <summary>
	/// Tester builds skip the Continue panel and use scr_TesterState. Demo builds take difficulty,
	/// unlocks, first-run and level values from demoSettings.
	/// </summary>
	public LoF.buildTypeEnum buildType;
	public LoF_Demo_BuildSettings demoSettings;
	/// <summary>
	/// Reads through the difficulty getter, so it is 1 during any tutorial and 2 otherwise.
	/// EndActCo compares it with actIndex to choose between the next lobby and the ending.
	/// </summary>
	public int maxAct { get { return difficulty==Difficulty.NoobMode ? 1 : 2; } }

	/// <summary>
	/// Set true by RestartRoomCo and false by PrepareNewGame. It is saved as continueUsed and
	/// restored from there.
	/// </summary>
	public static bool roomRestarted { get; set; }
	public static bool showBossCard { get; set; }

	/// <summary>
	/// A tutorial always reports NoobMode. Outside a tutorial, a stored NoobMode is promoted to
	/// NormalMode and written back. For example, currentDifficulty NoobMode with inTutorial
	/// NotInTutorial returns NormalMode and leaves the field at NormalMode.
	/// </summary>
	public Difficulty difficulty {
		get {
			if (inTutorial != LoF.InTutorialEnum.NotInTutorial)
				return Difficulty.NoobMode;

			if( currentDifficulty == Difficulty.NoobMode )
				currentDifficulty = Difficulty.NormalMode;

			return currentDifficulty;
		}
		// Writes the field directly, so a NoobMode set outside a tutorial lasts only until the
		// next read through the getter.
		set {
			currentDifficulty = value;
		}
	}

	scr_GameState _CurrentGameState;
	public scr_GameState currentGameState {
		get { return _CurrentGameState; }
		// Ends the previous state before starting the new one. Start is called on the assigned
		// value, so this must never be given null. Reassigning the same instance ends it and then
		// starts it again.
		set {
			if( _CurrentGameState != null )
				_CurrentGameState.End();
			_CurrentGameState = value;
			_CurrentGameState.Start();
		}
	}

  	public bool forceNoNPC;
	/// <summary>
	/// Read only once, in Awake, into _CanDoTutorial, so changing it afterwards has no effect on
	/// CanStartTutorial.
	/// </summary>
	public bool forceNoTutorial;
	bool _CanDoTutorial;

	/// <summary>
	/// When set, IsFirstDeath returns true in every build except Tester.
	/// </summary>
	public bool alwaysFirstDeath;
	public bool alwaysIntroNPC;
	public bool duringNPC { get; set; }

	/// <summary>
	/// Any value other than NotInTutorial forces difficulty to NoobMode and makes
	/// InitializeUnlocked return early. CardsTutorial also selects the tutorial kit and loading
	/// screen in RestartRoomCo.
	/// </summary>
	public LoF.InTutorialEnum inTutorial {
		get { return _InTutorial; }
		set { _InTutorial = value; }
	}
	LoF.InTutorialEnum _InTutorial = LoF.InTutorialEnum.NotInTutorial;

	public bool InPostGameOver{get;set;}

    public int appleAppId;
    public string gameVersion;
    /// <summary>
    /// The last screen size and language seen, compared every frame so that OnResolutionChange and
    /// OnLanguageChange fire only on a change.
    /// </summary>
    private Vector2 _Resolution;
    string _lang;
    scr_Player _Player { get; set; }


	/// <summary>
	/// A second manager destroys its own object and returns before touching _instance or signing
	/// in, so the first instance stays the only one.
	/// </summary>
	void Awake () {
		if(_instance != null) {
			Destroy( gameObject );
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);

		_CanDoTutorial = !forceNoTutorial;

		LoF.Layer.Init();

		SocialLogIn();
	}

    /// <summary>
    /// Static so that the Play Games configuration and activation run once per process, even though
    /// both SocialLogIn overloads call InitPlayGames.
    /// </summary>
    static bool _PlayGameInitialized = false;
    void InitPlayGames() {
        if (_PlayGameInitialized)
            return;

        _PlayGameInitialized = true;
        // Builds a configuration with no options set.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Silent sign-in that only logs the result and takes no further action on either outcome.
    /// </summary>
    public void SocialLogIn() {
        InitPlayGames();

        PlayGamesPlatform.Instance.Authenticate((bool success) => {
            Debug.Log("Login : authentification is " + (success ? "successful" : "a failure"));
        }, silent: true);
    }

    /// <summary>
    /// Interactive sign-in. The callback runs only when authentication succeeds, so a failure
    /// produces nothing beyond the log line.
    /// </summary>
    public void SocialLogIn(Action callback) {
        InitPlayGames();

        PlayGamesPlatform.Instance.Authenticate((bool success) => {
            Debug.Log("Login : authentification is " + (success ? "successful" : "a failure"));
            if (success)
                callback();
        }, silent: false);
    }


    private IEnumerator GameCenterAchievementTestCo()
    {
        yield return null;
    }
    void OnDisable() {
		gameQuitting = true;
	}

	/// <summary>
	/// Demo builds override difficulty from demoSettings and turn off saving, achievements and
	/// missions. Because OnEnable runs before Start, LoadOptions then sees saving disabled.
	/// </summary>
	void OnEnable() {
		if( buildType == LoF.buildTypeEnum.Demo ) {
			difficulty = (Difficulty)demoSettings.gameDifficulty;
			scr_DevManager.Instance.enableLoadAndSave = false;
			scr_DevManager.Instance.disableAllAchievement = true;
			scr_DevManager.Instance.disableMission = true;
		}
	}

	/// <summary>
	/// Used by LoadOptions as the fallback when no Brightness value has been saved.
	/// </summary>
	[Range(0.0f,1.0f)]
	public float defaultBrightness = 0.5f;

	/// <summary>
	/// _HasFocus is the value last reported to listeners, and _UnityFocus is the last value from
	/// Unity's focus and pause callbacks. Both callbacks set the two fields together, so CheckFocus
	/// fires only if something else has written the public _HasFocus.
	/// </summary>
	public bool _HasFocus = true;
	private bool _UnityFocus = true;

	void CheckFocus() {

		bool last = _HasFocus;
		_HasFocus = CheckCurrentFocus();

		if( last != _HasFocus){
			OnApplicationFocusChange.Invoke( _HasFocus );
			OnApplicationFocusChangeAudioManager.Invoke( _HasFocus );
		}
	}

	/// <summary>
	/// Fires both events only when the new value differs from the one last reported. For example,
	/// losing focus while _HasFocus is true fires false once, and a later OnApplicationPause(true)
	/// then sees no difference and fires nothing.
	/// </summary>
	void OnApplicationFocus (bool focusStatus) {
		if(_HasFocus != focusStatus){
			OnApplicationFocusChange.Invoke(focusStatus);
			OnApplicationFocusChangeAudioManager.Invoke(focusStatus);
		}
		_HasFocus = _UnityFocus = focusStatus;
	}

	/// <summary>
	/// Pause is treated as loss of focus, so the new focus value is !pauseStatus. Equality with
	/// pauseStatus means the new value differs from _HasFocus. For example, _HasFocus true with
	/// pause true fires false.
	/// </summary>
	void OnApplicationPause (bool pauseStatus) {
		if (_HasFocus == pauseStatus){
			OnApplicationFocusChange.Invoke(!pauseStatus);
			OnApplicationFocusChangeAudioManager.Invoke(!pauseStatus);
		}
		_HasFocus = _UnityFocus = !pauseStatus ;
	}


	public bool CheckCurrentFocus() {
		return _UnityFocus;
	}

	#region update_mechanism_for_level_and_rooms
	/// <summary>
	/// Stops all coroutines before starting QuitCo so that QuitCo itself is not cancelled. Saving
	/// is switched off so that nothing is written during teardown.
	/// </summary>
	void OnApplicationQuit() {

		scr_GOList.Instance.GetCameraScript().ForceBlackScreen();
		StopAllCoroutines();
		scr_PanelManager.Instance.EnableBlackScreen(true , 5.0f );

		scr_DevManager.Instance.enableLoadAndSave = false;
		StartCoroutine( QuitCo());
	}

	/// <summary>
	/// WaitForSeconds runs on scaled time, so this first wait depends on Time.timeScale being above
	/// zero. The camera is disabled before the end-of-frame wait and the quit.
	/// </summary>
	IEnumerator QuitCo(){
		yield return new WaitForSeconds( 0.2f );
		scr_GOList.Instance.GetCameraScript().gameObject.SetActive( false );
		yield return new WaitForEndOfFrame();
		Application.Quit();
		Application.Quit();
	}
#endregion
	/// <summary>
	/// Subscribes both resolution handlers, then calls OnResolutionChange once so that they start
	/// from the current screen size. It also resets timeScale to 1 before the first game is
	/// prepared.
	/// </summary>
	void Start ()
	{
		OnApplicationFocusChangeAudioManager += LoF_AudioManager.Instance.OnApplicationFocusChange;

		_lang = Localization.language;
		_Resolution = new Vector2(Screen.width , Screen.height);
		OnResolutionChange += LoF.Utils.OnResolutionChange;
		OnResolutionChange += scr_OffScreen_Indicator_Manager.Instance.InitScreen;
		OnResolutionChange();

		Time.timeScale = 1;

		_Player = scr_GOList.Instance. GetPlayerScript();

		PrepareFirstGame();
	}

	void PrepareFirstGame() {
		// Hands the preparation coroutine to AsyncFlow rather than to this MonoBehaviour's
		// StartCoroutine, so StopAllCoroutines here does not affect it.
		AsyncFlow.Execute( PrepareFirstGameCo() );
	}

	#region playroutineTimer
	/// <summary>
	/// Moves the start time back by the saved timer so that the count continues from the save. For
	/// example, a saved 120 s at unscaledTime 500 gives a start of 380, and at 510 the timer reads
	/// 130. Unscaled time keeps counting while timeScale is 0.
	/// </summary>
	public void StartTimer() {
		_PlaythroughStartTime = Time.unscaledTime;
		if( scr_SaveManager.instance.saveStateLoading != null )
			_PlaythroughStartTime -= scr_SaveManager.instance.saveStateLoading.playthroughTimer;
	}

	public float GetPlaythroughTimer() {
		return Time.unscaledTime - _PlaythroughStartTime;
	}

	private float _PlaythroughStartTime;
	#endregion playroutineTimer

	/// <summary>
	/// In the lobby, the saved level is levelIndex + 1, so that PrepareNewGame's minus 1 restores
	/// the same index. For example, levelIndex 2 saves 3 in the lobby and 2 elsewhere, which
	/// reloads as 2 and 1.
	/// </summary>
	public void SaveState( scr_SaveState saveState ) {
		saveState.inLobby = currentGameState.currentLevelState == LoF.inGameState.Lobby;
		saveState.currentLevel = levelIndex + (saveState.inLobby ? 1 : 0);
		saveState.difficulty = currentDifficulty;
		saveState.continueUsed = roomRestarted;
		saveState.bossRuneFound = bossRuneFound;
		saveState.playthroughTimer = GetPlaythroughTimer();
	}

	/// <summary>
	/// A save counts as dead when its health is 0 or LifeSavedInLastCombat was stored as 0, with
	/// int.MinValue meaning no value. A dead save resets the key and deletes the save state. This
	/// needs saveStateLoading to be set, which AssignTitleScreen ensures by calling TryLoadState
	/// first.
	/// </summary>
	bool IsSaveStateDead() {
		var lifesaved =	scr_SaveManager.instance.GetInt( "LifeSavedInLastCombat", int.MinValue, false );

		if( scr_SaveManager.instance.saveStateLoading.health == 0 || lifesaved == 0 ){
			scr_SaveManager.instance.SetInt( "LifeSavedInLastCombat", int.MinValue, false );
			scr_SaveManager.instance.DeleteSaveState();
			return true;
		}

		return false;
	}


	/// <summary>
	/// Sidebars stay hidden while data loads, with a frame between loading steps. The character
	/// cheat runs before InitializeUnlocked and the hardcore cheat after it. The demo unlocks come
	/// last, so they override the cheat for their four characters.
	/// </summary>
	private IEnumerator PrepareFirstGameCo() {

		scr_PanelManager.Instance.sidebars.gameObject.SetActive( false );

		AsyncFlow task = new AsyncFlow();
		yield return task.WaitForEndOfFrame();

		InitHardUnlock();
		scr_StatsManager.Instance.LoadDatas();

		_Player.LoadData();
		scr_UserInput.Instance.LoadCustomControllerMap();

		yield return task.WaitForEndOfFrame();
		LoadOptions();

		if (cheatAllCharactersUnlocked) {
			scr_Analytic.Instance.SetIsCheating();
			UnlockCharacter(LoF.CharacterEnum.All, true);
		}

		AssignLoadinggameState();

		InitializeUnlocked();

		if (cheatHardUnlockedForAll) {
			scr_Analytic.Instance.SetIsCheating();
			UnlockDifficulty( (int)Difficulty.HardcoreMode , LoF.CharacterEnum.All );
		}

		if( buildType == LoF.buildTypeEnum.Demo ) {
			UnlockCharacter(LoF.CharacterEnum.Aeon, demoSettings.aeonUnlocked);
			UnlockCharacter(LoF.CharacterEnum.BigMo, demoSettings.bigmoUnlocked);
			UnlockCharacter(LoF.CharacterEnum.Mukai, demoSettings.mukaiUnlocked);
			UnlockCharacter(LoF.CharacterEnum.Rasimov, demoSettings.rasimovUnlocked);
		}

		scr_PanelManager.Instance.sidebars.gameObject.SetActive( true );

		AssignTitleScreen(false);
	}


	public void StartSavedGame( ) {
		StartCoroutine( StartSavedGameCo() );
	}

	/// <summary>
	/// Restores the current character and its shown mission and level counters, which are indexed
	/// by the character's int value, before InitializePowerStatus, so the powers are built for the
	/// saved hero. The Continue and Background panels are removed under the super black screen.
	/// </summary>
	private IEnumerator StartSavedGameCo() {

		yield return scr_PanelManager.Instance.EnableSuperBlackScreen(true, false);
		scr_PanelManager.Instance.DeletePanel("Continue" , true );
		scr_PanelManager.Instance.DeletePanel("Background" , true );

		var character = scr_SaveManager.instance.saveStateLoading.currentCharacter;
		scr_GOList.Instance.currentCharacter = character;

		scr_Player.Instance.missionCountShown[(int)scr_GOList.Instance.currentCharacter] = scr_SaveManager.instance.saveStateLoading.shownMission;
		scr_Player.Instance.playerLevelsShown[(int)scr_GOList.Instance.currentCharacter] = scr_SaveManager.instance.saveStateLoading.shownLevel;

		InitializePowerStatus( character );

		scr_PanelManager.Instance.blackSlider.ShowSlider( true );

		yield return null;

		scr_TitleScreen.GoToLobby( true );
	}


	/// <summary>
	/// A synchronous version of the first-game preparation that first clears character unlocks. It
	/// also wipes and re-initializes FateManager and reloads the scores, then rebuilds the title
	/// screen and character selection panels.
	/// </summary>
	public void RePrepareFirstGame() {
		_UnlockedCharacter = new Dictionary<LoF.CharacterEnum, bool>();
		InitHardUnlock();
		scr_StatsManager.Instance.LoadDatas();
		_Player.LoadData();
		scr_UserInput.Instance.LoadCustomControllerMap();
		LoadOptions();

		FateManager.Instance.Wipe();
		FateManager.Instance.Init();

		scr_ScoreManager.instance.Load();

		if (cheatAllCharactersUnlocked) {
			scr_Analytic.Instance.SetIsCheating();
			UnlockCharacter(LoF.CharacterEnum.All, true);
		}

		InitializeUnlocked();

		if (cheatHardUnlockedForAll) {
			scr_Analytic.Instance.SetIsCheating();
			UnlockDifficulty( (int)Difficulty.HardcoreMode , LoF.CharacterEnum.All );
		}

		scr_PanelManager.Instance.DeletePanel( "TitleScreen" , true );
		scr_PanelManager.Instance.DeletePanel( "3DCards_CharacterSelection" , true );
		scr_PanelManager.Instance.AddPanel( "TitleScreen" , true );
		scr_PanelManager.Instance.blackSlider.HideSlider( false );
	}

	/// <summary>
	/// Volumes and brightness fall back to their defaults when nothing is saved. Mute flags are
	/// stored as ints, with 1 meaning muted. The dual-click setting is applied only when saving is
	/// enabled.
	/// </summary>
	void LoadOptions() {
		if(!Application.isPlaying)
			return;

		var param = LoF_AudioManager.Instance.volumeParameters;

		param.ProcessMusicVolume( scr_SaveManager.instance.GetFloat( "MusicVolume", param.defaultMusicVolume, true ) ) ;
		param.ProcessSfxVolume( scr_SaveManager.instance.GetFloat( "SfxVolume", param.defaultSFXVolume, true ) );
		scr_RenderSettings.Instance.ProcessBrightness( scr_SaveManager.instance.GetFloat( "Brightness" , defaultBrightness, true )  );

		param.MuteMusicVolume( scr_SaveManager.instance.GetInt( "MusicMute" , 0, true ) == 1 ) ;
		param.MuteSfxVolume( scr_SaveManager.instance.GetInt( "SfxMute" , 0, true ) == 1 );

		if( scr_DevManager.Instance.enableLoadAndSave )
		{

			bool clickOnCharacter = scr_SaveManager.instance.GetBool("DualClickControls", false, false);

			scr_GOList.Instance.GetCurrentAvatarScript().relics.needClickOnPC = clickOnCharacter;
			scr_GOList.Instance.GetCurrentAvatarScript().mobility.needClickOnPC = clickOnCharacter;
		}

	}


	/// <summary>
	/// Returns early during any tutorial. Permanent buffs are reset before the achievement and
	/// mission passes reapply unlocks.
	/// </summary>
	public void InitializeUnlocked() {
		if( inTutorial != LoF.InTutorialEnum.NotInTutorial )
			return;

		scr_PermanentBuffManager.Instance.ResetBuffs();
		scr_StatsManager.Instance.ProcessCompletedAchievementUnlock();
		scr_Player.Instance.ProcessCompletedMissionRewards();
	}

	public void SetStateCharacterSelection(){
		currentGameState = new scr_CharacterSelection();
	}

	/// <summary>
	/// The order is: reset buffs, PreInit the three power groups, apply unlocks, then a first
	/// RefreshStatus pass. After that come the optional unlockPower callback, the per-character
	/// overrides, the talent tree, and the tier randomization. The All default applies no
	/// character-specific override.
	/// </summary>
	public void InitializePowerStatus( LoF.CharacterEnum character = LoF.CharacterEnum.All , Action unlockPower = null ) {

		scr_SaveState saveStateloading = scr_SaveManager.instance.saveStateLoading;
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();

		avatar.ResetPermanentBuffs();
		scr_DevManager.Instance.cheatedPowerNames = new List<string>();

		scr_PowerInfoManager.instance.relics.InitializeManager(avatar.chooseRandomRelicAtStart);

		scr_PowerInfoManager.instance.mobility.PreInit();
		scr_PowerInfoManager.instance.passive.PreInit();
		scr_PowerInfoManager.instance.attack.PreInit();

		InitializeUnlocked();

		scr_PowerInfoManager.instance.mobility.RefreshStatus(avatar.chooseRandomMobilityAtStart);
		scr_PowerInfoManager.instance.passive.RefreshStatus(avatar.chooseRandomPassiveAtStart);
		scr_PowerInfoManager.instance.attack.RefreshStatus(avatar.chooseRandomAttackAtStart);

		avatar.ResetMaxHealth();
		avatar.ResetHealth();

		if( unlockPower != null )
			unlockPower();

		// Forced Unavailable for every character after unlockPower has run, so the callback cannot
		// leave it enabled.
		scr_PowerInfoManager.instance.passive.bonusHealthOrb.currentStatus = LoF.aptitudeStateEnum.Unavailable;

		switch (character) {

		case LoF.CharacterEnum.Aeon:
			scr_PowerInfoManager.instance.passive.xpOrbExtention.currentStatus = LoF.aptitudeStateEnum.Unavailable;
			scr_PowerInfoManager.instance.passive.rasimovLevelupBonus.currentStatus = LoF.aptitudeStateEnum.Unavailable;

			break;

		case LoF.CharacterEnum.BigMo:
			scr_PowerInfoManager.instance.mobility.SetActive(scr_PowerInfoManager.instance.mobility.bait, true, false);

			scr_PowerInfoManager.instance.passive.xpOrbExtention.currentStatus = LoF.aptitudeStateEnum.Unavailable;
			scr_PowerInfoManager.instance.passive.rasimovLevelupBonus.currentStatus = LoF.aptitudeStateEnum.Unavailable;

			break;

		case LoF.CharacterEnum.Mukai:
			scr_PowerInfoManager.instance.mobility.SetActive(scr_PowerInfoManager.instance.mobility.missile, true, false);

			scr_PowerInfoManager.instance.attack.piercing.currentStatus = LoF.aptitudeStateEnum.Unavailable;
			scr_PowerInfoManager.instance.attack.spectral.currentStatus = LoF.aptitudeStateEnum.Unavailable;

			scr_PowerInfoManager.instance.passive.xpOrbExtention.currentStatus = LoF.aptitudeStateEnum.Unavailable;
			scr_PowerInfoManager.instance.passive.rasimovLevelupBonus.currentStatus = LoF.aptitudeStateEnum.Unavailable;

			break;

		case LoF.CharacterEnum.Rasimov:
			scr_PowerInfoManager.instance.mobility.SetActive(scr_PowerInfoManager.instance.mobility.timeSlow, false, true);

			scr_PowerInfoManager.instance.passive.freeUpgrade.currentStatus = LoF.aptitudeStateEnum.Unavailable;
			scr_PowerInfoManager.instance.passive.rasimovLevelupBonus.currentStatus = LoF.aptitudeStateEnum.Active;

			break;

		default:
			break;
		}

		TalentTreeManager.Instance.Init();
		scr_PowerInfoManager.instance.mobility.RandomizeTier();
		scr_PowerInfoManager.instance.passive.RandomizeTier();
		scr_PowerInfoManager.instance.attack.RandomizeTier();

		if( scr_DevManager.Instance.debugTierAndPrice ) {
			scr_PowerInfoManager.instance.mobility.DebugTierAndPrice("Mobility");
			scr_PowerInfoManager.instance.passive.DebugTierAndPrice("Passive" );
			scr_PowerInfoManager.instance.attack.DebugTierAndPrice("Attack" );
		}

		// The saved state is applied after the tiers are randomized and is followed by a second
		// RefreshStatus pass.
		if( saveStateloading != null ){
			scr_PowerInfoManager.instance.LoadStrate(saveStateloading);

			scr_PowerInfoManager.instance.mobility.RefreshStatus(avatar.chooseRandomMobilityAtStart);
			scr_PowerInfoManager.instance.passive.RefreshStatus(avatar.chooseRandomPassiveAtStart);
			scr_PowerInfoManager.instance.attack.RefreshStatus(avatar.chooseRandomAttackAtStart);
		}
	}

	/// <summary>
	/// Stops any pending end-of-act coroutine so that it cannot change actIndex or open a lobby
	/// after the reset. Defaults are set first, and only a loaded save state overrides them.
	/// </summary>
	public void PrepareNewGame() {
		if (_EndActCo != null) {
			StopCoroutine(_EndActCo);
			_EndActCo = null;
		}

		levelIndex = 0;
		bossRuneFound = 0;

		actIndex = 1;

		roomRestarted = false;

		scr_StatsManager.Instance.ResetMissions();

		scr_StatsManager.Instance.StartPhase(LoF.achievementPeriod.Playthrough);
		scr_ScoreManager.instance.GameStart();

		scr_PanelManager.Instance.sidebars.gameObject.SetActive( true );

		scr_SaveState saveStateloading = scr_SaveManager.instance.saveStateLoading;
		if(!saveStateloading )
			return;

		levelIndex = saveStateloading.currentLevel - 1;
		// For example, a saved currentLevel of 4 gives levelIndex 3 and act 2, while a
		// currentLevel of 3 gives levelIndex 2 and act 1.
		actIndex = saveStateloading.currentLevel > 3 ? 2 : 1;
		bossRuneFound = saveStateloading.bossRuneFound;

		roomRestarted = saveStateloading.continueUsed;
		// Goes through ChangeDifficulty, so a saved hardcore difficulty is dropped unless it is
		// unlocked for the current character or the cheat is on.
		ChangeDifficulty((int) saveStateloading.difficulty , scr_GOList.Instance.currentCharacter );
	}

	void Update () {
		if (currentGameState != null)
			currentGameState.Update();

		CheckResolution();
		CheckLanguage();
		CheckFocus();
	}

	/// <summary>
	/// LateUpdate runs after every Update of the frame, so the recorded time is taken once all
	/// Updates are done.
	/// </summary>
	void LateUpdate() {
		if( scr_NmeMain._CanUpdate )
			scr_NmeMain._LastTime = Time.time;
	}

	void CheckResolution() {
		var currentResolution = new Vector2(Screen.width , Screen.height) ;
		if(_Resolution != currentResolution){
			_Resolution = currentResolution;
			OnResolutionChange();
		}
	}

	void CheckLanguage() {
		if(_lang != Localization.language){
			_lang = Localization.language;
			OnLanguageChange();
		}
	}

	/// <summary>
	/// The Continue panel appears only when a save loads, is not dead, and the build is not Tester.
	/// In that case the game state is left unchanged. IsSaveStateDead runs only after a successful
	/// load and may delete the save. A build type with no case keeps the current state.
	/// </summary>
	public void AssignTitleScreen( bool reloadScene ) {
		scr_GOList.Instance.GetPlayerScript().EnableChar(false);

		var sm = scr_SaveManager.instance;

		// Loading of the save state must be done in AssignTitleScreen, because it's in AssignTitleScreen
		// it's raised at the beginning of the game and when you return from one lobby to the title ecreen
		if( sm.TryLoadState() && IsSaveStateDead() == false && buildType != LoF.buildTypeEnum.Tester )
			scr_PanelManager.Instance.AddPanel("Continue" , true );
		else{
			switch( buildType ) {
			case LoF.buildTypeEnum.Tester :
				currentGameState = new scr_TesterState();
				break;
			case LoF.buildTypeEnum.Release :
			case LoF.buildTypeEnum.Demo :
				currentGameState = new scr_TitleScreen(reloadScene);
				break;
			}
		}
	}

	public void AssignLoadinggameState() {
		currentGameState = new scr_LoadingState();
	}

	public void ReturnToLobby() {
		StartCoroutine( ReturnToLobbyCo() );
	}

	/// <summary>
	/// Waits one unscaled second and two frames under the black screen. EndLoading runs up to its
	/// first yield inside StartCoroutine, so m_LobbyLoaded is cleared before the lobby state
	/// starts.
	/// </summary>
	private IEnumerator ReturnToLobbyCo() {
		scr_PanelManager.Instance.blackSlider.HideSlider( true );
		scr_PanelManager.Instance.EnableBlackScreen( true );

		scr_PanelManager.Instance.GetOrAddPanel( "Loading" );
		yield return LoF.Utils.WaitForSecondsUnscaled(1);
		yield return null;
		yield return null;

		StartCoroutine( EndLoading() );
		currentGameState = new scr_Lobby();
	}

	/// <summary>
	/// Kept so that PrepareNewGame can stop an end-of-act sequence that is still running.
	/// </summary>
	Coroutine _EndActCo;
	public void EndAct() {
		_EndActCo = StartCoroutine(EndActCo());
	}

	public IEnumerator EndActCo() {
		// Computed before actIndex can change. For example, act 1 outside NoobMode leads to the
		// act 2 lobby, while act 1 with maxAct 1 goes straight to the ending.
		bool toNextLobby = actIndex == 1 && maxAct > 1;

		scr_GOList.Instance.GetCurrentAvatarScript().PauseControls( true , false );
		scr_GOList.Instance.GetCurrentAvatarScript().Disappear();

		scr_StatsManager.Instance.AddStat("ActComplete_" + actIndex, 1);
		scr_ScoreManager.instance.ActEnd( actIndex );

		LoF_AudioUtilities.StopAllCurrentSounds();

		yield return scr_PanelManager.Instance.blackSlider.ShowAndWait();

		// When levelIndex is 0, the coroutine ends after the slider with neither a lobby nor an
		// ending.
		if(levelIndex == 0)
			yield break;

		if(toNextLobby) {

			actIndex += 1;
			ReturnToLobby();
		} else {
			// The per-character, per-difficulty playthrough stat is counted only when the final
			// act was act 2.
			if( actIndex == 2 )
				scr_StatsManager.Instance.AddStat("CharacterPlaythrough_" + scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter.ToString() + "_" + Instance.currentDifficulty.ToString(),1);

			scr_InGamePauseButton.canPause = true;

			scr_Analytic.Instance.WonPlaythrough();
			scr_StatsManager.Instance.EndPhase(LoF.achievementPeriod.Playthrough);

			// Why we Stop tower sound in EndAct ? this is because we Start Vid cutscene that don't use resources, but the ending use the same kit than gameobject
			LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower , false);
			LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower_doorOpen, false);
			LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.gameplayStateSFX.cutscene_exitTower_vanish, false);
			yield return new WaitForSeconds(0.2f);
			PlayEndMovie();
		}

		_EndActCo = null;

	}

	/// <summary>
	/// Registers EndMovieCallBack before starting the video. When no fate is found, it logs an
	/// error and goes straight to the victory screen.
	/// </summary>
	void PlayEndMovie() {
		var character = scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter;
		var fate = FateManager.Instance.GetFateToPlay( character );

		if( fate == null ) {
			Debug.LogError( "Cannot find any fate to play" );
			CallVictory();
			return;
		}

		scr_VideoManager.Instance.Add_EndVideo_DelegateAction(EndMovieCallBack);
		scr_VideoManager.Instance.PlayVideoByindex(true , fate.videoIndex );
	}

	/// <summary>
	/// Unregisters itself first, so each registration produces at most one callback.
	/// </summary>
	public void EndMovieCallBack() {
		scr_VideoManager.Instance.Remove_EndVideo_DelegateAction (EndMovieCallBack);
		StartCoroutine( EndMovieCallBackCo() );
	}

	IEnumerator EndMovieCallBackCo() {

		scr_PanelManager.Instance.EnableBlackScreen(true);
		scr_PanelManager.Instance.EnableBlackFilter(false , true);
		yield return LoF.Utils.WaitForSecondsUnscaled(1);
		LoF_AudioUtilities.PauseAllCurrentSounds(false);

		CallVictory();
	}

	/// <summary>
	/// Reads difficulty through the getter, so any tutorial counts as NoobMode and shows the
	/// Victory panel. Full games outside Demo open PostGameOver marked as not coming from a first
	/// death.
	/// </summary>
	void CallVictory() {
		if( difficulty != Difficulty.NoobMode && buildType != LoF.buildTypeEnum.Demo ) {
			LoF_AudioManager.Instance.Play_Music( LoF_AudioManager.Instance.musics.musicVictory);
			scr_PanelManager.Instance.AddPanel("PostGameOver",true).GetComponent<scr_PostGameOver>().fromFirstDeath = false;
		} else {
			scr_PanelManager.Instance.AddPanelAndHideOther( "Victory" );
		}
	}

	/// <summary>
	/// Panels, audio and karma are cleared, and the avatar is moved to the origin, before
	/// AssignTitleScreen(true). ClearLevel and the power reset follow, and onGameRestart runs last.
	/// </summary>
	public void RestartGame() {
		scr_PanelManager.Instance.DeleteAllPanel(true,true);
		LoF_AudioManager.Instance.StopAllMusic();
		LoF_AudioManager.Instance.StopAllAmbiance();
		LoF_AudioManager.Instance.SetBossFight(false);
		scr_GOList.Instance.GetPlayerScript().karma.ResetGame();

		scr_GOList.Instance.GetCurrentAvatar().transform.position = Vector3.zero;

		AssignTitleScreen(true);

		ClearLevel();
		scr_GOList.Instance.GetCurrentAvatarScript().ResetPowers();
		scr_GOList.Instance.GetCurrentAvatarScript().PauseControls (true , true);

		onGameRestart();
	}

	public void RestartRoom() {

		StartCoroutine( RestartRoomCo() );
	}

	/// <summary>
	/// Rebuilds the current room at its recorded position with the same config, now marked as
	/// unvisited. The cast requires currentGameState to be an scr_Level. Analytics are closed only
	/// for combat rooms. The single-frame yields separate disabling, table setup and rebuilding,
	/// and the state is saved at the end with roomRestarted set.
	/// </summary>
	IEnumerator RestartRoomCo() {
		// Careful not get equivalent to EndRoom of ScriptRoom ; 'EndRoom' should not be called in that case.
		scr_Room room = scr_GOList.Instance.currentActiveRoom;
		scr_RoomConfig config = room.myConfig ;
		config.visited = false ;

		var roomPos = room.transform.position;

		if( config.roomType == LoF.roomTypeEnum.Combat )
			scr_Analytic.Instance.EndRoom();

		roomRestarted = true;


		// -- DELETE PREVIOUS ROOM --
		( (scr_Level) currentGameState ).cardTable.ResetCard(config.roomID);
		room.gameObject.SetActive(false);
		scr_GOList.Instance.ClearRagdolls();

		yield return null;

		scr_PanelManager.Instance.HideUIElementForTable();
		LoF_AudioManager.Instance.StopAllAmbiance();

		scr_GOList.Instance.GetPlayerScript().EnableChar(false);

		scr_PanelManager.Instance.UnhideTable();
		scr_GOList.Instance.GetCameraScript().CameraState = LoF.camStateEnum.onTable;
		currentGameState.currentLevelState = LoF.inGameState.CardTable;

		var kit = scr_PanelManager.Instance.Get3DKit( inTutorial != LoF.InTutorialEnum.CardsTutorial ? "Tower" : "TowerTutorial" );
		kit.GetComponent<scr_CardTable>().cardList.SetActive(false);

		yield return null;

		scr_PanelManager.Instance.GetOrAddPanel( inTutorial != LoF.InTutorialEnum.CardsTutorial ? "LoadingScreen" : "LoadingScreenTuto"  );

		yield return null;
		yield return null;

		scr_GOList.Instance.DeleteRoom(room.gameObject);
		new scr_RoomGenerator().CreateRoom(config , roomPos , false );

		scr_GOList.Instance.GetCurrentAvatarScript().Resurrect();
		scr_PanelManager.Instance.GetPanelLevel().ActivateLevelName( true );

		scr_PanelManager.Instance.DeletePanel( inTutorial != LoF.InTutorialEnum.CardsTutorial ? "LoadingScreen" : "LoadingScreenTuto" , true  );

		// Decremented after the room has been recreated.
		scr_ResourceManager.Instance.currentLevel.nbRoomEntered --;

		kit.GetComponent<scr_CardTable>().cardList.SetActive(true);

		scr_SaveManager.instance.SaveCurrentState();
	}

	/// <summary>
	/// Renews the object list and deletes the table. The lobby object is destroyed only when
	/// GetLobby returns one.
	/// </summary>
	public void ClearLevel() {

		scr_GOList.Instance.RenewGOList();
		scr_PanelManager.Instance.DeleteTable();

		var lobby = scr_GOList.Instance.GetLobby();
		if( lobby )
			Destroy(lobby);
	}

	public static void GoToLobby() {
		scr_PanelManager.Instance.EnableBlackScreen( true );
		scr_PanelManager.Instance.DeleteAllPanel( true , false);
		Instance.currentGameState = new scr_Lobby();
	}

	/// <summary>
	/// Same as GoToLobby, but it shows the slider, disables the black screen, and builds the lobby
	/// with true.
	/// </summary>
	public static void GoToLobbyFromTutorial() {
		scr_PanelManager.Instance.blackSlider.ShowSlider(true);
		scr_PanelManager.Instance.EnableBlackScreen(false);
		scr_PanelManager.Instance.DeleteAllPanel(true , false);
		Instance.currentGameState = new scr_Lobby(true);
	}

	/// <summary>
	/// Gives every character index from 0 to QtyCharacters() - 1 a true hardcore entry, so hardcore
	/// starts unlocked until LockDifficulty is called.
	/// </summary>
	void InitHardUnlock () {
		for( int i= 0 ; i < LoF.scr_CharacterUtils.QtyCharacters() ; i++ )
			UnlockHard( (LoF.CharacterEnum) i );
	}


	/// <summary>
	/// Ignores every difficulty except hardcore. Passing All stores All as its own key rather than
	/// locking each character.
	/// </summary>
	public void LockDifficulty ( int difficultyIndex , LoF.CharacterEnum character ) {
		if (difficultyIndex != (int)Difficulty.HardcoreMode) return;

		if (_HardUnlockedByCharacter.ContainsKey(character))
			_HardUnlockedByCharacter[character] = false;
		else
			_HardUnlockedByCharacter.Add(character, false);
	}

	/// <summary>
	/// Only hardcore is handled. All expands to every character index.
	/// </summary>
	public void UnlockDifficulty ( int difficultyIndex , LoF.CharacterEnum character ) {
		if (difficultyIndex == (int)Difficulty.HardcoreMode) {
			if (character != LoF.CharacterEnum.All)
				UnlockHard(character);
			else
				for( int i= 0 ; i < LoF.scr_CharacterUtils.QtyCharacters() ; i++ )
					UnlockHard( (LoF.CharacterEnum) i );
		}
	}

	/// <summary>
	/// With the cheat on, the unlock check is skipped and cheating is reported. Otherwise, a
	/// hardcore request for a locked character is ignored. PopulateTable runs only when the value
	/// changes, and the comparison goes through the getter, which reports NoobMode in a tutorial.
	/// </summary>
	public void ChangeDifficulty(int difficultyIndex, LoF.CharacterEnum character) {
		if (cheatHardUnlockedForAll) {
			scr_Analytic.Instance.SetIsCheating();
		}
		else if (difficultyIndex == (int)Difficulty.HardcoreMode && !IsHardUnlocked(character)) {
			return;
		}

		if( difficulty != (Difficulty) difficultyIndex ) {
			difficulty = (Difficulty) difficultyIndex;
			scr_DataManager.Instance.PopulateTable();
		}
	}

	void UnlockHard(LoF.CharacterEnum specificCharacter) {
		if (_HardUnlockedByCharacter.ContainsKey(specificCharacter))
			_HardUnlockedByCharacter[specificCharacter] = true;
		else
			_HardUnlockedByCharacter.Add(specificCharacter, true);
	}

	/// <summary>
	/// All returns true if any single character has hardcore unlocked. For example, if only BigMo
	/// is unlocked, IsHardUnlocked(All) is true while IsHardUnlocked(Aeon) is false.
	/// </summary>
	public bool IsHardUnlocked (LoF.CharacterEnum character) {
		if (character == LoF.CharacterEnum.All) {
			for( int i= 0 ; i < LoF.scr_CharacterUtils.QtyCharacters() ; i++ )
				if( IsHardUnlocked( (LoF.CharacterEnum) i ) )
					return true;
			return false;
		}

		return _HardUnlockedByCharacter[character];
	}

	/// <summary>
	/// All is expanded to each character index and is never stored as a key, which is what lets
	/// IsCharacterUnlocked(All) compare the entry count.
	/// </summary>
	public void UnlockCharacter(LoF.CharacterEnum character, bool unlock = true) {
		if (character != LoF.CharacterEnum.All) {
			if (_UnlockedCharacter.ContainsKey(character))
				_UnlockedCharacter[character] = unlock;
			else
				_UnlockedCharacter.Add(character, unlock);
		} else {
			for (int index = 0; index < LoF.scr_CharacterUtils.QtyCharacters(); index++) {
				LoF.CharacterEnum newCharacter = (LoF.CharacterEnum)index;
				if (!_UnlockedCharacter.ContainsKey(newCharacter)) {
					_UnlockedCharacter.Add(newCharacter, unlock);
				} else {
					_UnlockedCharacter[newCharacter] = unlock;
				}
			}
		}
	}

	/// <summary>
	/// A character that was never added counts as locked. All asks for every hero, as
	/// UnlockCharacter(All) sets each of them.
	/// </summary>
	public bool IsCharacterUnlocked(LoF.CharacterEnum character) {
		// For example, if QtyCharacters() is 4 and only three entries exist, the count differs and
		// the result is false, even if all three are true.
		if (character == LoF.CharacterEnum.All)
			return _UnlockedCharacter.Count == LoF.scr_CharacterUtils.QtyCharacters() && !_UnlockedCharacter.ContainsValue(false);
		return _UnlockedCharacter.ContainsKey(character) && _UnlockedCharacter[character];
	}

	/// <summary>
	/// Outside Demo, this is true while no death has been recorded globally, or while difficulty
	/// reads as NoobMode, which happens in any tutorial.
	/// </summary>
	public bool IsFirstRun() {
		if( buildType == LoF.buildTypeEnum.Demo ){
			return demoSettings.firstRun;
		}

		return scr_StatsManager.Instance.GetStat("PlayerDieCount", LoF.achievementPeriod.Global)<1 || difficulty == Difficulty.NoobMode;
	}

	/// <summary>
	/// Checked in order: Tester is never a first death, the alwaysFirstDeath flag comes next, then
	/// the demo setting. Otherwise, it is true only with no recorded death and Aeon as the current
	/// character.
	/// </summary>
	public bool IsFirstDeath() {
		if( buildType == LoF.buildTypeEnum.Tester )
			return false;

		if( alwaysFirstDeath )
			return true;

		if( buildType == LoF.buildTypeEnum.Demo ) {
			return demoSettings.firstDeath;
		}

		return scr_StatsManager.Instance.GetStat("PlayerDieCount", LoF.achievementPeriod.Global) < 1 && scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.Aeon;
	}

	/// <summary>
	/// Reaches scr_TutorialManager.Instance right after Instantiate, relying on the spawned
	/// object's Awake, which Unity runs inside Instantiate for an active object.
	/// </summary>
	public void InstanciateTutorialManager(){
		GameObject.Instantiate(Resources.Load("TutorialManager"));
		scr_TutorialManager.Instance.SetSkipToCardTuto();
	}

	/// <summary>
	/// Returns false whenever saving is disabled, so a Demo build, whose OnEnable disables saving,
	/// always reports this tutorial as not completed.
	/// </summary>
	public bool CheckIfCtrlsTutoIsCompleted( ){
		if(!scr_DevManager.Instance.enableLoadAndSave )
			return false;
		return scr_SaveManager.instance.GetBool("ControlsTutorialCompleted", false, false);
	}

	public bool CheckIfCardsTutoIsCompleted( ) {
		if(!scr_DevManager.Instance.enableLoadAndSave)
			return false ;
		return scr_SaveManager.instance.GetBool("CardsTutorialCompleted", false, false);
	}

	/// <summary>
	/// True only when the tutorial was not forced off in Awake, the cards tutorial is not saved as
	/// completed, and the build is not Demo.
	/// </summary>
	public bool CanStartTutorial( ) {
		bool t = _CanDoTutorial && !CheckIfCardsTutoIsCompleted() && buildType != LoF.buildTypeEnum.Demo;
		return t;
	}


   /// <summary>
   /// Cleared by EndLoading. EndLoading then waits each frame until another part of the game sets
   /// it true before it removes the Loading panel and allows pausing.
   /// </summary>
   public bool m_LobbyLoaded { get; set; }
   IEnumerator EndLoading(){

	   m_LobbyLoaded = false;
	   while( !m_LobbyLoaded )
			yield return null;

	   scr_PanelManager.Instance.DeletePanel("Loading" , true );
	   scr_PanelManager.Instance.UnhideUIElementForTable();

	   scr_InGamePauseButton.canPause = true ;
   }

	/// <summary>
	/// Returns the demo level override for each of the four named characters, and 0 for any other
	/// value, including All.
	/// </summary>
	public int GetDemoCharacterLevel( LoF.CharacterEnum character ) {

		switch( character ) {
		case LoF.CharacterEnum.Aeon:
			return demoSettings.levelOverrideAeon;

		case LoF.CharacterEnum.BigMo:
			return demoSettings.levelOverrideBigmo;

		case LoF.CharacterEnum.Mukai:
			return demoSettings.levelOverrideMukai;

		case LoF.CharacterEnum.Rasimov:
			return demoSettings.levelOverrideRasimov;

		default:
			return 0;
		}
	}

}
