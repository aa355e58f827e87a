using LoF;
using UnityEngine;

/// <summary>
/// A glyph power. The relic manager calls Initiate when the glyph is cast, WaitForTarget every
/// frame until the targets are tapped, and Reset when powers are reset. The default
/// WaitForTarget fires once: it plays the avatar's glyph animation, calls Shoot and spends the
/// charge. Subclasses spawn their effect in Shoot.
/// </summary>
[System.Serializable]
public class scr_Relic
{
	public string internalName;
	public int tier = 1;
	public int chargePerRoom = 1;

	public int tapTargetCount = 1;
	public bool aimAtAttackHeight;
	public bool needGround;
	public bool autoAim;
	public avatarRelicAnimationEnum animation;
	public float animationSpeed = 1f;

	public bool usePushBack;
	public bool useSpecialDeath;
	public bool useExplosiveDeath;
	public scr_Pushback pushback;

	/// <summary>
	/// Point the avatar turns to during the glyph animation; zero keeps its facing.
	/// </summary>
	[System.NonSerialized]
	public Vector3 toLook;

	protected scr_Avatar _Avatar
	{
		get { return scr_GOList.Instance.GetCurrentAvatarScript(); }
	}

	protected scr_UserInput _InputManager
	{
		get { return scr_UserInput.Instance; }
	}

	/// <summary>
	/// Targeting can be cancelled until the glyph fires.
	/// </summary>
	public virtual bool CanBeCancelled
	{
		get { return true; }
	}

	public string GetLocalizedName(int tier)
	{
		return Localization.Get("Relic_" + internalName + "_Name_" + tier);
	}

	public string GetLocalizedDescription(int tier)
	{
		return Localization.Get("Relic_" + internalName + "_Description_" + tier);
	}

	public string GetLocalizedNarration()
	{
		return Localization.Get("Relic_" + internalName + "_Narration");
	}

	public int GetChargePerRoom()
	{
		return chargePerRoom;
	}

	/// <summary>
	/// Loot id of this relic at a tier: its index in the full relic list times 10, plus the tier,
	/// so an id is never 0 (0 asks the loot manager to pick one).
	/// </summary>
	public int GetUniqueId(int tier)
	{
		return scr_PowerInfoManager.instance.relics.GetAllPower().IndexOf(this) * 10 + tier;
	}

	public virtual void Initiate()
	{
		toLook = Vector3.zero;
	}

	public virtual void WaitForTarget()
	{
		if (!_InputManager.LookForTapTarget(tapTargetCount, aimAtAttackHeight, needGround))
		{
			return;
		}
		if (tapTargetCount > 0)
		{
			// Flattened to the avatar's height so it only turns around the vertical axis.
			toLook = _InputManager.TargetList[0];
			toLook.y = _Avatar.tr.position.y;
		}
		_Avatar.SetOnRelicPowerAction(false);
		_Avatar.StartSuperAttackAnimation(animation, animationSpeed);
		_Avatar.RelicPauseOffensive();
		_InputManager.ResumeControllers();
		Shoot();
		_Avatar.UseATKCharge();
	}

	public virtual void Shoot()
	{
		_Avatar.OnRelicShot();
	}

	public virtual void Reset()
	{
		toLook = Vector3.zero;
	}
}
