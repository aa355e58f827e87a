/*
 * Spawns a timed asset at a point the target is expected to reach, optionally checking that the
 * point is ground. StartBehavior runs StartSpawn once. It picks a point with
 * ChooseTargetPointToSpawnOnPrediction and validates it with CheckThePosition. It then spawns one
 * asset, plus a second on the avatar when enabled and far enough, records each in the parent's
 * owned assets and ends the behavior within the same call. SpawnTheAsset sets a destroy timer and,
 * while a warning runs, keeps the asset's collider off until EndWarning enables it.
 */
using System.Collections;
using UnityEngine;
using LoF;
using Pathfinding;

[System.Serializable]
public class State_SpawnAsset : scr_BehaviorState
{
    public bool destroyAssetOnDeath;
    public bool checkForGround;
    public GameObject assetToSpawn;
    public float assetDuration;
    public DifficultyFloat assetDurationDiff;
    public bool useWarning;
    public float warningDuration;

    public float radiusForCheck;
    /// <summary>
    /// Passed to GetAvatarPredictedPos when the target is the avatar; for any other target it is a
    /// forward offset in world units.
    /// </summary>
    public float distanceOfPrediction;

    public bool spawnDoubleAsset;

    /// <summary>
    /// Set at the start of StartSpawn and cleared by EndBehavior; UpdateBehavior reports RUNNING
    /// while it is set.
    /// </summary>
    bool _OnSpawnAsset;
    Vector3 _PositionToSpawn;

    public State_SpawnAsset() { }

    public override string MyName { get { return "Spawn Asset State"; } }

    public override void Awake()
    {
        base.Awake();
        _OnSpawnAsset = false;
    }

    public override void StartBehavior()
    {
        base.StartBehavior();

        StartSpawn();
    }

    public override void EndBehavior(bool resetCool = true)
    {
        _OnSpawnAsset = false;
        _MyParentNmeScript.UnfreezeTheState();

        base.EndBehavior(resetCool);
    }

    public override BehaviorUpdateResult UpdateBehavior()
    {
        if (_OnSpawnAsset)
        {
            return BehaviorUpdateResult.RUNNING;
        }

        return base.UpdateBehavior();
    }

    void StartSpawn()
    {
        _OnSpawnAsset = true;

        _PositionToSpawn = ChooseTargetPointToSpawnOnPrediction();

        if (!CheckThePosition(_PositionToSpawn))
        {
            EndBehavior();
            return;
        }

        // Each spawned asset faces along the line from the avatar to the spawn point.
        Vector3 forward = _PositionToSpawn - scr_GOList.Instance.GetCurrentAvatar().transform.position;

        GameObject go = SpawnTheAsset(_PositionToSpawn, forward, useWarning);
        _MyParentNmeScript.MyCurrentOwnedAsset.Add(go);

        if (spawnDoubleAsset)
        {
            Vector3 toAvatar = _PositionToSpawn - scr_GOList.Instance.GetCurrentAvatar().transform.position;
            // The second asset goes on the avatar itself, and only when the first point is more
            // than 2 units away, compared as squared lengths against 4.
            if (toAvatar.sqrMagnitude > 2.0f * 2.0f)
            {
                GameObject go2 = SpawnTheAsset(scr_GOList.Instance.GetCurrentAvatar().transform.position, forward, useWarning);
                _MyParentNmeScript.MyCurrentOwnedAsset.Add(go2);
            }
        }

        EndBehavior();
    }

    void EndSpawn()
    {
        updateResult = BehaviorUpdateResult.FAILURE;
    }

    /// <summary>
    /// Casts a sphere of radiusForCheck 10 units down from 5 units above the point, against the
    /// obstacle and ground layers. The point passes only when the first hit is tagged ground, so an
    /// obstacle hit or no hit fails it.
    /// </summary>
    private bool CheckThePosition(Vector3 posToCheck)
    {
        if (!checkForGround)
        {
            return true;
        }

        int layerTmp = 1 << Layer.Obstacle;
        layerTmp += (1 << (Layer.Ground & 31));
        Vector3 origin = posToCheck + Vector3.up * 5.0f;

        RaycastHit hit;

        if (Physics.SphereCast(origin, radiusForCheck, Vector3.down, out hit, 10.0f, layerTmp))
        {
            return hit.collider.CompareTag("ground");
        }

        return false;
    }

    GameObject SpawnTheAsset(Vector3 pos, Vector3 forward, bool warning)
    {
        _MyParentNmeScript.DestroyOwnedAssetOnDeath = destroyAssetOnDeath;

        _MyParentNmeScript.Play_NmeSound(10);

        //create wall
        GameObject wall = Instantiate(assetToSpawn, pos, _MyParentNmeScript.GetTarget(headToParameters).transform.rotation) as GameObject;
        // This forward direction replaces the target-based rotation given to Instantiate.
        wall.transform.forward = forward;

        scr_NmeWall script = wall.GetComponent<scr_NmeWall>();
        if (script)
        {
            // With a warning, the collider starts off, and EndWarning turns it on after
            // warningDuration. The coroutine runs on the asset's own component, which ties it to
            // the asset rather than to this state.
            script.EnableCollider(!warning);

            if (warning)
            {
                script.StartCoroutine(EndWarning(script, warningDuration));
            }
        }

        // The lifetime includes the warning: assetDuration 5 and warningDuration 1 keep the asset
        // for 6 seconds.
        Destroy(wall, assetDuration + (useWarning ? warningDuration : 0));

        return wall;
    }

    IEnumerator EndWarning(scr_NmeWall wall, float duration)
    {
        yield return new WaitForSeconds(duration);
        wall.EnableCollider(true);
    }

    /// <summary>
    /// For the avatar, the predicted point moves to the nearest node of graph 1 while levitation is
    /// active, or graph 0 otherwise. The move happens only when the node lies more than about 0.7
    /// units away horizontally (squared 0.5), and the node keeps the predicted height. With no
    /// node, the target's own position is used.
    /// </summary>
    Vector3 ChooseTargetPointToSpawnOnPrediction()
    {
        Vector3 posToSpawn;
        var targetTransform = _MyParentNmeScript.GetTarget(headToParameters).transform;

        scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
        if (targetTransform == avatar.tr)
        {
            posToSpawn = GetAvatarPredictedPos(avatar, distanceOfPrediction);

            NNConstraint constraint = new NNConstraint();
            constraint.graphMask = scr_PowerInfoManager.instance.passive.levitation.IsActive ? (1 << 1) : (1 << 0);
            NNInfo info = AstarPath.active.GetNearest(posToSpawn, constraint);

            if (info.node == null)
            {
                return targetTransform.position;
            }

            Vector3 realDestination = (Vector3)info.node.position;
            realDestination.y = posToSpawn.y;

            if ((posToSpawn - realDestination).sqrMagnitude > 0.5f)
            {
                posToSpawn = realDestination;
            }
        }
        else
        {
            posToSpawn = targetTransform.position + targetTransform.forward * distanceOfPrediction;
        }

        return posToSpawn;
    }
}
