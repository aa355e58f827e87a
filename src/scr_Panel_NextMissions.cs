/*
 * Chooses and shows up to two missions for the current run, counts how many are completed, and
 * replaces finished missions between levels. Start restores saved mission IDs, applies developer
 * override IDs, or makes a fresh weighted pick through SelectShownMission, which sorts candidates
 * into two slot lists by per-level rank rules and draws from them with CreateTickets weights.
 * Update plays queued panel events one at a time and keeps the content, the table HUD and the
 * popup visible or hidden to match the game state. Maximize picks a seed that MissionSwapsRoutine
 * installs into Random while choosing replacements, and SaveState and the two LoadState steps
 * carry that seed, the panel missions and the usedLastTime flags across a reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// Selection, swapping and saving share the lists and counters below, so they all depend on one
/// rule: missionPanels index 0 is slot 1 and index 1 is slot 2, and these map to mission1State and
/// mission2State in a save.
/// </summary>
public class scr_Panel_NextMissions : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned labels and objects for the completed count, the popup and the next-unlock
    /// text, plus the reward data that SetNextUnlockText rebuilds.
    /// </summary>
    [System.Serializable]
    public class MissionProgress
    {
        public UILabel missionsLabel;
        public UILabel missionsPopupLabel;

        public UILabel playthroughMissions;
        public UILabel playthroughMissionsCount;
        public UILabel hardBonusLabel;

        public GameObject missionCompletedSprite;
        public GameObject missionCompletedSpritePopup;

        public UILabel unlockNameLabel, unlockDescriptionLabel;

        public UILabel missionsForNextLabel;

        public GameObject unlockDescriptionZone;
        public GameObject completedCharacter;

        /// <summary>
        /// Not serialized, and SetNextUnlockText replaces it with a fresh RewardData on every call,
        /// so no value here ever comes from the Inspector.
        /// </summary>
        [System.NonSerialized] public scr_LevelBar.RewardData nextUnlockData = new scr_LevelBar.RewardData();
    }

    /// <summary>
    /// Each list is indexed by character level and clamped to its last entry in
    /// TryAddMissionToPossibilities. For example, level 5 with four entries uses entry 3. Each
    /// entry lists the mission ranks a slot may offer at that level.
    /// </summary>
    [System.Serializable]
    public class MissionGetRules
    {
        /// <summary>
        /// A mission whose rank is listed for both slots at the current level can enter both
        /// possibility lists.
        /// </summary>
        public List<MissionRanks> levelsSlot1 = new List<MissionRanks>();
        public List<MissionRanks> levelsSlot2 = new List<MissionRanks>();
    }

    [System.Serializable]
    public class MissionRanks
    {
        public List<int> availableRanks = new List<int>();
    }

    /// <summary>
    /// Tuning for replacing finished missions in SwapAllMissions and MissionSwapsRoutine.
    /// </summary>
    [System.Serializable]
    public class MissionSwapData
    {
        /// <summary>
        /// Stands in for rank 99 when the next target rank is computed. Its parity decides whether
        /// the target is odd or even.
        /// </summary>
        public int rank99Value = 3;
        /// <summary>
        /// Bounds the candidate search loop in SwapAllMissions. With the default of 2, a search
        /// that finds nothing under the tag restrictions gets exactly one more pass without them.
        /// </summary>
        public int maxTries = 2;
        public int maxRankNormal = 11;
        public int maxRankHard = 3;
        /// <summary>
        /// Starts at 0.5 and is switched by SetSwapDelayToShort and SetSwapDelayToLong.
        /// CompleteMission selects the long delay. MissionSwapsRoutine waits this many unscaled
        /// seconds before it swaps, unless the swap is a failsafe.
        /// </summary>
        [System.NonSerialized]
        public float actualSwapDelay = 0.5f;
        public float shortSwapDelay = 0.5f;
        public float longSwapDelay = 1f;
        /// <summary>
        /// A candidate carrying any of these tags is skipped on the first search pass of
        /// SwapAllMissions, but not on later passes.
        /// </summary>
        public List<string> invalidTags = new List<string>();
    }

    public bool debug = false;

    /// <summary>
    /// Panels are destroyed and removed by DesactivePanel, so indices shift. If panel 0 is closed,
    /// the slot-2 panel becomes index 0, and SaveState then writes its mission as mission1State.
    /// </summary>
    public List<scr_Panel_Mission> missionPanels = new List<scr_Panel_Mission>(2);

    public scr_Panel_Mission specialMessage;
    public MissionProgress missionDots;
    public MissionGetRules missionSelectionRules;

    public UIGrid panelsTable;
    public GameObject content;
    public GameObject tableContent;
    public GameObject mainButton;
    public GameObject popupContent;
    public TweenAlpha tableContentFade;
    public TweenPosition lobbySlide;
    public UITexture blackFilter;

    public MissionSwapData missionSwapData;

    /// <summary>
    /// Holds the same list as scr_StatsManager.Instance.missions, so flags set on these missions
    /// (selected, usedLastTime, completed) are the shared stats objects themselves.
    /// </summary>
    List<scr_Mission> _Missions = new List<scr_Mission>();
    /// <summary>
    /// Slot candidate lists are cleared and refilled by SelectShownMission. ChangeMission later
    /// removes missions from them.
    /// </summary>
    List<scr_Mission> _PossibilitiesSlot1 = new List<scr_Mission>();
    List<scr_Mission> _PossibilitiesSlot2 = new List<scr_Mission>();
    /// <summary>
    /// Filled by SetPanelData with missions that were refused while flagged usedLastTime.
    /// ChooseMissionForSlot reuses them as a fallback pool.
    /// </summary>
    List<scr_Mission> _RejectedMissions = new List<scr_Mission>();

    scr_Mission[] _RejectedMissionsUsed;

    /// <summary>
    /// Panels waiting to play their event animation. Update starts at most one at a time and waits
    /// until the current one stops playing.
    /// </summary>
    Queue<scr_Panel_Mission> _MissionsEventsQueue = new Queue<scr_Panel_Mission>();

    /// <summary>
    /// Each flag becomes true the first time a candidate enters that slot's list. UndoFillSlot
    /// clears it when a slot ends up empty.
    /// </summary>
    bool _Slot1Ok = false;
    bool _Slot2Ok = false;

    /// <summary>
    /// _SlotsToUse counts the slots that got at least one candidate (0 to 2). _SlotsFilled counts
    /// the slots SelectShownMission attempted to fill, and MissionSwapsRoutine later resets it to
    /// the panel count. It is the denominator of the "x/y" label.
    /// </summary>
    int _SlotsToUse = 0;
    int _SlotsFilled = 0;

    /// <summary>
    /// Stays -1 until Maximize or LoadStateStep1 sets it. MissionSwapsRoutine uses it as the Random
    /// seed while picking replacements.
    /// </summary>
    int _deterministRandomSeedForSwap = -1;

    /// <summary>
    /// Completions in the current mission set. MissionSwaps resets it to 0.
    /// </summary>
    int _CompletedMissions = 0;
    /// <summary>
    /// Not reset by any method here. It is shown as the playthrough mission count.
    /// </summary>
    int _TotalCompletedMissions = 0;

    int _CurrentLevel = -1;
    scr_Panel_Mission _CurrentMissionEvent;

    bool _SpecialMessagePopped = false;
    bool _PopupShown = false;
    bool _DuringTableFade = false;
    bool _DuringMinimize = false;
    bool _WaitingForTweens = false;

    /// <summary>
    /// Mission IDs read from a save state, where 0 means no saved mission. Start gives them
    /// priority over developer overrides and over a fresh pick.
    /// </summary>
    int _savedMission1 = 0;
    int _savedMission2 = 0;

    /// <summary>
    /// State for the cheat cycling in CheatCycleMission. _MissionCheatID is the next uniqueID to
    /// try, and _AlreadyCycled records one wrap-around since the last J or K press.
    /// </summary>
    bool _AlreadyCycled = false;
    int _MissionCheatID = 0;

    /// <summary>
    /// Stopped before a new filter fade starts, so two fades never drive the black filter at once.
    /// </summary>
    Coroutine _ShowFilterCoroutine;
    /// <summary>
    /// Started and stopped on scr_PanelManager, not on this component. While it is non-null it also
    /// serves as a "swap in progress" flag for NeedSwap and FinishTweenFlip.
    /// </summary>
    Coroutine _SwapRoutine;
    

    /// <summary>
    /// The panel closes itself at once for demo builds, when missions are disabled, at character
    /// level 13 or above, and during the tutorial. Otherwise _Missions must be assigned before
    /// TryLoadState(1), because step 1 writes usedLastTime into these missions.
    /// </summary>
    void Start()
    {
        _CurrentLevel = GetCharacterLevel();
        if(scr_GameManager.Instance.buildType == buildTypeEnum.Demo || scr_DevManager.Instance.disableMission || _CurrentLevel >= 13 || scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial)
        {
            Close();
            return;
        }
        // We don't need to check for Completable because from the moment the panel is open, it means that we are ok
        // To be in this level
        _Missions = scr_StatsManager.Instance.missions;

        // Step 1 only reads the saved seed, mission IDs and flags. Progress is restored later in
        // step 2, once panels hold their missions.
        TryLoadState(1);

        for (int i = 0; i < _Missions.Count; i++)
            _Missions[i].ResetUsedLastTime();

        // Saved missions come first. Their progress is restored about 0.1 s later by
        // DelayedRefreshOfStatCount, after SelectOverridenShownMission has put them on the panels.
        if (_savedMission1 != 0 || _savedMission2 != 0)
        {
            SelectOverridenShownMission(_savedMission1, _savedMission2);
            StartCoroutine(DelayedRefreshOfStatCount());
        }
        else if(scr_DevManager.Instance.MissionIdOverride1 != 0 || scr_DevManager.Instance.MissionIdOverride2 != 0)
        {
            SelectOverridenShownMission(scr_DevManager.Instance.MissionIdOverride1, scr_DevManager.Instance.MissionIdOverride2);
        }
        else
            SelectShownMission();
    }

    /// <summary>
    /// Waits 0.1 unscaled seconds, so it also runs while time is paused. It then runs load step 2,
    /// which copies progress, completion and failure into the panel missions and may start a swap,
    /// and redraws each panel as completed, failed or in progress.
    /// </summary>
    IEnumerator DelayedRefreshOfStatCount()
    {
        yield return LoF.Utils.WaitForSecondsUnscaled(0.1f);
        TryLoadState(2);

        foreach (scr_Panel_Mission pm in missionPanels)
        {
            if(pm.mission.completed)
                pm.SetCompletedVisuals();
            else if(pm.mission.failed)
                pm.SetFailedVisuals();
            else
                pm.InitializeVisual(pm.mission);
        }
    }

	/// <summary>
	/// Clears the black filter to fully transparent. If the popup was open when the object was
	/// disabled, it is closed properly, which restores the table HUD and schedules pause to be
	/// re-enabled.
	/// </summary>
	void OnEnable()
    {
        SetBlackFilter(0);

        if(_PopupShown)
            ShowPopup(false);
    }

    /// <summary>
    /// Reports the final state of each mission still flagged selected to analytics, including its
    /// rank, hard flag and completion.
    /// </summary>
    void OnDestroy()
    {
        for(int i = 0; i < _Missions.Count; i++)
        {
            if(_Missions[i].selected)
                scr_Analytic.Instance.MissionStateAtEnd(scr_GOList.Instance.currentCharacter, _Missions[i].uniqueID, _Missions[i].rank, _Missions[i].IsHard(), _Missions[i].completed);
        }
    }

    /// <summary>
    /// Queued events start only when nothing is playing. While in the card-table state during table
    /// entry, the whole queue is dropped, and this happens even if a card is still moving. A new
    /// event starts only when no card translation is running, and the previous event's fade is
    /// stopped first.
    /// </summary>
    void Update()
    {
        if(_MissionsEventsQueue.Count > 0)
        {
            if(_CurrentMissionEvent == null || !_CurrentMissionEvent.isPlaying)
            {
                bool endLevel = scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable;
                bool outCard = scr_PanelManager.Instance.onCardTranslation == false;

                if(endLevel && scr_PanelManager.Instance.onEnteringTable)
                    _MissionsEventsQueue.Clear();

                if(outCard && _MissionsEventsQueue.Count > 0)
                {
                    if(_CurrentMissionEvent != null)
                        _CurrentMissionEvent.StopFading();
                    _CurrentMissionEvent = _MissionsEventsQueue.Dequeue();
                    _CurrentMissionEvent.PlayEvent(true);
                }
            }
        }

        // Visibility is re-evaluated every frame, then cheat keys are read.
        UpdateContentState();

        ProcessCheat();
    }

    public void UpdateContentState()
    {
        // Hiding the content when needed
        if(content.activeInHierarchy && NeedToHideContent())
        {
            // content is the root of everything shown here. Hiding it also makes tableContent and
            // popupContent report inactive in the hierarchy for the checks below.
            content.SetActive(false);
        }
        else if(!content.activeInHierarchy && !NeedToHideContent())
        {
            content.SetActive(true);
        }
        
        // Handling Table Content
        if(tableContent.activeInHierarchy && NeedToFadeTableContent() && !_DuringTableFade)
        {
            // A fade takes precedence over a plain hide, because card translation makes
            // NeedToHideTableContent true as well. _DuringTableFade blocks both branches until
            // HideTableContent finishes the fade.
            FadeTableContent();
        }
        else if(tableContent.activeInHierarchy && NeedToHideTableContent() && !_DuringTableFade)
        {
            ShowTableContent(false);
        }
        else if(!tableContent.activeInHierarchy && !NeedToHideTableContent())
        {
            ShowTableContent(true);
        }


        // The popup closes whenever the table HUD must be hidden, or when it is still active
        // although _PopupShown is false.
        if(popupContent.activeInHierarchy && (NeedToHideTableContent() || !_PopupShown))
        {
            ShowPopup(false);
        }

        // Outside a level the whole panel is removed through the panel manager.
        if(scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.NotInLevel)
            Close();
    }

    /// <summary>
    /// Pressing 8 logs each input of the check below. While _DuringMinimize is set, a camera event
    /// does not hide the content, so the panels stay active while Minimize or Maximize waits for
    /// their fades.
    /// </summary>
    private bool NeedToHideContent()
    {
        if(Input.GetKeyDown(KeyCode.Alpha8))
        {
            Debug.Log(scr_GOList.Instance.GetCurrentAvatarScript().GetDeath());
            Debug.Log(scr_GameManager.Instance.currentGameState.currentLevelState);
            Debug.Log(scr_PanelManager.Instance.imInTalentTree);
            Debug.Log(scr_PanelManager.Instance.OnCameraEvent && !_DuringMinimize);
            Debug.Log(scr_InGamePauseButton.onPause);
        }

        return scr_GOList.Instance.GetCurrentAvatarScript().GetDeath() 
        || scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.UpgradeCard
        || scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.VictoryScreen
        || scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.NotInLevel
        || scr_PanelManager.Instance.imInTalentTree 
        || (scr_PanelManager.Instance.OnCameraEvent && !_DuringMinimize)
        || scr_InGamePauseButton.onPause;
    }

    /// <summary>
    /// True during card translation. UpdateContentState then fades the table HUD rather than
    /// cutting it.
    /// </summary>
    private bool NeedToFadeTableContent()
    {
        return scr_PanelManager.Instance.onCardTranslation;
    }
    private bool NeedToHideTableContent()
    {
        bool trapsEvent = false;
        scr_CardTable table = null;

        // The card table is found through the 3D kit named "Tower". Until that kit exists and its
        // scr_CardTable reports arrayBuilt, trapsEvent stays false and the table HUD stays hidden.
        GameObject tableGo = scr_PanelManager.Instance.Get3DKit("Tower");
        if(tableGo != null)
        {
            table = tableGo.GetComponent<scr_CardTable>();
        }

        if(table != null && table.arrayBuilt)
            trapsEvent = true;

        // Hide the table HUD when :
        //  We're not in the table state
        //  We're entering or exiting the table state
        //  We're Talking to the Sensei
        //  We're inside the Cheat Menu
        //  We're currently doing a camera event
        //  We're waiting for a message window that pops at the beginning of a table state
        //  We're going into the tutorial
        //  The table is loading
        bool should = scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable 
            || scr_PanelManager.Instance.onCardTranslation 
            || scr_PanelManager.Instance.imInTalentTree 
            || (scr_PanelManager.Instance.OnCameraEvent && !_DuringMinimize)
            || _SpecialMessagePopped || scr_GameManager.Instance.inTutorial != InTutorialEnum.NotInTutorial
            || scr_PanelManager.Instance.GetPanel("LoadingScreen") != null || scr_PanelManager.Instance.GetPanel("Loading") != null
            || !trapsEvent;

        return should;
    }

    /// <summary>
    /// Sets _DuringTableFade, which stays true until HideTableContent sees the panel alpha reach 0.
    /// Until then UpdateContentState starts no other fade or hide.
    /// </summary>
    private void FadeTableContent()
    {
        _DuringTableFade = true;
        tableContentFade.PlayForward();
    } 
    /// <summary>
    /// Acts only once the UIPanel alpha is at or below 0. Calls made earlier leave the fade running
    /// and the flag set.
    /// </summary>
    public void HideTableContent()
    {
        // Resetting the tween after hiding makes the next fade start from its beginning, not from
        // the faded end.
        if(tableContent.GetComponent<UIPanel>().alpha <= 0)
        {
            ShowTableContent(false);
            tableContentFade.ResetToBeginning();
            _DuringTableFade = false;
        }
    }
    public void ShowTableContent(bool show)
    {
        // Labels and counts are refreshed before the HUD is shown or hidden.
        ResetTableContentState();

        tableContent.SetActive(show);

        // The reverse-reset-reverse sequence makes each show replay the whole reverse run of
        // tableContentFade, rather than continuing from wherever the tween was left.
        if(show)
        {
            tableContentFade.PlayReverse();
            tableContentFade.ResetToBeginning();
            tableContentFade.PlayReverse();
        }
    }

    /// <summary>
    /// If LockButtons returns false, the press is ignored and plays no sound.
    /// </summary>
    public void ActivatePopup()
    {
        if(!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton);
        ShowPopup(true);
    }
    public void ClosePopup()
    {
        if(!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClose);
        ShowPopup(false);
    }
    /// <summary>
    /// Popup and table HUD are mutually exclusive. Pause stays disabled while the popup is open.
    /// </summary>
    void ShowPopup(bool show)
    {
        _PopupShown = show;

        popupContent.SetActive(show);
        tableContent.SetActive(!show);

        // The fade restarts from the filter's current alpha, so a reversed fade continues
        // smoothly.
        if(_ShowFilterCoroutine != null)
            StopCoroutine(_ShowFilterCoroutine);
        _ShowFilterCoroutine = StartCoroutine(ShowFilter(show));

        // Pop/Pop the mesh
        for(int i = 0; i < missionPanels.Count; i++)
            missionPanels[i].PopMesh(show, true);
        
        if(show)
        {
            scr_InGamePauseButton.canPause = false;
        }
        else
        {
            // Pausing becomes possible again one frame after the popup closes, not in the same
            // frame.
            StartCoroutine(ResumePausable());
        }
    }
    void SetBlackFilter(float t)
    {
        Color val = Color.black;
        val.a = t;
        blackFilter.color = val;
    }
    /// <summary>
    /// Fades the filter alpha toward 1 or 0 over 0.2 s for a full range, using unscaled time.
    /// Starting at alpha 0.5 while showing, it reaches 1 after about 0.1 s.
    /// </summary>
    IEnumerator ShowFilter(bool show)
    {
        float time = 0.2f;

        float step = (1f / time);
        float t = blackFilter.color.a;

        // The first step waits a frame before changing alpha. A filter already at its target exits
        // without any change.
        while(show ? (t < 1.0f) : (t > 0.0f))
        {
            yield return null;
            t += Time.unscaledDeltaTime * step * (show?1:-1);
            SetBlackFilter(Mathf.Clamp01(t));
        }

        _ShowFilterCoroutine = null;
    }

    IEnumerator ResumePausable()
    {
        yield return null;
        scr_InGamePauseButton.canPause = true;
    }

    /// <summary>
    /// With the special message up, only its mesh pops out and no wait or swap follows. With no
    /// panels, the method returns right after setting _DuringMinimize.
    /// </summary>
    public void Minimize()
    {
        if(debug)
            Debug.Log("Minimize");

        _DuringMinimize = true;

        if(_SpecialMessagePopped)
        {
            specialMessage.PopMesh(false);
            return;
        }
        if(missionPanels.Count == 0)
            return;


        for(int i = 0; i < missionPanels.Count; i++)
            missionPanels[i].PopMesh(false);


        // After the panels finish fading, WaitForMaximized may run a swap and then clears
        // _DuringMinimize.
        StartCoroutine(WaitForMaximized());
    }
    
    /// <summary>
    /// With the special message up, maximizing removes the whole panel instead.
    /// </summary>
    public void Maximize()
    {
        if(debug)
            Debug.Log("Maximize");

        if(_SpecialMessagePopped)
        {
            Close();
            return;
        }

        _DuringMinimize = false;

        if(missionPanels.Count == 0)
            return;

        for(int i = 0; i < missionPanels.Count; i++)
            missionPanels[i].PopMesh(true);

        // Random.Range with int bounds gives 1 to 99998. The state save just below (not at level
        // index 0) stores this seed, so a reload replays the same swap choices.
        _deterministRandomSeedForSwap = Random.Range(1, 99999);
        
        if(scr_GameManager.levelIndex != 0)
            scr_SaveManager.instance.SaveCurrentState();
        
        StartCoroutine(WaitForMaximized());
    }

    /// <summary>
    /// Polls once per frame until no panel reports ShouldFade. Then it swaps if any panel mission
    /// is finished. Minimize and Maximize both end here, so a swap can follow either one.
    /// </summary>
    public IEnumerator WaitForMaximized()
    {
        while(missionPanels.Exists(m => m.ShouldFade()))
            yield return null;
        
        if(debug)
            Debug.Log("Finished Minimize");

        if(NeedSwap())
            MissionSwaps();
        _DuringMinimize = false;
    }

    /// <summary>
    /// Deletes this panel through the panel manager under the name "NextMissions".
    /// </summary>
    public void Close()
    {
        scr_PanelManager.Instance.DeletePanel("NextMissions", true);
    }

    int GetCharacterLevel()
    {
        return scr_Player.Instance.GetLevel();
    }

    /// <summary>
    /// Returns true when no missions should be chosen. The checks are ordered, so the first one
    /// shows the special message instead of closing the panel.
    /// </summary>
    bool CancelMissionSelection()
    {
        // When the player level is above the mission level, the mission shouldn't be showing up
        if(scr_Player.Instance.GetRealMissionsCount() >= scr_Player.Instance.missionsNeededForHard
			&& scr_GameManager.Instance.difficulty != Difficulty.HardcoreMode && !CheckForSpecialMission())
        {
            PopSpecialMessage();
            return true;
        }

        // A forced specific level or hard mode below the required level shuts the panel down and
        // logs an error.
        if(scr_DevManager.Instance.useSpecificLevel)
        {
            Debug.LogError("Using Specific Level, Mission System Shutdown");
            Close();
            return true;
        }

		if (scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode 
            && scr_Player.Instance.GetRealLevel () < scr_Player.Instance.levelNeedingHard) 
		{
            Debug.LogError ("Playing on hard without the level to unlock it, Mission System Shutdown");
			Close ();
			return true;
		}

        

        return false;
    }

    /// <summary>
    /// Candidates are gathered first, then each slot draws one mission, then tag conflicts between
    /// the two are resolved. Only after that are the choices confirmed and the labels refreshed.
    /// </summary>
    void SelectShownMission()
    {
        // First we clean the mission possibilities
        _PossibilitiesSlot1.Clear();
        _PossibilitiesSlot2.Clear();

        // When cancelled, the possibility lists stay empty and no panel is initialized.
        if(CancelMissionSelection())
            return;

        // Then we fill the possibilities based on rank and character
        FillPossibilitiesLists();

        // No slot got a candidate, so there is nothing to show.
        if(_SlotsToUse == 0)
        {     
            Close();
            return;
        }

        // Caps the run to a single slot. Slot 1 is filled first, so slot 2 then gets no mission.
        if(CheckJustOneMissionNeeded())
            _SlotsToUse = 1;
        // Then we choose one mission for each possibility list

        if(_SlotsToUse - _SlotsFilled > 0 && _Slot1Ok)
        {
            // _SlotsFilled counts the attempt even when ChooseMissionForSlot finds nothing, and
            // that count feeds the "x/y" label.
            ChooseMissionForSlot(0);
            _SlotsFilled++;
        }
        if(_SlotsToUse - _SlotsFilled > 0 && _Slot2Ok)
        {
            ChooseMissionForSlot(1);
            _SlotsFilled++;
        }

        // Panels left without a mission are destroyed before tags are checked. ValidateMissionTags
        // needs both panels active and otherwise does nothing.
        CloseUnusedPanels();

        ValidateMissionTags();

        RepositionPanels();

        // Confirmation comes last, so missions swapped out by the tag check are never confirmed.
        ConfirmMissions();

        ResetTableContentState();
    }

    /// <summary>
    /// Used both for developer override IDs and for saved IDs from a save-state load. Either way
    /// the run is flagged as cheating in analytics. An ID of 0, or one with no matching mission,
    /// leaves that panel empty, and CloseUnusedPanels then removes it.
    /// </summary>
    void SelectOverridenShownMission(int override1, int override2)
    {
        // Cheat Used, just for safe
        scr_Analytic.Instance.SetIsCheating();

        if(override1 != 0)
        {
            scr_Mission mission = _Missions.Find(m => m.uniqueID == override1);
            if(mission != null)
            {
                mission.SetSelected(true);
                missionPanels[0].Initialize(mission, this);
                _SlotsFilled++;
            }
        }
        if(override2 != 0)
        {
            scr_Mission mission = _Missions.Find(m => m.uniqueID == override2);
            if(mission != null)
            {
                mission.SetSelected(true);
                missionPanels[1].Initialize(mission, this);
                _SlotsFilled++;
            }
        }

        CloseUnusedPanels();
        RepositionPanels();
        ResetTableContentState();
    }

    /// <summary>
    /// With no filled slots, _CompletedMissions &gt;= 0 is true, so the labels go blank and the
    /// completed sprite shows. With one of two completed, the labels read "1/2". Mathf.Min keeps
    /// the numerator from exceeding the denominator.
    /// </summary>
    void ResetTableContentState()
    {
        bool everythingCompleted = _CompletedMissions >= _SlotsFilled;
        missionDots.missionCompletedSprite.SetActive(everythingCompleted);
        missionDots.missionCompletedSpritePopup.SetActive(everythingCompleted);

        missionDots.missionsLabel.text = everythingCompleted ? string.Empty : (Mathf.Min(_CompletedMissions, _SlotsFilled) + "/" + _SlotsFilled);
        missionDots.missionsPopupLabel.text = everythingCompleted ? string.Empty : (Mathf.Min(_CompletedMissions, _SlotsFilled) + "/" + _SlotsFilled);

        missionDots.playthroughMissionsCount.text = _TotalCompletedMissions.ToString();

        SetNextUnlockText();
    }

    /// <summary>
    /// Missions for another specific character, or of the other difficulty, are skipped. A rank-100
    /// mission for the current character is held aside; if several exist, the last one in the list
    /// wins.
    /// </summary>
    void FillPossibilitiesLists()
    {
        scr_Mission specialMission = null;
        bool isHard = scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode;
        for(int i = 0; i < _Missions.Count; i++)
        {
            if(_Missions[i].rank == 100 && _Missions[i].GetCharacter() == scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter)
                specialMission = _Missions[i];
            else if((_Missions[i].GetCharacter() != CharacterEnum.All && _Missions[i].GetCharacter() != scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter)
                || isHard != _Missions[i].IsHard())
                continue;
            else
                TryAddMissionToPossibilities(_Missions[i]);
        }

        // When the special mission applies, it replaces every slot-1 candidate and bypasses slot
        // 1's rank rule. _Slot1Ok and _SlotsToUse keep the counts already made.
        if(CheckForSpecialMission() && specialMission != null)
        {
            _PossibilitiesSlot1.Clear();
            TryAddMissionToPossibilities(specialMission, true);
        }
    } 

    /// <summary>
    /// Only acts when two panels exist and both are active. On a conflict, the mission with fewer
    /// tickets is replaced, and ties are broken at random.
    /// </summary>
    void ValidateMissionTags()
    {
        if(missionPanels.Count < 2)
        {
            return;
        }
        if(missionPanels[0].gameObject.activeInHierarchy == false || missionPanels[1].gameObject.activeInHierarchy == false)
        {
            return;
        }


        // At most 100 rounds. Each round looks for any tag shared by the two missions, and the
        // nested loops stop at the first match.
        bool ok;
        int trial = 100;
        do
        {
            ok = true;
            for(int i = 0; i < missionPanels[0].mission.missionTags.Count && ok; i++)
            {
                for(int j = 0; j < missionPanels[1].mission.missionTags.Count && ok; j++)
                {
                    ok = missionPanels[0].mission.missionTags[i] != missionPanels[1].mission.missionTags[j];
                }
            }
 
            if(!ok)
            {
                List<scr_Mission> missList = new List<scr_Mission>() {missionPanels[0].mission, missionPanels[1].mission};
                int[] tickets = CreateTickets(missList);

                // Tickets are computed for this pair alone. With tickets {6, 2}, panel 1 (2
                // tickets) is replaced; with {2, 6}, panel 0 is replaced.
                if(tickets[0] < tickets[1])
                {
                    ChangeMission(missList[0], 0);
                }
                else if(tickets[0] == tickets[1])
                {
                    int randPanel = Random.Range(0,2);
                    ChangeMission(missList[randPanel], randPanel);
                }
                else
                {
                    ChangeMission(missList[1], 1);
                }

                // A replacement that found nothing empties a slot through UndoFillSlot and leaves
                // its mission null. The loop must stop then, because the next round would read
                // that null mission's tags.
                if(_SlotsFilled == 1)
                {
                    ok = true;
                }
            }

            trial--;
        }while(ok == false && trial > 0);
    } 

    /// <summary>
    /// Confirms every panel that still holds a mission after tag resolution.
    /// </summary>
    void ConfirmMissions()
    {
        for(int i = 0; i < missionPanels.Count; i++)
            if(missionPanels[i].mission != null)
                missionPanels[i].mission.ConfirmSelected();
    }

    /// <summary>
    /// Returns false when neither the slot's candidates nor the fallback pool yields a mission.
    /// ChangeMission then empties the slot.
    /// </summary>
    bool ChooseMissionForSlot(int slotIdx)
    {
        int[] tickets = null;
        bool ok = false;

        // A new list per call, so only missions refused during this slot's draw become the
        // fallback pool.
        _RejectedMissions = new List<scr_Mission>();

        switch(slotIdx)
        {
            case 0:
                tickets = CreateTickets(_PossibilitiesSlot1);
                ok = SetPanelData(missionPanels[0], _PossibilitiesSlot1, tickets);
                break;
            case 1:
                tickets = CreateTickets(_PossibilitiesSlot2);
                ok = SetPanelData(missionPanels[1], _PossibilitiesSlot2, tickets);

                break;
        }

        // Fallback: missions refused while flagged usedLastTime have that flag cleared and are
        // drawn again with fresh tickets.
        if(!ok)
        {
            for(int i = 0; i < _RejectedMissions.Count; i++)
            {
                _RejectedMissions[i].usedLastTime = false;
            }

            tickets = CreateTickets(_RejectedMissions);
            ok = SetPanelData(missionPanels[slotIdx], _RejectedMissions, tickets);
        }

        return ok;
    }

    /// <summary>
    /// The mission is undone and removed from both candidate lists before the redraw, so it cannot
    /// be picked again for this slot.
    /// </summary>
    void ChangeMission(scr_Mission mission, int panel)
    {
        mission.UndoSelection();
        RemoveFromPossibilities(mission);
        if(!ChooseMissionForSlot(panel))
            UndoFillSlot(panel);
    }
    /// <summary>
    /// An index other than 0 or 1 returns before anything changes. Otherwise the slot is marked
    /// empty, its panel is deactivated but not destroyed, and _SlotsFilled drops by one.
    /// </summary>
    void UndoFillSlot(int slotIdx)
    {
        switch(slotIdx)
        {
            case 0:
                _Slot1Ok = false;
                break;
            case 1:
                _Slot2Ok = false;
                break;
            default:
                return;
        }
        missionPanels[slotIdx].mission = null;
        missionPanels[slotIdx].gameObject.SetActive(false);
        _SlotsFilled--;
    }

    void RemoveFromPossibilities(scr_Mission mission)
    {
        // Removing the last candidate leaves an empty list in the field.
        if(_PossibilitiesSlot1.Contains(mission))
        {
            if(_PossibilitiesSlot1.Count > 1)
                _PossibilitiesSlot1.Remove(mission);
            else
                _PossibilitiesSlot1 = new List<scr_Mission>();
        }
        if(_PossibilitiesSlot2.Contains(mission))
        {
            if(_PossibilitiesSlot2.Count > 1)
                _PossibilitiesSlot2.Remove(mission);
            else
                _PossibilitiesSlot2 = new List<scr_Mission>();
        }
    }

    /// <summary>
    /// Destroys all mission panels. Looping from the end keeps RemoveAt from shifting panels still
    /// to be visited. _SpecialMessagePopped then keeps the table HUD hidden and changes what
    /// Minimize and Maximize do.
    /// </summary>
    void PopSpecialMessage()
    {
        for(int i = missionPanels.Count - 1; i >= 0; i--)
            DesactivePanel(i);

        specialMessage.gameObject.SetActive(true);
        _SpecialMessagePopped = true;
    }
    public void HideSpecialMessage()
    {
        specialMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The same mission can be added to both lists. Each slot raises _SlotsToUse only once, the
    /// first time it gets a candidate.
    /// </summary>
    void TryAddMissionToPossibilities(scr_Mission mission, bool isSpecial = false)
    {
        MissionRanks rank;
        

        // The level index is clamped to the last rule entry. For example, level 5 with three
        // entries uses entry 2. A negative level would throw.
        rank = missionSelectionRules.levelsSlot1[Mathf.Min(_CurrentLevel, missionSelectionRules.levelsSlot1.Count-1)];
        if(rank.availableRanks.Contains(mission.rank) || isSpecial)
        {
            _PossibilitiesSlot1.Add(mission);
            if(_Slot1Ok == false)
            {
                _Slot1Ok = true;
                _SlotsToUse++;
            }
        }


        // The special flag bypasses only slot 1's rank rule. Slot 2 still applies its own rule.
        rank = missionSelectionRules.levelsSlot2[Mathf.Min(_CurrentLevel, missionSelectionRules.levelsSlot2.Count-1)];
        if(rank.availableRanks.Contains(mission.rank))
        {        
            _PossibilitiesSlot2.Add(mission);
            if(_Slot2Ok == false)
            {
                _Slot2Ok = true;
                _SlotsToUse++;
            }
        }
    }

    /// <summary>
    /// Makes at most tickets.Length weighted draws. Each refused pick has its ticket set to 0
    /// before the next draw. With tickets {4, 1}, if index 0 is refused, the next draw uses {0, 1}.
    /// tickets must be parallel to possibilities.
    /// </summary>
    bool SetPanelData(scr_Panel_Mission panel, List<scr_Mission> possibilities, int[] tickets)
    {
        if(possibilities.Count == 0 || tickets.Length == 0)
            return false;

        for(int i = 0; i < tickets.Length; i++)
        {
            int choiceIdx = LoF.scr_WorkManager.WeightedProbability(tickets);

            // The first mission whose SetSelected(false) succeeds is placed on the panel.
            if(possibilities[choiceIdx].SetSelected(false))
            {
                panel.Initialize(possibilities[choiceIdx], this);
                return true;
            }

            // Only refusals of missions flagged usedLastTime are kept for the fallback pool.
            if(possibilities[choiceIdx].usedLastTime == true)
            {
                _RejectedMissions.Add(possibilities[choiceIdx]);
            }

            tickets[choiceIdx] = 0;
        }
        return false;
    }

    /// <summary>
    /// Used after a reload. It asks for a swap only if the save was made in the lobby and a panel
    /// mission is completed or failed.
    /// </summary>
    bool LoadStateNeedSwap(bool inLobby)
    {
        if(inLobby)
        {
            for(int i = 0; i < missionPanels.Count; i++)
            {
                if(missionPanels[i].mission != null)
                    if(missionPanels[i].mission.completed || missionPanels[i].mission.failed)
                    {
                        return true;
                    }
            }
        }
        return false;
    }

    /// <summary>
    /// Always false once a save state has been loaded through LoadStateStep1. Otherwise it is true
    /// while a swap routine runs, or when any panel mission is completed or failed.
    /// </summary>
    public bool NeedSwap()
    {
        if(FirstLobbyWithSaveStateLoaded)
            return false;

        if(_SwapRoutine != null)
            return true;

        for(int i = 0; i < missionPanels.Count; i++)
        {
            if(missionPanels[i].mission != null)
                if(missionPanels[i].mission.completed || missionPanels[i].mission.failed)
                {
                    return true;
                }
        }
        return false;
    }

    public void MissionSwaps(bool isFailsafe = false)
    {
        if(debug)
            Debug.Log("Start Swap" + (isFailsafe ? " - FailSafe" : ""));

        // Any earlier swap routine is stopped on the panel manager, where it was started.
        if(_SwapRoutine != null)
            scr_PanelManager.Instance.StopCoroutine(_SwapRoutine);

        List<scr_Mission> toSwap, toKeep;
        GetMissionSwapAndKeep(out toSwap, out toKeep);

        // The new set starts with no completions. Until the routine ends, the denominator is the
        // number of kept missions.
        _CompletedMissions = 0;
        _SlotsFilled = toKeep.Count;

        // Nothing finished means no routine, just a label refresh.
        if(toSwap.Count > 0)
        {
            _SwapRoutine = scr_PanelManager.Instance.StartCoroutine(MissionSwapsRoutine(toSwap, toKeep, isFailsafe));
        }
        else
        {
            ResetTableContentState();
        }
    }

    /// <summary>
    /// Unless this is a failsafe, it waits the current swap delay. It then waits out any pause,
    /// picks replacements under the stored seed, plays the flip, fills the panels, and saves.
    /// </summary>
    IEnumerator MissionSwapsRoutine(List<scr_Mission> missionsToSwap, List<scr_Mission> missionsToKeep, bool isFailsafe)
    {
        if(!isFailsafe && debug)
            Debug.Log("Wait for " + missionSwapData.actualSwapDelay);
        if(!isFailsafe)
            yield return LoF.Utils.WaitForSecondsUnscaled(missionSwapData.actualSwapDelay);

        while(scr_InGamePauseButton.onPause)
            yield return null;


        // The previous global seed is restored right after picking, so only the replacement choice
        // depends on the stored seed.
        int oldSeed = Random.seed;
        // Setting Special Seed for deterministic randomness
        Random.seed = _deterministRandomSeedForSwap;
        SwapAllMissions(missionsToSwap, missionsToKeep);
        Random.seed = oldSeed;

        // Panel indices are taken after the picks. They cover active panels whose mission is not
        // kept.
        List<int> panelsToSwap = GetAllSwappingPanels(missionsToKeep);

        // A failsafe skips the flip and slide animation.
        if(!isFailsafe)
            yield return StartCoroutine(Swap_HideMissions(panelsToSwap, missionsToKeep));

        if(debug)
            Debug.Log("Finished swap animation");

        Swap_UpdatePanels(panelsToSwap, missionsToSwap, isFailsafe);

        // At this point, every panels should have something in them

        CloseUnusedPanels();
        // CloseUnusedPanels has just removed panels without a mission, so the panel count equals
        // the number of shown missions.
        _SlotsFilled = missionPanels.Count;

        ResetTableContentState();
        RepositionPanels();

        // With no mission left to show, the panel closes, but the state is still saved below.
        if(_SlotsFilled <= 0)
            Close();

        scr_SaveManager.instance.SaveCurrentState();

        _SwapRoutine = null;
    }

    /// <summary>
    /// Each swapping panel takes the first replacement that is non-null and not flagged selected. A
    /// panel with none gets a null mission, which CloseUnusedPanels then removes.
    /// </summary>
    void Swap_UpdatePanels(List<int> panelsToSwap, List<scr_Mission> swappedMission, bool isFailsafe)
    {
        // Change Panel Mission for the ones that did finish
        for(int j = 0; j < missionPanels.Count; j++)
        {
            if(!panelsToSwap.Contains(j))
                continue;

            scr_Mission newmis = GetFirstOkToSwap(swappedMission);

            if(newmis == null)
            {
                missionPanels[j].mission = null;
                panelsToSwap.Remove(j);
            }
            else
            {
                missionPanels[j].gameObject.SetActive(true);
                missionPanels[j].Initialize(newmis, this);
                newmis.SetSelected(true);
                // Only non-failsafe swaps mark the panel as new.
                if(!isFailsafe)
                    missionPanels[j].SetIsNew(true);
            }
        }
    }

    /// <summary>
    /// Replaces each finished mission in place with a new pick, or with null. On hard, only the
    /// first entry is replaced, and only when no mission is kept. On normal, only the first entry
    /// is replaced once a single slot is needed.
    /// </summary>
    void SwapAllMissions(List<scr_Mission> missionsToSwap, List<scr_Mission> missionsToKeep)
    {
        // First, set the proper ranks for the missions in the slots we need to replace
        for(int i = 0; i < missionsToSwap.Count; i++)
        {
            bool isHard = scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode;

            if( (isHard && (i > 0 || missionsToKeep.Count > 0)) 
                || (!isHard && i > 0 && CheckJustOneMissionNeeded()))
            {
                missionsToSwap[i] = null;
                if(debug)
                    Debug.Log("Only one mission will be swapped");
                continue;
            }

            // In case we change rank from 99, we put it somewhere else
            int actualRank = missionsToSwap[i].rank == 99 ? missionSwapData.rank99Value : missionsToSwap[i].rank;

            // Should never happen, but in case it does, set the mission back to ok
            if(actualRank > 99)
            {
                // A finished mission above rank 99 (the special rank) is moved to the kept list
                // and is not replaced.
                missionsToKeep.Add(missionsToSwap[i]);
                missionsToSwap[i] = null;

                Debug.LogError("Trying to swap Special Mission");
                continue;
            }

                

            // Increment the level rank by 1, to case the last missions using
            // the mission system are by 2
            int levelIndex = isHard ? scr_GameManager.levelIndex+1 : ((scr_GameManager.levelIndex+1)*2 - (actualRank%2));

            // The target rank from the line above keeps the old rank's parity on normal. At level
            // index 2, rank 5 gives 3*2-1 = 5 and rank 4 gives 6. Rank 99 is replaced by
            // rank99Value (3 by default), which is odd. On hard the target is simply level index +
            // 1.
            bool alreadyUsed = CheckSpecialMissionAlreadyUsed(missionsToSwap, missionsToKeep);
            // The special rank 100 is targeted once, provided no rank-100 mission is already kept
            // or picked. On normal, target 12 is lowered to 11. Any other target above the
            // difficulty's max drops this replacement.
            if(!alreadyUsed && CheckForSpecialMission() == true)
                levelIndex = 100;
            else if(levelIndex == 12 && !isHard)
                levelIndex = 11;
            else if(!RankIsBelowMax(levelIndex, isHard))
            {
                missionsToSwap[i] = null;
                if(debug)
                    Debug.Log("Next swap exceed max rank");
                continue;
            }

            int tries = 0;
            bool valid = true;

            bool missionFound = false;

            List<scr_Mission> validPossibilities = new List<scr_Mission>();
            List<scr_Mission> validPossibilitiesRemovedPreviously = new List<scr_Mission>();
            // The first pass rejects candidates with conflicting tags. If it finds nothing, later
            // passes drop that test. The lists are only filled on a pass that ends the loop.
            while(!missionFound && tries < missionSwapData.maxTries)
            {
                for(int j = 0; j < _Missions.Count; j++)
                {

                    if(MissionIsValid(_Missions[j]) && RankIsValid(_Missions[j].rank, levelIndex, isHard))
                    {
                        // The conflict test compares against kept missions and against every
                        // non-null entry of the swap list. That list holds earlier picks and
                        // finished missions not yet replaced.
                        if(valid && (HasInvalidTag(_Missions[j], missionsToKeep) || HasInvalidTag(_Missions[j], missionsToSwap)))
                            // Has not passed the restrictions where needed
                            continue;

                        // Missions used last time only fill a secondary list, which is drawn from
                        // only when no other candidate exists.
                        if(_Missions[j].usedLastTime)
                            validPossibilitiesRemovedPreviously.Add(_Missions[j]);
                        else
                            validPossibilities.Add(_Missions[j]);
                    }
                }

                // If we don't find any match in first iteration, we no longer test for Tags conflict
                if(validPossibilities.Count <= 0 && validPossibilitiesRemovedPreviously.Count <= 0)
                {
                    tries ++;
                    valid = false;
                }
                else
                {
                    if(validPossibilities.Count <= 0)
                        validPossibilities = validPossibilitiesRemovedPreviously;

                    // Get One value from the valid possibilities
                    int[] tickets = CreateTickets(validPossibilities);
                    // Weighted by CreateTickets among the chosen list, so the global seed set by
                    // the caller decides the pick.
                    int idx = LoF.scr_WorkManager.WeightedProbability(tickets);

                    missionsToSwap[i] = validPossibilities[idx];

                    missionFound = true;
                }
            }
            // No candidate after maxTries passes: the slot gets no replacement and an error is
            // logged.
            if(!missionFound)
            {
                missionsToSwap[i] = null;
                Debug.LogError("Cannot find new valid mission to swap");
            }
            else
            {
                if(missionsToSwap[i] != null)
                    missionsToSwap[i].ConfirmSelected();
            }
        }
    }

    /// <summary>
    /// Waits until this object is active in the hierarchy before animating. It then flips each
    /// swapping panel and slides out any panel that neither swaps nor keeps its mission.
    /// </summary>
    IEnumerator Swap_HideMissions(List<int> panelsToSwap, List<scr_Mission> missionsToKeep)
    {
        if(debug)
            Debug.Log("Swaping Animation Start");
        
        while(gameObject.activeInHierarchy == false)
            yield return null;

        if(debug)
            Debug.Log("Swaping Animation Real Start");
        

        for(int i = 0; i < missionPanels.Count; i++)
        {
            if(panelsToSwap.Contains(i))
            {
                _WaitingForTweens = true;

                missionPanels[i].meshBGAnimator.speed = 1f;
                missionPanels[i].meshBGAnimator.Play("Flip", 0, 0f);
				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.missions.mission_swap);
            }
            else if(!missionsToKeep.Contains(missionPanels[i].mission))
            {
                if(debug)
                    Debug.Log("When is this called?");
                // _WaitingForTweens is cleared only by FinishTweenFlip. If no panel animates, the
                // wait below ends at once.
                _WaitingForTweens = true;

                missionPanels[i].lobbySlideTween.PlayForward();
            }
        }

        while(_WaitingForTweens)
            yield return null;
    }

	/// <summary>
	/// Panels without a mission go to neither list. Completed or failed missions are swapped, and
	/// the rest are kept.
	/// </summary>
	void GetMissionSwapAndKeep(out List<scr_Mission> missionsToSwap, out List<scr_Mission> missionsToKeep)
    {
        missionsToSwap = new List<scr_Mission>();
        missionsToKeep = new List<scr_Mission>();
        for(int i = 0; i < missionPanels.Count; i++)
        {
            if(missionPanels[i].mission == null)
                continue;
            if(missionPanels[i].mission.completed || missionPanels[i].mission.failed)
            {
                missionsToSwap.Add(missionPanels[i].mission);
            }
            else
            {
                missionsToKeep.Add(missionPanels[i].mission);
            }
        }
    }

    /// <summary>
    /// True only on normal difficulty, when the real mission count is within two of
    /// missionsNeededForHard (with 10 needed, from 8 on), and when the global stat read below is
    /// under 1.
    /// </summary>
    bool CheckForSpecialMission()
    {
        bool alreadySmallerLevel = scr_Player.Instance.GetRealMissionsCount() >= scr_Player.Instance.missionsNeededForHard-2;
        
        alreadySmallerLevel = alreadySmallerLevel && scr_StatsManager.Instance.GetStat("LevelComplete_" + (6), 
            achievementPeriod.Global, CharacterEnum.All) < 1;

        bool isHard = scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode;
        
        return alreadySmallerLevel && !isHard;
    }
    /// <summary>
    /// True if a rank-100 mission is among the kept missions or the non-null swap entries.
    /// </summary>
    bool CheckSpecialMissionAlreadyUsed(List<scr_Mission> missionsToSwap, List<scr_Mission> missionsToKeep)
    {
        for(int i = 0; i < missionsToKeep.Count ;i++)
        {
            if(missionsToKeep[i].rank == 100)
                return true;
        }
        for(int i = 0; i < missionsToSwap.Count ;i++)
        {
            if(missionsToSwap[i] != null && missionsToSwap[i].rank == 100)
                return true;
        }
        return false;
    }

    /// <summary>
    /// On normal, one slot is enough once the real count reaches missionsNeededForHard - 1. With 10
    /// needed, that starts at 9.
    /// </summary>
    bool CheckJustOneMissionNeeded()
    {
        bool isHard = scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode;
        return !isHard && (scr_Player.Instance.GetRealMissionsCount() >= scr_Player.Instance.missionsNeededForHard-1);
    }

    /// <summary>
    /// Both setters copy a preset into actualSwapDelay, which the next non-failsafe swap waits on.
    /// </summary>
    public void SetSwapDelayToShort()
    {
        missionSwapData.actualSwapDelay = missionSwapData.shortSwapDelay;
    }
    public void SetSwapDelayToLong()
    {
        missionSwapData.actualSwapDelay = missionSwapData.longSwapDelay;
    }

    /// <summary>
    /// An active panel with a null mission is also included, because toKeep never contains null.
    /// </summary>
    List<int> GetAllSwappingPanels(List<scr_Mission> toKeep)
    {
        List<int> finished = new List<int>();

        for(int i = 0; i < missionPanels.Count; i++)
            if(missionPanels[i].gameObject.activeSelf && !toKeep.Contains(missionPanels[i].mission))
                finished.Add(i);

        return finished;
    }

    scr_Mission GetFirstOkToSwap(List<scr_Mission> toSwap)
    {
        for(int i = 0; i < toSwap.Count; i++)
        {
            if(toSwap[i] != null && !toSwap[i].selected)
                return toSwap[i];
        }

        return null;
    }

    /// <summary>
    /// The target rank must be at or below the difficulty's maximum. With the defaults, 11 passes
    /// and 12 fails on normal.
    /// </summary>
    bool RankIsBelowMax(int rank, bool isHard)
    {
        if(isHard)
            return rank <= missionSwapData.maxRankHard;
        else
            return rank <= missionSwapData.maxRankNormal;
    }

    /// <summary>
    /// The mission's period must be greater than the current level index. It also needs no
    /// "NoReroll" tag, must not be selected, must match difficulty, and must match the current
    /// character exactly; a mission for all characters is not treated as a match here.
    /// </summary>
    bool MissionIsValid(scr_Mission mission)
    {
        bool isHard = scr_GameManager.Instance.currentDifficulty == Difficulty.HardcoreMode;
        return mission.specificPeriod > scr_GameManager.levelIndex 
                && !mission.missionTags.Contains("NoReroll") 
                && !mission.selected
                && isHard == mission.IsHard()
                && mission.GetCharacter() == scr_GOList.Instance.currentCharacter;
    }
    bool RankIsValid(int missionRank, int targetRank, bool isHard)
    {
        if(isHard)
        {
            // At the hard maximum, one rank above the target is accepted too. With maxRankHard 3,
            // ranks 3 and 4 both qualify.
            if(targetRank == missionSwapData.maxRankHard)
                return missionRank == targetRank || missionRank == targetRank+1;
            else
                return missionRank == targetRank;
        }
        else
            return missionRank == targetRank;
    }

    /// <summary>
    /// True as soon as any of the mission's tags is in invalidTags, or is carried by any non-null
    /// mission in the list.
    /// </summary>
    bool HasInvalidTag(scr_Mission mission, List<scr_Mission> list)
    {
        for(int i = 0; i < mission.missionTags.Count; i++)
        {
            if(missionSwapData.invalidTags.Contains(mission.missionTags[i]))
                return true;

            for(int j = 0; j < list.Count; j++)
            {
                if(list[j] == null)
                    continue;

                if(list[j].missionTags.Contains(mission.missionTags[i]))
                {
                    return true;
                }
            }
        }
        return false; 
    }

    /// <summary>
    /// Ends the wait in Swap_HideMissions. It is ignored when no swap routine is running.
    /// </summary>
    public void FinishTweenFlip()
    {
        if(_SwapRoutine == null)
            return;
        _WaitingForTweens = false;
    }


    /// <summary>
    /// Weights favor missions with fewer successes and fewer selections. Take A (2 successes, 5
    /// selections) and B (0, 1): the maxima are 2 and 5, so A gets 1*1 = 1 ticket and B gets 3*5 =
    /// 15. Non-negative counts give every mission at least 1 ticket. An empty list gives an empty
    /// array.
    /// </summary>
    int[] CreateTickets(List<scr_Mission> possibilities)
    {
        int maxCompleted = 0;
        int maxPlayed = 0;

        for(int i = 0; i < possibilities.Count; i++)
        {
            if(possibilities[i].numberOfSuccess > maxCompleted)
                maxCompleted = possibilities[i].numberOfSuccess;
            if(possibilities[i].numberOfSelected > maxPlayed)
                maxPlayed = possibilities[i].numberOfSelected;
        }

        int[] tickets = new int[possibilities.Count];
        for(int i = 0; i < possibilities.Count; i++)
            tickets[i] = (maxCompleted + 1 - possibilities[i].numberOfSuccess) * (maxPlayed + 1 -possibilities[i].numberOfSelected);

        return tickets;
    }


    /// <summary>
    /// Destroys the panel object and removes it from the list, so callers walk the list from the
    /// end.
    /// </summary>
    void DesactivePanel(int panelIndex)
    {
        missionPanels[panelIndex].gameObject.SetActive(false);
        Destroy(missionPanels[panelIndex].gameObject);
        missionPanels.RemoveAt(panelIndex);
    }

    /// <summary>
    /// Walks from the end so removals do not skip a panel.
    /// </summary>
    void CloseUnusedPanels()
    {
        for(int i = missionPanels.Count - 1; i >=0; i--)
        {
            if(missionPanels[i].mission == null)
            {
                DesactivePanel(i);
            }
        }
    }

    void RepositionPanels()
    {
        StartCoroutine(RepositionPanelsRoutine());
    }

    /// <summary>
    /// Waits one frame so panels destroyed this frame are gone before the grid lays out its
    /// children.
    /// </summary>
    IEnumerator RepositionPanelsRoutine()
    {
        yield return null;
        panelsTable.enabled = true;
        panelsTable.Reposition();
        panelsTable.repositionNow = true;
    }

    public void SetNextUnlockText()
    {
        if(debug)
            Debug.Log("SetNextUnlockText");
        // Rebuilt on every call. With no next reward, name, description and title stay empty, but
        // the mission condition below is still filled in.
        missionDots.nextUnlockData = new scr_LevelBar.RewardData();
        
        scr_Unlock nextReward = scr_Player.Instance.GetNextReward();
        
        if(nextReward == null)
        {
            missionDots.nextUnlockData.rewardName = string.Empty;
            missionDots.nextUnlockData.rewardDescription = string.Empty;
            missionDots.nextUnlockData.rewardTitle = string.Empty;
        }
        else
        {
            // Chooses the text by reward type name. "ColorSwap" and any unknown type use the
            // colors text.
            switch(nextReward.TypeName)
            {
                case "PermanentToken":
                    int permBuffDone = scr_Player.Instance.GetNextPermBuffIndex(scr_GOList.Instance.currentCharacter);
                    SetPermBuffReward(permBuffDone);
                    break;
                
                case "Character":
                    SetCharacterReward();
                    break;
                        
                case "Attack":
                case "Mobility":
                case "Passive":
                    SetSkillReward(nextReward);
                    break;
                    
                case "ColorSwap":
                default:
                    SetColorsReward();
                    break;
            }
        }

        int missionCountToReach = scr_Player.Instance.GetMissionCountToReach(scr_GOList.Instance.currentCharacter, scr_Player.Instance.GetRealLevel());
        // A count of 1 uses the singular key and a higher count the plural one, each formatted
        // with the count. A count of 0 or less clears the text.
        missionDots.nextUnlockData.rewardCondition = missionCountToReach > 0 ? string.Format(Localization.Get(missionCountToReach > 1 ? "CharSelectionRewardConditionPlural" : "CharSelectionRewardConditionSingular"), missionCountToReach) : string.Empty;

        // Only condition, name and description reach labels. The title is stored in nextUnlockData
        // only.
        missionDots.missionsForNextLabel.text = missionDots.nextUnlockData.rewardCondition;
        missionDots.unlockNameLabel.text = missionDots.nextUnlockData.rewardName;
        missionDots.unlockDescriptionLabel.text = missionDots.nextUnlockData.rewardDescription;
    }
    
    void SetPermBuffReward(int permBuffDone)
    {
        // Indexes the current character's buff list with the player's next perm-buff index.
        scr_PermanentBuff permbuff = scr_PermanentBuffManager.Instance.BuffsForChar(scr_GOList.Instance.currentCharacter)[permBuffDone];

        switch(permbuff.type)
        {
            case PermanentBuffType.AttackDamage:
                missionDots.nextUnlockData.rewardName = Localization.Get("PermanentBuff_DamageIncrease_Name");
                missionDots.nextUnlockData.rewardDescription = Localization.Get("PermanentBuff_" + scr_GOList.Instance.currentCharacter + "_DamageIncrease_Definition");
                break;
            case PermanentBuffType.Health:
                missionDots.nextUnlockData.rewardName = Localization.Get("PermanentBuff_HealthIncrease_Name");
                missionDots.nextUnlockData.rewardDescription = Localization.Get("PermanentBuff_" + scr_GOList.Instance.currentCharacter + "_HealthIncrease_Definition");
                break;
            case PermanentBuffType.Unlock:
                // A relic unlock shows its raw SelectedValue with literal English text. Other
                // unlocks look up the power by that value and build localization keys from it.
                if(permbuff.toUnlock is scr_UnlockRelic)
                {
                    missionDots.nextUnlockData.rewardName = permbuff.toUnlock.SelectedValue;
                    missionDots.nextUnlockData.rewardDescription = "You start with the relic : " + permbuff.toUnlock.SelectedValue;
                }
                else
                {
                    scr_Power power = scr_PowerInfoManager.instance.FindPowerByName(permbuff.toUnlock.SelectedValue);
                    missionDots.nextUnlockData.rewardName = Localization.Get(power.GetLocalizedNameKey(scr_GOList.Instance.currentCharacter));
                    missionDots.nextUnlockData.rewardDescription = Localization.Get("PermanentBuff_" + scr_GOList.Instance.currentCharacter + "_Skill" + permbuff.toUnlock.SelectedValue + "_Definition");
                }
                break;
            case PermanentBuffType.SpecialPower:
                missionDots.nextUnlockData.rewardName = Localization.Get("PermanentBuff_" + permbuff.specialPower + "_Name");
                missionDots.nextUnlockData.rewardDescription = Localization.Get("PermanentBuff_" + scr_GOList.Instance.currentCharacter + "_" + permbuff.specialPower + "_Definition");
                break;
            case PermanentBuffType.Power:
                missionDots.nextUnlockData.rewardName = Localization.Get("PermanentBuff_PowerIncrease_Name");
                missionDots.nextUnlockData.rewardDescription = Localization.Get("PermanentBuff_" + scr_GOList.Instance.currentCharacter + "_PowerIncrease_Definition");
                break;
            // Unhandled buff types show "404" as both name and description.
            default:
                missionDots.nextUnlockData.rewardName = "404";
                missionDots.nextUnlockData.rewardDescription = "404";
                break;
        }

        missionDots.nextUnlockData.rewardTitle = Localization.Get("ResultScreen_UnlockTitlePermBuff");
    }
    
    void SetCharacterReward()
    {
        missionDots.nextUnlockData.rewardName = Localization.Get("CharSelectionUnlock_" + scr_GOList.Instance.currentCharacter + "_Character");
        missionDots.nextUnlockData.rewardDescription = Localization.Get("CharSelectionUnlock_CharacterDescription");
        missionDots.nextUnlockData.rewardTitle = Localization.Get("ResultScreen_UnlockTitleCharacter");
    }
    
    void SetSkillReward(scr_Unlock unlock)
    {
        scr_Power power = scr_PowerInfoManager.instance.FindPowerByName(unlock.SelectedValue);
        missionDots.nextUnlockData.rewardTitle = Localization.Get("ResultScreen_UnlockTitleSkill");
        missionDots.nextUnlockData.rewardName = Localization.Get(power.GetLocalizedNameKey(scr_GOList.Instance.currentCharacter));
        missionDots.nextUnlockData.rewardDescription = Localization.Get("CharSelectionUnlock_SkillDescription");
    }
    
    void SetColorsReward()
    {
        missionDots.nextUnlockData.rewardTitle = Localization.Get("ResultScreen_UnlockTitleGeneric");
        missionDots.nextUnlockData.rewardName = Localization.Get("CharSelectionUnlock_Colors");
        missionDots.nextUnlockData.rewardDescription = string.Format(Localization.Get("CharSelectionUnlock_ColorsDescription"), scr_GOList.Instance.currentCharacter);
    }

    /// <summary>
    /// Raises both counters and switches the next swap to the long delay. A count above
    /// _SlotsFilled is only logged.
    /// </summary>
    public void CompleteMission()
    {
        _CompletedMissions ++;
        _TotalCompletedMissions ++;
        if(_CompletedMissions > _SlotsFilled)
            Debug.Log("Completed more missions than it should??");

        SetSwapDelayToLong();
        ResetTableContentState();
    }

    /// <summary>
    /// A panel is queued unless it is the event currently playing or is already queued. In either
    /// of those cases, its event count is updated directly instead.
    /// </summary>
    public void AddEventToQueue(scr_Panel_Mission panel)
    {
        if(_CurrentMissionEvent != panel || !_CurrentMissionEvent.isPlaying)
        {
            if(!_MissionsEventsQueue.Contains(panel))
            {
                _MissionsEventsQueue.Enqueue(panel);
                return;
            }
        }

        panel.ForceEventCountUpdate();
    }

    /// <summary>
    /// Set by LoadStateStep1. While it is true, NeedSwap always returns false.
    /// </summary>
    public bool FirstLobbyWithSaveStateLoaded{get;set;}
    /// <summary>
    /// Must run after _Missions is assigned and before Start picks missions. It sets the saved seed
    /// and the two mission IDs, and copies each mission's usedLastTime flag from the save.
    /// </summary>
    public void LoadStateStep1(scr_SaveState load)
    {
        FirstLobbyWithSaveStateLoaded = true;

        _deterministRandomSeedForSwap = load.missionSwapRandomSeed;

        _savedMission1 = load.mission1State.missionID;
        _savedMission2 = load.mission2State.missionID;

        if(load.missionUsedLastTime != null)
        {
            for(int i = 0; i < _Missions.Count; i++)
            {
                bool usedLastTime = false;
                // A mission missing from the saved dictionary gets false.
                load.missionUsedLastTime.TryGetValue(_Missions[i].uniqueID, out usedLastTime);
                _Missions[i].usedLastTime = usedLastTime;
            }
        }
    }

    /// <summary>
    /// Restores progress into whatever missions panels 0 and 1 hold, matching them by index to
    /// mission1State and mission2State. Completed ones count toward _CompletedMissions.
    /// </summary>
    public void LoadStateStep2(scr_SaveState load)
    {
        if(missionPanels.Count >= 1 && missionPanels[0] != null && missionPanels[0].mission != null)
        {
            missionPanels[0].mission.progress = load.mission1State.progress;
            missionPanels[0].mission.completed = load.mission1State.completed;
            missionPanels[0].mission.failed = load.mission1State.failed;

            missionPanels[0].mission.numberOfSelected = load.mission1State.numberOfSelected;
            missionPanels[0].mission.numberOfSuccess = load.mission1State.numberOfSuccess;

            missionPanels[0].mission.CheckFailure(true);

            if(missionPanels[0].mission.completed)
                _CompletedMissions++;
        }

        if(missionPanels.Count >= 2 && missionPanels[1] != null  && missionPanels[1].mission != null)
        {
            missionPanels[1].mission.progress = load.mission2State.progress;
            missionPanels[1].mission.completed = load.mission2State.completed;
            missionPanels[1].mission.failed = load.mission2State.failed;

            missionPanels[1].mission.numberOfSelected = load.mission2State.numberOfSelected;
            missionPanels[1].mission.numberOfSuccess = load.mission2State.numberOfSuccess;

            missionPanels[1].mission.CheckFailure(true);

            if(missionPanels[1].mission.completed)
                _CompletedMissions++;
        }

        // A swap starts here only for a lobby save with a finished mission. The player state is
        // loaded afterwards either way.
        if(LoadStateNeedSwap(load.inLobby))
        {
            MissionSwaps();
        }

        scr_Player.Instance.LoadState(load);
    }

    /// <summary>
    /// Does nothing unless a save state is being loaded. Steps other than 1 and 2 are ignored.
    /// </summary>
    void TryLoadState(int step)
    {
        if(scr_SaveManager.instance.saveStateLoading)
        {
            if(step == 1)
                LoadStateStep1(scr_SaveManager.instance.saveStateLoading);
            if(step == 2)
                LoadStateStep2(scr_SaveManager.instance.saveStateLoading);
        }
    }

    /// <summary>
    /// Writes a missionID of 0 for an empty slot, and Start treats a saved ID of 0 as no mission.
    /// Panel order decides which mission becomes mission1State.
    /// </summary>
    public void SaveState(scr_SaveState saveState)
    {
        scr_SaveState.SavedMissionState newMission = new scr_SaveState.SavedMissionState();

        // Might need to save more if missionsystems gets more complicated
        if(missionPanels.Count >= 1 && missionPanels[0] != null && missionPanels[0].mission != null)
        {
            scr_Mission mission1 = missionPanels[0].mission;
            newMission.missionID = mission1.uniqueID;
            newMission.progress = mission1.progress;
            newMission.completed = mission1.completed;
            newMission.failed = mission1.failed;

            newMission.numberOfSelected = mission1.numberOfSelected;
            newMission.numberOfSuccess = mission1.numberOfSuccess;
        }
        else
        {
            // No Mission In Panel, we should invalidate it
            newMission.missionID = 0;
        }
        saveState.mission1State = newMission;

        newMission = new scr_SaveState.SavedMissionState();

        if(missionPanels.Count >= 2 && missionPanels[1] != null && missionPanels[1].mission != null)
        {
            scr_Mission mission2 = missionPanels[1].mission;
            newMission.missionID = mission2.uniqueID;
            newMission.progress = mission2.progress;
            newMission.completed = mission2.completed;
            newMission.failed = mission2.failed;

            newMission.numberOfSelected = mission2.numberOfSelected;
            newMission.numberOfSuccess = mission2.numberOfSuccess;
        }
        else
        {
            // No Mission In Panel, we should invalidate it
            newMission.missionID = 0;
        }
        
        saveState.mission2State = newMission;
        
        saveState.missionUsedLastTime = new Dictionary<int, bool>();
        for(int j = 0; j < _Missions.Count; j++)
        {
            // Dictionary.Add throws if two missions share a uniqueID.
            saveState.missionUsedLastTime.Add(_Missions[j].uniqueID, _Missions[j].usedLastTime);
        }

        // Stores the seed from Maximize or from the last load, so a reload repeats the same swap
        // picks.
        saveState.missionSwapRandomSeed = _deterministRandomSeedForSwap;
    }


    /// <summary>
    /// All keys work only in cheat mode. Tab forces completion, the arrow keys replay visuals, J
    /// and K cycle missions at level index 0 only, 9 turns on debug logging, and 7 logs each panel
    /// mission.
    /// </summary>
    void ProcessCheat()
    {
        if(scr_DevManager.Instance.cheatMode)
        {
            if(Input.GetKeyDown(KeyCode.Tab))
            {
                missionPanels.ForEach(p => 
                {
                    p.mission.DebugForceCompletion();
                });
            }

            if(Input.GetKeyDown(KeyCode.LeftArrow))
            {
                
                missionPanels.ForEach(p => 
                {
                    p.PlayComplete();
                });
            }
            if(Input.GetKeyDown(KeyCode.UpArrow))
            {
                missionPanels.ForEach(p => 
                {
                    p.InitializeVisual(p.mission);
                });
            }
            if(Input.GetKeyDown(KeyCode.RightArrow))
            {                
                missionPanels.ForEach(p => 
                {
                    p.PlayFail();
                });
            }
            if(Input.GetKeyDown(KeyCode.DownArrow))
            {                
                missionPanels.ForEach(p => 
                {
                    p.ResetAllVisual();
                });
            }
            
            // _AlreadyCycled is reset per key press and shared by all panels in that press, so the
            // second wrap-around stops cycling.
            if(Input.GetKeyDown(KeyCode.J) && scr_GameManager.levelIndex == 0)
            {
                _AlreadyCycled = false;

                missionPanels.ForEach(mission => 
                {
                    CheatCycleMission(mission, false);
                });
            }
            if(Input.GetKeyDown(KeyCode.K) && scr_GameManager.levelIndex == 0)
            {
                _AlreadyCycled = false;
                missionPanels.ForEach(mission => 
                {
                    CheatCycleMission(mission, true);
                });
            }

            if(Input.GetKeyDown(KeyCode.Alpha9))
                debug = true;

            if(Input.GetKeyDown(KeyCode.Alpha7))
            {
                foreach(scr_Panel_Mission mission in missionPanels)
                {
                    Debug.Log(mission.mission.selected);
                    Debug.Log(mission.mission.GetLevel());
                }
            }
        }
    }
    /// <summary>
    /// Shows the mission whose uniqueID equals _MissionCheatID, then advances the counter. When no
    /// mission has that ID, it retries recursively.
    /// </summary>
    void CheatCycleMission(scr_Panel_Mission panel, bool respectConstraint)
    {
        scr_Mission selectedMission = scr_StatsManager.Instance.missions.Find(m => m.uniqueID == _MissionCheatID);
        _MissionCheatID ++;
        
        if(selectedMission == null)
        {
            // Find Higher
            int highest = 0;
            scr_StatsManager.Instance.missions.ForEach(m => 
            {
                if(m.uniqueID > highest)
                    highest = m.uniqueID;
            });

            // Passing the highest ID wraps back to 0. A second wrap in the same press logs an
            // error and gives up, which ends the recursion.
            if(_MissionCheatID > highest)
            {
                _MissionCheatID = 0;

                if(!_AlreadyCycled)
                {
                    _AlreadyCycled = true;
                    Debug.Log("--Cycled through all mission--");
                }
                else
                {
                    Debug.LogError("Cycled through all mission TWICE");
                    return;
                }
            }

            CheatCycleMission(panel, respectConstraint);
        }
        else
        {
            // With constraints, missions for another character or the other difficulty are skipped
            // by retrying with the next ID.
            if(respectConstraint)
            {
                if(scr_GOList.Instance.currentCharacter != selectedMission.GetCharacter()
                    || (scr_GameManager.Instance.difficulty == Difficulty.HardcoreMode) != selectedMission.IsHard())
                {
                    CheatCycleMission(panel, true);
                    return;
                }
            }
            
            panel.InitializeVisual(selectedMission);

            // The label shows rank, level ("General" for level 0), the ID just used, the
            // character, and "(Hard)" when it applies. Without constraints, only the ID and
            // character are appended to the existing text.
            if(respectConstraint)
            {
                int level = selectedMission.GetLevel();
                string str;
                str = "Rank " + selectedMission.rank + " - ";
                str += level == 0 ? "General" : "Level " + level;
                string name = str;
                str = name + " - ID " + (_MissionCheatID - 1) + " - " + selectedMission.GetCharacter();
                if(selectedMission.IsHard())
                    str += " (Hard)";
                panel.levelLabel.text = str;
            }
            else
            {
                panel.levelLabel.text += " (ID"+ (_MissionCheatID - 1) + "-" + selectedMission.character+")";
            }
        }
    }
}
