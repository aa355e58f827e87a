/*
 * Condition that passes when the behavior state is under the buff in buffToCheck and conditionBuff
 * is inBuff, or when it is not under that buff and conditionBuff has any other value.
 */
using UnityEngine;
using System;

[Serializable]
public class State_ConditionBuff : State_MainCondition {
	public LoF.nmeBuffTypeEnum buffToCheck;

	public conditionBuffEnum conditionBuff;

	public static readonly string name = "Buff Status";

	public override string GetName () {
		return name;
	}
	
	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}	
	
	public override bool CheckValid(scr_BehaviorState state) {
		if (conditionBuff == conditionBuffEnum.inBuff) {
			return state.IsOnBuff(buffToCheck);
		} else {
			return !state.IsOnBuff(buffToCheck);
		}
	}
}
