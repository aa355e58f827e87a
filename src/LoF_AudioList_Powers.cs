/// <summary>
/// Power sounds, grouped by power family.
/// </summary>
[System.Serializable]
public class LoF_AudioList_Powers : LoF_AudioList
{
	/// <summary>
	/// Each group is its own LoF_AudioList subclass created with new, which lets its field
	/// initializers call the protected Event. Its assets are made when this list is constructed,
	/// and the inspector nests its items under these five fields.
	/// </summary>
	public Glyphs glyphs = new Glyphs();
	public ShadowWalks shadowwalks = new ShadowWalks();
	public MagicAttacks magicAttacks = new MagicAttacks();
	public Enchantments enchantments = new Enchantments();
	public PermanentBuffs permanentBuffs = new PermanentBuffs();

	/// <summary>
	/// Glyph (relic) powers.
	/// </summary>
	[System.Serializable]
	public class Glyphs : LoF_AudioList
	{
		/// <summary>
		/// Glyph paths sit under "SFX/Powers/Glyphs/", giving
		/// "event:/SFX/Powers/Glyphs/boomerangLoop" here. Only the two boomerang items and
		/// pathOfInitiate are persistent in this group, so they are the ones that can be stopped
		/// after they start.
		/// </summary>
		public LoF_AudioItem boomerangLoop = Event("SFX/Powers/Glyphs/boomerangLoop", true);
		public LoF_AudioItem boomerangMiniBladeSpawn = Event("SFX/Powers/Glyphs/boomerangMiniBladeSpawn", true);
		public LoF_AudioItem chainsImpact = Event("SFX/Powers/Glyphs/chainsImpact");
		public LoF_AudioItem cruxQuadrata = Event("SFX/Powers/Glyphs/cruxQuadrata");
		/// <summary>
		/// The path resolves to "event:/SFX/Powers/Glyphs/dartMissile", and the asset is named
		/// "SFX/Powers/Glyphs/dartMissile".
		/// </summary>
		public LoF_AudioItem dartMissile = Event("SFX/Powers/Glyphs/dartMissile");
		public LoF_AudioItem golemAppearance = Event("SFX/Powers/Glyphs/golemAppearance");
		public LoF_AudioItem multipleShoot = Event("SFX/Powers/Glyphs/multipleShoot");
		public LoF_AudioItem pathOfInitiate = Event("SFX/Powers/Glyphs/pathOfInitiate", true);
		public LoF_AudioItem retribution = Event("SFX/Powers/Glyphs/retribution");
		public LoF_AudioItem retributionImpact = Event("SFX/Powers/Glyphs/retributionImpact");
		public LoF_AudioItem snipe = Event("SFX/Powers/Glyphs/snipe");
		public LoF_AudioItem timeBombSet = Event("SFX/Powers/Glyphs/timeBombSet");
		public LoF_AudioItem timebombMissile = Event("SFX/Powers/Glyphs/timebombMissile");
		public LoF_AudioItem turretSpawn = Event("SFX/Powers/Glyphs/turretSpawn");
	}

	/// <summary>
	/// Mobility powers.
	/// </summary>
	[System.Serializable]
	public class ShadowWalks : LoF_AudioList
	{
		/// <summary>
		/// Mobility paths use "SFX/Powers/ShadowWalks/". woosh, dmgThrough, timeslow and timeDotAoe
		/// are the persistent ones here; every other item plays without a kept instance.
		/// </summary>
		public LoF_AudioItem woosh = Event("SFX/Powers/ShadowWalks/woosh", true);
		public LoF_AudioItem apparition = Event("SFX/Powers/ShadowWalks/apparition");
		public LoF_AudioItem bait = Event("SFX/Powers/ShadowWalks/bait");
		public LoF_AudioItem baitExplosive = Event("SFX/Powers/ShadowWalks/baitExplosive");
		public LoF_AudioItem burstExplosion = Event("SFX/Powers/ShadowWalks/burstExplosion");
		public LoF_AudioItem burstRemains = Event("SFX/Powers/ShadowWalks/burstRemains");
		public LoF_AudioItem burstVortex = Event("SFX/Powers/ShadowWalks/burstVortex");
		public LoF_AudioItem dmgThrough = Event("SFX/Powers/ShadowWalks/dmgThrough", true);
		public LoF_AudioItem frozenIceDisappear = Event("SFX/Powers/ShadowWalks/frozenIceDisappear");
		public LoF_AudioItem frozenIcyExplosion = Event("SFX/Powers/ShadowWalks/frozenIcyExplosion");
		public LoF_AudioItem homingMissile = Event("SFX/Powers/ShadowWalks/homingMissile");
		public LoF_AudioItem jumpStartJump = Event("SFX/Powers/ShadowWalks/jumpStartJump");
		public LoF_AudioItem jumpBlades = Event("SFX/Powers/ShadowWalks/jumpBlades");
		public LoF_AudioItem jumpLanding = Event("SFX/Powers/ShadowWalks/jumpLanding");
		public LoF_AudioItem jumpPushBack = Event("SFX/Powers/ShadowWalks/jumpPushBack");
		public LoF_AudioItem timeslow = Event("SFX/Powers/ShadowWalks/timeslow", true);
		public LoF_AudioItem timeDotAoe = Event("SFX/Powers/ShadowWalks/timeDotAoe", true);
	}

	/// <summary>
	/// Attack powers.
	/// </summary>
	[System.Serializable]
	public class MagicAttacks : LoF_AudioList
	{
		/// <summary>
		/// No item in the attack, passive or permanent-buff groups passes persistent or combat, so
		/// each plays as a one-off.
		/// </summary>
		public LoF_AudioItem attackDroneAttack = Event("SFX/Powers/MagicAttacks/attackDroneAttack");
		public LoF_AudioItem deathCloud_Impact = Event("SFX/Powers/MagicAttacks/deathCloud_Impact");
		public LoF_AudioItem lowHealthDmg_Impact = Event("SFX/Powers/MagicAttacks/lowHealthDmg_Impact");
		public LoF_AudioItem taser_StunProc = Event("SFX/Powers/MagicAttacks/taser_StunProc");
	}

	/// <summary>
	/// Passive powers.
	/// </summary>
	[System.Serializable]
	public class Enchantments : LoF_AudioList
	{
		/// <summary>
		/// Paths here are under "SFX/Powers/Enchantments/". The string in each item sets which
		/// event is used, not the field name "enchantments" in the parent list.
		/// </summary>
		public LoF_AudioItem stoneskin = Event("SFX/Powers/Enchantments/stoneskin");
		public LoF_AudioItem stoneskinAbsorb = Event("SFX/Powers/Enchantments/stoneskinAbsorb");
	}

	/// <summary>
	/// Permanent buffs.
	/// </summary>
	[System.Serializable]
	public class PermanentBuffs : LoF_AudioList
	{
		/// <summary>
		/// Even a group with one item is a separate serializable class, which keeps its path folder
		/// and its inspector group apart from the others.
		/// </summary>
		public LoF_AudioItem lastWord = Event("SFX/Powers/PermanentBuffs/lastWord");
	}
}
