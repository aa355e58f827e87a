using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Each time it starts, picks at random one of its states that can run and runs it in its place
/// until that state fails.
/// </summary>
public class State_RandomChooser : scr_BehaviorState
{
	public List<scr_BehaviorState> possibleStateToChoose = new List<scr_BehaviorState>();

	scr_BehaviorState _ChosenState;

	public State_RandomChooser() { }

	public override string MyName { get { return "Random Chooser State"; } }

	public override bool CanRun()
	{
		return base.CanRun() && possibleStateToChoose.Exists(state => state.CanRun());
	}

	public override void StartBehavior()
	{
		base.StartBehavior();

		List<scr_BehaviorState> runnable = possibleStateToChoose.FindAll(state => state.CanRun());
		_ChosenState = runnable.Count > 0 ? runnable[Random.Range(0, runnable.Count)] : null;

		if (_ChosenState)
		{
			// Cleared first so a failure raised while starting is kept.
			_ChosenState.updateResult = BehaviorUpdateResult.RUNNING;
			_ChosenState.StartBehavior();
		}
	}

	public override BehaviorUpdateResult UpdateBehavior()
	{
		if (!_ChosenState || _ChosenState.updateResult == BehaviorUpdateResult.FAILURE)
		{
			return BehaviorUpdateResult.FAILURE;
		}

		_ChosenState.RunUpdate();
		_ChosenState.updateResult = _ChosenState.UpdateBehavior();

		return _ChosenState.updateResult;
	}

	public override void EndBehavior(bool resetCool = true)
	{
		if (_ChosenState)
		{
			_ChosenState.EndBehavior(resetCool);
			_ChosenState = null;
		}

		base.EndBehavior(resetCool);
	}
}
