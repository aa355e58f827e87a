using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drones orbiting the avatar while the power is active. The attack drones (scr_AttackDrone)
/// read their orbit and shooting data here.
/// </summary>
[System.Serializable]
public class scr_AttackPowerDrone : scr_Power
{
	public GameObject dronePrefab;
	public int droneCount = 1;
	public float droneDistance;
	/// <summary>
	/// Orbit speed, in radians per second.
	/// </summary>
	public float droneSpeed;
	public float shootingRange;
	public float delayBetweenShot;
	/// <summary>
	/// When a drone fires, the others wait at least this part of delayBetweenShot, so they do
	/// not all fire together.
	/// </summary>
	public float minimumShootingRatio;

	public GameObject projectilePrefab;
	public float projectileSpeed;
	public int projectileDamage;
	public float projectileDuration;
	public DifficultyFloat rocketSpeed;

	List<GameObject> _Drones = new List<GameObject>();

	public override void Initialize(scr_Avatar av)
	{
		SetNeededDrone(av, droneCount);
	}

	/// <summary>
	/// Brings the drones back around the avatar when it enters a room.
	/// </summary>
	public override void Reset(scr_Avatar av)
	{
		SetNeededDrone(av, IsActive ? droneCount : 0);
		foreach (GameObject drone in _Drones)
			drone.SetActive(true);
	}

	public override void Unactivate(scr_Avatar av)
	{
		SetNeededDrone(av, 0);
	}

	/// <summary>
	/// Spawns or destroys drones until count of them orbit the avatar, spread evenly.
	/// </summary>
	public void SetNeededDrone(scr_Avatar av, int count)
	{
		_Drones.RemoveAll(drone => !drone);
		while (_Drones.Count > count)
		{
			Object.Destroy(_Drones[_Drones.Count - 1]);
			_Drones.RemoveAt(_Drones.Count - 1);
		}
		while (_Drones.Count < count)
			_Drones.Add(Object.Instantiate(dronePrefab, av.tr.position, av.tr.rotation) as GameObject);

		for (int i = 0; i < _Drones.Count; i++)
		{
			scr_AttackDrone drone = _Drones[i].GetComponent<scr_AttackDrone>();
			if (drone)
				drone.angle = i * 2f * Mathf.PI / _Drones.Count;
		}
	}

	public void HideDrones()
	{
		foreach (GameObject drone in _Drones)
		{
			if (drone)
				drone.SetActive(false);
		}
	}

	public void SetOtherDronesMinimumShootingTime(scr_AttackDrone shooter)
	{
		foreach (GameObject go in _Drones)
		{
			scr_AttackDrone drone = go ? go.GetComponent<scr_AttackDrone>() : null;
			if (drone && drone != shooter)
				drone.ResetMinimumShootingTime(minimumShootingRatio);
		}
	}

	public void Configure(scr_DroneProjectile projectile)
	{
		projectile.DataLoader(new ProjectileBasicData(projectileSpeed, projectileDamage, false, false, false, projectileDuration, true, false));
		projectile.rocketSpeed = rocketSpeed;
	}
}
