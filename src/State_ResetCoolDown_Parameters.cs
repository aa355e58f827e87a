/*
 * Inspector option to reset another behavior state's cooldown, optionally when this state starts.
 */
using UnityEngine;

[System.Serializable]
public class State_ResetCoolDown_Parameters  {

	public bool useResetCooldown = false;
	
	[SerializeField]
	public scr_BehaviorState stateToReset;
	
	public bool resetAtStartOfThisState;		

}
