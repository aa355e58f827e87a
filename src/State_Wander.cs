/*
 * Wander behavior that walks to random reachable points near a starting point. StartBehavior
 * resets both flags and searches for a point, and UpdateBehavior steers toward it each tick,
 * retrying the search while none is found. OnTargetReached clears targetFound and sets the result
 * to FAILURE, and UpdateBehavior returns FAILURE while targetReached is set.
 */
using UnityEngine;

public class State_Wander : scr_BehaviorState {
	
	protected bool targetFound;
	public float minMoveRange = 1;
	public float maxMoveRange = 5;
	
	public State_Wander() {}
	
	public override string MyName
	{
		get { return "Wander"; }
	}
	
	public override void Awake ()
	{
		base.Awake();
		
		// Created once here, so each new search only moves this object and never spawns a new one.
		fakeTarget = new GameObject(name + "Fake Target");
		fakeTarget.transform.parent = tr.parent;
	}
	
	public override void StartBehavior ()
	{
		base.StartBehavior();
		targetReached = false;
		targetFound = false;
		FindMoveTarget();
		_MyParentNmeScript.Play_NmeSound(0); 
	}
	
	public override void EndBehavior(bool resetCool = true)
	{
		base.EndBehavior(resetCool);
		_MyParentNmeScript.Stop_NmeSound(0); 
	}
	
	public override LoF.BehaviorUpdateResult UpdateBehavior()
	{
		if (targetReached)
		{
			return LoF.BehaviorUpdateResult.FAILURE;
		}
		// No point found yet: search again and report SUCCESS, so the state keeps running and
		// retries on the next tick.
		if (!targetFound)
		{
			FindMoveTarget();
			return LoF.BehaviorUpdateResult.SUCCESS;
		}
		
		Vector3 dir = CalculateVelocity(GetFeetPosition());
		if (!dontLookAtDuringState)
		{
			RotateTowards (tr, targetDirection, generalParameters.lookAtRate, 0.2f);
		}
		_MyParentNmeScript.direction = dir;
		
		return LoF.BehaviorUpdateResult.SUCCESS;
	}
	
	public override void OnTargetReached()
	{
		targetFound = false;
		updateResult = LoF.BehaviorUpdateResult.FAILURE;
	}
	
	protected override void FindMoveTarget()
	{
		Vector3 startPoint = GetStartingPoint();
		startPoint.y = 1;		
		// The mask blocks on the obstacle and outer boundary layers; walking movers are also
		// blocked by the inner boundary.
		int raycastMask = 1 << (int)LoF.Layer.Obstacle;
		raycastMask += 1 << (int)LoF.Layer.OuterBoundary;
		if (_MyParentNmeScript.movingParameters.movementType == LoF.nmeMovementTypeEnum.Walking)
		{
			raycastMask += 1 << (int)LoF.Layer.InnerBoundary;	
		}
		
		// Up to five tries, each at a random angle and a distance between minMoveRange and
		// maxMoveRange, snapped to the nearest node; if all five fail, targetFound stays false and
		// UpdateBehavior retries.
		for (int i = 0; i < 5; i++)
		{
			Vector3 dirTarget = Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward;
			Vector3 positionTarget = startPoint + dirTarget * Random.Range(minMoveRange, maxMoveRange);
			Pathfinding.NNInfo nodeToMove = AstarPath.active.GetNearest(positionTarget, _MyParentNmeScript.myNNConstraint);
			if (!nodeToMove.node.Walkable)
			{
				continue;
			}
			Vector3 endPoint = (Vector3)nodeToMove.node.position;
			float distanceWithTarget = (endPoint - startPoint).magnitude;
			
			if (!HasCollisionWith(startPoint, endPoint, _MyParentNmeScript.myColliderRadius, distanceWithTarget, raycastMask))
			{
				targetFound = true;
				fakeTarget.transform.position = endPoint;
				SetMoveTarget(fakeTarget);
				TrySearchPath();
				return;
			}
		}
	}

	/// <summary>
	/// Subclasses can override the centre of the search; by default it is this object's own
	/// position.
	/// </summary>
	protected virtual Vector3 GetStartingPoint()
	{
		return transform.position;
	}
}
