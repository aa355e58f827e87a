/*
 * Fires a crux of four projectiles at 90-degree spacing after a delay, with an optional second
 * volley rotated 45 degrees. DataLoader reads the relic into shared projectile data, piercing and
 * double shot from tier thresholds, and timings. Start launches one coroutine per volley; each
 * flashes the muzzles, waits 0.15 s, then spawns the projectiles. Update removes the shooter after
 * autodestructTime in avatar time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_CruxQuadatra_Shooter : MonoBehaviour
{
    public int TotalDamage { get; protected set; }

    public float projectileHeight = 0.3f;

    public GameObject muzzleFlash;

    public Transform[] muzzlePoint;

    public LoF.projectileOwnerType owner;
    public GameObject projectile;
    public float shootDelay;
    public float doubleShotDelay;
    public bool doubleShoot;
    float _AutodestructTimer;
    public float autodestructTime;

    ProjectileBasicData _ShootData;
    bool _Piercing;

    public System.Action<scr_CruxQuadatra_Shooter> endCallback = (scr_CruxQuadatra_Shooter a) => { };

    void Start ()
    {
        StartCoroutine(Shoot(shootDelay));

        if (doubleShoot)
            StartCoroutine(Shoot(shootDelay + doubleShotDelay, 45));        // delayed shoot
    }

    public void DataLoader(scr_RelicCrux relic)
    {
        projectile = relic.GetProjectile();
        ProjectileBasicData projectileData = new ProjectileBasicData(relic.projectileSpeed, relic.GetDamage(), relic.useSpecialDeath, relic.useExplosiveDeath,
                                                                     relic.usePushBack, projectile.GetComponent<scr_Projectile>().basicParam.selfDestructDelay);
        _ShootData = projectileData;
        _Piercing = relic.tier >= relic.tierForPiercing;
        doubleShoot = relic.tier >= relic.tierForDoubleShooting;

        shootDelay = relic.delayBeforeShooting;
        doubleShotDelay = relic.delayBetweenDoubleShot;
        // The lifetime covers every volley plus 1.5 s, e.g. shootDelay 1 and doubleShotDelay 0.5
        // give 3 s.
        autodestructTime = shootDelay + (doubleShoot? doubleShotDelay : 0) + 1.5f;
        owner = LoF.projectileOwnerType.byAvatar;
    }

    void Update()
    {
        _AutodestructTimer += Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
        if (_AutodestructTimer >= autodestructTime)
            Destroy(gameObject);
    }

    IEnumerator Shoot(float delay, float angle = 0)
    {
        // The flash is timed to lead the shot by 0.15 s, so delay is the moment projectiles leave.
        yield return LoF.Utils.WaitForSecondsAvatarTime(delay - 0.15f);
        MuzzleFlashing(angle);          // muzzleFlashing
        yield return LoF.Utils.WaitForSecondsAvatarTime(0.15f);
        ShootBulletCo(angle);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.cruxQuadrata, false);
    }

    void MuzzleFlashing(float angle)
    {
        // Rotating the shooter by the volley angle also turns the muzzle points, so the second
        // volley's flashes sit on the rotated positions.
        if (angle != 0)
            transform.Rotate(Vector3.up, angle);

        // muzzlePoint needs at least four entries, one per direction.
        for (int i = 0; i < 4; ++i)
        {
            GameObject flash = Instantiate(muzzleFlash, muzzlePoint[i].position, Quaternion.Euler(0, i * 90 + angle, 0)) as GameObject;
            flash.transform.parent = muzzlePoint[i];        // muzzleflash translates with muzzlePoint
        }
    }

    void ShootBulletCo(float angle)
    {
        for (int a = 0; a < 4; ++a)
        {
            Vector3 pos = transform.position;
            pos.y += projectileHeight;
            // Projectile directions are absolute yaw angles, so they do not depend on the
            // shooter's current rotation.
            GameObject bullet = Instantiate(projectile, pos, Quaternion.Euler(0, a * 90 + angle, 0)) as GameObject;
            scr_Projectile pscript = bullet.GetComponent<scr_Projectile>();
            pscript.DataLoader(_ShootData);
            pscript.piercing = _Piercing;
            pscript.statOnKill = "CreatureKilledWithPower_Crux";
        }
    }
}
