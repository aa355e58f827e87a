/*
 * Shooting tutorial phase. StarPhaseCo enables the listed enemies one per frame, sets the phase's
 * enemy total to 5, runs the pre-start coroutine and marks the phase started. Each update compares
 * the manager's kill count with that total. When all are killed, the portal and tutorial collider
 * are enabled after a delay. The right controller stops blinking after enough kills and a minimum
 * time. A fail-safe counts presses and presses on enemies, and if the player seems stuck it pops a
 * help panel once and pauses the phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rewired;

public class scr_Tutorial_Phase2 : scr_Tutorial_PhaseBase {

    public List<scr_NmeMain> nmeList = new List<scr_NmeMain>();
    public scr_TutorialPortal portalToActivateAtPhaseEnd;
    public float delaiBeforePortalApparition;

    public int nmesNeededBeforeForcePopHelpBox = 2;
    public int outtimedInputNeededToForcePopHelpBox = 5;

    /// <summary>
    /// Kills required before the right controller's blink may stop.
    /// </summary>
    public int amountNmesKillsNeededToStopBlinking = 1;
    /// <summary>
    /// Seconds, measured from the Time.time stored in StartPhase.
    /// </summary>
    public float minimumDurationOfBlinking = 2.0f;

    int _KilledNmes;
    /// <summary>
    /// Keeps the help panel to at most one showing; also set once the player is one kill from the
    /// end.
    /// </summary>
    bool _AlreadyForceShowPanel;
    bool _ShooterBlink = true;
    float _TimeSincePhaseStart;
    bool _PhaseEnded;
    bool _Started;

    #region Failsafe

    /// <summary>
    /// Counts every new mouse press or new finger.
    /// </summary>
    int _touchDownCount;
    /// <summary>
    /// Counts only new presses whose sphere cast hits a collider tagged "nme".
    /// </summary>
    int _tapOnEnemyCount;
    /// <summary>
    /// Finger IDs seen in the previous frame, so a finger held down is counted once.
    /// </summary>
    List<int> _touchIDs = new List<int>();

    #endregion

    public override void Awake() {
        base.Awake();
    }

    public override void StartPhase() {
        base.StartPhase();

        ManageLevelHUD();

        // Start time for the minimum blink duration check in UpdatePhase.
        _TimeSincePhaseStart = Time.time;

        scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().Hidden = false;

        scr_TutorialManager.Instance.ActiveHandsFX(2);

        LoF_AudioManager.Instance.Play_TutorialMusic(1);

        scr_InGamePauseButton.canPause = true;

    }

    public override void UpdatePhase() {

        base.UpdatePhase();

        // Skipped while the total is still 0 before ActiveNmes runs, where 0 kills would already
        // satisfy 0 >= 0.
        if (scr_TutorialManager.Instance.totalNmesThisPhase != 0) {
            if (scr_TutorialManager.Instance.amountOfNmesKilledThisPhase >= scr_TutorialManager.Instance.totalNmesThisPhase) {
                // _PhaseEnded makes ActivatePlatform start only once.
                if (!_PhaseEnded) {
                    StartCoroutine(ActivatePlatform());
                    _PhaseEnded = true;
                }
            }
        }

        if (_ShooterBlink) {
            if (scr_TutorialManager.Instance.amountOfNmesKilledThisPhase >= amountNmesKillsNeededToStopBlinking) {
                // Both must hold: with the defaults, a first kill at 1.5 s keeps the blink going
                // until 2.0 s have passed.
                if (Time.time - _TimeSincePhaseStart >= minimumDurationOfBlinking) {
                    scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().SetCanBlink(false);
                    _ShooterBlink = false;
                }
            }
        }

        // With a total of 5, four or more kills after the start suppress the fail-safe for good.
        if (scr_TutorialManager.Instance.amountOfNmesKilledThisPhase >= (scr_TutorialManager.Instance.totalNmesThisPhase - 1) && _Started) {
            _AlreadyForceShowPanel = true;
        }

        ManageFailSafe();
        if (!_AlreadyForceShowPanel) {
            // Fires at 5 presses on enemies or 10 presses in all, whichever comes first.
            if (_tapOnEnemyCount >= 5 || _touchDownCount >= 10) {
                scr_Analytic.Instance.TutorialFailsafeTrigger("Phase2-Shooting");
                StartCoroutine(ForcePopPanel());
                _AlreadyForceShowPanel = true;
            }
        }

    }

    public override void ResetPhase() {

        base.ResetPhase();

    }

    public override void EndPhase() {

        // The tutorial collider enabled by ActivatePlatform is switched off again and the blink
        // stopped before the base end.
        scr_TutorialManager.Instance.SwitchCollider(false);
        scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().SetCanBlink(false);
        base.EndPhase();

    }

    protected override void ManageInputLocking() {
        base.ManageInputLocking();

        // The right controller is shown and set blinking; of the three input groups only basic
        // attack stays active.
        ControllerScript rightcontrollerScript = scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>();
        rightcontrollerScript.Hidden = false;
        rightcontrollerScript.Show(false);
        rightcontrollerScript.SetCanBlink(true);

        _Input.SetBasicAttackSuspend(false);
        _Input.SetGlyphsSuspend(true);
        _Input.SetMobilitySuspend(true);

    }

    public override void ManageLevelHUD() {

        base.ManageLevelHUD();

        scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();

        panelLevel.hudComponents.pauseButton.SetActive(true);

    }

    protected override IEnumerator StarPhaseCo() {

        yield return StartCoroutine(ActiveNmes());

        yield return StartCoroutine(Pre_StartPhaseCo());

        _Started = true;

        yield return null;
    }

    IEnumerator ForcePopPanel() {

        // The panel is looked up by name from the current phase number, e.g. "Phase 2". It is used
        // one end-of-frame later; without the component nothing is shown and the phase is not
        // paused.
        scr_PanelPhase_Phase2 phase2Panel = scr_PanelManager.Instance.GetOrAddPanel("Phase " + scr_TutorialManager.Instance.currentPhase).GetComponent<scr_PanelPhase_Phase2>();
        yield return new WaitForEndOfFrame();
        if (phase2Panel) {

            scr_PanelManager.Instance.EnableBlackFilter(true);
            // The help button is hidden because the popup is shown directly.
            phase2Panel.helpMeButton.gameObject.SetActive(false);
            phase2Panel.ShowPopUp();

            scr_PanelTutorial tuto = scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>();
            tuto.myHand.SetActive(true);
            tuto.myHand.GetComponent<Animator>().SetBool("Shoot", true);
            tuto.CreateBasAttFX();

            // The phase is paused only after the popup and hand hint are up.
            PausePhase();
        }
    }

    IEnumerator ActivatePlatform() {
        // After the delay, the portal becomes triggerable and the tutorial collider is switched
        // on.
        yield return new WaitForSeconds(delaiBeforePortalApparition);
        portalToActivateAtPhaseEnd.SetPlatFormActive(true);
        scr_TutorialManager.Instance.SwitchCollider(true);
    }
    
    IEnumerator ActiveNmes() {
        // One enemy is enabled per frame.
        for (int i = 0; i < nmeList.Count; i++) {

            nmeList[i].enabled = true;
            yield return null;
        }

        // The total is 5 whatever the length of nmeList.
        scr_TutorialManager.Instance.totalNmesThisPhase = 5;

        yield return null;
    }

    void ManageFailSafe() {

        // While paused, no presses are counted and the tracked finger IDs are not updated.
        if (scr_InGamePauseButton.onPause) {
            return;
        }

        List<int> currentTouchIDs = new List<int>();
        // In PC or forced-touch mode, each left mouse press counts as one press.
        if (_Input.pcControls || scr_DevManager.Instance.forceTouchControl) {
            if (Input.GetMouseButtonDown(0)) {
                OnTouchDown(Input.mousePosition);
            }
        } else {
            // A touch counts only on the first frame its fingerId appears. IDs that are gone are
            // dropped below, so a later press that reuses the ID counts again.
            for (int i = 0; i < Input.touchCount; i++) {
                Touch touch = Input.GetTouch(i);
                currentTouchIDs.Add(touch.fingerId);
                if (!_touchIDs.Contains(touch.fingerId)) {
                    _touchIDs.Add(touch.fingerId);
                    OnTouchDown(touch.position);
                }
            }
            List<int> toRemovetouchIDs = new List<int>();
            for (int i = 0; i < _touchIDs.Count; i++) {
                if (!currentTouchIDs.Contains(_touchIDs[i])) {
                    toRemovetouchIDs.Add(_touchIDs[i]);
                }
            }
            foreach (int id in toRemovetouchIDs) {
                _touchIDs.Remove(id);
            }
        }
    }

    void OnTouchDown(Vector2 position) {

        _touchDownCount++;
        // The ray goes from the game camera through the pressed screen point, swept as a 0.5
        // radius sphere up to 500 units.
        Camera uiCam = scr_GOList.Instance.GetGameCamera().GetComponent<Camera>();
        Ray ray = uiCam.ScreenPointToRay(new Vector3(position.x, position.y, 0));

        // Sums two distinct layer bits, which gives the same mask as OR-ing them.
        int mask = 1 << LoF.Layer.EnemyFlying;
        mask += 1 << LoF.Layer.EnemyGround;
        RaycastHit hitInfo = new RaycastHit();

        if (Physics.SphereCast(ray, 0.5f, out hitInfo, 500, mask)) {

            if (hitInfo.collider.gameObject.tag == "nme") {
                _tapOnEnemyCount++;

            }
        }
    }
}
