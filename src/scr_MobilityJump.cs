using UnityEngine;

/// <summary>
/// The shadow walk becomes a jump: the avatar falls on the target and hurts the enemies around
/// its landing point.
/// </summary>
[System.Serializable]
public class scr_MobilityJump : scr_Power
{
	public float jumpHeight;
	/// <summary>
	/// Vertical speed of the fall (negative).
	/// </summary>
	public float downSpeed;
	public float impactDamage;
	public float impactRadius;
	public bool usePushBack;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;
	public GameObject startFX;
	public GameObject landFX;
	public GameObject dynamicFX;
	/// <summary>
	/// Loot within this radius of the jump path is drawn to the avatar.
	/// </summary>
	public float jumpLootRadius;
	public float jumpLootExtraSpeedRatio;

	/// <summary>
	/// The avatar was already invisible when the jump started, so it is not shown again after it.
	/// </summary>
	public bool wasAlreadyInvisible { get; set; }
}
