/*
 * Keeps an attack drone circling the current avatar and firing at nearby enemies while the avatar
 * is basic-attacking. Start caches the avatar and its attack parameters. Each Update then checks
 * the avatar, reads its reverse time ratio, moves the drone along its circle and advances the shot
 * timer. Once the delay between shots has passed, it finds the closest enemy in range, picks the
 * best unblocked shooting point and spawns a projectile from it. Firing passes this drone to
 * SetOtherDronesMinimumShootingTime, and ResetMinimumShootingTime lets outside code cap this
 * drone's timer.
 */
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_AttackDrone : MonoBehaviour
{
    public GameObject muzzleFlash;
    public Transform tr { get; set; }
    public List<Transform> shootingPoints;
    public float angle;
    private scr_Avatar _Avatar;
    private scr_AttackPowerManager _Param;
    private float _ShootingTimer;
    private float _TimeRatio;
    private scr_NmeMain _Target;
    private float _TaMainQuiMonteEtQuiDescendTimer = 0f;
    public float taMainQuiMonteEtQuiDescentMaxHeight = 0.33f;
    public float taMainQuiMonteEtQuiDescendTime = 1f;
    private bool _TaMainQuiMonteEtQuiDescendMonte = true;

    // Use this for initialization
    private void Start()
    {
        tr = transform;
        _Avatar = scr_GOList.Instance.GetCurrentAvatar().GetComponent<scr_Avatar>();
        _Param = _Avatar.attack;
    }

    // Update is called once per frame
    private void Update()
    {
        if (CheckForDeath())
        {
            return;
        }
        _TimeRatio = _Avatar.GetReverseTimeRatio();
        UpdatePosition();
        CheckForShooting();
    }

    private bool CheckForDeath()
    {
        // Destroy(this) removes only this component, not the drone object. The method returns true
        // only when the avatar is gone. If the avatar still exists but is dead, it returns false,
        // so the rest of this frame's Update still runs.
        if (!_Avatar || _Avatar.GetDeath())
        {
            Destroy(this);
            return !_Avatar;
        }
        return false;
    }

    public void ResetMinimumShootingTime(float ratio)
    {
        // Caps the timer so that at most the given ratio of the delay counts as elapsed. For
        // example, a delay of 2 and a ratio of 0.25 give a cap of 1.5, so a timer at 1.8 drops to
        // 1.5 and needs 0.5 more scaled seconds before the next shot. A timer already below the
        // cap is left unchanged.
        _ShootingTimer = Mathf.Min((1f - ratio) * _Param.drone.delayBetweenShot, _ShootingTimer);
    }

    private void CheckForShooting()
    {
        // The timer keeps counting while the avatar is not attacking, so the first shot after an
        // attack starts can fire at once.
        _ShootingTimer += Time.deltaTime * _TimeRatio;

        if (!_Avatar.isBasicAttacking)
        {
            return;
        }

        if (_ShootingTimer < _Param.drone.delayBetweenShot)
        {
            return;
        }

        // Backing off by 0.2 before searching means a failed search or a missing usable gun
        // retries after 0.2 scaled seconds instead of on every frame.
        _ShootingTimer -= 0.2f;

        if (!CheckForTarget())
        {
            return;
        }

        Transform bestGun = FindBestGun();

        if (bestGun)
        {
            _ShootingTimer = 0f;
            Shoot(bestGun);
        }
    }

    private bool CheckForTarget()
    {
        // Searches from 0.5 above the avatar. The returned Unity object converts to false when no
        // enemy was found.
        _Target = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(_Avatar.tr.position + new Vector3(0f, 0.5f, 0f), _Param.drone.shootingRange);
        return _Target;
    }

    private void UpdatePosition()
    {
        Vector3 position = Vector3.zero;

        // The angle is in radians for Sin and Cos, droneSpeed is in radians per second scaled by
        // the time ratio, and the drone stays droneDistance from the avatar on the XZ plane.
        angle += _Param.drone.droneSpeed * Time.deltaTime * _TimeRatio;
        float sinus = Mathf.Sin(angle);
        float cosinus = Mathf.Cos(angle);
        position.x = _Avatar.tr.position.x + _Param.drone.droneDistance * cosinus;
        position.y = _Avatar.tr.position.y + CalculateHeight() + 0.8f;
        position.z = _Avatar.tr.position.z + _Param.drone.droneDistance * sinus;
        tr.position = position;

        // This spin of 10 degrees per second uses unscaled deltaTime, unlike the orbit.
        tr.Rotate(Vector3.up, 10f * Time.deltaTime);
    }

    private float CalculateHeight()
    {
        // Uses unscaled time and reverses direction once the timer passes plus or minus
        // taMainQuiMonteEtQuiDescendTime, so it can overshoot by one frame. The height is linear
        // in the timer: with the defaults 0.33 and 1, a timer of 0.5 gives 0.165.
        _TaMainQuiMonteEtQuiDescendTimer += Time.deltaTime * (_TaMainQuiMonteEtQuiDescendMonte ? 1f : -1f);
        if (_TaMainQuiMonteEtQuiDescendTimer > taMainQuiMonteEtQuiDescendTime)
        {
            _TaMainQuiMonteEtQuiDescendMonte = false;
        }
        else if (_TaMainQuiMonteEtQuiDescendTimer < -taMainQuiMonteEtQuiDescendTime)
        {
            _TaMainQuiMonteEtQuiDescendMonte = true;
        }
        return taMainQuiMonteEtQuiDescentMaxHeight * _TaMainQuiMonteEtQuiDescendTimer / taMainQuiMonteEtQuiDescendTime;
    }

    private void Shoot(Transform shootingPoint)
    {
        _Param.drone.SetOtherDronesMinimumShootingTime(this);
        GameObject projectile = Instantiate(_Param.drone.projectilePrefab, shootingPoint.transform.position, shootingPoint.rotation) as GameObject;
        scr_DroneProjectile projectileScript = projectile.GetComponent<scr_DroneProjectile>();
        projectileScript.target = _Target.generalParameters.toAim.transform;
        _Param.drone.Configure(projectileScript);
        GameObject muzzle = Instantiate(muzzleFlash, shootingPoint.position, shootingPoint.rotation) as GameObject;
        // Parenting keeps the flash attached to the moving shooting point.
        muzzle.transform.parent = shootingPoint;
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.magicAttacks.attackDroneAttack);
    }

    private Transform FindBestGun()
    {
        if (!_Target)
        {
            return null;
        }

        int rayMask = 1 << Layer.Obstacle;
        Vector3 targetPos = _Target.generalParameters.toAim.transform.position;
        Transform shootingPoint = null;
        // Starting at 1000 means no point farther than about 31.6 units from the target is picked,
        // and null is returned if no point qualifies.
        float minSqrDist = 1000;
        // A point is skipped if a downward ray from 50 units above it hits an obstacle, or if an
        // obstacle lies within 4 units in front of it. Among the remaining points, the one nearest
        // the target wins.
        for (int i = 0; i < shootingPoints.Count; i++)
        {
            // Protection against shooting from insides
            if (Physics.Raycast(shootingPoints[i].position + tr.up * 50, -tr.up, 50, rayMask))
            {
                continue;
            }
            // Protection against shooting in obstacles
            if (Physics.Raycast(shootingPoints[i].position, shootingPoints[i].forward, 4, rayMask))
            {
                continue;
            }
            float candidateSqrDist = Vector3.SqrMagnitude(shootingPoints[i].position - targetPos);
            if (minSqrDist > candidateSqrDist)
            {
                minSqrDist = candidateSqrDist;
                shootingPoint = shootingPoints[i];
            }
        }
        return shootingPoint;
    }
}
