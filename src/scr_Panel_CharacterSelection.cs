/*
 * Drives the character selection screen: it picks a character, shows one of four tabs for it,
 * flags new Story and Skins content with icons, lets the Select button toggle between normal and
 * hard, and launches a run. OnEnable restores the last difficulty, and Start restores the last
 * character unless StartWith set one first; Init then calls SetCharacter, which refreshes unlock
 * state, the difficulty buttons and the current tab. Character and tab changes go through
 * SetCharacter and SetTab, and both rely on UpdateTabState to swap the real tab for the locked
 * placeholder when the character or its skins are locked. Most input handlers call the panel
 * manager's LockButtons first and return when it is false, and _Tweening blocks start and back
 * until StopTween clears it a frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LoF;

using Rewired;

using UnityEngine;

/// <summary>
/// Script manipulating The CharacterSelection panel (in scene).
/// </summary>
public class scr_Panel_CharacterSelection : MonoBehaviour
{
    /// <summary>
    /// Tab shown when Start runs; Init replaces it with the Character tab when the character has a
    /// pending FirstUnlock flag.
    /// </summary>
    public CharacterSelectionTab defaultTab = CharacterSelectionTab.Upgrades;

    /// <summary>
    /// 0=>Upgrades, 1=>Character, 2=>Skins, 3=>Story.
    /// </summary>
    [Tooltip("0=Upgrades|1=Character|2=Skins|3=Story")]
    public scr_CharacterSelection_Tab[] tabs = null;

    /// <summary>
    /// Placeholder that UpdateTabState shows instead of the current tabs entry when CanShowTab
    /// returns false.
    /// </summary>
    public scr_CharacterSelection_Locked lockedTab = null;

    /// <summary>
    /// 0=>Upgrades, 1=>Character, 2=>Skins 3=>Story.
    /// </summary>
    [Tooltip("0=Upgrades|1=Character|2=Skins|3=Story")]
    public UIButton[] tabButtons = null;

    public DiffSection diffSection;

    public NewIconSection newIconSection;

    /// <summary>
    /// Panel containing navigational shortcuts.
    /// </summary>
    public GameObject playSection = null;

    /// <summary>
    /// Benchmark GO for normal mode.
    /// </summary>
    public GameObject playSectionKeyboardDummy = null;

    /// <summary>
    /// Benchmark GO for controller mode.
    /// </summary>
    public GameObject playSectionControllerDummy = null;

    /// <summary>
    /// Panel slide tween: played forward on entry from the title and in reverse by BackButton; when
    /// it is not set, BackButton deletes the panel at once.
    /// </summary>
    public TweenPosition entrySlide = null;

    /// <summary>
    /// Last seen input mode; Update compares it with scr_UserInput so CheckForPlaySection runs only
    /// when the mode flips.
    /// </summary>
    public bool usingController = false;

    /// <summary>
    /// Refreshed by SetCharacter and UpdateTabState; it picks which difficulty section is shown and
    /// feeds CanShowTab.
    /// </summary>
    public bool currCharUnlocked = false;

    /// <summary>
    /// Its int value indexes the per-character fate lists and is what StartButtonCo saves as
    /// LastCharacterPlayed.
    /// </summary>
    public LoF.CharacterEnum currCharSelected;

    /// <summary>
    /// Force an update of the CharacterSelection screen, used to see newly unlocked item through the dev sheet.
    /// </summary>
    public bool debugUpdateChar = false;

    /// <summary>
    /// Character selection panel tabs.
    /// </summary>
    public enum CharacterSelectionTab
    {
        Upgrades = 0,
        Character = 1,
        Skins = 2,
        Story = 3,

        /// <summary>
        /// Marks the end of the real tabs rather than a tab: NextTab and PreviousTab wrap around
        /// it.
        /// </summary>
        None = 4
    }

    // The character selection tab the player is currently on.
    private CharacterSelectionTab _CurrTab;

    //if the skin tab is unlocked for the current character
    private bool _SkinUnlocked;

    /// <summary>
    /// Set by StartWith; Start then plays the entry slide and keeps the passed character instead of
    /// loading the saved one.
    /// </summary>
    private bool _FromTitle = false;

    //true while the panel is tweening; start and back buttons are ignored meanwhile
    private bool _Tweening = true;

    /// <summary>
    /// Card panel fetched or created in Start; it can already be in the scene when coming back to
    /// this screen.
    /// </summary>
    private UIPanel _3DCards;

    private scr_Panel_3DCards_CharacterSelection _CardsScript;

    /// <summary>
    /// Toggled from outside through LockDifficultySwap and UnlockDifficultySwap; while true the
    /// Select button is ignored.
    /// </summary>
    private bool _difficultySwapLocked = false;

    /// <summary>
    /// Set by BackButton so StopTween deletes this panel once the reverse slide ends.
    /// </summary>
    private bool _Quitting = false;


    /// <summary>
    /// Runs before Start, so the saved difficulty is applied to whatever currCharSelected holds at
    /// that moment; 1 is passed as the fallback when nothing was saved.
    /// </summary>
    private void OnEnable()
    {
        scr_GameManager.Instance.SetStateCharacterSelection();

        //Unlock the default character
        if (scr_GameManager.Instance.buildType != buildTypeEnum.Demo)
        {
            scr_GameManager.Instance.UnlockCharacter(CharacterEnum.Aeon, true);
        }

        SetSelectedDifficulty(scr_SaveManager.instance.GetInt("LastDifficultyPlayed", 1, false));

        CheckForPlaySection();

        LoF_AudioManager.Instance.Play_Music(LoF_AudioManager.Instance.musics.splashMusic);
    }

    /// <summary>
    /// Only takes effect if called before Start runs, since Start otherwise replaces
    /// currCharSelected with the saved LastCharacterPlayed.
    /// </summary>
    public void StartWith(CharacterEnum character)
    {
        _FromTitle = true;
        currCharSelected = character;
    }

    private void Start ()
    {
        CheckNewFate();
        CheckNewSkin();

        // Ensures the shared background panel exists, then turns its sigil off for this screen.
        scr_PanelManager.Instance.GetOrAddPanel("Background");
        scr_PanelManager.Instance.GetOrAddPanel("Background").GetComponent<scr_Panel_Background>().SetSigil(false);

        //check if 3DCards is already on scene (going back after log)
        _3DCards = scr_PanelManager.Instance.GetOrAddPanel("3DCards_CharacterSelection");
        // _CardsScript stays null if no card panel is returned, and each later use of it checks
        // for null.
        if (_3DCards != null)
        {
            _CardsScript = _3DCards.GetComponentInChildren<scr_Panel_3DCards_CharacterSelection>();
        }

        if (_FromTitle)
        {
            // Play, reset, play restarts the tween from its first frame; _Tweening stays true on
            // this path until StopTween is called.
            if (entrySlide)
            {
                entrySlide.PlayForward();
                entrySlide.ResetToBeginning();
                entrySlide.PlayForward();
            }
        }
        else
        {
            // With no entry slide there is nothing to wait for, so start and back are enabled at
            // once and the cards skip their intro.
            _Tweening = false;

            // 0 is passed as the fallback when no character was saved.
            currCharSelected = (CharacterEnum)scr_SaveManager.instance.GetInt("LastCharacterPlayed", 0, false);

            if (_CardsScript != null)
            {
                _CardsScript.SetSkipIntro();
                _CardsScript.SwitchSelectedCharacter(currCharSelected);
            }
        }

        _CurrTab = defaultTab;

        Init();
    }

    private void Update()
    {
        if (debugUpdateChar)
        {
            Init();
            debugUpdateChar = false;
        }

        // Reacts only when the input mode changes, so the play section is moved once per switch
        // rather than every frame.
        if (scr_UserInput.Instance.usingController && !usingController)
        {
            usingController = true;
            CheckForPlaySection();
        }
        else if (!scr_UserInput.Instance.usingController && usingController)
        {
            usingController = false;
            CheckForPlaySection();
        }

        if (usingController)
        {
            // Tab bumpers are read from Rewired player 0 and only in controller mode.
            Player tempPlayer = ReInput.players.GetPlayer(0);

            if (tempPlayer.GetButtonDown("TabRight"))
            {
                NextTab();
            }
            if (tempPlayer.GetButtonDown("TabLeft"))
            {
                PreviousTab();
            }
        }

        // Polled in every input mode, not only with a controller.
        ManageDifficultySelection();

        // Cheat keys: U unlocks every character and hard difficulty then rebuilds the panel; the
        // arrows and 7/8 cycle or pick avatar materials.
        if (scr_DevManager.Instance.cheatMode)
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                scr_GameManager.Instance.UnlockCharacter(CharacterEnum.All, true);
                scr_GameManager.Instance.UnlockDifficulty(2, LoF.CharacterEnum.All);
                Init();
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                scr_GOList.Instance.avatarScripts[currCharSelected].GetPreviousMaterial();
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                scr_GOList.Instance.avatarScripts[currCharSelected].GetNextMaterial();
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                scr_GOList.Instance.avatarScripts[currCharSelected].GetSpecificMaterial(7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                scr_GOList.Instance.avatarScripts[currCharSelected].GetSpecificMaterial(8);
            }
        }
    }

    /// <summary>
    /// Called from Start, when debugUpdateChar is set, and after the unlock cheat. A pending
    /// FirstUnlock flag is cleared here so it forces the Character tab only once.
    /// </summary>
    private void Init()
    {
        //--- if the character has been recently unlocked, show the Character tab
        if(scr_SaveManager.instance.GetBool(currCharSelected + "FirstUnlock", false, false))
        {
            scr_SaveManager.instance.SetBool(currCharSelected + "FirstUnlock", false, false);
            _CurrTab = CharacterSelectionTab.Character;
        }

        SetCharacter(currCharSelected);
    }

    private void SwitchColor(int colorIndex)
    {
        scr_GOList.Instance.avatarScripts[currCharSelected].GetSpecificMaterial(colorIndex);
    }

    private void SetAllFatesUnlockOff()
    {
        //check for each fate if first unlock
        List<FateData> allFates = FateManager.Instance.GetAllFates()[(int)currCharSelected];
        string tag = string.Empty;

        foreach (FateData fate in allFates)
        {
            tag = currCharSelected + fate.uniqueName + "FirstUnlock";
            if (scr_SaveManager.instance.GetBool(tag, true, false))
            {
                scr_SaveManager.instance.SetBool(tag, false, false);
            }
        }
    }

    private void InitDifficulty()
    {
        // Only one of the unlocked and locked difficulty sections is shown, chosen by
        // currCharUnlocked.
        diffSection.diffUnlockedSection.SetActive(currCharUnlocked);
        diffSection.diffLockedSection.SetActive(!currCharUnlocked);

        //--- normal button
        for (int i = 0; i < diffSection.normalButton.levelProgressionStars.Count; ++i)
        {
            // Star i reads stat LevelComplete_(i+1), so the first star reflects level 1; any value
            // above zero fills it.
            bool complete = scr_StatsManager.Instance.GetStat("LevelComplete_" + (i + 1), achievementPeriod.Global, currCharSelected) > 0;
            diffSection.normalButton.levelProgressionStars[i].spriteName = complete ? diffSection.starFullName : diffSection.starEmptyName;
        }

        //--- hard button
        bool hardUnlocked = (scr_GameManager.Instance.IsHardUnlocked(currCharSelected) || scr_GameManager.Instance.cheatHardUnlockedForAll);
        diffSection.hardButton.unlockWithSection.SetActive(!hardUnlocked);
        diffSection.hardButton.progressionSection.SetActive(hardUnlocked);
        diffSection.hardButton.icon.SetActive(hardUnlocked);
        diffSection.hardButton.difficultyButton.isEnabled = hardUnlocked;

        if (hardUnlocked)
        {
            // Showing the unlocked hard button clears this character's HardFirstUnlock flag.
            scr_SaveManager.instance.SetBool(currCharSelected + "HardFirstUnlock", false, false);
            for (int i = 0; i < diffSection.hardButton.levelProgressionStars.Count; ++i)
            {
                bool complete = scr_StatsManager.Instance.GetStat("LevelCompleteInHardMode_" + (i + 1), achievementPeriod.Global, currCharSelected) > 0;
                diffSection.hardButton.levelProgressionStars[i].spriteName = complete ? diffSection.starFullName : diffSection.starEmptyName;
            }
        }
        else
        {
            // Example: goalToUnlockHard 5 with 3 missions counted gives 2, which picks the plural
            // text; exactly 1 picks the singular key.
            int missionsLeftBeforeHard = scr_GOList.Instance.avatarScripts[currCharSelected].goalToUnlockHard - scr_Player.Instance.GetMissionsCount(currCharSelected, false);
            // Russian uses one key per character index, so only the count is formatted in; other
            // languages format the count and the localized character name into a shared string.
            if (Localization.language == "Russian")
            {
                string key = Localization.Get(missionsLeftBeforeHard == 1 ? "UnlockByCompletingSingular_0" + (int)currCharSelected : "UnlockByCompleting_0" + (int)currCharSelected);

                diffSection.hardButton.unlockToolTipZone.toolTip_LocKey = string.Format(key, missionsLeftBeforeHard);
            }
            else
            {
                string unlockByCompletingString = Localization.Get(missionsLeftBeforeHard == 1 ? "UnlockByCompletingSingular" : "UnlockByCompleting");
                string characterName = Localization.Get("Character_" + (int)currCharSelected);

                diffSection.hardButton.unlockToolTipZone.toolTip_LocKey = string.Format(unlockByCompletingString, missionsLeftBeforeHard, characterName);
            }
        }
    }

    /// <summary>
    /// Will set the current tab to the selected one.
    /// </summary>
    private void SetTab(CharacterSelectionTab targetTabIndex)
    {
        // Direction comes from enum order: Character (1) to Story (3) gives goingToRight true,
        // while wrapping from Story to Upgrades (0) gives false. Cards swipe out only when leaving
        // Upgrades and in only when arriving there.
        int j = (int)_CurrTab;
        bool goingToRight = j < (int)targetTabIndex;

        if ((int)_CurrTab == 0)
        {
            Animate3DCards(true, goingToRight);
        }

        // The old tab is deselected and its button re-enabled before _CurrTab changes, because
        // UpdateTabState and the indices below use the new value.
        tabs[j].Deselect(goingToRight);
        tabButtons[j].isEnabled = true;

        _CurrTab = targetTabIndex;
        j = (int)_CurrTab;

        // UpdateTabState may show lockedTab instead, yet SwitchToThis and the button disabling
        // below still run on the real tab.
        UpdateTabState(goingToRight);

        if ((int)targetTabIndex == 0)
        {
            Animate3DCards(false, goingToRight);
        }

        //--- second part of post-switching
        tabs[j].SwitchToThis(currCharSelected, goingToRight);
        // The active tab's button is disabled so it can't be pressed again; SetTab re-enables it
        // when leaving.
        tabButtons[j].isEnabled = false;

        CheckForPlaySection();

        //--- check if we're switching to Story or Skins tab so we can get rid of the notification icons
        if (_CurrTab == CharacterSelectionTab.Story)
        {
            newIconSection.tabStoryIcon.SetActive(false);
        }
        // The Skins icon is cleared and recorded as seen only when skins are unlocked, so visiting
        // a locked Skins tab leaves the notification pending.
        if (_CurrTab == CharacterSelectionTab.Skins && scr_Player.Instance.IsColorSwapUnlocked(currCharSelected))
        {
            newIconSection.tabSkinIcon.SetActive(false);
            string tabKey = "newSkinUnlockFor" + currCharSelected;
            scr_SaveManager.instance.SetBool(tabKey, true, false);
        }
    }

    private void CheckForPlaySection()
    {
        // In controller mode the play shortcuts are hidden on Story and Skins; in every mode the
        // section is moved onto the matching dummy's position.
        if(scr_UserInput.Instance.usingController && (_CurrTab == CharacterSelectionTab.Story || _CurrTab == CharacterSelectionTab.Skins))
        {
            playSection.SetActive(false);
        }
        else
        {
            playSection.SetActive(true);
        }

        //--- change position of the play button
        if (scr_UserInput.Instance.usingController)
        {
            playSection.transform.position = playSectionControllerDummy.transform.position;
        }
        else
        {
            playSection.transform.position = playSectionKeyboardDummy.transform.position;
        }
    }

    private void Animate3DCards(bool goingOut, bool isLeft)
    {
        // goingOut picks an exit or an entry swipe; isLeft receives SetTab's goingToRight, so
        // moving right swipes out left and swipes in from the right.
        if (_CardsScript == null)
        {
            return;
        }

        if (goingOut)
        {
            if (isLeft)
            {
                _CardsScript.SwipeLeft();
            }
            else
            {
                _CardsScript.SwipeRight();
            }
        }
        else
        {
            if (isLeft)
            {
                _CardsScript.SwipeFromRight();
            }
            else
            {
                _CardsScript.SwipeFromLeft();
            }
        }
    }

    private void SetCharacter(CharacterEnum charToSet)
    {
        // Order matters: InitializeUnlocked runs before IsCharacterUnlocked reads the state, and
        // currCharSelected is set before InitDifficulty and UpdateTabState read it.
        scr_GOList.Instance.SetAvatar(charToSet);

        //check if every potential character right is already unlocked and set it to true if so (can happen if loading an old save on a new version)
        scr_GameManager.Instance.InitializeUnlocked();

        currCharSelected = charToSet;
        currCharUnlocked = scr_GameManager.Instance.IsCharacterUnlocked(charToSet);  //currCharUnlocked is updated here
        InitDifficulty();

        //do like we're arriving at upgrade tab
        UpdateTabState(false);

        // The tab stays the same here, so only its content is told of the new character.
        tabButtons[(int)_CurrTab].isEnabled = false;
        tabs[(int)_CurrTab].SwitchCharacter(currCharSelected);
    }

    /// <summary>
    /// Refresh the tab setting. Check the character unlock state and the skin unlock
    /// state to know if the tab needs to be locked.
    /// </summary>
    /// <param name="fromLeft">From left.</param>
    private void UpdateTabState(bool fromLeft)
    {
        // Both unlock flags are re-read, so the result holds when SetTab calls this without
        // SetCharacter.
        currCharUnlocked = scr_GameManager.Instance.IsCharacterUnlocked(currCharSelected);
        _SkinUnlocked = scr_Player.Instance.IsColorSwapUnlocked(currCharSelected);

        // Shows the real tab when allowed, otherwise hides it and shows lockedTab; isSkinTab is
        // true only when the character is unlocked but its skins are not.
        if (CanShowTab(_CurrTab == CharacterSelectionTab.Skins))
        {
            tabs[(int)_CurrTab].gameObject.SetActive(true);
            tabs[(int)_CurrTab].focused = true;
            // lockedTab is deselected only when it was showing, as after moving off a locked tab.
            if(lockedTab.gameObject.activeInHierarchy)
            {
                lockedTab.Deselect(fromLeft);
            }
        }
        else
        {
            tabs[(int)_CurrTab].gameObject.SetActive(false);

            lockedTab.gameObject.SetActive(true);
            lockedTab.isSkinTab = _CurrTab == CharacterSelectionTab.Skins && currCharUnlocked;
            lockedTab.SwitchToThis(currCharSelected, fromLeft);
        }

        RefreshControllerSelection();
    }

    /// <summary>
    /// Check if the skin tab is required to be unlocked, and return the result.
    /// </summary>
    /// <param name="tabIsSkin">True if checked tab is Skin tab.</param>
    private bool CanShowTab(bool tabIsSkin)
    {
        // Example: an unlocked character with skins locked gives true for Upgrades and false for
        // Skins; a locked character gives false for every tab.
        return currCharUnlocked && (!tabIsSkin || (tabIsSkin && _SkinUnlocked));
    }

    /// <summary>
    /// Update the controller support.
    /// </summary>
    private void RefreshControllerSelection()
    {
        if (!scr_UserInput.Instance.usingController)
        {
            return;
        }
    }

    /// <summary>
    /// Check if there's a new fate to watch
    /// </summary>
    private void CheckNewFate()
    {
        // The Story icon is shown if any unlocked fate of the current character has no
        // newFateShown_ key set; it starts hidden, so an empty list leaves it off.
        List<FateData> fateList = FateManager.Instance.GetAllFates()[(int)currCharSelected];
        newIconSection.tabStoryIcon.SetActive(false);
        for (int i = 0; i < fateList.Count; i++)
        {
            string fateTabKey = "newFateShown_" + currCharSelected + "_" + fateList[i].uniqueName;

            if(FateManager.Instance.IsFateUnlocked(fateList[i]) && !scr_SaveManager.instance.GetBool(fateTabKey, false, false))
            {
                newIconSection.tabStoryIcon.SetActive(true);
            }
        }
    }

    private void CheckNewSkin()
    {
        // The newSkinUnlockFor key is set true by SetTab when Skins is opened with skins unlocked,
        // so the icon shows until that visit.
        newIconSection.tabSkinIcon.SetActive(false);
        if(scr_Player.Instance.IsColorSwapUnlocked(currCharSelected))
        {
            string tabKey = "newSkinUnlockFor" + currCharSelected;
            if (!scr_SaveManager.instance.GetBool(tabKey, false, false))
            {
                newIconSection.tabSkinIcon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Will set the character to the next character.
    /// </summary>
    public void NextCharacter()
    {
        if (!scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton);

        //get the next character
        int tempCharInt = (int)currCharSelected;

        // Past the last index wraps to 0: with 4 characters, index 3 becomes 0.
        tempCharInt++;

        if (tempCharInt >= scr_CharacterUtils.QtyCharacters())
        {
            tempCharInt = 0;
        }

        CharacterEnum tempChar = (CharacterEnum)tempCharInt;
        SetCharacter(tempChar);

        if (_CardsScript != null)
        {
            _CardsScript.SwitchSelectedCharacter(tempChar);            
        }

        // Clears the FirstUnlock flag so a later Init does not force the Character tab for a
        // character already browsed to.
        if(scr_SaveManager.instance.GetBool(currCharSelected + "FirstUnlock", false, false))
        {
            scr_SaveManager.instance.SetBool(currCharSelected + "FirstUnlock", false, false);
        }
    }

    /// <summary>
    /// Will set the character to the previous one.
    /// </summary>
    public void PreviousCharacter()
    {
        if (!scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton);

        //get the previous character
        int tempCharInt = (int)currCharSelected;

        tempCharInt--;

        // Below 0 wraps to the last index, QtyCharacters() - 1.
        if (tempCharInt < 0)
        {
            tempCharInt = scr_CharacterUtils.QtyCharacters() - 1;
        }

        CharacterEnum tempChar = (CharacterEnum)tempCharInt;
        SetCharacter(tempChar);

        if (_CardsScript != null)
        {
            _CardsScript.SwitchSelectedCharacter(tempChar);
        }

        if (scr_SaveManager.instance.GetBool(currCharSelected + "FirstUnlock", false, false))
        {
            scr_SaveManager.instance.SetBool(currCharSelected + "FirstUnlock", false, false);
        }
    }

    public void SwitchToUpgrades()
    {
        SwitchTo(CharacterSelectionTab.Upgrades);
    }

    public void SwitchToCharacter()
    {
        SwitchTo(CharacterSelectionTab.Character);
    }

    public void SwitchToSkins()
    {
        SwitchTo(CharacterSelectionTab.Skins);
    }

    public void SwitchToStory()
    {
        SwitchTo(CharacterSelectionTab.Story);
    }

    /// <summary>
    /// Shared by the four tab button handlers; the sound plays only after LockButtons succeeds.
    /// </summary>
    private void SwitchTo(CharacterSelectionTab tab)
    {
        if (!scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuTabSwitch);
        SetTab(tab);
    }

    /// <summary>
    /// Will set the current tab to the next one.
    /// </summary>
    public void NextTab()
    {
        if (!scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuTabSwitch);

        //get the next tab
        int tempTabInt = (int)_CurrTab;
        tempTabInt++;

        // Story (3) + 1 reaches None (4) and wraps to Upgrades (0).
        if (tempTabInt >= (int)CharacterSelectionTab.None)
        {
            tempTabInt = 0;
        }

        SetTab((CharacterSelectionTab)tempTabInt);
    }

    /// <summary>
    /// Will set the current tab to the previous one.
    /// </summary>
    public void PreviousTab()
    {
        if (!scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuTabSwitch);

        //get the previous tab
        int tempTabInt = (int)_CurrTab;
        tempTabInt--;

        if (tempTabInt < 0)
        {
            // Upgrades (0) - 1 wraps to Story, None - 1 = 3.
            tempTabInt = (int)CharacterSelectionTab.None - 1;
        }

        SetTab((CharacterSelectionTab)tempTabInt);
    }

    /// <summary>
    /// Set the current difficulty architecture.
    /// </summary>
    /// <param name="difficulty">Chosen difficulty.</param>
    private void SetSelectedDifficulty(int difficulty)
    {
        // Without a controller both highlights are hidden and the game difficulty is left as is;
        // with one, 2 selects hard and any other value selects normal for currCharSelected.
        if (!scr_UserInput.Instance.usingController)
        {
            diffSection.normalButton.HideSelection();
            diffSection.hardButton.HideSelection();
        }
        else
        {
            if (difficulty == 2)
            {
                diffSection.normalButton.SetSelected(false);
                diffSection.hardButton.SetSelected(true);
                scr_GameManager.Instance.ChangeDifficulty(2, currCharSelected);
            }
            else
            {
                diffSection.hardButton.SetSelected(false);
                diffSection.normalButton.SetSelected(true);
                scr_GameManager.Instance.ChangeDifficulty(1, currCharSelected);
            }
        }
    }

    /// <summary>
    /// Check if a controller player cycled between the two levels.
    /// </summary>
    private void ManageDifficultySelection()
    {
        if (_difficultySwapLocked)
        {
            return;
        }

        // Select toggles: hard selected goes to normal, anything else goes to hard.
        Player player = ReInput.players.GetPlayer(0);

        if (player.GetButtonDown("Select"))
        {
            if (diffSection.hardButton.GetSelected())
            {
                SetSelectedDifficulty(1);
            }
            else
            {
                SetSelectedDifficulty(2);
            }
        }
    }

    public void LockDifficultySwap()
    {
        _difficultySwapLocked = true;
    }

    public void UnlockDifficultySwap()
    {
        _difficultySwapLocked = false;
    }

    public void LockedButton()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton);
    }

    /// <summary>
    /// LockButtons is reached only once tweening has ended, because &amp;&amp; stops at the first
    /// false.
    /// </summary>
    public bool canStart()
    {
        //check both cases
        return !_Tweening && scr_PanelManager.Instance.LockButtons();
    }

    public void BypassStart()
    {
        // Skips the tweening and LockButtons checks and starts as if the normal button were
        // pressed, since StartButtonCo switches on the sender's name.
        StartCoroutine(StartButtonCo(diffSection.normalButton.gameObject));
    }

    /// <summary>
    /// Starts a new play through. Depends on the character and selected character
    /// level.
    /// </summary>
    public void StartButton(GameObject sender)
    {
        if (_Tweening || !scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        StartCoroutine(StartButtonCo(sender));
    }

    private IEnumerator StartButtonCo(GameObject sender)
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick);

        // Waits for the black slider to cover the screen before panels are torn down.
        yield return scr_PanelManager.Instance.blackSlider.ShowAndWait();

        //charge karma
        scr_GOList.Instance.GetPlayerScript().karma.SetKarmaChange(-scr_GOList.Instance.GetPlayerScript().karma.GetKarmaCostForCharacter(currCharSelected), false);

        // Stop all music and let characters intro play its own music
        LoF_AudioManager.Instance.StopAllMusic();

        scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter = currCharSelected;

        //set all fates to be shown as not first unlock, if the player can choose one in this level
        SetAllFatesUnlockOff();

        // Saved so that Start reselects this character when the screen is opened without
        // StartWith.
        scr_SaveManager.instance.SetInt("LastCharacterPlayed", (int)currCharSelected, false);

        scr_PanelManager.Instance.DeleteAllPanel();

        // An unmatched sender name leaves the difficulty as set earlier, such as by
        // SetSelectedDifficulty.
        switch (sender.name)
        {
            case "Button_Easy":
                scr_GameManager.Instance.ChangeDifficulty(0, currCharSelected);
                scr_SaveManager.instance.SetInt("LastDifficultyPlayed", 0, false);
                break;
            case "Button_Normal":
                scr_GameManager.Instance.ChangeDifficulty(1, currCharSelected);
                scr_SaveManager.instance.SetInt("LastDifficultyPlayed", 1, false);
                break;
            case "Button_Hard":
                scr_GameManager.Instance.ChangeDifficulty(2, currCharSelected);
                scr_SaveManager.instance.SetInt("LastDifficultyPlayed", 2, false);
                break;
        }

        scr_GameManager.Instance.InitializePowerStatus(currCharSelected, null);

        //see if we can show a video
        FateData fate = FateManager.Instance.GetCharacterBackground(currCharSelected);
        // The background video plays once per fate and only in release builds, not when the dev
        // manager skips it or when starting on easy; BGEnd then goes to the lobby, otherwise the
        // lobby is entered right away.
        if (scr_GameManager.Instance.buildType == buildTypeEnum.Release && !scr_DevManager.Instance.Skip
            && fate != null && !scr_SaveManager.instance.GetBool(fate.uniqueName + "_Watched", false, false)
            && sender.name != "Button_Easy")
        {
            scr_VideoManager.Instance.Add_EndVideo_DelegateAction(BGEnd);
            scr_VideoManager.Instance.PlayVideoByindex(true, fate.videoIndex);
            scr_SaveManager.instance.SetBool(fate.uniqueName + "_Watched", true, false);
        }
        else
        {
            GoToLobby();
        }

        //Clear 3DCards from scene cause we're entering a level
        scr_PanelManager.Instance.DeletePanel("3DCards_CharacterSelection", true);

        LocalNotificationManager.instance.ResetNotification();

        scr_GOList.Instance.GetCurrentAvatarScript().SendStartPlaythroughStats();
    }

    /// <summary>
    /// Called after fate end video is played
    /// </summary>
    public void BGEnd()
    {
        // Unregisters itself first so it runs once per video.
        scr_VideoManager.Instance.Remove_EndVideo_DelegateAction(BGEnd);
        LoF_AudioManager.Instance.Resume_CurrentMusic();
        LoF_AudioUtilities.PauseAllCurrentSounds(false);
        GoToLobby();
    }

    /// <summary>
    /// Go directly to the lobby
    /// </summary>
    private void GoToLobby()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayStateSFX.gamestart);

        scr_TitleScreen.GoToLobby();
    }

    /// <summary>
    /// Called when the player click on 'Back' button.
    /// </summary>
    public void BackButton()
    {
        // Ignored while tweening, in demo builds, or when a TitleScreen panel already exists.
        if (_Tweening || !scr_PanelManager.Instance.LockButtons())
        {
            return;
        }

        if (scr_GameManager.Instance.buildType == buildTypeEnum.Demo)
        {
            return;
        }

        if(scr_PanelManager.Instance.GetPanel("TitleScreen") != null)
        {
            return;
        }

        if(_CardsScript != null)
        {
            // Leaving from Upgrades takes the shown card back; other tabs use the no-card variant.
            if (_CurrTab == CharacterSelectionTab.Upgrades)
            {
                _CardsScript.BackToTitle();
            }
            else
            {
                _CardsScript.BackToTitleNoCard();
            }
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack);
        scr_GOList.Instance.SetAvatar(LoF.CharacterEnum.Aeon);

        // _Quitting makes StopTween delete this panel once the reverse slide finishes; without
        // entrySlide the panel is deleted below at once.
        _Tweening = true;
        _Quitting = true;

        if (entrySlide)
        {
            entrySlide.PlayReverse();
            entrySlide.ResetToBeginning();
            entrySlide.PlayReverse();
        }
        else
        {
            scr_PanelManager.Instance.DeletePanel("CharacterSelection", true);
        }

        UIPanel tempPanel = scr_PanelManager.Instance.AddPanel("TitleScreen", true);
        scr_Panel_TitleScreen titleScreenScript = tempPanel.GetComponent<scr_Panel_TitleScreen>();
        // Playing the title screen's exit tween in reverse from its start slides it back in.
        titleScreenScript.exitTween.PlayReverse();
        titleScreenScript.exitTween.ResetToBeginning();
        titleScreenScript.exitTween.PlayReverse();
    }

    public void StopTween()
    {
        // Deletes this panel only after BackButton; in every case _Tweening is cleared a frame
        // later by DelayedStop.
        if (_Quitting)
        {
            //removes the panel when the back button of the animates panel has done its animation
            scr_PanelManager.Instance.DeletePanel("CharacterSelection", true);
        }
        StartCoroutine(DelayedStop());
    }

    private IEnumerator DelayedStop()
    {
        yield return null;
        _Tweening = false;
    }

    /// <summary>
    /// Inspector group for the difficulty buttons, their sections and the star sprite names.
    /// </summary>
    [Serializable]
    public class DiffSection
    {
        public scr_DifficultyButton normalButton = null;

        public scr_DifficultyButton hardButton = null;

        public GameObject diffUnlockedSection = null;

        public GameObject diffLockedSection = null;

        //progression star sprite
        public string starFullName = "CharacterSelection_Star_Full";
        public string starEmptyName = "CharacterSelection_Star_Empty";
    }

    [Serializable]
    public class NewIconSection
    {
        /// <summary>
        /// Notification icons on the Story and Skins tab buttons, driven by CheckNewFate,
        /// CheckNewSkin and SetTab.
        /// </summary>
        public GameObject tabStoryIcon = null;
        public GameObject tabSkinIcon = null;
    }
}
