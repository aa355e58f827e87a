/*
 * Tutorial phase built around two aggro zones. StarPhaseCo runs the pre-start coroutine and starts
 * creating the zones from nmesConfig. It waits while the manager reports aggro respawning, then
 * clears failed. Once the manager has flagged both phase-3 zones complete and the phase has not
 * failed, projectiles are cleared. After 1 second plus the portal delay, the portal and collider
 * are enabled and the aggro info hidden. Two fail-safe popups can appear: version 1 for too little
 * two-finger play, version 2 for repeated presses on enemies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rewired;

public class scr_Tutorial_Phase3 : scr_Tutorial_PhaseBase {

    public TextAsset nmesConfig;
    public GameObject respawnPoint;
    public scr_TutorialPortal portalToActivateAtEndOfPhase;
    public float delaiBeforePortalActivation;
    bool _PhaseEnded;
    /// <summary>
    /// Each fail-safe popup is shown at most once, and version 2 only if version 1 never appeared.
    /// </summary>
    bool _failsafe1Shown;
    bool _failsafe2Shown;

    #region Failsafe
    /// <summary>
    /// Seconds summed over frames with two or more touches down; never reset in this class.
    /// </summary>
    float _dualTouchTime;
    int _tapOnEnemyCount;
    List<int> _touchIDs = new List<int>();
    #endregion

    public override void Awake() {
        base.Awake();
    }

    public override void StartPhase() {
        base.StartPhase();

        ManageLevelHUD();

        scr_InGamePauseButton.canPause = true;
    }

    public override void UpdatePhase() {
        base.UpdatePhase();

        if (scr_TutorialManager.Instance._AggroZone1_Phase3_Completed && scr_TutorialManager.Instance._AggroZone2_Phase3_Completed) {
            // A failed attempt cannot end the phase, and _PhaseEnded keeps this to a single run.
            if (!_PhaseEnded && !failed) {
                StartCoroutine(DelayedPopNarrative());

                scr_GOList.Instance.DeleteAllProjectile();
                
                _PhaseEnded = true;
            }
        }
        
        ManageFailSafe();

        if (scr_TutorialManager.Instance._AggroZone1_Phase3_Completed || scr_TutorialManager.Instance._AggroZone2_Phase3_Completed) {
            // Popup 1 fires once either zone is done if two-finger time is under 1 s. In mouse
            // mode that time never grows, so it fires as soon as the first zone completes.
            if(!_failsafe1Shown && _dualTouchTime < 1f) {
                _failsafe1Shown = true;
                StartCoroutine(ForcePopPanel(1));
            }
        }

        if (!_failsafe2Shown && !_failsafe1Shown) {
            // Five presses on enemies trigger popup 2.
            if (_tapOnEnemyCount >= 5) {
                _failsafe2Shown = true;
                StartCoroutine(ForcePopPanel(2));
            }
        } 

    }

    public override void ResetPhase() {
        base.ResetPhase();

        // After the base reset, StartPhase runs again, reapplying the HUD and re-enabling pause.
        StartPhase();
    }

    public override void EndPhase() {
        scr_TutorialManager.Instance.SwitchCollider(false);
        base.EndPhase();
    }

    public override void ManageLevelHUD() {
        base.ManageLevelHUD();

        scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();

        panelLevel.hudComponents.pauseButton.SetActive(true);
        panelLevel.hudComponents.characterHead.SetActive(true);
        panelLevel.hudComponents.topleftGameObject.SetActive(true);
        panelLevel.hudComponents.lifeBarRoot.SetActive(true);
        // Head, top-left group and life bar are shown, while bracket and glyph parts stay hidden.
        panelLevel.hudComponents.bracketGameObject.SetActive(false);
        panelLevel.hudComponents.glyphRelated.SetActive(false);

        for (int i = 0; i < panelLevel.hudComponents.desactivateInTutorial.Count; i++) {
            panelLevel.hudComponents.desactivateInTutorial[i].SetActive(false);
        }
    }

    protected override void ManageInputLocking() {
        base.ManageInputLocking();

        _Input.SetBasicAttackSuspend(false);
        _Input.SetGlyphsSuspend(true);
        _Input.SetMobilitySuspend(true);

    }

    IEnumerator ForcePopPanel(int version) {

        // Waits 1 second, fetches the "Phase N" panel and waits one end-of-frame before using it;
        // without the component nothing is shown and the phase is not paused.
        yield return new WaitForSeconds(1f);

        scr_PanelPhase_Phase3 phase3Panel = scr_PanelManager.Instance.GetOrAddPanel("Phase " + scr_TutorialManager.Instance.currentPhase).GetComponent<scr_PanelPhase_Phase3>();
        yield return new WaitForEndOfFrame();
        if (phase3Panel) {

            scr_PanelManager.Instance.EnableBlackFilter(true);
            phase3Panel.ShowFailsafe(version,this);
            // Version 2 also shows the shooting hand and basic attack effect on the tutorial
            // panel.
            if (version == 2) {
                scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.SetActive(true);
                scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().myHand.GetComponent<Animator>().SetBool("Shoot", true);
                scr_PanelManager.Instance.GetOrAddPanel("Tuto").GetComponent<scr_PanelTutorial>().CreateBasAttFX();
            }

            PausePhase();
        }
    }

    protected override IEnumerator StarPhaseCo() {

        yield return StartCoroutine(Pre_StartPhaseCo());

        // Zone creation is started without waiting. After one frame, the loop below holds until
        // the manager's respawning flag clears.
        StartCoroutine(scr_TutorialManager.Instance.CreateAggroZonesForControlsTutorial(nmesConfig));

        yield return null;

        while (scr_TutorialManager.Instance._RespawningAggro) {
            yield return null;
        }

        failed = false;

        base.StarPhaseCo();
    }

    /// <summary>
    /// Total delay before the portal opens is 1 second plus delaiBeforePortalActivation.
    /// </summary>
    IEnumerator DelayedPopNarrative() {
        yield return new WaitForSeconds(1f);
        StartCoroutine(DelayedActivatePortal());
    }

    IEnumerator DelayedActivatePortal() {
        yield return new WaitForSeconds(delaiBeforePortalActivation);
        portalToActivateAtEndOfPhase.SetPlatFormActive(true);
        scr_PanelManager.Instance.GetOrAddPanel("Level").GetComponent<scr_AggroPanel>().HideAggroInfo();
        scr_TutorialManager.Instance.SwitchCollider(true);
    }

    void ManageFailSafe() {

        if(scr_InGamePauseButton.onPause){
            return;
        }

        List<int> currentTouchIDs = new List<int>();
        if (_Input.pcControls || scr_DevManager.Instance.forceTouchControl) {
            if (Input.GetMouseButtonDown(0)) {
                OnTouchDown(Input.mousePosition);
            }
        } else {
            // Adds each frame's delta while two or more touches are down, e.g. 30 frames at 1/60 s
            // add 0.5 s.
            if (Input.touchCount >= 2) {
                _dualTouchTime += Time.deltaTime;
            }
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

    /// <summary>
    /// Counts only presses that hit an enemy; this phase keeps no total press count.
    /// </summary>
    void OnTouchDown(Vector2 position) {
        Camera uiCam = scr_GOList.Instance.GetGameCamera().GetComponent<Camera>();
        Ray ray = uiCam.ScreenPointToRay(new Vector3(position.x, position.y, 0));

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
