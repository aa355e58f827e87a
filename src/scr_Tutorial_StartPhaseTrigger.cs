/*
 * On the first entry by a collider tagged Player, advances the tutorial to the next phase and
 * hides aloneArrow. A flag ignores every later entry.
 */
using UnityEngine;

public class scr_Tutorial_StartPhaseTrigger : MonoBehaviour {

    public GameObject aloneArrow;

    private bool _AlreadyTriggered = false;

	void OnTriggerEnter(Collider hit)
    {
        if (_AlreadyTriggered)
            return;
		
        if(hit.tag == "Player")
        {
            scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
            aloneArrow.SetActive(false);
            _AlreadyTriggered = true;
        }
    }
}
