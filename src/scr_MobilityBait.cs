using UnityEngine;
using LoF;

/// <summary>
/// A shadow walk leaves a decoy of the avatar that the enemies attack for duration seconds.
/// </summary>
[System.Serializable]
public class scr_MobilityBait : scr_Power
{
	public float duration;
	public bool absorbProjectile;
	/// <summary>
	/// Decoy prefab and avatar material of each character, Aeon first.
	/// </summary>
	public GameObject[] baitPrefabs;
	public Material[] materials;

	/// <summary>
	/// The decoy in play; only one at a time.
	/// </summary>
	public GameObject BaitInstance { get; set; }

	public GameObject GetBaitPrefab(CharacterEnum character)
	{
		return ByCharacter(baitPrefabs, character);
	}

	public Material GetMaterial(CharacterEnum character)
	{
		return ByCharacter(materials, character);
	}

	public override void Unactivate(scr_Avatar av)
	{
		if (BaitInstance)
			BaitInstance.SendMessage("AutoDestruct");
	}
}
