using UnityEngine;

/// <summary>
/// Base of the conditions a behaviour state checks before it can run. Each state clones its
/// conditions at Start, so every enemy keeps its own timers and rolled values.
/// </summary>
public abstract class State_MainCondition : ScriptableObject
{
	public abstract string GetName();

	public virtual void GetEditorDebug(scr_BehaviorState state, out string condition, out string result)
	{
		condition = GetName();
		result = CheckValid(state) ? "Valid" : "Not valid";
	}

	public abstract bool CheckValid(scr_BehaviorState state);

	// Called once when the state clones the condition; most conditions have nothing to set up.
	public virtual void Init(scr_NmeMain mainScript)
	{
	}

	// Called when the state ends with a cooldown reset; only timed conditions restart.
	public virtual void Restart(scr_NmeMain mainScript)
	{
	}
}
