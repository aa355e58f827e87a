using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy side of a room: its aggro zones, plus the enemies raised from the dead while they live.
/// Once every zone is cleared and no raised enemy is left, the room's cinematic pillar, if any, is
/// spawned.
/// </summary>
public class scr_EnemyManager : MonoBehaviour
{
	public List<scr_AggroCylinder> aggroZoneList = new List<scr_AggroCylinder>();
	public scr_CinematicCylinder cinematicCylinder;

	List<scr_NmeMain> _RessurectedNmes = new List<scr_NmeMain>();

	void Awake()
	{
		if (aggroZoneList.Count == 0)
		{
			aggroZoneList.AddRange(GetComponentsInChildren<scr_AggroCylinder>(true));
		}

		// Set before the pillar's Start, so the pillar waits for this manager to spawn it.
		if (cinematicCylinder)
		{
			cinematicCylinder.manager = this;
		}
	}

	/// <summary>
	/// A living raised enemy keeps the room fighting; a dead or destroyed one is dropped.
	/// </summary>
	public void AddRessurectedNmeToList(scr_NmeMain nme, bool alive)
	{
		if (alive)
		{
			if (!_RessurectedNmes.Contains(nme))
			{
				_RessurectedNmes.Add(nme);
			}
			return;
		}

		_RessurectedNmes.Remove(nme);
		CheckForEnd();
	}

	/// <summary>
	/// Called by a zone when its last enemy is gone.
	/// </summary>
	public void CheckForEnd()
	{
		if (!cinematicCylinder || _RessurectedNmes.Count > 0)
		{
			return;
		}

		if (aggroZoneList.Exists(zone => zone && !zone.IsCleared))
		{
			return;
		}

		cinematicCylinder.Spawn();
	}
}
