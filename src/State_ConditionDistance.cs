/*
 * Condition that tests whether the target lies within distanceFromAvatar of the state, passing
 * when inside for in_ and when outside for any other setting; Init can replace that distance with
 * a random one.
 */
using UnityEngine;
using System;

[Serializable]
public class State_ConditionDistance : State_MainCondition {
	public conditionDistanceEnum conditionDistanceDrop;
	
	public bool useRndDistanceFromAvatar;
	public float distanceFromAvatar;
	public float minDistanceFromAvatar;
	public float maxDistanceFromAvatar;

	public static readonly string name = "Distance from target";

	public override string GetName () {
		return name;
	}
	
	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}
	
	public override bool CheckValid(scr_BehaviorState state) {
		if (conditionDistanceDrop == conditionDistanceEnum.in_) {
			return state.IsInRange(state.GetTargetPos(), distanceFromAvatar);
		} else {
			return !state.IsInRange(state.GetTargetPos(), distanceFromAvatar);
		}
	}
	
	public override void Init(scr_NmeMain mainScript) {
		if (useRndDistanceFromAvatar) {
			// Drawn once per Init, so the distance stays fixed between checks; Unity's float
			// Random.Range can return either bound.
			distanceFromAvatar = UnityEngine.Random.Range(minDistanceFromAvatar, maxDistanceFromAvatar);
		}
	}
}
