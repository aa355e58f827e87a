/*
 * Kills this minion once its spawning mother is gone or dead: a pooled effect plays, the enemy
 * script is marked dead, its collider is turned off and the object is removed 0.2 s later. When
 * disabled, the minion leaves the spawner's list.
 */
using UnityEngine;

public class scr_TellMyMotherImDeath : MonoBehaviour {
	public State_RotateAround rotateAroundScript;

	public scr_NmeMain _NmeScript;
	State_Spawner _MotherSpawner;
	bool _killedByMother;

	public GameObject deathFxByMotherPrefab;
	public float deathFxByMotherDuration;

	// Use this for initialization
	void Start () {
		
		_MotherSpawner = rotateAroundScript.parameters._Mother.GetComponent<State_Spawner>();
	}
	
	// Update is called once per frame
	void Update () {
		// _killedByMother makes this run only once; a destroyed spawner or parent counts as
		// missing.
		if (!_killedByMother && (!_MotherSpawner || !_MotherSpawner.GetParent() || _MotherSpawner.GetParent().Dead)) {
			_killedByMother = true;

			if (deathFxByMotherPrefab != null) {
				scr_Pooler.instance.InstantiateFXFromPool(deathFxByMotherPrefab,
				                                          transform.position,
				                                          Quaternion.identity, null,
				                                          deathFxByMotherDuration, false);
			}

			_NmeScript.Dead = true;

			GetComponent<Collider>().enabled = false;
			
			Destroy(gameObject, 0.2f);
		}
	}

	void OnDisable() {
		if (_MotherSpawner) {
			_MotherSpawner.RemoveMinionsFromsList(_NmeScript);
		}
	}
}
