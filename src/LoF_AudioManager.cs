/// <summary>
/// This class handles the multiple lists containing sounds and plays them in FMOD.
/// It also plays and performs all event with musics and handles the volume of musics and sounds.
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using FMODUnity;
using FMOD;
using FMOD.Studio;

using System;

using Rewired;

using Debug = UnityEngine.Debug;

/// <summary>
/// Acts as the single persistent audio hub that turns game state into FMOD playback for music,
/// ambiance, impact sounds and narrative lines. Each frame, Update advances the bark system, drops
/// and releases one finished tracked event, applies inspector volumes when enabled, runs debug keys
/// and refreshes audio parameters. Music requests go through Play_Music, which picks a track from
/// the game manager's level and room state, loads that level's music bank and records the track in
/// musics.currentTrack. Focus loss snapshots mute and pause state into private flags that focus
/// regain reads back, so the two calls must come in that order.
/// </summary>
public class LoF_AudioManager : MonoBehaviour
{
    #region Singleton Pattern
    /// <summary>
    /// Set by the first Awake to run; later instances destroy themselves, so this stays on the
    /// first object for the rest of the session.
    /// </summary>
    private static LoF_AudioManager _instance;
    public static LoF_AudioManager Instance { get { return _instance; } }
    #endregion

    #region Variables
    /// <summary>
    /// Serialized but hidden from the inspector; Start calls its Init and Update drives it only
    /// while enableVolumeInspector is set.
    /// </summary>
    [SerializeField, HideInInspector]
    public LoF_AudioManager_VolumeParameters volumeParameters;


    [Header("Audio Item List")]
    public LoF_AudioList_Musics musics;
    public LoF_AudioList_CinematicAudio cinematicsAudio;
    public LoF_AudioList_GameplayStateSFX gameplayStateSFX;
    public LoF_AudioList_UISFX uiSFX;
    public LoF_AudioList_Ambiance ambiances;
    public LoF_AudioList_LootSFX loots;
    public LoF_AudioList_GamePlayElementsSFX gameplayElements;
    public LoF_AudioList_ImpactSFX impacts;
    public LoF_AudioList_Powers powers;
    public LoF_AudioList_LobbyStuff lobbyStuff;

    [Space(10)]
    public LoF_AudioParameters_List parameters;
    [Space(10)]
    public LoF_AudioSpawnSystem spawnSystem;

    [Space(10)]
    public LoF_AudioBarkSystem barkSystem;


    [Space(10)]
    public LoF_AudioManager_DebugParameters debugParameters;

    private Guid _Guid;

    /// <summary>
    /// Snapshot taken when focus is lost; on focus regain, a category that was already muted is
    /// left muted.
    /// </summary>
    bool _MusicWasMute;
    bool _SFXWasMute;

    /// <summary>
    /// Pause snapshot taken when focus is lost; only sources that were playing at that moment are
    /// resumed on focus regain.
    /// </summary>
    bool _MusicWasPaused;
    bool _NarrativeWasPaused;
    bool _SFXWasPaused;

    /// <summary>
    /// Together these pick the combat-room music: during a fight and not beaten gives boss music,
    /// during a fight and beaten stops all music, otherwise the level track plays.
    /// </summary>
    bool _DuringBossFight;
    bool _BossBeaten;

    /// <summary>
    /// Holds items whose event instances are watched each frame by CleanUpAudioEventList until they
    /// stop playing, then released and dropped.
    /// </summary>
    private List<LoF_AudioItem> _EventList = new List<LoF_AudioItem>();
    /// <summary>
    /// The setter replaces the whole list, so items in the previous list are no longer cleaned up.
    /// </summary>
    public List<LoF_AudioItem> eventList
    {
        get { return _EventList; }
        set { _EventList = value; }
    }


    /// <summary>
    /// Minimum (x) and maximum (y) pause in seconds between two hurt sounds, drawn at random each
    /// time one is allowed.
    /// </summary>
    public Vector2 delayBetweenHurtSound = new Vector2(1.5f, 2.0f);
    /// <summary>
    /// Time.time before which CanPlayHurt refuses; starts at 0 so the first hurt sound always
    /// passes.
    /// </summary>
    private float _HurtNextTime = 0.0f;

    #region Musics banks
    /// <summary>
    /// Level whose music bank is loaded, 1 to musicBankLoaders.Count; 0 means no level bank is
    /// loaded.
    /// </summary>
    private int _MusicBankLoaded = 0;
    /// <summary>
    /// Entry level-1 holds the bank for that level, so level 1 maps to index 0.
    /// </summary>
    public List<StudioBankLoader> musicBankLoaders = new List<StudioBankLoader>();
    #endregion

    public StudioBankLoader narrativeLoader;
    /// <summary>
    /// Guards narrativeLoader so Load and Unload run at most once each per cycle.
    /// </summary>
    private bool narrativeBankLoaded = false;
    #endregion


    #region Sequence Functions
    /// <summary>
    /// A second manager, for example one placed in a newly loaded scene, gives way to the existing
    /// one.
    /// </summary>
    void Awake()
    {
        //Singleton Behaviour (only one AudioManager can exist)
        if (_instance != null)
        {
            // The surviving manager is moved under the newcomer's parent before the newcomer is
            // destroyed.
            _instance.transform.parent = this.transform.parent;
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        // Keeps the manager and its child objects alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // The bark system is set up before anything else, since Update processes it every frame.
        barkSystem.Init();
        // Debug stats are initialised only when enabled; ProcessDebug checks the same flag before
        // processing them.
        if(debugParameters.enableDebugStats)
        {
            debugParameters.Init();
        }

        // Volumes are initialised before parameters; this order is kept here.
        volumeParameters.Init();
        parameters.Init();
    }

    // Update is called once per frame
    void Update()
    {
        barkSystem.Process();

        // Removes at most one finished or invalid event per frame.
        CleanUpAudioEventList();

        // Let the handle the FMOD volume set FROM INSPECTOR, rather than script.
        if(volumeParameters.enableVolumeInspector)
        {
            // When enabled, the inspector's current values are pushed to FMOD every frame, so
            // volume changes made from code are overwritten each frame.
            volumeParameters.ProcessMusicVolume(volumeParameters.currentMusicVolume);
            volumeParameters.ProcessSfxVolume(volumeParameters.currentSFXVolume);
        }

        ProcessDebug();

        // Parameters are processed last, after the frame's cleanup and debug actions.
        parameters.Process();
    }

    /// <summary>
    /// On loss, saves mute and pause state, then mutes, pauses and suspends the FMOD mixer. On
    /// regain, resumes the mixer and restores only what was not already muted or paused before.
    /// </summary>
    public void OnApplicationFocusChange(bool focusStatus)
    {
        // Without the low-level system nothing is suspended or resumed, and the saved flags keep
        // their old values.
        FMOD.System sys = RuntimeManager.LowlevelSystem;
        if (sys == null)
        {
            Debug.LogError("Tried to suspend mixer, but no low level system found");
            return;
        }
        else
        {
            if (focusStatus)
            {
                if(debugParameters.enableDebugOnFocus)
                {
                    Debug.LogError("Resume sound");
                }

                // The mixer is resumed first so the unmute and resume calls below act on a running
                // mixer.
                sys.mixerResume();

                if (_MusicWasMute == false)
                {
                    volumeParameters.MuteMusicVolume(false);
                }
                if (_SFXWasMute == false)
                {
                    volumeParameters.MuteSfxVolume(false);
                }

                // Resume_CurrentMusic starts fresh music from game state when no track is current.
                if (_MusicWasPaused == false)
                {
                    Resume_CurrentMusic();
                }
                // PauseCurrentNarrative(false) unpauses; it has no effect on narratives without
                // playWithMemories or with an invalid instance.
                if (_NarrativeWasPaused == false)
                {
                    PauseCurrentNarrative(false);
                }
                if (_SFXWasPaused == false)
                {
                    LoF_AudioUtilities.PauseAllCurrentSounds(false);
                }
            }
            else
            {
                if(debugParameters.enableDebugOnFocus)
                {
                    Debug.LogError("Pause sound");
                }

                //FREE CASH BONUS - STORE THE VOLUME PARAMETERS
                _MusicWasMute = volumeParameters.CheckIfMusicIsMuted();
                // These must be read before the mute calls below, or every category would be
                // recorded as already muted and stay muted on regain.
                _SFXWasMute = volumeParameters.CheckIfSfxIsMuted();

                //FREE CASH BONUS - STORE THE PAUSE PARAMETERS
                _MusicWasPaused = GetPaused_CurrentMusic();
                // GetPausedCurrentNarrative returns false for narratives it ignores, so regain
                // calls PauseCurrentNarrative(false) on them, which also ignores them.
                _NarrativeWasPaused = GetPausedCurrentNarrative();
                // Read before PauseAllCurrentSounds(true) below changes this flag.
                _SFXWasPaused = LoF_AudioUtilities.allSoundsPaused;

                // SET VOLUME TO 0 ON ALL CATEGORIES - SO EVERY TAIL OF SFX OR MUSIC ARE NOT AUDIBLE
                volumeParameters.MuteMusicVolume(true);
                // Muting first silences any sound or music tail before pausing.
                volumeParameters.MuteSfxVolume(true);

                // PAUSE EVERYTHING - SUSPEND THE MIXER - JUST HERE TO BE SURE EVERYTHING IS INAUDIBLE
                Pause_CurrentMusic();
                PauseCurrentNarrative(true);
                LoF_AudioUtilities.PauseAllCurrentSounds(true);
                // The mixer is suspended last, after every category has been muted and paused.
                sys.mixerSuspend();
            }
        }
    }
    #endregion


    #region Debugging
    /// <summary>
    /// Debug stats run only when enableDebugStats is set; the key shortcuts below work only when
    /// enableDebugKey is set.
    /// </summary>
    void ProcessDebug()
    {
        if (debugParameters.enableDebugStats)
        {
            debugParameters.Process();
        }

        // I just put this so i can create AudioList SFX
        if (debugParameters.enableDebugKey)
        {
            // Print current music Debug
            if (Input.GetKeyDown(KeyCode.M))
            {
                ParameterInstance lobbyStatus = null;
                // Each parameter is read only if the current music event defines it; one the event
                // lacks stays null and is left out of the log.
                musics.currentTrack.eventInstance.getParameter("lobby_status", out lobbyStatus);
                float lobbyValue = 0;
                if (lobbyStatus != null)
                {
                    lobbyStatus.getValue(out lobbyValue);
                }

                ParameterInstance combatStatus = null;
                musics.currentTrack.eventInstance.getParameter("combat_status", out combatStatus);
                float combatValue = 0;
                if (combatStatus != null)
                {
                    combatStatus.getValue(out combatValue);
                }

                ParameterInstance upgradeStatus = null;
                musics.currentTrack.eventInstance.getParameter("upgrade_status", out upgradeStatus);
                float upgradeValue = 0;
                if (upgradeStatus != null)
                {
                    upgradeStatus.getValue(out upgradeValue);
                }

                // Logged as a warning so it stands out in the console; the parameter lines appear
                // only for parameters the event has.
                Debug.LogWarning
                    (
                    "MSG FROM AUDIOMANAGER :: Current Music is " + musics.currentTrack.eventAsset.name +
                    " \nEXPAND FOR MORE INFOS " +
                    " \nMusicVolume is at " + volumeParameters.GetMusicVolume() + " and MusicMute is " + volumeParameters.CheckIfMusicIsMuted() +
                    " \nSfxVolume is at " + volumeParameters.GetSfxVolume() + " and SfxMute is " + volumeParameters.CheckIfSfxIsMuted() +
                    " \n" +
                    ((lobbyStatus != null) ? "Lobby Parameter Status is " + lobbyValue + ". " : string.Empty)+
                    ((combatStatus != null) ? "Combat Parameter Status is " + combatValue + ". " : string.Empty)+
                    ((upgradeStatus != null) ? "Upgrade Parameter Status is " + upgradeValue + ". " : string.Empty)
                    );
            }

            // Play preview sound
            if (Input.GetKeyDown(KeyCode.Period))
            {
                // Playing with a param level
                if (debugParameters.playWithParamLevel == true)
                {
                    // The level and lobby-status branches each create their own instance from the
                    // preview item's path and set a parameter on it.
                    EventInstance eventInstance;
                    eventInstance = RuntimeManager.CreateInstance(debugParameters.itemToPreview.eventAsset.path);

                    if (eventInstance == null || eventInstance.Equals(null) || !eventInstance.isValid())
                    {
                        return;
                    }

                    FMOD.Studio.ParameterInstance levelParam_PI;
                    eventInstance.getParameter("level", out levelParam_PI);

                    if (levelParam_PI == null)
                    {
                        Debug.Log("The Audio Item " + debugParameters.itemToPreview.eventAsset.name + " cannot Play by PlaySFX_withLevelParam, because this event don't have a 'Level' parameter");
                        return;
                    }

                    float levelParam_PI_Value;
                    levelParam_PI.getValue(out levelParam_PI_Value);
                    if (levelParam_PI_Value != scr_GameManager.levelIndex)
                    {
                        LoF_AudioUtilities.ERRCHECK(eventInstance.setParameterValue("level", debugParameters.paramLevel));
                    }
                }

                // Playing with a param lobby status
                if(debugParameters.playWithLobbyStatus == true)
                {
                    EventInstance eventInstance;
                    eventInstance = RuntimeManager.CreateInstance(debugParameters.itemToPreview.eventAsset.path);

                    if (eventInstance == null || eventInstance.Equals(null) || !eventInstance.isValid())
                    {
                        Debug.Log("No Event");
                        return;
                    }

                    FMOD.Studio.ParameterInstance lobbyStatus_PI;
                    eventInstance.getParameter("lobby_status", out lobbyStatus_PI);

                    if (lobbyStatus_PI == null)
                    {
                        Debug.Log("The Audio Item " + debugParameters.itemToPreview.eventAsset.name + " cannot Play by playWithLobbyStatus, because this event don't have a 'lobby_status' parameter");
                        return;
                    }
                    LoF_AudioUtilities.ERRCHECK(eventInstance.setParameterValue("lobby_status", (float)debugParameters.lobbyStatus));
                }

                // Playing with a param combat status
                if (debugParameters.playWithCombatStatus == true)
                {
                    EventInstance eventInstance;
                    eventInstance = RuntimeManager.CreateInstance(debugParameters.itemToPreview.eventAsset.path);

                    if (eventInstance == null || eventInstance.Equals(null) || !eventInstance.isValid())
                    {
                        Debug.Log("No Event");
                        return;
                    }

                    FMOD.Studio.ParameterInstance combatStatus_PI;
                    eventInstance.getParameter("combat_status", out combatStatus_PI);

                    if (combatStatus_PI == null)
                    {
                        Debug.Log("The Audio Item " + debugParameters.itemToPreview.eventAsset.name + " cannot Play by playWithCombatStatus, because this event don't have a 'combat_status' parameter");
                        return;
                    }
                    // This branch plays the preview through PlaySFX_withCombatParam with the
                    // chosen combat status. It first checks that a freshly created instance has a
                    // combat_status parameter.
                    LoF_AudioUtilities.PlaySFX_withCombatParam(debugParameters.itemToPreview, debugParameters.combatStatus);
                }
                else
                {
                    // Playing affected by combat
                    if (debugParameters.itemToPreview.affectedByCombatStatus)
                    {
                        LoF_AudioUtilities.PlaySFX(debugParameters.itemToPreview, false);
                    }
                    // Playing not affected by combat
                    else
                    {
                        LoF_AudioUtilities.PlaySFX(debugParameters.itemToPreview, false);
                    }
                }

            }


            // Comma stops the preview item that Period starts.
            if (Input.GetKeyDown(KeyCode.Comma))
            {
                LoF_AudioUtilities.StopSFX(debugParameters.itemToPreview, false);
            }


            if (debugParameters.showCurrentSoundsList == true)
            {
                LoF_AudioUtilities.DebugListContent();
                // Acts as a one-shot inspector button: the list is dumped once and the flag is
                // cleared.
                debugParameters.showCurrentSoundsList = false;
            }


        }
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Event Management
    public void AddEventToTempList(LoF_AudioItem audioItem)
    {
        // Duplicates are allowed; each entry is removed on its own once its instance stops
        // playing.
        _EventList.Add(audioItem);
    }

    /// <summary>
    /// Releases the FMOD instance of the first tracked item that is no longer playing and stops the
    /// loop there. A backlog of N finished events therefore takes N frames to clear.
    /// </summary>
    void CleanUpAudioEventList()
    {
        FMOD.Studio.PLAYBACK_STATE pb;
        for (int i = 0; i < _EventList.Count; i++)
        {
            // A null or invalid instance is dropped without release, since there is nothing to
            // release.
            if (_EventList[i].eventInstance == null || _EventList[i].eventInstance.Equals(null) || !_EventList[i].eventInstance.isValid())
            {
                _EventList.Remove(_EventList[i]);
                return;
            }

            _EventList[i].eventInstance.getPlaybackState(out pb);

            // Any state other than PLAYING counts as finished here, including STARTING, STOPPING
            // and SUSTAINING.
            if (pb != FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                _EventList[i].eventInstance.release();
                _EventList.Remove(_EventList[i]);

                // Returning right after Remove also avoids skipping the element that shifts into
                // index i.
                return;
            }
        }
    }

    /// <summary>
    /// Throttles hurt sounds: returns true at most once per random window and, when it does, books
    /// the next allowed time.
    /// </summary>
    public bool CanPlayHurt(LoF_AudioItem hurtItem)
    {
        if (hurtItem == null)
        {
            return false;
        }

        // Items marked dontPlay are refused without touching the timer.
        if(hurtItem.dontPlay)
        {
            return false;
        }

        if (Time.time > _HurtNextTime)
        {
            // Example: Time.time 10 and a draw of 1.7 from (1.5, 2.0) sets the next time to 11.7.
            // Calls before then return false.
            _HurtNextTime = Time.time + UnityEngine.Random.Range(delayBetweenHurtSound.x, delayBetweenHurtSound.y);
            return true;
        }

        return false;
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Bank Management
    /// <summary>
    /// Loads banks of music depending on level
    /// </summary>
    void TestForBanks(LoF_AudioItem musicItem)
    {
        // Only the six level tracks switch banks; any other music leaves the loaded level bank as
        // it is.
        if (musicItem == musics.lvl1Music)
        {
            LoadBankForLevel(1);
        }
        else if (musicItem == musics.lvl2Music)
        {
            LoadBankForLevel(2);
        }
        else if (musicItem == musics.lvl3Music)
        {
            LoadBankForLevel(3);
        }
        else if (musicItem == musics.lvl4Music)
        {
            LoadBankForLevel(4);
        }
        else if (musicItem == musics.lvl5Music)
        {
            LoadBankForLevel(5);
        }
        else if (musicItem == musics.lvl6Music)
        {
            LoadBankForLevel(6);
        }
    }

    /// <summary>
    /// Swaps the loaded level music bank: unloads the current one, then loads the requested one.
    /// </summary>
    public void LoadBankForLevel(int level)
    {
        // Requesting the level already loaded does nothing, so repeated calls for the same level
        // cost nothing.
        if (_MusicBankLoaded == level)
        {
            return;
        }

        // An out-of-range level returns before unloading. Example: with 6 loaders and level 2
        // loaded, a request for 7 or 0 keeps bank 2 loaded.
        if (level <= 0 || level > musicBankLoaders.Count)
        {
            return;
        }

        // Unloading level 0 returns at once, so the first load after start goes straight to
        // Loadbank.
        UnloadBank(_MusicBankLoaded);

        Loadbank(level);
    }

    void UnloadBank(int level)
    {
        if (level <= 0 || level > musicBankLoaders.Count)
        {
            return;
        }

        musicBankLoaders[level - 1].Unload();
        // Reset here so a failed range check in Loadbank leaves the state as nothing loaded rather
        // than the old level.
        _MusicBankLoaded = 0;
    }

    void Loadbank(int level)
    {
        if (level <= 0 || level > musicBankLoaders.Count)
        {
            return;
        }

        // Example: level 3 loads musicBankLoaders[2] and records 3.
        musicBankLoaders[level - 1].Load();
        _MusicBankLoaded = level;
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Music Management
    /// <summary>
    /// Play music
    /// </summary>
    public void Play_Music()
    {
        // Without a game manager or game state, no music is chosen.
        if(!scr_GameManager.Instance || scr_GameManager.Instance.currentGameState == null)
        {
            return;
        }

        // Selects the track from the level state; states not listed here leave music unchanged.
        switch (scr_GameManager.Instance.currentGameState.currentLevelState)
        {
            case LoF.inGameState.NotInLevel:
                Play_Music(musics.splashMusic);
                break;

            case LoF.inGameState.Lobby:
                Debug.Log("Starging lobby music");
                // The menu music plays with lobby_status 0; the card table reuses the same event
                // with lobby_status set to the level index.
                Play_Music(musics.menuMusic, "lobby_status", 0);
                break;

            case LoF.inGameState.Room:
                // Uses the current room's configuration; combat rooms play level or boss music and
                // other rooms play music based on their special type.
                scr_Room roomScript = scr_GOList.Instance.GetCurrentRoomScript();

                // Normal Room
                if (roomScript.myConfig.roomType == LoF.roomTypeEnum.Combat)
                {
                    // Boss music
                    if (_DuringBossFight && !_BossBeaten)
                    {
                        Play_Music(musics.bossMusic);
                    }
                    else if (_DuringBossFight)
                    {
                        // A beaten boss (set by SetBossDefeated(true)) silences every music track
                        // while the player stays in combat rooms.
                        StopAllMusic();
                    }
                    else
                    {
                        // A levelIndex outside 1 to 6 matches no case and leaves the music
                        // unchanged.
                        switch (scr_GameManager.levelIndex)
                        {
                            case 1:
                                Play_Music(musics.lvl1Music);
                                break;

                            case 2:
                                Play_Music(musics.lvl2Music);
                                break;

                            case 3:
                                Play_Music(musics.lvl3Music);
                                break;

                            case 4:
                                Play_Music(musics.lvl4Music);
                                break;

                            case 5:
                                Play_Music(musics.lvl5Music);
                                break;

                            case 6:
                                Play_Music(musics.lvl6Music);
                                break;
                        }
                    }
                }
                else
                {
                    switch (roomScript.myConfig.special)
                    {
                        // In UPGRADE room
                        case LoF.specialRoom.Upgrade:
                            // Upgrade type maps to the upgrade_status value: Passive 1, Attack 2,
                            // Mobility 3, anything else 0.
                            int upgradeParam = 0;
                            switch (roomScript.myConfig.upgrade)
                            {
                                case LoF.upgradeType.Passive:
                                    upgradeParam = 1;
                                    break;

                                case LoF.upgradeType.Attack:
                                    upgradeParam = 2;
                                    break;

                                case LoF.upgradeType.Mobility:
                                    upgradeParam = 3;
                                    break;
                            }
                            // A trap upgrade room plays the prison music instead of the upgrade
                            // screen, so the upgrade value is not used.
                            if (roomScript.myConfig.isTrap)
                            {
                                Play_Music(musics.prisonRoom);
                            }
                            else
                            {
                                Play_Music(musics.upgradeScreen, "upgrade_status", upgradeParam);
                            }
                            break;

                        // In TREASURE ROOM - small - medium - large
                        case LoF.specialRoom.SmallChest:
                        // These ten special room types share the treasure-room track.
                        case LoF.specialRoom.MediumChest:
                        case LoF.specialRoom.LargeChest:
                        case LoF.specialRoom.BigKarma:
                        case LoF.specialRoom.Glyph:
                        case LoF.specialRoom.Secret:
                        case LoF.specialRoom.Glyph_Upgrade:
                        case LoF.specialRoom.Glyph_Health:
                        case LoF.specialRoom.Ressource:
                        case LoF.specialRoom.RandomLoot:
                            Play_Music(musics.treasureRoom);
                            break;

                        // In PRISON ROOM
                        case LoF.specialRoom.Prison:
                        // Baby rooms share the prison track.
                        case LoF.specialRoom.Baby:
                            Play_Music(musics.prisonRoom);
                            break;

                        // In SACRIFICIAL ROOM
                        case LoF.specialRoom.Sacrificial:
                            Play_Music(musics.sacrificialAltarRoom);
                            break;

                        // In SHOP -
                        case LoF.specialRoom.Shop:
                        case LoF.specialRoom.DoubleShop:
                            Play_Music(musics.shopRoom);
                            break;
                    }
                }
                break;

            // On the caaaaard game
            case LoF.inGameState.CardTable:
                // With table music on, the menu track plays with lobby_status set to levelIndex,
                // for example 3 on level 3. Otherwise the level's own track plays.
                if (scr_PanelManager.Instance.tableMusicIsOn)
                {
                    Instance.Play_Music(Instance.musics.menuMusic, "lobby_status", scr_GameManager.levelIndex);
                }
                else
                {
                    switch (scr_GameManager.levelIndex)
                    {
                        case 1:
                            Play_Music(musics.lvl1Music);
                            break;

                        case 2:
                            Play_Music(musics.lvl2Music);
                            break;

                        case 3:
                            Play_Music(musics.lvl3Music);
                            break;

                        case 4:
                            Play_Music(musics.lvl4Music);
                            break;

                        case 5:
                            Play_Music(musics.lvl5Music);
                            break;

                        case 6:
                            Play_Music(musics.lvl6Music);
                            break;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Starts the specified music.
    /// </summary>
    /// <param name="item">Item to play.</param>
    public void Play_Music(LoF_AudioItem item)
    {
        // Play_Music(item): at near-zero music volume (below 0.01) the current track is stopped
        // instead of starting a new one.
        if (volumeParameters.GetMusicVolume() < 0.01f)
        {
            Stop_Music(musics.currentTrack);
            return;
        }

        // The pause state can only be read when a current track with an instance exists; otherwise
        // it stays false.
        bool nullDuringMusic = (musics.currentTrack == null || musics.currentTrack.eventInstance == null);
        bool alreadyPausedMusic = false;

        if (!nullDuringMusic)
        {
            musics.currentTrack.eventInstance.getPaused(out alreadyPausedMusic);
        }

        // Cancel music instanciation if the music played is the same, and that this music is not paused
        if (item == musics.currentTrack && !alreadyPausedMusic)
        {
            // Asking again for the track already playing is a no-op, so it is not restarted.
            return;
        }

        // Stop the current music to play a new one
        if (!nullDuringMusic && !alreadyPausedMusic)
        {
            // A paused current track is not stopped here; only a playing one is.
            Stop_Music(musics.currentTrack);
        }

        // Loads the level bank before playback when the item is a level track.
        TestForBanks(item);

        // Recorded before playback so currentTrack names the new item even if the combat-status
        // check below returns early.
        musics.currentTrack = item;

        LoF_AudioUtilities.PlaySFX(item, true);

        // Music that follows combat starts at the shared combatParam value instead of the event's
        // default.
        if (item.affectedByCombatStatus)
        {
            if (item.eventInstance == null)
            {
                Debug.LogError("ERROR 47 : Chosen music have no instance. id: " + item.eventAsset.id);
                return;
            }
            LoF_AudioUtilities.ERRCHECK(item.eventInstance.setParameterValue("combat_status", LoF_AudioUtilities.combatParam));
        }
    }
    /// <summary>
    /// Starts the specified music, and change a parameter.
    /// </summary>
    /// <param name="item">Item to play.</param>
    public void Play_Music(LoF_AudioItem item, string paramName, int statusValue)
    {
        // Checked here as well so that at near-zero volume the method returns without setting the
        // parameter.
        if (volumeParameters.GetMusicVolume() < 0.01f)
        {
            Stop_Music(musics.currentTrack);
            return;
        }

        // If the item is already the unpaused current track, this returns early and only the
        // parameter below changes; this is how lobby_status is updated on music that is already
        // running.
        Play_Music(item);

        // The instance is checked after playback, since PlaySFX is what gives the item its
        // instance.
        if (item.eventInstance == null)
        {
            Debug.LogError("ERROR 47 : Chosen music have no instance. id: " + item.eventAsset.id);
            return;
        }
        LoF_AudioUtilities.ERRCHECK(item.eventInstance.setParameterValue(paramName, statusValue));
    }

    /// <summary>
    /// Tutorials only : plays music without any checks about musics volume or anything.
    /// </summary>
    /// <param name="item"></param>
    public void Play_TutorialMusic(int tutorialPhase)
    {
        // Play_TutorialMusic: at near-zero music volume the current track is stopped and no
        // tutorial music starts.
        if (volumeParameters.GetMusicVolume() < 0.01f)
        {
            Stop_Music(musics.currentTrack);
            return;
        }

        bool alreadyPausedMusic = false;

        // A PAUSED CURRENT TRACK IS RESUMED, NOT STOPPED
        if (musics.currentTrack != null && musics.currentTrack.eventInstance != null)
        {
            // Whatever track is current is unpaused before the tutorial check below.
            musics.currentTrack.eventInstance.getPaused(out alreadyPausedMusic);

            if (alreadyPausedMusic)
            {
                musics.currentTrack.eventInstance.setPaused(false);
            }
        }

        // The tutorial event starts only once; later calls only move its progression parameter.
        if (musics.currentTrack != musics.tutorialMusic)
        {
            musics.currentTrack = musics.tutorialMusic;
            LoF_AudioUtilities.PlaySFX(musics.tutorialMusic, true);
        }

        // Sets tutorial_progression on every call, for example phase 2 on the second call.
        LoF_AudioUtilities.ERRCHECK(musics.tutorialMusic.eventInstance.setParameterValue("tutorial_progression", tutorialPhase));
    }

    public void Stop_TutorialMusic()
    {
        // Stop_Music already clears currentTrack, so the next Play_Music or Play_TutorialMusic
        // call starts fresh.
        Stop_Music(musics.tutorialMusic);
        musics.currentTrack = null;
    }

    /// <summary>
    /// Stops the specified music.
    /// </summary>
    /// <param name="item">Item to stop.</param>
    public void Stop_Music(LoF_AudioItem item)
    {
        // Stops the given item and forgets the current track, even when the item is not the
        // current one.
        LoF_AudioUtilities.StopSFX(item, true);
        musics.currentTrack = null;
    }

    /// <summary>
    /// Stops every music item in the list by reference, whether or not it is current, then clears
    /// the current track.
    /// </summary>
    public void StopAllMusic()
    {
        LoF_AudioUtilities.StopSFX(musics.menuMusic, true);
        LoF_AudioUtilities.StopSFX(musics.splashMusic, true);
        LoF_AudioUtilities.StopSFX(musics.upgradeScreen, true);
        LoF_AudioUtilities.StopSFX(musics.treasureRoom, true);
        LoF_AudioUtilities.StopSFX(musics.prisonRoom, true);
        LoF_AudioUtilities.StopSFX(musics.sacrificialAltarRoom, true);
        LoF_AudioUtilities.StopSFX(musics.secretRoom, true);
        LoF_AudioUtilities.StopSFX(musics.shopRoom, true);
        LoF_AudioUtilities.StopSFX(musics.premiumStore, true);
        LoF_AudioUtilities.StopSFX(musics.achievementPage, true);
        LoF_AudioUtilities.StopSFX(musics.musicDeath, true);
        LoF_AudioUtilities.StopSFX(musics.musicVictory, true);
        LoF_AudioUtilities.StopSFX(musics.tutorialMusic, true);
        LoF_AudioUtilities.StopSFX(musics.lvl1Music, true);
        LoF_AudioUtilities.StopSFX(musics.lvl2Music, true);
        LoF_AudioUtilities.StopSFX(musics.lvl3Music, true);
        LoF_AudioUtilities.StopSFX(musics.lvl4Music, true);
        LoF_AudioUtilities.StopSFX(musics.lvl5Music, true);
        LoF_AudioUtilities.StopSFX(musics.lvl6Music, true);
        LoF_AudioUtilities.StopSFX(musics.bossMusic, true);

        musics.currentTrack = null;
    }

    public LoF_AudioItem GetCurrentMusic()
    {
        return musics.currentTrack;
    }

    /// <summary>
    /// Starting or ending a fight always clears the beaten flag.
    /// </summary>
    public void SetBossFight(bool duringBoss)
    {
        _DuringBossFight = duringBoss;
        _BossBeaten = false;
    }

    /// <summary>
    /// Also marks the fight as ongoing, so true selects silence and false selects boss music in
    /// combat rooms.
    /// </summary>
    public void SetBossDefeated(bool defeated)
    {
        _DuringBossFight = true;
        _BossBeaten = defeated;
    }

    /// <summary>
    /// Runs as a coroutine on this object, so it needs the manager to be active.
    /// </summary>
    public void SetBossCardTableMusic()
    {
        StartCoroutine(SetBossCardTableMusicCo());
    }

    public bool GetDuringBoss()
    {
        return _DuringBossFight;
    }

    IEnumerator SetBossCardTableMusicCo()
    {
        // The boss flag is cleared before Play_Music so the card table or room picks non-boss
        // music.
        SetBossFight(false);
        Play_Music();
        yield return null;
        yield return null;
        // The combat status is reset to 0 two frames after the music change.
        LoF_AudioUtilities.ChangeCombatStatusParametersValue(0);
    }

    /// <summary>
    /// Does nothing when no track is current.
    /// </summary>
    public void Pause_CurrentMusic()
    {
        if (musics.currentTrack != null)
        {
            LoF_AudioUtilities.PauseSFX(musics.currentTrack);
        }
    }

    /// <summary>
    /// Resume the current music if is not null, or play the music.
    /// </summary>
    public void Resume_CurrentMusic()
    {
        // Resume_CurrentMusic: with no current track, it starts whatever music the game state
        // calls for instead.
        if (musics.currentTrack != null)
        {
            LoF_AudioUtilities.ResumeSFX(musics.currentTrack);
        }
        else
        {
            Play_Music();
        }
    }

    /// <summary>
    /// Returns false when no track is current; otherwise reads the pause flag from the track's
    /// instance.
    /// </summary>
    public bool GetPaused_CurrentMusic()
    {
        bool isPaused = false;

        if (musics.currentTrack != null)
        {
            musics.currentTrack.eventInstance.getPaused(out isPaused);
        }

        return isPaused;
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Ambiance Management
    public void StartAmbiance(LoF.roomTypeEnum roomtype, LoF.specialRoom mystery = LoF.specialRoom.Upgrade)
    {
        // StartAmbiance: nothing starts at near-zero SFX volume, not even the wind layer.
        if (volumeParameters.GetSfxVolume() < 0.01f)
        {
            return;
        }

        // The wind layer plays in every room type, combat included, before any room-specific
        // layer.
        LoF_AudioUtilities.PlaySFX(ambiances.windStart, false);

        switch (roomtype)
        {
            case LoF.roomTypeEnum.Upgrade:
            case LoF.roomTypeEnum.Shop:
                LoF_AudioUtilities.PlaySFX(ambiances.specialRoom_01_A, false);
                break;

            case LoF.roomTypeEnum.Combat:
                break;

            case LoF.roomTypeEnum.Mystery:
            case LoF.roomTypeEnum.Glyph:
            case LoF.roomTypeEnum.Sacrificial:
                // For these room types the layer comes from the special room argument. Its
                // default, Upgrade, gives specialRoom_01_A.
                switch (mystery)
                {
                    case LoF.specialRoom.SmallChest:
                    case LoF.specialRoom.MediumChest:
                    case LoF.specialRoom.LargeChest:
                        LoF_AudioUtilities.PlaySFX(ambiances.specialRoom_04, false);
                        break;

                    case LoF.specialRoom.Upgrade:
                    case LoF.specialRoom.Shop:
                    case LoF.specialRoom.DoubleShop:
                    case LoF.specialRoom.BigKarma:
                    case LoF.specialRoom.Glyph:
                    case LoF.specialRoom.Secret:
                    case LoF.specialRoom.Glyph_Upgrade:
                    case LoF.specialRoom.Glyph_Health:
                    case LoF.specialRoom.Ressource:
                    case LoF.specialRoom.Baby:
                    case LoF.specialRoom.RandomLoot:
                        LoF_AudioUtilities.PlaySFX(ambiances.specialRoom_01_A, false);
                        break;

                    case LoF.specialRoom.Sacrificial:
                        LoF_AudioUtilities.PlaySFX(ambiances.specialRoom_02_A, false);
                        break;

                    case LoF.specialRoom.Prison:
                        LoF_AudioUtilities.PlaySFX(ambiances.specialRoom_03_A, false);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Mirrors StartAmbiance; it must get the same room type and special room arguments to stop the
    /// same layer that was started.
    /// </summary>
    public void StopSpecificAmbiance(LoF.roomTypeEnum roomtype, LoF.specialRoom mystery = LoF.specialRoom.Upgrade)
    {
        LoF_AudioUtilities.StopSFX(ambiances.windStart, false);

        switch (roomtype)
        {
            case LoF.roomTypeEnum.Upgrade:
            case LoF.roomTypeEnum.Shop:
                LoF_AudioUtilities.StopSFX(ambiances.specialRoom_01_A, false);
                break;

            case LoF.roomTypeEnum.Combat:
                break;

            case LoF.roomTypeEnum.Mystery:
            case LoF.roomTypeEnum.Glyph:
            case LoF.roomTypeEnum.Sacrificial:
                switch (mystery)
                {
                    case LoF.specialRoom.SmallChest:
                    case LoF.specialRoom.MediumChest:
                    case LoF.specialRoom.LargeChest:
                        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_04, false);
                        break;

                    case LoF.specialRoom.Upgrade:
                    case LoF.specialRoom.Shop:
                    case LoF.specialRoom.DoubleShop:
                    case LoF.specialRoom.BigKarma:
                    case LoF.specialRoom.Glyph:
                    case LoF.specialRoom.Secret:
                    case LoF.specialRoom.Glyph_Upgrade:
                    case LoF.specialRoom.Glyph_Health:
                    case LoF.specialRoom.Ressource:
                    case LoF.specialRoom.Baby:
                    case LoF.specialRoom.RandomLoot:
                        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_01_A, false);
                        break;

                    case LoF.specialRoom.Sacrificial:
                        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_02_A, false);
                        break;

                    case LoF.specialRoom.Prison:
                        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_03_A, false);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Stops every ambiance item in the list, including ones StartAmbiance never plays.
    /// </summary>
    public void StopAllAmbiance()
    {
        LoF_AudioUtilities.StopSFX(ambiances.windStart, false);
        LoF_AudioUtilities.StopSFX(ambiances.treasureRoomAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.prisonAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.altarAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.upgradeAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.sacrificialAltarAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.secretRoomAmbiance, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_01_A, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_01_B, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_01_C, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_02_A, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_02_B, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_02_C, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_03_A, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_03_B, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_03_C, false);
        LoF_AudioUtilities.StopSFX(ambiances.specialRoom_04, false);
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Impacts SFX Management
    public void PlayImpactSFX(LoF.impactsSFXTypeEnum impactType, float category)
    {
        // PlayImpactSFX: at near-zero SFX volume, and for impact type None, nothing plays.
        if (volumeParameters.GetSfxVolume() < 0.01f)
        {
            return;
        }

        switch (impactType)
        {
            case LoF.impactsSFXTypeEnum.None:
                break;

            case LoF.impactsSFXTypeEnum.PlayerBasicAttack:
                // Each case passes category unchanged to PlaySFX_withImpactParam along with that
                // impact type's item.
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.playerBasicAttackHit, category);
                break;

            case LoF.impactsSFXTypeEnum.Blade:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.blade, category);
                break;

            case LoF.impactsSFXTypeEnum.Bullet:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.bullet, category);
                break;

            case LoF.impactsSFXTypeEnum.Electricity:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.electricity, category);
                break;

            case LoF.impactsSFXTypeEnum.Explosion:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.explosion, category);
                break;

            case LoF.impactsSFXTypeEnum.Fire:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.fire, category);
                break;

            case LoF.impactsSFXTypeEnum.Force:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.force, category);
                break;

            case LoF.impactsSFXTypeEnum.Magic:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.magic, category);
                break;

            case LoF.impactsSFXTypeEnum.Missile:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.missile, category);
                break;

            case LoF.impactsSFXTypeEnum.ShadowWalk:
                LoF_AudioUtilities.PlaySFX_withImpactParam(impacts.shadowwalk, category);
                break;
        }
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Narrative Management
    public void LoadNarrative()
    {
        // Loads the narrative bank once; further calls do nothing until UnloadNarrative clears the
        // flag.
        if (narrativeBankLoaded)
        {
            return;
        }

        narrativeLoader.Load();
        narrativeBankLoaded = true;
    }

    /// <summary>
    /// Does nothing when the bank is not loaded, so repeated unloads are harmless.
    /// </summary>
    public void UnloadNarrative()
    {
        if (!narrativeBankLoaded)
        {
            return;
        }

        narrativeLoader.Unload();
        narrativeBankLoaded = false;
    }

    public void Play_Narrative(LoF_AudioItem narrativeItem)
    {
        // The narrative bank is loaded before playback, which makes this the usual entry point for
        // narrative audio.
        LoadNarrative();

        // Only one narrative line is tracked at a time; the previous one is stopped before the new
        // one starts.
        if (cinematicsAudio._CurrentNarrative != null)
        {
            Stop_Narrative(cinematicsAudio._CurrentNarrative);
        }

        LoF_AudioUtilities.PlaySFX(narrativeItem, false);
        cinematicsAudio._CurrentNarrative = narrativeItem;
    }

    public void StopCurrentNarrative()
    {
        Stop_Narrative(cinematicsAudio._CurrentNarrative);
    }

    /// <summary>
    /// Stops the given item and always clears the current narrative, even if the item was a
    /// different one.
    /// </summary>
    public void Stop_Narrative(LoF_AudioItem narrativeItem)
    {
        if (narrativeItem == null)
        {
            return;
        }


        LoF_AudioUtilities.StopSFX(narrativeItem, false);
        cinematicsAudio._CurrentNarrative = null;
    }

    /// <summary>
    /// Acts only on a current narrative that is playable, has playWithMemories and has a valid
    /// instance; otherwise it returns silently.
    /// </summary>
    public void PauseCurrentNarrative(bool pause)
    {
        if (cinematicsAudio._CurrentNarrative == null)
        {
            return;
        }

        if (cinematicsAudio._CurrentNarrative.dontPlay)
        {
            return;
        }

        if (!cinematicsAudio._CurrentNarrative.playWithMemories)
        {
            return;
        }

        if (cinematicsAudio._CurrentNarrative.eventInstance == null || cinematicsAudio._CurrentNarrative.eventInstance.Equals(null) || !cinematicsAudio._CurrentNarrative.eventInstance.isValid())
        {
            return;
        }

        cinematicsAudio._CurrentNarrative.eventInstance.setPaused(pause);
    }

    /// <summary>
    /// Returns the current narrative's timeline position (milliseconds in FMOD Studio), or -1 when
    /// there is no narrative, no instance, or the query fails.
    /// </summary>
    public int GetCurrentNarrativeTimePos()
    {
        if (cinematicsAudio._CurrentNarrative == null)
        {
            return -1;
        }

        if (cinematicsAudio._CurrentNarrative.eventInstance == null)
        {
            return -1;
        }

        int position = 0;

        // A failed query turns into -1 so callers can test a single sentinel value.
        if (cinematicsAudio._CurrentNarrative.eventInstance.getTimelinePosition(out position) != FMOD.RESULT.OK)
        {
            position = -1;
        }

        return position;
    }

    /// <summary>
    /// Uses the same filters as PauseCurrentNarrative, so any narrative that method ignores reports
    /// false here.
    /// </summary>
    public bool GetPausedCurrentNarrative()
    {
        bool isPaused = false;

        if (cinematicsAudio._CurrentNarrative == null)
        {
            return isPaused;
        }

        if (cinematicsAudio._CurrentNarrative.dontPlay)
        {
            return isPaused;
        }

        if (!cinematicsAudio._CurrentNarrative.playWithMemories)
        {
            return isPaused;
        }

        if (cinematicsAudio._CurrentNarrative.eventInstance == null || cinematicsAudio._CurrentNarrative.eventInstance.Equals(null) || !cinematicsAudio._CurrentNarrative.eventInstance.isValid())
        {
            return isPaused;
        }

        // Reached only for a valid playWithMemories narrative; the instance's own pause flag is
        // returned.
        cinematicsAudio._CurrentNarrative.eventInstance.getPaused(out isPaused);

        return isPaused;
    }

    #endregion

}
