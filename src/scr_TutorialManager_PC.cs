/*
 * PC version of the tutorial manager, covering the controls tutorial. StartControlsTutorial adds
 * the tutorial panel and spawns the avatar, then waits until input is no longer paused. It pauses
 * the controllers, hides the HUD and both on-screen controllers, and resets control preferences,
 * the tutorial mode and avatar powers before resuming input. Completion of the two aggro zones in
 * phases 2 and 4 is stored in shared flags, which DestroyCompletedAggroZone reads. GetRespawnPoint
 * takes its position from the current phase object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class scr_TutorialManager_PC : scr_TutorialManager {

    protected override IEnumerator StartControlsTutorial() {

        scr_PanelManager.Instance.GetOrAddPanel("Tuto");
        scr_Pooler.instance.EnsureMinimums(1);

        SpawnAvatar();
        // Polls once per frame so this coroutine does not pause the controllers while something
        // else already has them paused.
        while (scr_UserInput.Instance.GetControlsArePaused()) {
            yield return null;
        }

        // Input stays paused through the setup below and is released by ResumeControllers at the
        // end.
        scr_UserInput.Instance.PauseControllers();

        scr_PanelManager.Instance.GetOrAddPanel("Level");
        scr_PanelManager.Instance.HideGamePlayUIPanel();
        scr_PanelManager.Instance.UnhideGamePlayUIPanel(false);
        // Both on-screen controllers start hidden; the shooting phase later sets the right one's
        // Hidden back to false and shows it.
        scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().Hidden = true;
        scr_GOList.Instance.GetController("LeftController").GetComponent<ControllerScript>().Hidden = true;
        scr_GOList.Instance.GetController("RightController").GetComponent<ControllerScript>().Hide(false);
        scr_GOList.Instance.GetController("LeftController").GetComponent<ControllerScript>().Hide(false);
        scr_PanelManager.Instance.DeletePanel("Loading");

        ControlsPrefManager.Instance.ResetControlsValue(false);
        // Other components read this mode, e.g. the card hint coroutine returns early when it is
        // NotInTutorial.
        scr_GameManager.Instance.inTutorial = LoF.InTutorialEnum.ControlsTutorial;

        // Any powers the avatar carries in are cleared, so the tutorial starts with zero.
        if (scr_GOList.Instance.GetCurrentAvatarScript().powers > 0) {
            scr_GOList.Instance.GetCurrentAvatarScript().powers = 0;
        }

        scr_OffScreen_Indicator_Manager.Instance.gameObject.SetActive(true);
        scr_UserInput.Instance.ResumeControllers();
    }

    public override void SetAggroCompletedForControlsTutorial(int aggroIndex) {

        // Only currentPhase 2 and 4 record anything; other phases and aggro indices other than 1
        // and 2 are ignored, and a flag once set stays true here.
        switch (currentPhase) {
            case (2):
                switch (aggroIndex) {
                    case (1):
                        _AggroZone1_Phase3_Completed = true;
                        break;
                    case (2):
                        _AggroZone2_Phase3_Completed = true;
                        break;
                }
                break;
            case (4):
                switch (aggroIndex) {
                    case (1):
                        _AggroZone1_Phase6_Completed = true;
                        break;
                    case (2):
                        _AggroZone2_Phase6_Completed = true;
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Destroys the zone only if SetAggroCompletedForControlsTutorial already flagged it for the
    /// same phase, e.g. currentPhase 4 with aggroIndex 2 needs _AggroZone2_Phase6_Completed.
    /// </summary>
    protected override void DestroyCompletedAggroZone(int aggroIndex, scr_AggroCylinder aggroScript) {

        if (currentPhase == 2) {

            if (aggroIndex == 1 && _AggroZone1_Phase3_Completed) {
                aggroScript.DestroyAggro();
            }

            if (aggroIndex == 2 && _AggroZone2_Phase3_Completed) {
                aggroScript.DestroyAggro();
            }

        }

        if (currentPhase == 4) {

            if (aggroIndex == 1 && _AggroZone1_Phase6_Completed) {
                aggroScript.DestroyAggro();
            }

            if (aggroIndex == 2 && _AggroZone2_Phase6_Completed) {
                aggroScript.DestroyAggro();
            }

        }

    }

    protected override Vector3 GetRespawnPoint() {
        var respawnpoint = Vector3.zero;
        // phases is zero-based while currentPhase counts from 1. If the phase is neither of the
        // two types, Vector3.zero is returned.
        if (phases[currentPhase - 1] is scr_Tutorial_PC_Phase2) {

            print("Death on phase2");

            respawnpoint = (phases[currentPhase - 1] as scr_Tutorial_PC_Phase2).respawnPoint.transform.position;
        } else if (phases[currentPhase - 1] is scr_Tutorial_PC_Phase4) {

            print("Death on phase4");

            respawnpoint = (phases[currentPhase - 1] as scr_Tutorial_PC_Phase4).respawnPoint.transform.position;
        }

        return respawnpoint;
    }
}
