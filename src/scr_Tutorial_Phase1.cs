/*
 * First tutorial phase, where every input group is locked and the level HUD is reduced to the
 * pause button. StartPhase applies the HUD before the base start. StarPhaseCo waits for the
 * pre-start coroutine, then shows the hand effects for index 1. The remaining overrides just defer
 * to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rewired;

public class scr_Tutorial_Phase1 : scr_Tutorial_PhaseBase {

    public override void Awake() {
        base.Awake();
    }

    public override void StartPhase() {

        ManageLevelHUD();

        base.StartPhase();
    }

    public override void UpdatePhase() {

        base.UpdatePhase();

    }

    public override void ResetPhase() {

        base.ResetPhase();

    }

    public override void EndPhase() {
        base.EndPhase();

    }

    protected override void ManageInputLocking() {
        base.ManageInputLocking();

        // Basic attack, glyphs and mobility are all suspended, so none of them responds in this
        // phase.
        _Input.SetBasicAttackSuspend(true);
        _Input.SetGlyphsSuspend(true);
        _Input.SetMobilitySuspend(true);

    }

    public override void ManageLevelHUD() {
        base.ManageLevelHUD();

        scr_PanelLevel panelLevel = scr_PanelManager.Instance.GetPanelLevel();

        // The pause button is the only named HUD element left on; every group below is switched
        // off.
        panelLevel.hudComponents.pauseButton.SetActive(true);

        panelLevel.hudComponents.characterHead.SetActive(false);
        panelLevel.hudComponents.topleftGameObject.SetActive(false);
        panelLevel.hudComponents.bracketGameObject.SetActive(false);
        panelLevel.hudComponents.lifeBarRoot.SetActive(false);
        panelLevel.hudComponents.glyphRelated.SetActive(false);
        panelLevel.hudComponents.mobilityRelated.SetActive(false);
        panelLevel.hudComponents.glyphChargeRoot.SetActive(false);
        panelLevel.hudComponents.mobilityChargeRoot.SetActive(false);

        // Each resource list is walked in full; an empty list changes nothing.
        for (int i = 0; i < panelLevel.hudComponents.resourcesMana.Count; i++) {
            panelLevel.hudComponents.resourcesMana[i].SetActive(false);
        }
        for (int i = 0; i < panelLevel.hudComponents.resourcesKey.Count; i++) {
            panelLevel.hudComponents.resourcesKey[i].SetActive(false);
        }
        for (int i = 0; i < panelLevel.hudComponents.resourcesPower.Count; i++) {
            panelLevel.hudComponents.resourcesPower[i].SetActive(false);
        }

        for (int i = 0; i < panelLevel.hudComponents.desactivateInTutorial.Count; i++) {
            panelLevel.hudComponents.desactivateInTutorial[i].SetActive(false);
        }

    }

    protected override IEnumerator StarPhaseCo() {

        // The hand effects below appear only after the pre-start coroutine has finished.
        yield return StartCoroutine(Pre_StartPhaseCo());

        base.StarPhaseCo();

        scr_TutorialManager.Instance.ActiveHandsFX(1); //On affiche les mains details au start de la phase     

    }

}
