/*
 * Condition on the parent's real health. The above setting passes when health is at least
 * hpChecked and any other setting when it is at most hpChecked, so a value equal to hpChecked
 * passes either way.
 */
using UnityEngine;
using System;

[Serializable]
public class State_ConditionHealth : State_MainCondition {
	public conditionCheckHPState hpState;

	public float hpChecked;

	public static readonly string name = "Health Status";

	public override string GetName () {
		return name;
	}
	
	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}

	public override bool CheckValid(scr_BehaviorState state) {
		if (hpState == conditionCheckHPState.above) {
			return state.GetParent().healthParameters.realHealth >= hpChecked;
		} else {
			return state.GetParent().healthParameters.realHealth <= hpChecked;
		}
	}
}
