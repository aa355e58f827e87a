using UnityEngine;
using LoF;

/// <summary>
/// For duration seconds after each hit taken, the avatar rages: every attack deals more damage.
/// </summary>
[System.Serializable]
public class scr_AttackPowerBerzerk : scr_Power
{
	public float duration;
	public float extraDamage;
	public float relicDamageBoost;
	public float mobilityDamageBoost;
	/// <summary>
	/// Per character, Aeon first.
	/// </summary>
	public Material[] materials;
	public GameObject[] handFx;
	public GameObject[] pelvisFx;

	float _EndTime = float.MinValue;
	bool _Raging;

	bool IsRaging { get { return IsActive && _Raging; } }

	public void GotHit(scr_Avatar av)
	{
		_EndTime = Time.time + duration;
		_Raging = true;
		av.SetBerzerk(this);
	}

	public override void Process(scr_Avatar av)
	{
		if (_Raging && Time.time >= _EndTime)
			Reset(av);
	}

	public override void Reset(scr_Avatar av)
	{
		if (!_Raging)
			return;
		_Raging = false;
		av.ResetBerzerk();
	}

	public override void Unactivate(scr_Avatar av)
	{
		Reset(av);
	}

	/// <summary>
	/// Basic attack damage added while raging.
	/// </summary>
	public float GetExtraDamage()
	{
		return IsRaging ? extraDamage : 0f;
	}

	public float GetRelicDamageBoost()
	{
		return IsRaging ? relicDamageBoost : 0f;
	}

	public float GetMobilityDamageBoost()
	{
		return IsRaging ? mobilityDamageBoost : 0f;
	}

	public Material GetMaterial(CharacterEnum character)
	{
		return ByCharacter(materials, character);
	}

	public GameObject GetHandFx(CharacterEnum character)
	{
		return ByCharacter(handFx, character);
	}

	public GameObject GetPelvisFx(CharacterEnum character)
	{
		return ByCharacter(pelvisFx, character);
	}
}
