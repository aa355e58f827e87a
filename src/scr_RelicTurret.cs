/*
 * Places a turret at the tapped point and replaces any turret from an earlier cast. The turret
 * takes its tier-dependent radius, shot count, damage and duration from this relic through the
 * getter methods. Drone settings are loaded onto the drone projectile prefab before the turret
 * spawns. When the turret ends, its total damage is sent as an analytics event.
 */
using UnityEngine;

/// <summary>
/// Turret data.
/// </summary>
[System.Serializable]
public class scr_RelicTurret : scr_Relic
{
    public GameObject turretPrefab;
    public GameObject turretPrefabTier2;

    public GameObject projectile;

    public GameObject dronePrefab;
    public GameObject droneProjectile;

    /// <summary>
    /// Turret aggro radius
    /// </summary>
    public float lookAtRadius;

    public float shootingRadiusTier1;
    public float shootingRadiusTier2;
    public float shootingRadiusTier3;

    public float delaiBetweenShot;

    public int multiShotTier1;
    public int multiShotTier2;
    public int multiShotTier3;

    public float delaiBetweenMultiShot;

    public float projectilesSpeed;
    public int projectilesDamageTier1;
    public int projectilesDamageTier2;
    public int projectilesDamageTier3;

    public float projectilesRotationSpeed;

    public float durationTier1;
    public float durationTier2;
    public float durationTier3;

    public float spawnDelay;

    public int tierForDrone;
    public int droneDamage;
    public float droneShootingDelay;
    public float droneProjectileSpeed;
    public int droneQty;
    public float droneRotationSpeed;
    public float droneDeploymentSpeed;
    public float droneRotationDist;

    GameObject _Turret;

    public AudioClip shootingSFX;
    public float shootingSFXVolume;

    public override void Shoot()
    {
        base.Shoot();
        // Reset asks any existing turret to self-destruct before the new one is made.
        Reset();

        // Called on the prefab's component rather than on an instance. Drone damage is rounded, so
        // 8 at a 1.3 ratio gives 10.4, stored as 10, with a self-destruct delay of 5.
        droneProjectile.GetComponent<scr_Projectile>().DataLoader(new ProjectileBasicData(droneProjectileSpeed, Mathf.RoundToInt(droneDamage * _Avatar.RelicDamageRatio), useSpecialDeath, useExplosiveDeath, usePushBack, 5f, true, false));

        // Spawned at the first tap target, facing the same way as the avatar.
        _Turret = MonoBehaviour.Instantiate(GetTurret(), _InputManager.TargetList[0], _Avatar.tr.rotation) as GameObject;
        scr_Turret turretScr = _Turret.GetComponent<scr_Turret>();
        turretScr.DataLoader(this);
        turretScr.endCallback = delegate (scr_Turret callbackTurret)
        {
            scr_PowerAnalytic analytic = new scr_PowerAnalytic(this);
            analytic.totalDamage = callbackTurret.TotalDamage;
            analytic.SendEvent();
        };
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.turretSpawn, false);

        _Turret.name = "ally_Turret";
    }

    public override void Reset()
    {
        base.Reset();
        if (_Turret)
        {
            // SelfDestruct is invoked by name on the turret's components.
            _Turret.SendMessage("SelfDestruct");
        }
    }

    public float GetShootingRadius()
    {
        // Tier 1 and any tier outside 2 to 3 fall to the default tier 1 value; the other getters
        // split tiers the same way.
        switch (tier)
        {
            default:
                return shootingRadiusTier1;
            case 2:
                return shootingRadiusTier2;
            case 3:
                return shootingRadiusTier3;
        }
    }

    public int GetMultiShot()
    {
        switch (tier)
        {
            default:
                return multiShotTier1;
            case 2:
                return multiShotTier2;
            case 3:
                return multiShotTier3;
        }
    }

    public float GetDamage()
    {
        switch (tier)
        {
            default:
                // Example: 12 damage at a 1.5 ratio gives 18.
                return projectilesDamageTier1 * _Avatar.RelicDamageRatio;
            case 2:
                return projectilesDamageTier2 * _Avatar.RelicDamageRatio;
            case 3:
                return projectilesDamageTier3 * _Avatar.RelicDamageRatio;
        }
    }

    public float GetDuration()
    {
        switch (tier)
        {
            default:
                return durationTier1;
            case 2:
                return durationTier2;
            case 3:
                return durationTier3;
        }
    }

    public GameObject GetTurret()
    {
        switch (tier)
        {
            // Tiers 2 and 3 share the upgraded turret prefab.
            default:
                return turretPrefab;
            case 2:
            case 3:
                return turretPrefabTier2;
        }
    }
}
