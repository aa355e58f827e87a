/*
 * Toggles the game's pause state from a button click or when the application loses focus. Pause is
 * the single toggle: opening shows the Pause panel (or tutorial panels), stops time and blocks
 * avatar controls. Closing undoes these steps and restores tutorial panels, music and the HUD. The
 * static onPause and canPause flags are shared by every instance and read by other code. Time
 * changes go through PauseTheTime at the end of the frame, hosted on the game manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LoF;
using Rewired;

public class scr_InGamePauseButton : MonoBehaviour {

    #region Members
    private static bool _CanPause = true;

    public static bool onPause { get; set; }

    public bool LockControllerCancelButton;

    /// <summary>
    /// A false canPause only blocks opening the menu; Clicked still lets an open pause close.
    /// </summary>
    public static bool canPause { get { return _CanPause; } set { _CanPause = value; } }

    /// <summary>
    /// Set when pausing: it is true if time was already stopped, and then resuming leaves it
    /// stopped.
    /// </summary>
    private static bool _timeWasPaused = false;

    private static bool _queued = false;

    #endregion Members

    #region MonoBehaviour
    public void OnEnable()
    {
        // The subscription lasts only while the button is enabled; OnDisable removes it, so a
        // disabled button never reacts to focus changes.
        scr_GameManager.Instance.OnApplicationFocusChange += OnApplicationFocusChange;
    }

    void OnDisable()
    {
        scr_GameManager.Instance.OnApplicationFocusChange -= OnApplicationFocusChange;
    }

    public void SetPause(bool enable)
    {
        onPause = enable;
    }

    private void OnApplicationFocusChange(bool focusStatus)
    {
        // By operator precedence, this returns while a video plays, or when no NPC is active and
        // the level state is none of Room, Tutorial, CardTable or NotInLevel.
        if (
            scr_GameManager.Instance.duringNPC == false && 
            scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.Room &&
            scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.Tutorial &&
            scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable && 
            scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.NotInLevel 
            ||
            scr_VideoManager.Instance.isPlaying == true
            )
        {
            return;
        }

        if (scr_PanelManager.Instance.onCardTranslation == true)
        {
            // During a card translation the pause is handed to the panel manager's QueuePause
            // coroutine, whatever the focus status.
            scr_PanelManager.Instance.StartCoroutine(scr_PanelManager.Instance.QueuePause(this));
        }
        else
        {
            // Only losing focus pauses; regaining focus never resumes on its own.
            if (!onPause && !focusStatus)
            {
                Pause();
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion MonoBehaviour

    #region Button
    public void OnClick()
    {
       Clicked();
    }
    #endregion Button

    #region GamePadController
    private void Clicked()
    {
        // While canPause is false a closed menu cannot open, but an open one can still close; the
        // guards that follow block both directions.
        if (canPause == false && onPause == false)
            return;

        if (scr_PanelManager.Instance.LockButtons() == false)
            return;

        scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
        if (avatar.GetOnMobilityPowerAction() == true || avatar.GetOnRelicPowerAction() == true)
            return;

        if (avatar.GetBulletTime() == true)
            return;

        // A dead avatar can still toggle the pause only on its first death.
        if (avatar.GetDeath() == true && scr_GameManager.Instance.IsFirstDeath() == false)
            return;

        if (scr_PanelManager.Instance.onCardTranslation == true)
            return;

        if (scr_ResourceManager.Instance.currentLevel != null 
            && scr_ResourceManager.Instance.currentLevel.cardTable
            && scr_ResourceManager.Instance.currentLevel.cardTable.DelayStuff)
            return;

        Pause();
    }
    #endregion GamePadController

    public void Pause()
    {
        if (onPause == false)
        {
            onPause = true;
            scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Reset);
            scr_UserInput.Instance.ResetControllerPowerActions();

            // With inTutorial at 0 the regular Pause panel opens; any other value sets Options up
            // for the tutorial and hides or clears the tutorial overlays.
            if ((int)scr_GameManager.Instance.inTutorial == 0)
            {
                scr_PanelManager.Instance.OpenPanel("Pause", false);
            }
            else
            {
                scr_PanelManager.Instance.GetOrAddPanel("Options").GetComponent<scr_PanelVolumes>().SetForTuto();

                if (scr_TutorialManager.Instance.m_IsLastHitTuto)
                {
                    scr_PanelManager.Instance.GetPanel("LastHit_Tuto").GetComponent<scr_Panel_LastHit_Tutorial>().DisablesAllFxs();
                }

                UIPanel narrativePanel = scr_PanelManager.Instance.GetPanel("Narrative_Phase5");

                if (narrativePanel)
                {
                    narrativePanel.gameObject.SetActive(false);
                }

                UIPanel tutoPanel = scr_PanelManager.Instance.GetPanel("Tuto");


                if (tutoPanel != null)
                {
                    tutoPanel.GetComponent<scr_PanelTutorial>().DeleteKeyFX();
                }
            }

            // Any timeScale at or below 0.0001 counts as already paused: 0.00005 does, 0.5 does
            // not. In that case time is left alone on both pause and resume.
            _timeWasPaused = Time.timeScale <= 0.0001f;
            if (_timeWasPaused == false)
            {
                // The coroutine is hosted on the game manager, so the delayed time change still
                // runs if this button is disabled.
                scr_GameManager.Instance.StartCoroutine(PauseTheTime(true));
            }

            if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.NotInLevel)
            {
                scr_PanelManager.Instance.HideGamePlayUIPanel(false);
            }

            // On the card table, any running power is forced to end before the menu shows.
            if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.CardTable)
            {
                scr_ResourceManager.Instance.currentLevel.cardTable.ForceEndPower();
            }

            // Avatar controls are paused, and the two altar panels hidden, only inside a level and
            // away from the card table.
            if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable
                && scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.NotInLevel)
            {
                scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true, false);
                scr_PanelManager.Instance.HideThisPanel("Altar0");
                scr_PanelManager.Instance.HideThisPanel("Altar1");
            }

            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.pause, false);
            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(false);

            scr_PanelManager.Instance.EnableBlackFilter(true, false);
        }
        else
        {
            // Both Pause and Options are deleted because Options may be the open screen here,
            // since its Ok button deletes Pause.
            onPause = false;
            scr_PanelManager.Instance.DeletePanel("Pause",true);

            scr_PanelManager.Instance.DeletePanel("Options", true);

            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            {
                scr_TutorialManager.Instance.RestoreStepPanel();
            }
            else if(scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial)
            {

                UIPanel narrativePanel = scr_PanelManager.Instance.GetPanel("Narrative_Phase5");

                if (narrativePanel)
                {
                    narrativePanel.gameObject.SetActive(true);
                }
            }


            // Time restarts only if this pause stopped it.
            if (_timeWasPaused == false)
            {
                scr_GameManager.Instance.StartCoroutine(PauseTheTime(false));
            }

            if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.NotInLevel)
            {
                scr_PanelManager.Instance.UnhideGamePlayUIPanel(false);
            }

            // Back outside a level, the NextMissions panel, if present, is refreshed and marked
            // dirty.
            if (scr_GameManager.Instance.currentGameState.currentLevelState == inGameState.NotInLevel)
            {
                UIPanel nextMissionsPanel = scr_PanelManager.Instance.GetPanel("NextMissions");
                if (nextMissionsPanel != null)
                {
                    scr_Panel_NextMissions nextMissionsPanelScript = nextMissionsPanel.GetComponent<scr_Panel_NextMissions>();
                    nextMissionsPanelScript.UpdateContentState();
                    nextMissionsPanel.SetDirty();
                }
            }

            if (scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.CardTable 
                && scr_GameManager.Instance.currentGameState.currentLevelState != inGameState.NotInLevel)
            {
                scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false, false);
            }

            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            {
                scr_TutorialManager.Instance.RestoreStepPanel();
                scr_TutorialManager.Instance.TryRestoreHelpButton();
                scr_TutorialManager.Instance.TryRestoreExitPanel();
            }

            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.resume, false);
            LoF_AudioManager.Instance.Play_Music();

            scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(true);

            scr_PanelManager.Instance.UnHideAllPanels();
            scr_PanelManager.Instance.EnableBlackFilter(false, false);
        }

        // This runs after either branch, so every current sound follows the new onPause value.
        LoF_AudioUtilities.PauseAllCurrentSounds(onPause);
    }

    private IEnumerator PauseTheTime(bool pause)
    {
        // Waiting for the end of the frame delays the timeScale change by one frame; resuming
        // applies scr_DevManager's debugTimeRatio rather than 1.
        yield return new WaitForEndOfFrame();

        if (pause)
            Time.timeScale = 0;
        else
            Time.timeScale = scr_DevManager.Instance.debugTimeRatio;
    }

    private IEnumerator AddPausePanel()
    {
        yield return new WaitForEndOfFrame();
        scr_PanelManager.Instance.AddPanel("Pause",true);
    }

}
