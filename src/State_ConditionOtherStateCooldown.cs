/*
 * Condition that reuses the first cooldown condition in another state's condition list. Init must
 * run first to find it; while none is found, the check fails.
 */
using UnityEngine;
using System;

[Serializable]
public class State_ConditionOtherStateCooldown : State_MainCondition {
	public scr_BehaviorState anotherStateToCheckCooldown;

	State_MainCondition _Cooldown;
	
	public static readonly string name = "Other state not on cooldown";
	
	public override string GetName () {
		return name;
	}

	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}
	
	public override bool CheckValid(scr_BehaviorState state) {
		if (_Cooldown == null) {
			return false;
		} 

		// Checking advances that shared cooldown's own clock and applies the other state's parent
		// slowdown.
		return _Cooldown.CheckValid(anotherStateToCheckCooldown);
	}

	public override void Init(scr_NmeMain mainScript) {
		_Cooldown = anotherStateToCheckCooldown.conditionList.Find (condition => condition is State_ConditionCooldown);
	}
}
