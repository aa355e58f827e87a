/*
 * Performs an instant melee slash: instead of flying, each shot samples the configured sphere
 * colliders with overlap queries, amplifies from amplifier objects, optionally deflects enemy
 * projectiles, then applies hits and spawns a pooled slash effect. Shoot is the entry point; it
 * clears amplification before CheckCollision so each swing starts unamplified. The per-frame and
 * movement overrides are empty, so base movement, scaling, material and shield handling do not run
 * for this attack.
 */
using System;
using System.Collections.Generic;
using LoF;
using UnityEngine;

public class scr_BasicAttackProjectile_Mukai : scr_BasicAttackProjectile
{
	public GameObject slashFxPrefab;
	public GameObject slashFx1HpPrefab;
	public GameObject slashFxAmplifierPrefab;
	public Transform slashFxDummy;
	public SphereCollider[] sphereColliders;
	public scr_CamShake cameraShake;
	private float _AttackAngle;
	public override void GetDestroyed()
	{
	}
	protected override void Start()
	{
	}
	protected override void Update()
	{
	}
	protected override void Move()
	{
	}
	protected override void SetPhysicOption()
	{
	}
	protected override void ChangeScale(float newScale)
	{
	}
	protected override void SetMaterial()
	{
	}
	protected override bool ProcessPiercing(scr_Damageable damageable)
	{
		// Every hit counts as piercing, so one swing can damage all targets it overlaps.
		return true;
	}
	protected override void Awake()
	{
		base.Awake();
		// Adds the enemy-projectile layer bit so the OverlapSphere queries in CheckCollision also
		// return colliders on that layer.
		LayerMask += 1 << LoF.Layer.ProjectileEnemy;
	}
	public override Vector3 GetHitPosForPushback()
	{
		// Pushback is measured from av's transform rather than from this object.
		return scr_BasicAttackProjectile.av.tr.position;
	}
	public void Shoot()
	{
		StopAmplified();
		CheckCollision();
	}
	private void CheckCollision()
	{
		List<GameObject> hitObjects = new List<GameObject>();
		List<GameObject> reflectedProjectiles = new List<GameObject>();
		List<Collider> hitColliders = new List<Collider>();
		// The swing's yaw is captured once per swing and reused for every projectile it deflects.
		if (scr_BasicAttackProjectile.powers.mukaiReflectiveAttack.IsActive)
		{
			_AttackAngle = Utils.GetHorizontalAngle(Vector3.forward, transform.forward);
		}
		// With the extra-range power the whole hit area and the slash effect are pushed forward
		// along slashFxDummy's facing.
		Vector3 rangeOffset = (!scr_PowerInfoManager.instance.attack.extraRange.IsActive) ? Vector3.zero : (scr_PowerInfoManager.instance.attack.extraRange.GetAddedRange(this) * slashFxDummy.forward);
		for (int i = 0; i < sphereColliders.Length; i++)
		{
			// Sphere centers are rotated into world space but not scaled: a center of (0,0,1) with
			// the attack facing +X lands 1 unit along +X from tr.
			Vector3 position = tr.position + transform.rotation * sphereColliders[i].center + rangeOffset;
			float radius = sphereColliders[i].radius;
			Collider[] overlaps = Physics.OverlapSphere(position, radius, LayerMask);
			for (int j = 0; j < overlaps.Length; j++)
			{
				// Non-trigger colliders tagged "nme" are skipped, so enemies are only hit through
				// their trigger colliders.
				if (overlaps[j].CompareTag("nme") && !overlaps[j].isTrigger)
				{
					continue;
				}
				// Deduplicating by GameObject stops a target that overlaps several spheres, or has
				// several colliders, from being hit more than once per swing.
				if (!hitObjects.Contains(overlaps[j].gameObject))
				{
					hitObjects.Add(overlaps[j].gameObject);
					if (overlaps[j].CompareTag("Amplifier"))
					{
						// Amplifier objects amplify the swing instead of being damaged, and this
						// happens before any CollideWith call and before GetSlash picks the
						// effect.
						GetAmplified(overlaps[j]);
					}
					else
					{
						hitColliders.Add(overlaps[j]);
					}
				}
			}
			if (scr_BasicAttackProjectile.powers.mukaiReflectiveAttack.IsActive)
			{
				List<GameObject> projectilesWithinRadius = scr_GOList.Instance.GetProjectilesWithinRadius(position, radius);
				foreach (GameObject item in projectilesWithinRadius)
				{
					// Tracked separately from hitObjects so a projectile inside several spheres is
					// only deflected once.
					if (reflectedProjectiles.Contains(item))
					{
						continue;
					}
					reflectedProjectiles.Add(item);
					scr_Projectile projectile = item.GetComponent<scr_Projectile>();
					if (projectile)
					{
						scr_BasicAttackProjectile.powers.mukaiReflectiveAttack.ProcessProjectile(projectile, _AttackAngle);
					}
				}
			}
		}
		// Hits are applied only after all spheres are scanned.
		for (int k = 0; k < hitColliders.Count; k++)
		{
			CollideWith(hitColliders[k]);
		}
		InitializeSlashFX(rangeOffset);
	}
	protected override void HitShield(Collider otherCollider)
	{
	}
	protected override void EnemyKilled(scr_NmeMain nme)
	{
		base.EnemyKilled(nme);
		// Every kill shakes the camera, so a swing killing three enemies shakes it three times.
		scr_GOList.Instance.GetCameraScript().ShakeCam(cameraShake);
	}
	private void InitializeSlashFX(Vector3 offset)
	{
		scr_Pooler.instance.InstantiateFXFromPool(GetSlash(), slashFxDummy.position + offset, slashFxDummy.rotation, null, 0.5f, false);
	}
	private GameObject GetSlash()
	{
		// The low-health effect wins over the amplified one; otherwise the plain slash is used.
		if (scr_BasicAttackProjectile.powers.lowHealthPowerup.IsActive)
		{
			return slashFx1HpPrefab;
		}
		if (amplified)
		{
			return slashFxAmplifierPrefab;
		}
		return slashFxPrefab;
	}
	public override void CalculateCollisionPosition(Collider target)
	{
		if (target is CapsuleCollider)
		{
			// The hit point is set back from the target's pivot along this attack's forward by the
			// collider radius: a capsule of radius 0.5 at (0,0,5) hit while facing +Z gives
			// (0,0,4.5).
			SetHitPos(target.transform.position - transform.forward * (target as CapsuleCollider).radius);
		}
		else if (target is SphereCollider)
		{
			SetHitPos(target.transform.position - transform.forward * (target as SphereCollider).radius);
		}
		else
		{
			// Colliders other than capsules and spheres use a fixed 0.25 setback.
			SetHitPos(target.transform.position - transform.forward * 0.25f);
		}
	}
}
