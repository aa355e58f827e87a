/*
 * One-shot trigger: on the first player entry it enables the linked portal. When isPhase5 is set
 * it also hides the current phase's second arrow part, then ignores every later entry.
 */
using UnityEngine;

public class scr_Tutorial_EndPhaseTrigger : MonoBehaviour {

    public bool isPhase5;
    public scr_TutorialPortal portalToActivate;
    bool _AlreadyTriggered;

    void OnTriggerEnter(Collider hit) {

        if (_AlreadyTriggered) {
            return;
        }

        if (hit.CompareTag("Player")) {
            portalToActivate.SetPlatFormActive(true);

            if (isPhase5) {
            	(scr_TutorialManager.Instance.phases[scr_TutorialManager.Instance.currentPhase - 1] as scr_Tutorial_Phase5).HideArrowPart2();
            }
			
            _AlreadyTriggered = true;
        }
    }
}
