using LoF;
using UnityEngine;

/// <summary>
/// Keeps the enemy in a ring around its target: it walks to a random walkable spot between
/// minRangeAroundAvatar and maxRangeAroundAvatar of the target, waits there, and picks a new spot
/// each time the timer before finding a new target is over.
/// </summary>
[System.Serializable]
public class State_BurstCombatInArea : scr_BehaviorState
{
	public State_BurstMove_Parameters burstMoveParameters;
	public float minTimeBeforeFindNewTarget = 1f;
	public float maxTimeBeforeFindNewTarget = 2f;

	float _TimeBeforeFindNewTarget;

	public State_BurstCombatInArea() { }

	public override string MyName { get { return "Burst Combat In Area"; } }

	public override void StartBehavior()
	{
		base.StartBehavior();

		FindNewTargetInArea();
	}

	public override BehaviorUpdateResult UpdateBehavior()
	{
		_TimeBeforeFindNewTarget -= scr_NmeMain.SelfDeltaTime * _MyParentNmeScript.SlowdownRatio;

		if (IsTimeBeforeFindNewTargetIsOver())
		{
			FindNewTargetInArea();
		}

		Vector3 dir = CalculateVelocity(GetFeetPosition());
		if (!dontLookAtDuringState)
		{
			if (burstMoveParameters.lookAtTarget)
			{
				RotateTorwardTarget();
			}
			else
			{
				RotateTowards(tr, targetDirection, generalParameters.lookAtRate);
			}
		}
		_MyParentNmeScript.direction = dir;

		return BehaviorUpdateResult.SUCCESS;
	}

	protected virtual bool IsTimeBeforeFindNewTargetIsOver()
	{
		return _TimeBeforeFindNewTarget <= 0f;
	}

	void FindNewTargetInArea()
	{
		_TimeBeforeFindNewTarget = Random.Range(minTimeBeforeFindNewTarget, maxTimeBeforeFindNewTarget);

		FindNewtarget(new Vector2(burstMoveParameters.minRangeAroundAvatar, burstMoveParameters.maxRangeAroundAvatar), GetTarget());
	}
}
