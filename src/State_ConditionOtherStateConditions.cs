/*
 * Condition that passes exactly when another behavior state reports it can run, so one state can
 * depend on whether a second state's own checks would succeed.
 */
using UnityEngine;
using System;

[Serializable]
public class State_ConditionOtherStateConditions : State_MainCondition {
	public scr_BehaviorState    anotherStateToRun;

	public static readonly string name =    "Could run other state";

	public override string GetName () {
		return name;
	}
	
	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}
	
	public override bool CheckValid(scr_BehaviorState state) {
		return anotherStateToRun.CanRun();
	}
}
