using UnityEngine;
using LoF;

/// <summary>
/// One power of the talent tree (passive, basic attack or mobility). Holds its tree state, its
/// tier and its price; the subclasses add the power's own data and behaviour.
/// </summary>
[System.Serializable]
public class scr_Power
{
	public string internalName;
	public aptitudeStateEnum currentStatus;
	public aptitudeStateEnum debugStartingStatus;
	/// <summary>
	/// Price tier: 0 is the cheapest, 1 to 3 after RandomizeTier (4 to 6 are rewritten by it).
	/// </summary>
	public int tier;
	public bool alwaysCloseToTreeBase;

	public bool fromPermBuff { get; set; }
	public string unlockByDescKey { get; set; }
	public CharLevel unlockedBy { get; set; }
	/// <summary>
	/// Seed of the per-power random values; saved so a loaded run draws the same price.
	/// </summary>
	public int RandomId { get; set; }

	int _Price;
	int _NonDiscountedPrice;

	public bool IsActive { get { return currentStatus == aptitudeStateEnum.Active; } }

	public void ResetRandom()
	{
		RandomId = Random.Range(0, int.MaxValue);
	}

	public void SetTier(int newTier)
	{
		tier = newTier;
		ResetPrice();
	}

	// ANCHOR - Price
	public int GetPrice()
	{
		return _Price;
	}

	public int GetNonDiscountedPrice()
	{
		return _NonDiscountedPrice;
	}

	public void SetPriceFromLoad(int price, int nonDiscountedPrice)
	{
		_Price = price;
		_NonDiscountedPrice = nonDiscountedPrice;
	}

	/// <summary>
	/// Draws the price in the range of the current tier, from RandomId so the same power and tier
	/// always give the same price, then applies the discount passive.
	/// </summary>
	public void ResetPrice()
	{
		Vector2 range = GetPriceRange();
		float t = (float)new System.Random(RandomId + tier * 7919).NextDouble();
		float price = Mathf.Lerp(range.x, range.y, t);
		// Mana prices are multiples of 5; health prices (Rasimov) are at least 1.
		_NonDiscountedPrice = PaidWithHealth() ? Mathf.Max(1, Mathf.RoundToInt(price)) : Mathf.RoundToInt(price / 5f) * 5;
		_Price = scr_PowerInfoManager.instance.passive.discount.GetDiscountedPrice(_NonDiscountedPrice);
	}

	public bool VerifyPrice()
	{
		Vector2 range = GetPriceRange();
		return _NonDiscountedPrice >= Mathf.FloorToInt(range.x) && _NonDiscountedPrice <= Mathf.CeilToInt(range.y);
	}

	public void DebugPrice()
	{
		Vector2 range = GetPriceRange();
		Debug.Log(internalName + " : tier " + tier + ", price " + _NonDiscountedPrice + " (discounted " + _Price + ") out of range [" + range.x + ", " + range.y + "]");
	}

	Vector2 GetPriceRange()
	{
		Vector2[] ranges = PaidWithHealth() ? scr_PowerInfoManager.instance.healthPriceByTier : scr_PowerInfoManager.instance.manaPriceByTier;
		return ranges[Mathf.Clamp(tier, 0, ranges.Length - 1)];
	}

	static bool PaidWithHealth()
	{
		return scr_GOList.Instance.currentCharacter == CharacterEnum.Rasimov;
	}

	// ANCHOR - Localization
	/// <summary>
	/// A character-specific key ("Skill_Mukai_Jump_Name") is used when it exists, else the
	/// generic one ("Skill_Jump_Name").
	/// </summary>
	public string GetLocalizedNameKey(CharacterEnum character)
	{
		return GetKey(character, "_Name");
	}

	public string GetLocalizedName(CharacterEnum character = CharacterEnum.All)
	{
		return Localization.Get(GetLocalizedNameKey(character));
	}

	public string GetLocalizedDescription(CharacterEnum character = CharacterEnum.All)
	{
		return Localization.Get(GetKey(character, "_Description"));
	}

	public string GetLocalizedNarration()
	{
		return Localization.Get(GetKey(CharacterEnum.All, "_Narration"));
	}

	string GetKey(CharacterEnum character, string suffix)
	{
		string characterKey = "Skill_" + character + "_" + internalName + suffix;
		return character != CharacterEnum.All && Localization.Exists(characterKey) ? characterKey : "Skill_" + internalName + suffix;
	}

	// ANCHOR - Life cycle, overridden by the powers that act
	public virtual void Initialize(scr_Avatar av)
	{
	}

	public virtual void Process(scr_Avatar av)
	{
	}

	public virtual void Reset(scr_Avatar av)
	{
	}

	public virtual void Unactivate(scr_Avatar av)
	{
	}

	/// <summary>
	/// Picks the entry of a per-character list (Aeon first), the last one for any later character.
	/// </summary>
	protected static T ByCharacter<T>(T[] list, CharacterEnum character)
	{
		return list[Mathf.Clamp((int)character, 0, list.Length - 1)];
	}
}
