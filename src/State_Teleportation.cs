/*
 * Teleports the enemy to a random walkable point in a ring around its target, inside a cone in
 * front of or behind it. StartBehavior resets the counter and cone and runs one search. Without
 * dependOnAnimation it also lets UpdateBehavior call TryTeleport each frame; otherwise the
 * Teleport animation event gives that permission. FindNewtarget tries five random rays and widens
 * the cone after each miss, and attempts stop after five searches in total, counting
 * StartBehavior's. ArrivedToDestination reports FAILURE to end the behavior.
 */
using LoF;
using Pathfinding;
using UnityEngine;
using System.Collections;

public class State_Teleportation : scr_BehaviorState
{
    [SerializeField]
    public State_BurstMove_Parameters burstMoveParameters;
    /// <summary>
    /// Full width in degrees of the searched cone; StartBehavior and Teleport reset the tested
    /// width to this value.
    /// </summary>
    public float angle;
    /// <summary>
    /// Degrees added to the tested cone after each missed ray; the half-angle is capped at 180.
    /// </summary>
    public float incrementValueAngleAfterEachTry;

    public bool isFront = true;
    public bool dependOnAnimation;

    public bool useTeleportationFx;
    public GameObject teleportationFx;
    public float teleportationFx_AutoDestructDelai;
    public bool useTeleportationFXOnDestination;

    public bool useDelayInSfx;
    public float sfxDelayFlyOut;
    public float sfxDelayFlyIn;

    bool _IsEnabled = false;
    bool _IsValidDestination = false;
    /// <summary>
    /// Lets UpdateBehavior attempt a move; it is cleared after a move or once the attempt limit is
    /// reached.
    /// </summary>
    bool _CanTeleport;

    Vector3 _Destination;
    float _AngleTested;
    /// <summary>
    /// Counts FindNewtarget calls since StartBehavior, including the call made there.
    /// </summary>
    int _FindDestinationTry;

    public State_Teleportation() { }

    public override string MyName { get { return "Teleportation State"; } }

    public override void Awake()
    {
        base.Awake();
    }

    public override void StartBehavior()
    {
        base.StartBehavior();

        _MyParentNmeScript.RemoveIndicator();
        _FindDestinationTry = 0;
        _AngleTested = angle;
        _CanTeleport = !dependOnAnimation;

        FindNewtarget();

        _IsEnabled = true;

        if (useTeleportationFx && teleportationFx != null)
        {
            scr_Pooler.instance.InstantiateFXFromPool(teleportationFx, tr.position, Quaternion.identity, null, teleportationFx_AutoDestructDelai);
        }

        if (!dependOnAnimation)
        {
            StartCoroutine(PlayTeleportSfx(true));
        }
    }

    public override void EndBehavior(bool resetCool = true)
    {
        _MyParentNmeScript.AddIndicator();
        base.EndBehavior(resetCool);
    }

    /// <summary>
    /// Stays RUNNING; ArrivedToDestination sets FAILURE to finish.
    /// </summary>
    public override BehaviorUpdateResult UpdateBehavior()
    {
        if (_CanTeleport)
        {
            TryTeleport();
        }

        return BehaviorUpdateResult.RUNNING;
    }

    //Call in anim
    public void Teleport()
    {
        // Animation event: allows the next UpdateBehavior to search and move, and narrows the cone
        // back to its base width without resetting the attempt count.
        _CanTeleport = true;
        _AngleTested = angle;
    }

    void TryTeleport()
    {
        //Fail to find Destination
        if (_FindDestinationTry >= 5)
        {
            _CanTeleport = false;

            if (!dependOnAnimation)
            {
                ArrivedToDestination();
            }
            return;
        }

        FindNewtarget();

        if (_IsValidDestination)
        {
            _MyParentNmeScript.RemoveBuff("Chain");
            // The position jumps straight to the destination, after the Chain buff is removed.
            transform.position = _Destination;
            _CanTeleport = false;

            if (!dependOnAnimation)
            {
                ArrivedToDestination();
                StartCoroutine(PlayTeleportSfx(true));
            }

            if (useTeleportationFXOnDestination && teleportationFx != null)
            {
                scr_Pooler.instance.InstantiateFXFromPool(teleportationFx, tr.position, Quaternion.identity, null, teleportationFx_AutoDestructDelai);
            }
        }
    }

    //Call at end anim
    public void ArrivedToDestination()
    {
        if (!dependOnAnimation)
        {
            StartCoroutine(PlayTeleportSfx(false));
        }

        updateResult = BehaviorUpdateResult.FAILURE;
    }

    /// <summary>
    /// Editor gizmos that mirror FindNewtarget: the min and max rings around the target and the two
    /// edges of the cone currently tested.
    /// </summary>
    void OnDrawGizmos()
    {
        if (Application.isPlaying && _IsEnabled)
        {
            Transform target = GetTarget().transform;
            Vector3 targetPos = target.position;
            targetPos.y = 1;

            Vector3 forwardForAngle;

            if (headToParameters.headTo == headToEnum.AvatarOrBait && isFront)
            {
                // Following the avatar direction
                forwardForAngle = scr_GOList.Instance.GetCurrentAvatarScript().GetDirection();
            }
            else
            {
                // Following the target/nme forward
                forwardForAngle = isFront ? target.forward.normalized : -target.forward.normalized;
            }

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(targetPos, burstMoveParameters.minRangeAroundAvatar);
            Gizmos.DrawWireSphere(targetPos, burstMoveParameters.maxRangeAroundAvatar);

            Gizmos.color = Color.black;
            float halfAngle = _AngleTested / 2;
            Quaternion negRot = Quaternion.AngleAxis(-halfAngle, Vector3.up);
            Quaternion posRot = Quaternion.AngleAxis(halfAngle, Vector3.up);

            // First Ray
            Vector3 direction = negRot * forwardForAngle;
            Gizmos.DrawRay(targetPos, direction * burstMoveParameters.maxRangeAroundAvatar);

            // Second Ray
            direction = posRot * forwardForAngle;
            Gizmos.DrawRay(targetPos, direction * burstMoveParameters.maxRangeAroundAvatar);
        }
    }

    /// <summary>
    /// Example: base angle 60 with increment 30 tests rays within ±30, ±45, ±60, ±75 and ±90
    /// degrees. The widened angle carries over into the next call. Each ray ends at a random
    /// distance between the ring radii and is replaced by its nearest graph node. The node is kept
    /// only if it is walkable, passes both range checks against the target and passes the collision
    /// check.
    /// </summary>
    public void FindNewtarget()
    {
        Transform target = GetTarget().transform;
        Vector3 targetPos = target.position;
        // Rays start at height 1, while the range and collision checks use the target's real
        // position.
        targetPos.y = 1;

        Vector3 forwardForAngle;
        if (headToParameters.headTo == headToEnum.AvatarOrBait && isFront)
        {
            // Following the avatar direction
            forwardForAngle = scr_GOList.Instance.GetCurrentAvatarScript().GetDirection();
        }
        else
        {
            // Following the target/nme forward
            forwardForAngle = isFront ? target.forward.normalized : -target.forward.normalized;
        }

        float minDistance = burstMoveParameters.minRangeAroundAvatar;
        float maxDistance = burstMoveParameters.maxRangeAroundAvatar;

        int layerTmp = 1 << Layer.Obstacle;
        // Walls are obstacle and outer-boundary layers; the & 31 keeps the shift count below 32.
        layerTmp += (1 << (Layer.OuterBoundary & 31));

        _IsValidDestination = false;

        // Try 5 fois
        for (int i = 0; i < 5; ++i)
        {
            float halfAngle = Mathf.Min(180.0f, _AngleTested / 2);
            float dirAngle = Random.Range(-halfAngle, +halfAngle);

            Quaternion rot = Quaternion.AngleAxis(dirAngle, Vector3.up);

            Ray ray = new Ray(targetPos, rot * forwardForAngle);

            Vector3 destinationAtRandomDistance = ray.GetPoint(Random.Range(minDistance, maxDistance));

            NNInfo info = AstarPath.active.GetNearest(destinationAtRandomDistance, _MyParentNmeScript.myNNConstraint);

            Vector3 realDestination = (Vector3)info.node.position;

            float distance = (realDestination - target.position).magnitude;

            //Is at min distance
            bool isAtMinDistance = IsInRange(realDestination, target.position, minDistance);

            //Is in Max distance
            bool isAtMaxDistance = IsInRange(realDestination, target.position, maxDistance);

            //Check for wall
            bool hasCollision = HasCollisionWith(target.position, realDestination, 0.15f, distance, layerTmp);

            //Destination + wall radius
            if (info.node.Walkable == true
                && !isAtMinDistance
                && isAtMaxDistance
                && !hasCollision)
            {
                _Destination = realDestination;
                _IsValidDestination = true;

                break;
            }

            _AngleTested += incrementValueAngleAfterEachTry;
        }

        _FindDestinationTry += 1;
    }

    //Call in appear
    public void PlayTeleportSfxFlyOutFromAnimEvent()
    {
        StartCoroutine(PlayTeleportSfx(true));
    }

    //Call in appear
    public void PlayTeleportSfxFlyInFromAnimEvent()
    {
        StartCoroutine(PlayTeleportSfx(false));
    }

    IEnumerator PlayTeleportSfx(bool flyOut)
    {
        // Fly-out and fly-in use separate delays and separate parent sound indices; with no delay,
        // the sound plays in the call that starts the coroutine.
        if (useDelayInSfx)
        {
            yield return new WaitForSeconds(flyOut ? sfxDelayFlyOut : sfxDelayFlyIn);
        }

        _MyParentNmeScript.Play_NmeSound(flyOut ? 10 : 11);
    }
}
