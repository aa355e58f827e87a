using UnityEngine;

/// <summary>
/// Basic attack hits may stun the enemy.
/// </summary>
[System.Serializable]
public class scr_AttackPowerStun : scr_Power
{
	public float stunChance;
	public float stunChanceMiniBoss;
	public float stunDuration;
	public GameObject stunFX;
}
