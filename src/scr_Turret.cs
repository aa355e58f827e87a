using System.Collections;
using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Turret of the turret glyph. After spawnDelay it turns toward the closest enemy within
/// lookAtRadius and, while that enemy is within the shooting radius, fires bursts of homing shots
/// at it. From tierForDrone, drones circle it and shoot too. It ends after the relic's duration or
/// on the "SelfDestruct" message.
/// </summary>
public class scr_Turret : MonoBehaviour
{
	public Transform muzzle;
	public float TotalDamage { get; private set; }
	public System.Action<scr_Turret> endCallback = (a) => { };

	scr_RelicTurret _Relic;
	scr_NmeMain _Target;
	float _LifeTimer;
	float _ShotTimer;
	float _DroneTimer;
	float _DroneAngle;
	float _DroneDistance;
	List<GameObject> _Drones = new List<GameObject>();

	public void DataLoader(scr_RelicTurret relic)
	{
		_Relic = relic;
		_ShotTimer = relic.delaiBetweenShot - relic.spawnDelay;
		if (relic.tier < relic.tierForDrone)
		{
			return;
		}
		for (int i = 0; i < relic.droneQty; i++)
		{
			_Drones.Add(Instantiate(relic.dronePrefab, transform.position, Quaternion.identity) as GameObject);
		}
	}

	void Update()
	{
		float dt = Time.deltaTime * scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
		_LifeTimer += dt;
		if (_LifeTimer > _Relic.GetDuration())
		{
			SelfDestruct();
			return;
		}
		_Target = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(transform.position, _Relic.lookAtRadius);
		UpdateDrones(dt);
		_ShotTimer += dt;
		if (!_Target)
		{
			return;
		}
		Vector3 dir = _Target.tr.position - transform.position;
		dir.y = 0f;
		if (dir != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(dir);
		}
		if (_ShotTimer >= _Relic.delaiBetweenShot && dir.magnitude <= _Relic.GetShootingRadius())
		{
			_ShotTimer = 0f;
			StartCoroutine(ShootBurst());
		}
	}

	IEnumerator ShootBurst()
	{
		for (int i = 0; i < _Relic.GetMultiShot(); i++)
		{
			if (i > 0)
			{
				yield return Utils.WaitForSecondsAvatarTime(_Relic.delaiBetweenMultiShot);
			}
			if (!_Target)
			{
				yield break;
			}
			scr_Projectile proj = Fire(_Relic.projectile, muzzle.position, muzzle.rotation);
			proj.DataLoader(new ProjectileBasicData(_Relic.projectilesSpeed, Mathf.RoundToInt(_Relic.GetDamage()), _Relic.useSpecialDeath, _Relic.useExplosiveDeath, _Relic.usePushBack, proj.basicParam.selfDestructDelay));
			proj.rotationSpeed = _Relic.projectilesRotationSpeed;
			proj.pushback = _Relic.pushback;
		}
	}

	/// <summary>
	/// Spawns a shot homing on the target; its damage is added to the turret's when it ends.
	/// </summary>
	scr_Projectile Fire(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		scr_Projectile proj = (Instantiate(prefab, pos, rot) as GameObject).GetComponent<scr_Projectile>();
		proj.target = _Target.generalParameters.toAim.transform;
		proj.movementType = projectileMovement.TowardTarget;
		proj.damageName = "Turret";
		proj.statOnKill = "CreatureKilledWithPower_Turret";
		proj.endCallback = delegate (scr_Projectile callbackProj)
		{
			TotalDamage += callbackProj.TotalDamage;
		};
		return proj;
	}

	/// <summary>
	/// Drones move out to droneRotationDist at droneDeploymentSpeed and circle the turret, each
	/// firing the relic's drone projectile every droneShootingDelay while there is a target.
	/// </summary>
	void UpdateDrones(float dt)
	{
		_DroneDistance = Mathf.MoveTowards(_DroneDistance, _Relic.droneRotationDist, _Relic.droneDeploymentSpeed * dt);
		_DroneAngle += _Relic.droneRotationSpeed * dt;
		_DroneTimer += dt;
		bool shoot = _Target && _DroneTimer >= _Relic.droneShootingDelay;
		if (shoot)
		{
			_DroneTimer = 0f;
		}
		for (int i = 0; i < _Drones.Count; i++)
		{
			Quaternion rot = Quaternion.Euler(0f, _DroneAngle + 360f * i / _Drones.Count, 0f);
			_Drones[i].transform.position = transform.position + Vector3.up + rot * Vector3.forward * _DroneDistance;
			_Drones[i].transform.rotation = rot;
			if (shoot)
			{
				Fire(_Relic.droneProjectile, _Drones[i].transform.position, rot);
			}
		}
	}

	public void SelfDestruct()
	{
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		foreach (GameObject drone in _Drones)
		{
			Destroy(drone);
		}
		endCallback(this);
	}
}
