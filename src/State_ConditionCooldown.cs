/*
 * Cooldown gate for a behavior state that passes once the game clock reaches validTime. Init may
 * push that time forward before the first use, Restart sets it after each run to a fixed or random
 * gap, and ResetCooldown makes it pass at once. While the parent is slowed, each check pushes
 * validTime back so the wait follows the slowed clock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class State_ConditionCooldown : State_MainCondition {
	private float? _fixedCooldownDuration = null;
	/// <summary>
	/// Read from DifficultyUtil.GetFloatInList with 0 on first access and cached; a set replaces
	/// the cached value, and the list is not read again.
	/// </summary>
	public float FixedCooldownDuration {
		get {
			if (!_fixedCooldownDuration.HasValue) {
				_fixedCooldownDuration = DifficultyUtil.GetFloatInList(fixedCooldownDurationByDifficulty, 0);
			}
			return _fixedCooldownDuration.Value;
		}
		set {
			_fixedCooldownDuration = value;
		}
	}

	public List<DifficultyToFloat> fixedCooldownDurationByDifficulty = new List<DifficultyToFloat>();

	private float? _minCooldownDuration = null;
	public float MinCooldownDuration {
		get {
			if (!_minCooldownDuration.HasValue) {
				_minCooldownDuration = DifficultyUtil.GetFloatInList(minCooldownDurationByDifficulty, 0);
			}
			return _minCooldownDuration.Value;
		}
		set {
			_minCooldownDuration = value;
		}
	}
	
	public List<DifficultyToFloat> minCooldownDurationByDifficulty = new List<DifficultyToFloat>();

	private float? _maxCooldownDuration = null;
	public float MaxCooldownDuration {
		get {
			if (!_maxCooldownDuration.HasValue) {
				_maxCooldownDuration = DifficultyUtil.GetFloatInList(maxCooldownDurationByDifficulty, 0);
			}
			return _maxCooldownDuration.Value;
		}
		set {
			_maxCooldownDuration = value;
		}
	}
	
	public List<DifficultyToFloat> maxCooldownDurationByDifficulty = new List<DifficultyToFloat>();
	
	public bool useRndActionCooldown;
	
	private float _LastCheck;

	/// <summary>
	/// Not serialized, so it starts at 0 and the condition passes at once unless Init, Restart or
	/// ResetCooldown set it.
	/// </summary>
	[NonSerialized]
	public float validTime;

	public bool startOnCooldown;
	public float newStartOnCooldown;

	public static readonly string name = "Not on cooldown";

	public override string GetName () {
		return name;
	}
	
	public override void GetEditorDebug(scr_BehaviorState state, out string condition, out string result) {
		base.GetEditorDebug(state, out condition, out result);
	}	

	public override bool CheckValid(scr_BehaviorState state) {
		// on mesure le temps de pause du slowdown
		// et on corrige en fonction de ce temps de pause
		if (state.GetParent().SlowdownRatio != 1) {
			// Each check moves validTime by elapsed × (1 − ratio): with ratio 0.5 and 0.2 s since
			// the last check, validTime shifts 0.1 s later; a ratio above 1 pulls it earlier.
			float d = Time.time - _LastCheck;
			validTime += d;
			d *= state.GetParent().SlowdownRatio;
			validTime -= d;
		}
		_LastCheck = Time.time;

		return (Time.time >= validTime);
	}
	
	public override void Init(scr_NmeMain mainScript) {
		if (newStartOnCooldown > 0) {
			// The random start gap comes from the upper half of the range: with min 2 and max 6 it
			// falls between 4 and 6. It is then scaled by newStartOnCooldown, and the idle delay
			// is added.
			float gap = useRndActionCooldown ? UnityEngine.Random.Range((MinCooldownDuration + MaxCooldownDuration) * 0.5f, MaxCooldownDuration) : FixedCooldownDuration;

			validTime = Time.time + gap * newStartOnCooldown + mainScript.generalParameters.RealStartingIdleDelay;
			_LastCheck = Time.time;
		}
	}

	public override void Restart(scr_NmeMain mainScript) {
		// Unlike Init, this uses the full min-to-max range.
		float gap = useRndActionCooldown ? UnityEngine.Random.Range(MinCooldownDuration, MaxCooldownDuration) : FixedCooldownDuration;

		validTime = Time.time + gap;
		_LastCheck = Time.time;
	}

	public void ResetCooldown() {
		validTime = Time.time;
		_LastCheck = Time.time;
	}
}
