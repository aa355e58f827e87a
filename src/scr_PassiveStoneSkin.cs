using UnityEngine;
using LoF;

/// <summary>
/// A stone skin forms on the avatar when a combat starts and absorbs the next hit.
/// </summary>
[System.Serializable]
public class scr_PassiveStoneSkin : scr_Power
{
	public GameObject fxPrefab;
	public GameObject fxBrokenPrefab;
	public float invulnerabilityTime;
	/// <summary>
	/// Stone material of each character, Aeon first.
	/// </summary>
	public Material[] materials;

	/// <summary>
	/// True while the skin is formed.
	/// </summary>
	public bool active { get; set; }
	public GameObject fx { get; set; }

	public Material GetMat(CharacterEnum character)
	{
		return ByCharacter(materials, character);
	}

	public override void Unactivate(scr_Avatar av)
	{
		if (active)
			av.RemoveBaseMaterial(GetMat(av.currentCharacter));
		active = false;
		if (fx)
			Object.Destroy(fx);
	}
}
