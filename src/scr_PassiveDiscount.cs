using UnityEngine;
using LoF;

/// <summary>
/// Lowers the talent tree prices (mana); for Rasimov it lowers the souls needed to level up.
/// </summary>
[System.Serializable]
public class scr_PassiveDiscount : scr_Power
{
	/// <summary>
	/// Part of the price removed, from 0 to 1.
	/// </summary>
	public float priceDiscount;
	/// <summary>
	/// Part of the level-up souls removed, from 0 to 1.
	/// </summary>
	public float LevelUpXpDiscount;

	/// <summary>
	/// Rasimov pays with health, which the discount does not lower.
	/// </summary>
	public bool IsAffectingPrices { get { return IsActive && scr_GOList.Instance.currentCharacter != CharacterEnum.Rasimov; } }

	public int GetDiscountedPrice(int price)
	{
		return IsAffectingPrices ? Mathf.RoundToInt(price * (1f - priceDiscount) / 5f) * 5 : price;
	}

	public override void Initialize(scr_Avatar av)
	{
		RefreshPrices();
	}

	public override void Unactivate(scr_Avatar av)
	{
		RefreshPrices();
	}

	static void RefreshPrices()
	{
		scr_PowerInfoManager manager = scr_PowerInfoManager.instance;
		foreach (scr_PowerManager powers in new scr_PowerManager[] { manager.passive, manager.attack, manager.mobility })
		{
			foreach (scr_Power power in powers.GetAllPower())
				power.ResetPrice();
		}
	}
}
