using UnityEngine;

/// <summary>
/// Landing a jump hurts more and pushes the enemies back harder.
/// </summary>
[System.Serializable]
public class scr_MobilityJumpPushBack : scr_Power
{
	public float extraDamage;
	public scr_Pushback newPushback;
	public GameObject pushBackFX;
}
