/*
 * Base behaviour state for an enemy, living on the same GameObject as scr_NmeMain and a Seeker,
 * which it looks up in Awake. The owning enemy script asks CanRun, which checks initialisation,
 * the active flag, the time limit and the cloned conditions. It then brackets a run with
 * StartBehavior and EndBehavior, ticking RunUpdate and the virtual UpdateBehavior in between.
 * Movement follows a loop: TrySearchPath or SearchPath asks the Seeker for a path, OnPathComplete
 * stores it, and CalculateVelocity turns it into a velocity each frame. Visibility tests, target
 * prediction, random point pickers and damage dealing are shared helpers for subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LoF;
using Pathfinding;

using UnityEngine;

public class scr_BehaviorState : MonoBehaviour
{
	public string		description;
	/// <summary>
	/// Countdown for the time limit: SetDurationTimer fills it, RunUpdate lowers it and
	/// CanRun_MaxTimeInState ends the state when it reaches zero.
	/// </summary>
	public float		durationInStateTime { get; set; }
	/// <summary>
	/// Start replaces these serialized entries with per-state clones, so condition state such as
	/// cooldowns is not shared through the original assets.
	/// </summary>
	public List<State_MainCondition> conditionList;
	public stateConditionEnum conditionValidationType;
	public State_StateActivation stateActivationParams;
	public State_ResetCoolDown_Parameters	resetCooldownParams;
	public BehaviorUpdateResult updateResult;

	public bool			immortal = false;
	public bool useMinMaxTimeInState	= false;
	public bool randMinMaxTimeInState	= false;
	public float preciseTimeInState		= 0.0f;
	public float minDurationInState		= 0.0f;
	public float maxDurationInState		= 0.0f;
	protected float currentStateTimer	= 0.0f;

	public State_RangedAttack_GeneralParameters generalParameters;
	public State_AIPathfindingParameters	aiPathParameters;
	public State_AnimationParameters		animationParameters;
	public State_HeadTo_Parameters			headToParameters;

	public List<GameObject>	toActivateInThisState = new List<GameObject>();

	public bool				freezeTheState				= false;
	public bool				freezeNmeAfterState			= false;
	public float			freezeNmeTime;
	public bool 			dontLookAtDuringState		= false;

	public string			displayName;

	public bool				isASubState                 = false;
	public bool				isRandomChooser				= false;
	
	public virtual string	MyName		{ get { return "No Name State"; } }

	public bool				dontPlaySFX					= false;

	private bool			_Initialised				= false;
	public bool				inState						{ get; private set; }

	protected scr_NmeMain	_MyParentNmeScript			= null;

	protected bool			canMove						= true;

	protected float			minMoveScale				= 0.05f;

	protected Seeker		seeker;
	protected Transform		tr;

	/// <summary>
	/// Latest path handed over by the Seeker in OnPathComplete; null until the first search
	/// finishes.
	/// </summary>
	protected Path	path;

	//The current waypoint we are moving towards
	protected int currentWaypointIndex	= 0;

	/// <summary>
	/// Cleared by SearchPath and set again by OnPathComplete, so only one path request is
	/// outstanding at a time.
	/// </summary>
	protected bool canSearchAgain		= true;

	/// <summary>
	/// Starts far in the past so the first TrySearchPath passes the repathRate check and searches
	/// at once.
	/// </summary>
	protected float lastRepath			= -9999;

	/// <summary>
	/// Latches once the final waypoint is reached, so OnTargetReached fires a single time per path;
	/// a new path or FindNewtarget clears it.
	/// </summary>
	protected bool targetReached		= false;

	protected Vector3	targetPoint = new Vector3();
	public Vector3		targetDirection = new Vector3();

	protected Transform				moveTarget			{ get; set; }

	protected Vector3				_DirectionVector	{ get; set; }

	[SerializeField]
	public GameObject				fakeTarget			{ get; set; }

	protected bool attackSFXByAnimEvent = false;

	public bool				TargetReached		{ get { return targetReached; } }

	/// <summary>
	/// Gate checked by CanRun; ActiveState and ReactivateState switch it, including from other
	/// states.
	/// </summary>
	protected bool			stateActive			= false;

	public bool				stateFreezed		= false;

	public scr_BehaviorState parent = null;
	
	/// <summary>
	/// Caches the components, binds OnPathComplete to the Seeker's completion callback, and fixes
	/// realWithinDistance once for this enemy, either as a random value between the min and max or
	/// as the fixed distance.
	/// </summary>
	public virtual void Awake()
	{
		_MyParentNmeScript = GetComponent<scr_NmeMain>();

		seeker = GetComponent<Seeker> ();

		tr = transform;
			
		seeker.pathCallback += OnPathComplete;

		stateActive = true;

		headToParameters.realWithinDistance = headToParameters.useRandomWithinDistance
			? UnityEngine.Random.Range(headToParameters.minRandomWithinDistance, headToParameters.maxRandomWithinDistance)
			: headToParameters.fixedWithinDistance;
	}

	/// <summary>
	/// Clones each condition and calls Init with the owning enemy, then sets _Initialised; until
	/// this runs, CanRun always returns false.
	/// </summary>
	public virtual void Start()
	{
		if (useMinMaxTimeInState)
		{
			currentStateTimer = randMinMaxTimeInState ? UnityEngine.Random.Range(minDurationInState, maxDurationInState) : preciseTimeInState;
		}
		
		//DUPLCIATE CONDITIONS WITH ORIGINAL SCRIPT IN PARENT
		var tmp = conditionList;
		conditionList = new List<State_MainCondition>();
		for (int i = 0; i < tmp.Count; ++i)
		{
			conditionList.Add(Instantiate(tmp[i]));
			conditionList[i].Init(_MyParentNmeScript);
		}

		_Initialised = true;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Ticks the time limit with the enemy's own delta time scaled by its slowdown ratio. For
	/// example, 0.02 s at ratio 0.5 removes 0.01 s.
	/// </summary>
	public void RunUpdate()
	{
		if(useMinMaxTimeInState)
			durationInStateTime -= scr_NmeMain.SelfDeltaTime * _MyParentNmeScript.SlowdownRatio;
	}

	/// <summary>
	/// Per-frame behaviour hook for subclasses; the base returns FAILURE.
	/// </summary>
	public virtual BehaviorUpdateResult	UpdateBehavior()
	{
        return BehaviorUpdateResult.FAILURE;
    }

	/// <summary>
	/// Arms the countdown with a random value in [min, max] or with the precise time; it does
	/// nothing when the time limit is off.
	/// </summary>
	public void SetDurationTimer()
	{
		if (useMinMaxTimeInState == false)
		{
			return;
		}

		if (randMinMaxTimeInState)
		{
			durationInStateTime = UnityEngine.Random.Range(minDurationInState, maxDurationInState);
		}
		else
		{ 
			durationInStateTime = preciseTimeInState;
		}
	}

	// called at the begen, pre run
	public virtual void StartBehavior()
	{
		inState = true;

		SetAnimation();
		SetDurationTimer();

		if (immortal == true) {_MyParentNmeScript.LoseMortality(); }

		stateFreezed = freezeTheState;

		// reset cool down at start of the state
		if (resetCooldownParams.useResetCooldown && resetCooldownParams.resetAtStartOfThisState)
		{
			ResetStateCooldown(resetCooldownParams.stateToReset);
		}

		//Activate Objects for this state
		_MyParentNmeScript.ActiveObjectForThisState(this);

	}

	// called at the end post
	public virtual void EndBehavior(bool resetCool = true)
	{
		inState = false;

		// Uses the animation name stored by SetAnimation so the same bool that was raised is
		// cleared.
		if (!string.IsNullOrEmpty(animationParameters.CurrentAnimationName)) _MyParentNmeScript.myAnimator.SetBool(animationParameters.CurrentAnimationName, false);

		if (resetCool == true)
		{
			conditionList.ForEach(cnd => cnd.Restart(_MyParentNmeScript));
		}
		
		if (immortal == true)
		{
			_MyParentNmeScript.RegainVulnerability();
		}

		if (stateActivationParams.desactiveThisStateAtEnd)
		{
			ActiveState(false);
		}

		if (stateActivationParams.activeStateAtEnd)
		{
			ReactivateState();
		}

		// reset cool down at end of the state
		if (resetCool && resetCooldownParams.useResetCooldown && resetCooldownParams.resetAtStartOfThisState == false)
		{
			ResetStateCooldown(resetCooldownParams.stateToReset);
		}

		if(freezeNmeAfterState)
		{
			_MyParentNmeScript.FreezeStateMachine(freezeNmeTime);
		}

	}

	/// <summary>
	/// Picks one animation from the list and raises its animator bool; it does nothing if the enemy
	/// is dead. The name is kept for EndBehavior.
	/// </summary>
	public void SetAnimation()
	{
		if (_MyParentNmeScript.Dead) return;
	
		animationParameters.CurrentAnimationName = animationParameters.GetRandomAnimationFromList();
		if (!string.IsNullOrEmpty(animationParameters.CurrentAnimationName)) _MyParentNmeScript.myAnimator.SetBool(animationParameters.CurrentAnimationName, true);
	}

	/// <summary>
	/// Looks for the first State_ConditionCooldown in the given state's condition list and resets
	/// it; it only logs when that state has none.
	/// </summary>
	public void ResetStateCooldown(scr_BehaviorState state)
	{
		var cooldownCondition = state.conditionList.Find(condition => condition as State_ConditionCooldown != null) as State_ConditionCooldown;

		if (cooldownCondition != null)
		{
			cooldownCondition.ResetCooldown();
		}
		else
		{
			Debug.Log("Cannot find cooldown in state " + state.displayName);
		}
	}

	/// <summary>
	/// Each check returns early, so conditions are not evaluated while the state is inactive or its
	/// time has run out.
	/// </summary>
	public virtual bool			CanRun()
	{
		if(_Initialised == false)
		{
			return false;
		}

		if(stateActive == false)
		{
			return false;
		}

		if (CanRun_MaxTimeInState() == false)
		{
			return false;
		}

        if (CanRun_Conditions() == false)
        {
            return false;
        }
		
		return true;
	}

	/// <summary>
	/// A limit with both preciseTimeInState and maxDurationInState at zero or below means no limit.
	/// Once the countdown expires it is rearmed here and the state refuses this one check. A state
	/// whose countdown was never armed therefore also fails its first check.
	/// </summary>
	private bool CanRun_MaxTimeInState()
	{
		if (useMinMaxTimeInState)
		{
			if (preciseTimeInState <= 0.0f && maxDurationInState <= 0.0f)
			{
				return true;
			}


			if (durationInStateTime <= 0.0f)
			{
				SetDurationTimer();
				return false;
			}
		}

		return true;
	}

    /// <summary>
    /// With an empty list, every mode returns true. AnyValid stops at the first valid condition,
    /// and AllValid and AllUnvalid stop at the first entry that breaks them. Unknown enum values
    /// are treated as AllValid.
    /// </summary>
    private bool CanRun_Conditions()
    {
		switch (conditionValidationType)
		{
            default:
            case stateConditionEnum.AllValid:
                for (int i = 0; i < conditionList.Count; ++i)
                {
					if (conditionList[i].CheckValid(this) == false)
					{
						return false;
					}
                }

                return true;

			case stateConditionEnum.AnyValid:
				if (conditionList.Count == 0)
				{
					return true;
				}
				
				for (int i = 0; i < conditionList.Count; ++i)
				{
					if (conditionList[i].CheckValid(this))
					{
						return true;
					}
				}
				
				return false;
			
            case stateConditionEnum.AllUnvalid:
                for (int i = 0; i < conditionList.Count; ++i)
                {
					if (conditionList[i].CheckValid(this))
					{
						return false;
					}
                }


                return true;
		}
    }

	public virtual void State_LockLookAt()
	{
		dontLookAtDuringState = true;
	}

	public virtual void State_UnlockLookAt()
	{
		dontLookAtDuringState = false;
	}

	public void ActiveState(bool enable)
	{
		stateActive = enable;
	}

	/// <summary>
	/// byName compares each state's MyName with the listed names and turns on matching states; All
	/// turns on every state of the enemy, this one included.
	/// </summary>
	public void ReactivateState()
	{
		switch (stateActivationParams.reactivationOption)
		{
			case reactivationOptionEnum.byName:
			{
				foreach (var state in _MyParentNmeScript.behaviorList)
				{
					foreach (var stateToEnable in stateActivationParams.stateToActive)
					{
						if (stateToEnable == state.MyName)
						{ 
							state.ActiveState(true);
							// One match is enough for this state, so the remaining names are
							// skipped.
							break;
						}
					}
				}
			}
				break;

			case reactivationOptionEnum.All:
			{
				foreach (var state in _MyParentNmeScript.behaviorList)
				{
					state.ActiveState(true);
				}
			}
				break;

		}
	}
	
	//Add objects to clean at the end of the state

	public virtual void CleanObjects()
	{
			if (toActivateInThisState.Count > 0)
			{
				for (int i = 0; i < toActivateInThisState.Count; i++)
				{
				toActivateInThisState [i].SetActive (false);
				}
			}
	}
	
	//ADD objects to actie at the begin of the state

	public virtual void ActivateObjects()
	{
		if (toActivateInThisState.Count > 0)
		{
			for (int i = 0; i < toActivateInThisState.Count; i++)
			{
				toActivateInThisState [i].SetActive (true);
			}
		}
	}
	
	
	/// <summary>
	/// Snaps the facing instantly toward the target on the horizontal plane; it does nothing
	/// without a target.
	/// </summary>
	public void LookAtTarget()
	{
		GameObject target = GetTarget();
		if (!target)
			return;
			
		Vector3 direction = target.transform.position - tr.position;

        LookAt(direction);
	}

	public void LookAtTarget(Vector3 offset)
	{
		GameObject target = GetTarget();
		if (!target)
			return;
			
		Vector3 direction = (target.transform.position + offset) - tr.position;

        LookAt(direction);
	}

	public virtual void RotateTorwardTarget (Vector3 offset = new Vector3 ())
	{
		GameObject target = GetTarget();
		if (!target)
			return;
			
		Vector3 direction = (target.transform.position + offset) - tr.position;

        RotateTowards(tr, direction, generalParameters.lookAtRate);
	}

	public virtual void RotateTorwardTarget (float rate, Vector3 offset = new Vector3 ())
	{
		GameObject target = GetTarget();
		if (!target)
			return;
			
		Vector3 direction = (target.transform.position + offset) - tr.position;

        RotateTowards(tr, direction, rate);
	}

	public virtual void RotateTowards (Vector3 dir)
	{
        RotateTowards(tr, dir, generalParameters.lookAtRate);
	}
	
	/// <summary>
	/// Turns around the Y axis by at most speed × delta × slowdown degrees per call and never
	/// overshoots. With speed 180, delta 0.02 and ratio 1, the step is 3.6°: a 10° gap turns 3.6°,
	/// while a 2° gap turns exactly 2°. Directions no longer than minimumDist on the flat plane are
	/// ignored.
	/// </summary>
	protected void RotateTowards (Transform myTr, Vector3 dir, float speed, float minimumDist = 0.2f)
	{
		dir.y = 0;
		float sqrDir = dir.magnitude;
		if(sqrDir <= minimumDist)
			return;

		dir /= sqrDir;

		// Unsigned angle between the facing and the wanted direction; the clamp keeps Acos in its
		// domain despite float error.
		float angle = Mathf.Acos (Mathf.Clamp (Vector3.Dot (myTr.forward, dir), -1.0f, 1.0f)) * Mathf.Rad2Deg;
		
		// The sign of the cross product's Y picks the turn direction, left or right.
		float sign = (Vector3.Cross (myTr.forward, dir).y > 0.0f) ? 1.0f : -1.0f;

		if(angle > speed * scr_NmeMain.SelfDeltaTime * _MyParentNmeScript.SlowdownRatio)
			myTr.Rotate (Vector3.up * sign, speed * scr_NmeMain.SelfDeltaTime * _MyParentNmeScript.SlowdownRatio);
		else
			myTr.Rotate (Vector3.up * sign, angle);
	}

	/// <summary>
	/// Same angle and sign calculation as RotateTowards, but applied in full in one call; a zero
	/// flat direction is ignored.
	/// </summary>
	protected void LookAt(Vector3 dir)
	{
		dir.y = 0;
		dir = dir.normalized;

		if (dir == Vector3.zero)
		{
			return;
		}

		float angle = Mathf.Acos (Mathf.Clamp (Vector3.Dot (tr.forward, dir), -1.0f, 1.0f)) * Mathf.Rad2Deg;	
		float sign = (Vector3.Cross (tr.forward, dir).y > 0.0f) ? 1.0f : -1.0f;

		tr.Rotate (Vector3.up * sign, angle);
	}
	
	public Vector3 RandomDirectionVector()
	{
		Vector2 circlePoint = UnityEngine.Random.insideUnitCircle;
		return new Vector3(circlePoint.x, 0.0f, circlePoint.y);
	}
	
	public void SetMoveTarget (GameObject newTarget)
	{
		moveTarget = newTarget.transform;
	}
	
	/// <summary>
	/// Turns the current path into a velocity. With no usable path, it returns zero, and it reports
	/// the target as reached unless a request is still pending. The result is zero once the final
	/// waypoint is within endReachedDistance.
	/// </summary>
	public Vector3 CalculateVelocity (Vector3 currentPosition)
	{
		//No path available, don't do anything
		if (path == null || path.vectorPath == null || path.vectorPath.Count == 0)
		{
			if (WaitingForPath == true)
			{
				return Vector3.zero;
			}

			OnTargetReached();

			return Vector3.zero;
		}
		
		var vPath = path.vectorPath;
		
		if(vPath.Count == 1)
		{
			// A one-point path becomes a segment from the current position, so the segment code
			// below still has two points.
			vPath = new List<Vector3> { currentPosition, vPath[0] };
		}
		
		//Find the waypoint which is closest to the AI but ahead of it
		//Loop from the one ahead of the current point
		//Continue while the distance to the waypoint is smaller than some value (this will find the one ahead of the AI)
		
		// For the first point we can't really find the segment which is closest to the AI
		// because the first path segment might be really long.
		// However, the Seeker does give the start point of the path as the first point in the path.
		// So thus we can be ensured that the first path segment starts at the AI's position
		// not at the first waypoint.

		if(currentWaypointIndex >= vPath.Count) 
		{
			currentWaypointIndex = vPath.Count - 1;
		}

		if(currentWaypointIndex <= 1) 
			currentWaypointIndex = 1;
		
		while (true)
		{
			if (currentWaypointIndex < vPath.Count - 1)
			{
				// Flat XZ distance, so height differences never keep a waypoint from being passed.
				var sqrDist = XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition);
				
				if(sqrDist < aiPathParameters.pickNextWaypointDist * aiPathParameters.pickNextWaypointDist)
				{ 
					//Mark the next waypoint as current
					// but only if there is another waypoint to visit
					currentWaypointIndex++;
				}
				else
				{
					break;	
				}
			}
			else
			{
				break;
			}
		}
		
		var tp = CalculateTargetPoint (currentPosition, vPath[currentWaypointIndex - 1], vPath[currentWaypointIndex]);
		
		Vector3 dir = tp - currentPosition;
		dir.y = 0.0f;
		float sqmag = dir.magnitude;
		
		// Slowdown factor near the target point. With slowdownDistance 4 and the target point 1
		// unit away, the speed is 0.25 of full.
		float percent = Mathf.Clamp01 (sqmag / aiPathParameters.slowdownDistance);
		
		targetDirection = dir / sqmag;
		targetPoint = tp;
		

		if (currentWaypointIndex == vPath.Count - 1 && sqmag <= aiPathParameters.endReachedDistance)
		{
			if (targetReached == false)
			{
				targetReached = true;   
				OnTargetReached();
			}
			
			return Vector3.zero;
		}
		
		
		Vector3 f = tr.forward;
		float rot = Vector3.Dot(dir.normalized, f);
		
        var curFwrd = _MyParentNmeScript.movingParameters.Speed * percent * aiPathParameters.speedMultiplier;
		
		// if pathfinding do strange things, move by direction in case target too far away
		if(aiPathParameters.moveByDirection)
		{
			return targetDirection * curFwrd;
		}

		// Moves along the current facing, scaled by how well it lines up with the path. The floor
		// of minMoveScale keeps a small forward speed even when facing away, while RotateTowards
		// turns the body.
		return f * curFwrd * Mathf.Max(rot, minMoveScale);
	}
	
	/// <summary>
	/// Projects p onto segment a–b (heights flattened to p) and then steps forward along it by the
	/// look-ahead that is left. Example: a=(0,0,0), b=(10,0,0), p=(2,0,1) and forwardLook 3 give a
	/// factor of 0.2, distance 1, look-ahead 2, offset 0.4, result (4,0,0).
	/// </summary>
	protected Vector3 CalculateTargetPoint (Vector3 p, Vector3 a, Vector3 b)
	{
		a.y = p.y;
		b.y = p.y;
			
		float magn = (a-b).magnitude;
		if (magn == 0) return a;
			
		float closest = Mathf.Clamp01 (VectorMath.ClosestPointOnLineFactor (a,b,p));
		Vector3 point = (b-a)*closest + a;
		float distance = (point-p).magnitude;
			
		float lookAhead = Mathf.Clamp (aiPathParameters.forwardLook-distance, 0.0f, aiPathParameters.forwardLook);

		float offset = lookAhead / magn;
		offset = Mathf.Clamp01(offset + closest);

        
		return (b-a)*offset + a;
	}

	/// <summary>
	/// Starts the periodic repath loop on this component; it stops when the enemy dies or the
	/// coroutine is stopped.
	/// </summary>
	public void CallRepeatTrySearchPathCo()
	{
		StartCoroutine(RepeatTrySearchPath());
	}

	/// <summary>
	/// Tries a search, waits repathRate seconds, then one more frame, and repeats until the enemy
	/// is dead.
	/// </summary>
	public IEnumerator RepeatTrySearchPath()
	{
        while (!_MyParentNmeScript.Dead)
        {
            TrySearchPath();
            yield return new WaitForSeconds(aiPathParameters.repathRate);
            
            yield return null;
        }
	}

	/// <summary>
	/// Searches at once only if repathRate has elapsed since the last request and none is pending;
	/// otherwise it schedules a retry. Nothing happens at the card table or after death.
	/// </summary>
	public virtual void TrySearchPath()
	{
		if (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable)
		{
			return;
		}

		if (_MyParentNmeScript.Dead) return;

		if (Time.time - lastRepath >= aiPathParameters.repathRate && canSearchAgain)
		{
				SearchPath ();
		}
		else
		{ 
			StartCoroutine(WaitForRepath());
		}
	}
	
	/// <summary>
	/// The waitingForRepath flag keeps a single delayed retry pending. It waits for whatever
	/// remains of repathRate since lastRepath before trying again.
	/// </summary>
	protected IEnumerator WaitForRepath()
	{
		if (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable)
		{
			yield break;
		}

		if (_MyParentNmeScript.Dead) yield break;

		if (waitingForRepath == true)
		{
			yield break;
		}

		waitingForRepath = true;
		

        yield return new WaitForSeconds(aiPathParameters.repathRate - (Time.time - lastRepath));
        
		waitingForRepath = false;
		
		TrySearchPath();
	}

	/// <summary>
	/// Default move target is the current target's transform; subclasses may choose another.
	/// </summary>
	protected virtual void FindMoveTarget()
	{
		GameObject target = GetTarget();

		if (target)
		{
			moveTarget = target.transform;
		}

	}
	
	/// <summary>
	/// Sends an A* request from the feet to the move target. The result arrives through the Seeker
	/// callback that Awake bound to OnPathComplete. Without any target, it marks the update as
	/// FAILURE instead.
	/// </summary>
	public void SearchPath ()
	{
		if (moveTarget == null)
		{
			FindMoveTarget();
		}
		if (moveTarget == null)
		{
			updateResult = BehaviorUpdateResult.FAILURE;
			return;
		}

		lastRepath = Time.time;

		Vector3 tp = moveTarget.position;

		// Blocks new searches until OnPathComplete runs.
		canSearchAgain = false;

		Path p = ABPath.Construct (GetFeetPosition (), tp, null);

        // Limits the search to the graphs allowed by the enemy's graph mask.
        seeker.StartPath(p, null, _MyParentNmeScript.myNNConstraint.graphMask);
        
		WaitingForPath = true;
	}

	/// <summary>
	/// A confused enemy picks a fresh random spot 5 to 15 units around the point returned for the
	/// avatar or bait; otherwise nothing happens.
	/// </summary>
	public virtual void OnTargetReached()
	{
		if (_MyParentNmeScript.Confused == true)
		{
			FindNewtarget(new Vector2(5, 15), scr_GOList.Instance.GetAvatarOrBait(tr.position));
		}
	}

	private bool				waitingForRepath		= false;
	private bool				WaitingForPath			= false;

	/// <summary>
	/// Stores the new path and resets waypoint progress. An empty path triggers another search
	/// attempt.
	/// </summary>
	public virtual void OnPathComplete (Path p)
	{
		WaitingForPath = false;

		path = p;
		currentWaypointIndex = 0;
		targetReached = false;

		canSearchAgain = true;
		
		if(p == null || p.vectorPath == null || p.vectorPath.Count == 0)
		{
			TrySearchPath ();
			return;
		}
		
		// Samples points along the line from the path's first point toward the feet and runs
		// CalculateVelocity at each, moving the waypoint index past waypoints near the enemy. For
		// example, a 6 unit gap with pickNextWaypointDist 2 gives 3 samples, 1 unit apart.
		if(aiPathParameters.closestOnPathCheck)
		{
						
			Vector3 p1 = p.vectorPath[0];
			Vector3 p2 = GetFeetPosition();

			
			float dist = Vector3.Distance(p1, p2);
			
			
			Vector3 dir = (p2 - p1);
			dir /= dist;

			int steps = (int)(dist/aiPathParameters.pickNextWaypointDist);
			
			for(int i = 0; i < steps; i++)
			{
				CalculateVelocity(p1);
				p1 += dir;
			}
		}
	}

	/// <summary>
	/// Moves a reusable helper object to a random point on a ring of the given radii around the
	/// current target, snapped to the nearest walkable graph node when one is found, then paths to
	/// it. It returns null for a null origin or a dead enemy.
	/// </summary>
	public GameObject FindNewtarget(Vector2 minMaxDistanceFromOrigin, GameObject origin)
	{
		if(origin == null)
		{
			return null;
		}
		
		if(_MyParentNmeScript.Dead) {return null; }

		targetReached = false;
		
		// The helper is created only once, at the origin's position and under this enemy's parent,
		// and it is reused afterwards.
		if(fakeTarget == null)
		{
			fakeTarget = new GameObject(this.name + "Fake Target");
            fakeTarget.transform.position = origin.transform.position;
			fakeTarget.transform.parent = tr.parent;
		}
		
		Vector3 mainV = GetTarget().transform.position;
		
		Vector3 fakeV = mainV;
		
		Vector2 randomOffset = Vector2.zero;


		randomOffset = RandomOnUnitCircle(minMaxDistanceFromOrigin.x, minMaxDistanceFromOrigin.y);

		mainV = _MyParentNmeScript.GetTarget(headToParameters).transform.position;

		fakeV = new Vector3(
			mainV.x + randomOffset.x,
			mainV.y,
			mainV.z + randomOffset.y);
		
		
		Vector3 feetPos = transform.position;
		NNInfo nn = AstarPath.active.GetNearest(fakeV, _MyParentNmeScript.myNNConstraint);
		if(nn.node.Walkable)
		
		{
			// If the nearest node is not walkable, the helper is placed at the enemy's own
			// position instead.
			feetPos = (Vector3)nn.node.position;   
		}
		
			fakeTarget.transform.position = feetPos;
		
			SetMoveTarget(fakeTarget);
			
			TrySearchPath();
			
			return fakeTarget;

	}

	/// <summary>
	/// Compares squared flat distances, with the limit excluded. A limit of 3 becomes 9, so a
	/// target 3 units away is out of range.
	/// </summary>
	public bool IsInRange(Vector3 startPos, Vector3 targetPos, float distMax)
	{
		distMax *= distMax;

		float dist = XZSqrMagnitude(targetPos, startPos);
		
		return dist < distMax;
	}

	public bool IsInRange(Vector3 targetPos, float distMax)
	{
		return IsInRange(tr.position, targetPos, distMax);
	}

	public GameObject GetTarget()
	{
		return _MyParentNmeScript.GetTarget(headToParameters);
	}

	/// <summary>
	/// Falls back to this object's own position when there is no target.
	/// </summary>
	public Vector3 GetTargetPos()
	{
		GameObject go = GetTarget();

		if (go != null)
		{
			return go.transform.position;
		}

		return transform.position;
	}


	/// <summary>
	/// Tests against the target's own layer plus the obstacle layer.
	/// </summary>
	public bool IsTargetVisible(Vector3 startPos, GameObject target, float radius, float maxDist)
	{
		int layerMask =	1 << target.layer;
		layerMask = layerMask + (1 << ((int)LoF.Layer.Obstacle));

		return IsTargetVisible(startPos, target, radius, maxDist, layerMask);
	}

	/// <summary>
	/// Raises both points by 1 unit and reports any hit on the mask along the way. Points beyond
	/// maxDist never count as a collision.
	/// </summary>
	public bool HasCollisionWith(Vector3 startPos, Vector3 targetPos, float radius, float maxDist, int layerMask)
	{
		targetPos.y += 1.0f;
		startPos.y += 1.0f;

		Vector3 dir = (targetPos - startPos);

		var dist = dir.magnitude;
		dir /= dist;

		//out of range cannot be targeted
		if (dist > maxDist)
		{
			return false;
		}

		//check is something is hiding the target
		RaycastHit hitInfo;
		// The cast goes 0.25 beyond the target distance so that a collider right at the end point
		// is still found.
		if(Physics.SphereCast(startPos, radius, dir, out hitInfo, dist + 0.25f, layerMask))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The first hit decides: a collider tagged shield counts as visible, otherwise the hit must be
	/// the target's own GameObject, so any other hit means it is hidden.
	/// </summary>
	public bool IsTargetVisible(Vector3 startPos, GameObject target, float radius, float maxDist, int layerMask)
	{
		Vector3 targetPos = target.transform.position;
		targetPos.y += 1.0f;
		startPos.y += 1.0f;

		Vector3 dir = (targetPos - startPos);
		
		float dist = dir.magnitude;
		dir /= dist;
		
		//five of range cannot be targetted
		if (dist > maxDist)
		{
			return false;
		}
		
		
		//check is something is hiding the target
		RaycastHit hitInfo;
		if(Physics.SphereCast(startPos, radius, dir, out hitInfo, dist + 0.25f, layerMask))
		{
			if(hitInfo.collider.gameObject.tag == "shield")
			{
				return true;
			}
						
			return hitInfo.collider.gameObject == target;
		}

		return false;
	}
	
	/// <summary>
	/// Checks the current target from roughly chest height. It is visible when within 0.7 units,
	/// otherwise only if it is in range, inside a 22.5° half-cone when inFront is set, the cast
	/// origin is clear of obstacles, and the first hit is the target or a shield.
	/// </summary>
	public bool IsTargetVisible(float radius, float maxDist = 100, bool inFront = false)
	{

		GameObject target = GetTarget();

		// The Equals(null) check also catches Unity objects that were destroyed but are still
		// referenced.
		if (target == null || target.Equals(null))
		{
			return false;
		}
			
		Vector3 targetPos = target.transform.position;
		targetPos.y += 1.0f;
		Vector3 startPos = tr.position;
		startPos.y += 1.0f;
		
		
		Vector3 dir = (targetPos - startPos);
		
		float dist = dir.magnitude;
		dir /= dist;

        //out of range cannot be targeted
        if (dist > maxDist)
        {
            return false;
        }


		//to close can be considerated visible
		if (dist < 0.7f)
		{
			return true;
		}
		
		if (inFront)
		{
			float angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(tr.forward, dir), -1.0f, 1.0f)) * Mathf.Rad2Deg;
			if (angle > 22.5f)
			{
				return false;
			}
		}
		
		int layerMask;
		
		//is target stuck inside walls ?
		layerMask = 1 << ((int)LoF.Layer.Obstacle);
		// Checks the cast origin, which is this enemy's raised position, for overlap with
		// obstacles.
		if (Physics.CheckSphere(startPos, radius, layerMask))
		{
			return false;
		}

		// The mask of 31 keeps the shift within the 32 layers.
		layerMask = layerMask + (1 << (target.layer & 31));
		
		//check is something is hiding the target
		RaycastHit hitInfo;
		if(Physics.SphereCast(startPos, radius, dir, out hitInfo, dist + 0.25f, layerMask))
		{

			if( hitInfo.collider.gameObject.tag == "shield" )
			{
				return true;
			}
			
			return hitInfo.collider.gameObject == target;
		}

        return false;
	}
	

	
	/// <summary>
	/// Linear scan of the enemy's active buffs for the given type.
	/// </summary>
	public bool IsOnBuff(nmeBuffTypeEnum buff)
	{
		if(_MyParentNmeScript.buffParameters.buffList.Count > 0)
		{
			for(int i = 0; i < _MyParentNmeScript.buffParameters.buffList.Count; i++)
			{
				Nme_BuffItem curItem = _MyParentNmeScript.buffParameters.buffList[i];
				
				if(curItem.buffType == buff)
					return true;
			}	        	
		}
		
		return false;
	}

	/// <summary>
	/// Squared distance on the horizontal plane only; the Y values are ignored.
	/// </summary>
	public float XZSqrMagnitude (Vector3 a, Vector3 b)
	{
		float dx = b.x-a.x;
		float dz = b.z-a.z;
		return dx*dx + dz*dz;
	}

	public Vector3 GetFeetPosition()
	{
		return _MyParentNmeScript.GetFeetPosition();
	}

	/// <summary>
	/// Angles are in degrees, and X and Z use separate random radii, so the points lie in an
	/// ellipse-shaped band rather than on a ring.
	/// </summary>
	protected Vector2 RandomOnUnitCircleWithAngle(float minAngle, float maxAngle, float minDistance, float maxDistance)
	{
		float x = 0;
		float y = 0;
		float angle = 0;
		
		float ANGLE = (float)UnityEngine.Random.Range(minAngle, maxAngle);
		float DISTANCE_X = (float)UnityEngine.Random.Range(minDistance, maxDistance);       
		float DISTANCE_Z = (float)UnityEngine.Random.Range(minDistance, maxDistance);

		angle = ANGLE * Mathf.PI / 180;
		
		x = DISTANCE_X * Mathf.Cos(angle);
		y = DISTANCE_Z * Mathf.Sin(angle);
		
		return new Vector2(x, y);
	}

	/// <summary>
	/// Rotates dir around Y by a random angle and rescales it to a random length, returning its XZ
	/// part.
	/// </summary>
	public static Vector2 RandomOnUnitCircleDirection(Vector3 dir, float minDistance, float maxDistance, float minAngle, float maxAngle)
	{
		float ANGLE = UnityEngine.Random.Range(minAngle, maxAngle);
		float dist = UnityEngine.Random.Range(minDistance, maxDistance);

		Vector3 newDir = Quaternion.Euler(0, ANGLE, 0 ) * dir;
		newDir.Normalize();

		newDir *= dist;

		return new Vector2(newDir.x, newDir.z);
	}

	/// <summary>
	/// Random direction scaled to a random length in [min, max], giving a point on a ring.
	/// </summary>
	protected Vector2 RandomOnUnitCircle(float minDistance, float maxDistance)
	{
		float DISTANCE = UnityEngine.Random.Range(minDistance, maxDistance);
		Vector2 point = UnityEngine.Random.insideUnitCircle;
		point.Normalize();
		
		point *= DISTANCE;
		
		return point;
	}
	
	public scr_NmeMain GetParent()
	{
		return _MyParentNmeScript;
	}

	/// <summary>
	/// Overloads that forward to the same prediction with the current avatar.
	/// </summary>
	protected Vector3 GetAvatarVariablePredictedPos(float prediction, float maxDist = 8)

	{
		return GetAvatarVariablePredictedPos(scr_GOList.Instance.GetCurrentAvatarScript(), prediction, maxDist);
	}

	/// <summary>
	/// While a bait exists it is aimed at directly; otherwise the avatar's position is pushed ahead
	/// along its velocity.
	/// </summary>
	protected Vector3 GetAvatarPredictedPos(scr_Avatar av, float prediction)
	{
		if(scr_GOList.Instance.GetBait())
		{
			return scr_GOList.Instance.GetBait().transform.position;
		}

		return av.tr.position + GetAvatarPrediction(av, prediction);
	}

	protected Vector3 GetAvatarVariablePredictedPos(scr_Avatar av, float prediction, float maxDist = 8)
	{
		if(scr_GOList.Instance.GetBait())
		{
			return scr_GOList.Instance.GetBait().transform.position;
		}

		return av.tr.position + GetAvatarVariablePrediction(av, prediction, maxDist);
	}

	protected Vector3 GetAvatarVariablePrediction(float prediction, float maxDist = 8)

	{
		if(scr_GOList.Instance.GetBait())
		{
			return Vector3.zero;
		}

		return GetAvatarVariablePrediction(scr_GOList.Instance.GetCurrentAvatarScript(), prediction, maxDist);
	}

	/// <summary>
	/// Scales the lead by squared distance over squared maxDist. An avatar 4 units away with
	/// maxDist 8 gets 16/64, a quarter of the given prediction.
	/// </summary>
	protected Vector3 GetAvatarVariablePrediction(scr_Avatar av, float prediction, float maxDist)
	{
		if(scr_GOList.Instance.GetBait())
		{
			return Vector3.zero;
		}

		float dist = (av.tr.position - tr.position).sqrMagnitude;
		prediction *= dist / (maxDist * maxDist);
		return av.GetController().velocity * prediction * 0.117f;
	}

	protected Vector3 GetAvatarPrediction(scr_Avatar av, float prediction)
	{
		if(scr_GOList.Instance.GetBait())
		{
			return Vector3.zero;
		}

		return av.GetController().velocity * prediction * 0.117f;
	}

	/// <summary>
	/// A kamikaze enemy explodes instead of striking; true tells the callers the attack is already
	/// handled.
	/// </summary>
	private bool CheckForKamikaze()
	{

		if(_MyParentNmeScript.generalParameters.kamikaze)
		{
			_MyParentNmeScript.KamikazeExplosion();
			return true;
		}

		return false;
	}

	public void TryDealDamage()
	{
		TryDealDamage(GetTarget());
	}
	
	/// <summary>
	/// The kamikaze check runs before the death check. The base CanDealDamage always refuses, so
	/// damage only goes through in subclasses that override it.
	/// </summary>
	public virtual void TryDealDamage(GameObject target)
	{
		if(CheckForKamikaze())
		{
			return;
		}
		
		if(_MyParentNmeScript.Dead)
		{
			return;
		}

		if(!target)
		{
			return;
		}
		
		if (!CanDealDamage(target.transform))
		{
			return;
		}

		DealDamage(target);
	}

	/// <summary>
	/// Skips the CanDealDamage test and only acts when the state heads for the avatar or bait.
	/// </summary>
	public void DealDamage()
	{
		if(CheckForKamikaze())
		{
			return;
		}
		
		if(headToParameters.headTo != headToEnum.AvatarOrBait)
		{
			return;
		}

		GameObject target = GetTarget();
		if(!target)
		{
			return;
		}

		DealDamage(target);
	}

	// returns true if he dealt damage
	protected virtual bool DealDamage(GameObject target)
	{
		if(CheckForKamikaze())
		{
			return true;
		}
		
		scr_Avatar avatar = target.GetComponent<scr_Avatar>();
		
		if (avatar == null)
		{
			scr_BaitClone bait = target.GetComponent<scr_BaitClone>();

			if(bait == null)
			{
				return false;
			}

			bait.ReceiveDamage();

			return false;
		}

		if(!attackSFXByAnimEvent)
		{
			_MyParentNmeScript.Play_NmeSound(1);
		}
		
		attackSFXByAnimEvent = false;

		return avatar.ReceiveDamage(GetDamage(), name, _MyParentNmeScript, gameObject);
	}

	protected virtual bool CanDealDamage(Transform target)
	{
		Debug.LogWarning("Current State : '" + MyName + "' try to deal damage but is not scripted for it. seen on : " + _MyParentNmeScript.name);
		return false;
	}

	/// <summary>
	/// Melee damage plus the enemy's current bonus.
	/// </summary>
	protected virtual int GetDamage()
	{
		return _MyParentNmeScript.generalParameters.MeleeDamageDealed + _MyParentNmeScript.BonusDamage;
	}
	
}
