/*
 * Moves the enemy in a straight line to a walkable point past its target, hiding it and switching
 * off its colliders while it travels. StartBehavior calls StartShadowWalk, which asks
 * TryShadowWalkThrough for a pathfinding node. When a node is found, that search also starts
 * ShadowWalkCo, and StartShadowWalk swaps in the shadow material and disables the colliders; when
 * none is found, it reports FAILURE at once. ShadowWalkCo advances the position in fixed steps and
 * raises animator flags, then calls EndShadowWalk, which restores everything, unfreezes the state
 * and reports FAILURE. Speed and distance are rolled once in Awake.
 */
using System.Collections;
using LoF;
using Pathfinding;
using UnityEngine;

[System.Serializable]
public class State_ShadowWalk : scr_BehaviorState
{
    public bool useRandomShadowWalkSpeed;
    public float fixedShadowWalkSpeed;
    public float minRandomShadowWalkSpeed;
    public float maxRandomShadowWalkSpeed;
    /// <summary>
    /// Speed in units per second used by ShadowWalkCo to turn travel distance into travel time;
    /// Awake overwrites it, so only the fixed or random source fields matter.
    /// </summary>
    public float realShadowWalkSpeed;

    public bool useRandomDistanceBehindPlayer;
    public float fixedDistanceBehindPlayer;
    public float minRandomDistanceBehindPlayer;
    public float maxRandomDistanceBehindPlayer;
    /// <summary>
    /// How far past the target, along the line from the enemy through the target, the first
    /// candidate lies; together with amountDecreaseByRetry it also sets how many candidates are
    /// tried.
    /// </summary>
    public float realDistanceBehindPlayer;

    public bool useWarning;
    public float warningDuration;

    /// <summary>
    /// Step length that turns realDistanceBehindPlayer into a candidate count: 5 and 2 give
    /// CeilToInt(2.5), which is 3.
    /// </summary>
    public float amountDecreaseByRetry;

    /// <summary>
    /// Seconds added to the travel time before the position leaves the start point; ShadowWalkCo
    /// starts its progress negative by this share.
    /// </summary>
    public float timeBeforeShadowWalking = 0.15f;
    /// <summary>
    /// How many seconds before the end of travel the ShadowWalkEnd animator flag is raised.
    /// </summary>
    public float timeBeforeStartingAnimEnd = 0.35f;

    /// <summary>
    /// Horizontal distance to the avatar under which the Attack flag is set during travel; Awake
    /// squares it once.
    /// </summary>
    public float attackRadius;

    public bool activeAnotherTriggerOnShadowWalk;
    public GameObject colliderObject;

    public Material shadowWalkMat;
    public GameObject preShadowWalkFxPrefab;

    public GameObject shadowWalkTrail;

    public bool showShadowWalkDebug;

    bool _OnState;
    float _RadiusForSphereCast;

    /// <summary>
    /// Renderer materials saved by StartShadowWalk and put back by EndShadowWalk.
    /// </summary>
    Material _NormalMat;
    Material _NormalMatSecond;
    float _SqrAttackRadius;

    public State_ShadowWalk() { }

    public override string MyName { get { return "ShadowWalk State"; } }

    public override void Awake()
    {
        base.Awake();

        if (shadowWalkTrail != null)
        {
            shadowWalkTrail.SetActive(false);
        }

        realShadowWalkSpeed = GiveMeValue(useRandomShadowWalkSpeed, fixedShadowWalkSpeed, minRandomShadowWalkSpeed, maxRandomShadowWalkSpeed);
        realDistanceBehindPlayer = GiveMeValue(useRandomDistanceBehindPlayer, fixedDistanceBehindPlayer, minRandomDistanceBehindPlayer, maxRandomDistanceBehindPlayer);
        _SqrAttackRadius = attackRadius * attackRadius;

        _RadiusForSphereCast = _MyParentNmeScript.myColliderRadius;
        if (_RadiusForSphereCast == 0)
            _RadiusForSphereCast = 0.5f;

        // The extra trigger object starts hidden and is only shown while a shadow walk is under
        // way.
        if (activeAnotherTriggerOnShadowWalk)
        {
            colliderObject.SetActive(false);
        }
    }

    public override void StartBehavior()
    {
        base.StartBehavior();

        StartShadowWalk();
    }
    /// <summary>
    /// Assigns the same material to the first two parent renderers, so MyMeshRenderer must hold at
    /// least two entries.
    /// </summary>
    void SetMaterial(Material mat)
    {
        for (int i = 0; i < 2; i++)
        {
            Renderer renderer = _MyParentNmeScript.MyMeshRenderer[i];
            renderer.material = mat;
        }
    }

    public override void EndBehavior(bool resetCool = true)
    {
        base.EndBehavior(resetCool);
    }

    /// <summary>
    /// Stays RUNNING; the behavior finishes when StartShadowWalk or EndShadowWalk sets updateResult
    /// to FAILURE.
    /// </summary>
    public override BehaviorUpdateResult UpdateBehavior()
    {
        return BehaviorUpdateResult.RUNNING;
    }

    /// <summary>
    /// The path search already starts the movement coroutine, so the trail, colliders and material
    /// below change in the same frame, before the coroutine resumes.
    /// </summary>
    public void StartShadowWalk()
    {
        if (TryShadowWalkThrough())
        {
            _MyParentNmeScript.SetShadowWalk(true);
            if (activeAnotherTriggerOnShadowWalk)
            {
                colliderObject.SetActive(true);
            }

            if (shadowWalkTrail != null)
            {
                shadowWalkTrail.SetActive(true);
            }

            // The capsule colliders and the avatar collider stay off for the whole move;
            // EndShadowWalk turns each of them back on.
            foreach (var collider in _MyParentNmeScript.myCapsuleColliders)
            {
                collider.enabled = false;
            }

            _MyParentNmeScript.movingParameters.avatarCollider.enabled = false;

            // The materials are read before the swap so EndShadowWalk can restore them; reading
            // .material gives a per-renderer instance.
            _NormalMat = _MyParentNmeScript.MyMeshRenderer[0].material;
            _NormalMatSecond = _MyParentNmeScript.MyMeshRenderer[1].material;
            SetMaterial(shadowWalkMat);

            _MyParentNmeScript.Play_NmeSound(10);
        }
        else
        {
            // No walkable node was found, so the behavior fails with no visual change.
            updateResult = BehaviorUpdateResult.FAILURE;
        }
    }

    /// <summary>
    /// Moves tr from start to end using a normalized progress s. Example: dist 10, speed 20 and a
    /// 0.15 s lead-in give time 0.65 and rate about 1.54; moveStart is about 0.23 and, with 0.35 s,
    /// endStart is about 0.46. s starts at -0.23, and Lerp clamps it, so the enemy holds still
    /// until s passes 0.
    /// </summary>
    public IEnumerator ShadowWalkCo(Vector3 startPosition, Vector3 endPosition)
    {
        if (preShadowWalkFxPrefab)
        {
            scr_Pooler.instance.InstantiateFXFromPool(preShadowWalkFxPrefab, tr.position, tr.rotation, tr.parent);
        }

        if (useWarning)
        {
            yield return new WaitForSeconds(warningDuration);
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.shadowwalks.woosh);

        // Travel stays at the start height, so the node's Y is dropped.
        endPosition.y = startPosition.y;

        float dist = (endPosition - startPosition).magnitude;
        // A near-zero distance skips the move and restores everything at once.
        if (dist <= 0.01f)
        {
            EndShadowWalk();
            yield break;
        }

        float time = timeBeforeShadowWalking + (dist / realShadowWalkSpeed);

        // The lower bound keeps rate finite.
        time = Mathf.Max(0.01f, time);

        float rate = 1f / time;

        float endStart = (time - timeBeforeStartingAnimEnd) * rate;
        float moveStart = timeBeforeShadowWalking * rate;

        float s = -moveStart;

        // Look at the direction
        tr.RotateToward(endPosition);
        // Each pass advances progress by one fixed timestep, matching the WaitForFixedUpdate
        // yield.
        while (s < 1.0f)
        {
            tr.position = Vector3.Lerp(startPosition, endPosition, s);

            if (XZSqrMagnitude(tr.position, scr_GOList.Instance.GetCurrentAvatarScript().tr.position) < _SqrAttackRadius)
            {
                // Once set, the Attack flag stays true until EndShadowWalk clears it.
                _MyParentNmeScript.myAnimator.SetBool("Attack", true);
            }
            if (s > endStart)
            {
                _MyParentNmeScript.myAnimator.SetBool("ShadowWalkEnd", true);
            }

            yield return new WaitForFixedUpdate();
            s += Time.fixedDeltaTime * rate;
        }
        EndShadowWalk();
    }

    /// <summary>
    /// Undoes what StartShadowWalk set up: trail, saved materials, colliders, trigger object,
    /// shadow-walk flag and both animator flags. It then reports FAILURE.
    /// </summary>
    void EndShadowWalk()
    {
        if (shadowWalkTrail != null)
        {
            shadowWalkTrail.SetActive(false);
        }

        _MyParentNmeScript.MyMeshRenderer[0].material = _NormalMat;
        _MyParentNmeScript.MyMeshRenderer[1].material = _NormalMatSecond;
        foreach (var collider in _MyParentNmeScript.myCapsuleColliders)
        {
            collider.enabled = true;
        }
        _MyParentNmeScript.movingParameters.avatarCollider.enabled = true;

        if (activeAnotherTriggerOnShadowWalk)
        {
            colliderObject.SetActive(false);
        }

        _MyParentNmeScript.SetShadowWalk(false);
        _MyParentNmeScript.UnfreezeTheState();

        _MyParentNmeScript.myAnimator.SetBool("Attack", false);
        _MyParentNmeScript.myAnimator.SetBool("ShadowWalkEnd", false);
        _MyParentNmeScript.Play_NmeSound(11);

        updateResult = BehaviorUpdateResult.FAILURE;
    }

    /// <summary>
    /// Tests candidates on the segment from the far point back to the current avatar and moves
    /// toward the first walkable node. Example: 3 candidates use Lerp factors 0, 0.5 and 1, so the
    /// last one is the avatar's own position. A single candidate tests only the far point, and a
    /// zero distance gives no candidates and returns false.
    /// </summary>
    private bool TryShadowWalkThrough()
    {
        Vector3 avatarPos = scr_GOList.Instance.GetCurrentAvatar().transform.position;
        Vector3 destination = GetShadowWalkDestination(realDistanceBehindPlayer);

        float retryTimes = Mathf.CeilToInt(realDistanceBehindPlayer / amountDecreaseByRetry);

        for (int i = 0; i < retryTimes; ++i)
        {
            NNInfo info = AstarPath.active.GetNearest((Vector3.Lerp(destination, avatarPos, retryTimes > 1.0f ? i / (retryTimes - 1.0f) : 0.0f)), _MyParentNmeScript.myNNConstraint);

            if (info.node == null)
            {
                continue;
            }
            Vector3 realDestination = (Vector3)info.node.position;

            if (showShadowWalkDebug)
            {
                Debug.DrawLine(realDestination, realDestination + Vector3.up * 5.0f, Color.red, 2.0f);
            }

            if (info.node.Walkable)
            {
                // The enemy turns to face the chosen node before the coroutine starts.
                LookAt(realDestination - tr.position);
                StartCoroutine(ShadowWalkCo(tr.position, realDestination));

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Extends the enemy-to-target direction past the target. Example: enemy at the origin, target
    /// at (0,0,4) and distance 3 give (0,0,7). If the enemy stands on the target, the normalized
    /// direction is zero and the target position itself is returned.
    /// </summary>
    private Vector3 GetShadowWalkDestination(float distToAddAfterPlayer)
    {
        Vector3 avatarPos = _MyParentNmeScript.GetTarget(headToParameters).transform.position;

        Vector3 toAv = (avatarPos - tr.position).normalized;

        Vector3 destination = avatarPos + toAv * distToAddAfterPlayer;

        if (showShadowWalkDebug)
        {
            Debug.DrawLine(avatarPos + Vector3.up * 5.0f, avatarPos + Vector3.up * 10.0f, Color.white, 5.0f);
            Debug.DrawLine(destination + Vector3.up * 5.0f, destination + Vector3.up * 10.0f, Color.black, 5.0f);
        }

        return destination;
    }
        
    /// <summary>
    /// The float overload of Random.Range can return either bound.
    /// </summary>
    private float GiveMeValue(bool random, float fixedValue, float minValue, float maxValue)
    {
        return random ? Random.Range(minValue, maxValue) : fixedValue;
    }
}
