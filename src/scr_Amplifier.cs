using UnityEngine;

/// <summary>
/// Amplifier placed by a glyph or a power. Basic attack shots crossing its "Amplifier" collider
/// grow by projectileScale, deal damageMultiple times their damage, fly rangeAdded farther and
/// take its death and pushback effects.
/// </summary>
public class scr_Amplifier : MonoBehaviour
{
	public float projectileScale = 1.5f;
	public float damageMultiple = 2f;
	public float rangeAdded;
	public bool usePushBack;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;
}
