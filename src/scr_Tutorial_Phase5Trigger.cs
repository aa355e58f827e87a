/*
 * A linked trigger zone for phase 5, chosen by part: 1 switches to the second arrow, 2 or more
 * hides it and starts the next phase, and below 1 resets the arrow. Each zone fires once until
 * another zone re-arms it.
 */
using UnityEngine;
using System.Collections;

public class scr_Tutorial_Phase5Trigger : MonoBehaviour {

	public scr_Tutorial_Phase5				myPhaseScript;

	public scr_Tutorial_Phase5Trigger[]		otherTriggers;

	public int								part;

	private bool							_AlreadyTriggered	= false;

	void OnTriggerEnter(Collider hit)
	{
		if(_AlreadyTriggered)
			return;
		
		if(hit.CompareTag("Player"))
		{
			if(part == 1)
			{
				myPhaseScript.SwitchArrow();
				// otherTriggers is indexed by part and needs at least three entries. Each zone
				// re-arms the two zones at the other indices.
				otherTriggers[0].SetAlreadyTriggered(false);
				otherTriggers[2].SetAlreadyTriggered(false);
			}
			else if(part >= 2)
			{
				myPhaseScript.HideArrowPart2();
				scr_GOList.Instance.GetCurrentAvatarScript().SetOnMoveEvent(false);
				scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
				otherTriggers[0].SetAlreadyTriggered(false);
				otherTriggers[1].SetAlreadyTriggered(false);
			}
			else
			{
				myPhaseScript.ResetArrow();
				otherTriggers[1].SetAlreadyTriggered(false);
				otherTriggers[2].SetAlreadyTriggered(false);
			}
			_AlreadyTriggered = true;
		}
	}

	private IEnumerator StartNextPhase()
	{
		yield return new WaitForSeconds(0.5f);
		scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
	}

	public void SetAlreadyTriggered(bool triggered)
	{
		_AlreadyTriggered = triggered;
	}
}
