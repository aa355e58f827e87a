using UnityEngine;
using LoF;

/// <summary>
/// The decoy explodes when it ends, hurting the enemies around it.
/// </summary>
[System.Serializable]
public class scr_MobilityBaitExplosive : scr_PowerAreaDamage
{
	public GameObject explosionFXPrefab;
	/// <summary>
	/// Decoy material of each character, Aeon first.
	/// </summary>
	public Material[] explosiveMaterials;

	public Material GetExplosiveMaterial(CharacterEnum character)
	{
		return ByCharacter(explosiveMaterials, character);
	}
}
