using System;
using System.Collections.Generic;
using LoF;
using Random = UnityEngine.Random;

/// <summary>
/// What one card of the table holds: its room, its card state and the loot left in it. Plain
/// fields only, since the list of configs is saved with BinaryFormatter.
/// </summary>
[Serializable]
public class scr_RoomConfig
{
	// The nine mystery outcomes, in the order test mode hands them out by index.
	static readonly specialRoom[] _MysteryRooms = { specialRoom.Upgrade, specialRoom.DoubleShop, specialRoom.SmallChest, specialRoom.MediumChest, specialRoom.LargeChest, specialRoom.Prison, specialRoom.BigKarma, specialRoom.Secret, specialRoom.RandomLoot };

	public int roomID;
	public roomTypeEnum roomType;
	public combatType combat;
	public rewardType reward;
	public specialRoom special;
	public upgradeType upgrade;
	public colorType colorType;
	public colorType oldColorType;

	public bool faceDown = true;
	public bool toFaceUp;
	public bool hidden;
	public bool locked;
	public bool visited;
	public bool enterable = true;
	public bool isGold;
	public bool isTrap;
	public bool upgradePurchased;
	public bool EndStatSent;
	public bool _ForceTranslucent;
	public bool _CanBeTranslucent;
	public bool mustSpawnLoot;
	public int m_Step;

	public bool containBossRune;
	public bool containGlyphKey;
	public bool containChallenge;
	public bool containModifier;
	public bool containShop;
	public bool containUpgrade;

	// Loot left lying in the room, refreshed by scr_Room.ProcessLootDynamic.
	public bool containGlyphKeyLoot;
	public bool containKey;
	public bool containHealth;
	public bool containMaxHealth;
	public bool containPower;
	public bool containKarma;
	public bool containChest;
	public bool containGlyph;
	public bool containMaxGlyph;
	public bool containMaxMobility;
	public bool containExtraCard;
	public bool containBossReveal;
	public bool containCompass;
	public bool containBypass;
	public List<lootType> containedLoots = new List<lootType>();
	public List<chestType> containedChests = new List<chestType>();

	public challengeTypeEnum challengeType;
	public challengeRewardEnum challengeReward;
	public modifierTypeEnum modifierType;
	public ModifierReward modifierReward;

	public string nmeConfig;
	public string roomTemplateIndex;
	public int overrideLevelIndex;

	public scr_RoomConfig(int id)
	{
		roomID = id;
	}

	public bool faceUp { get { return !faceDown; } }

	public bool isSkip { get { return roomType == roomTypeEnum.Skip; } }

	public bool HaveBoss { get { return containBossRune; } }

	public bool HadBoss { get { return containBossRune; } }

	// A boss rune room already cleared keeps the music playing when entered again.
	public bool WasBossRune { get { return containBossRune && visited; } }

	public bool wasChallenge { get { return containChallenge && visited; } }

	/// <summary>
	/// Any upgrade type but All, drawn again while it equals exclude (-1 excludes nothing).
	/// </summary>
	public static int ChooseUpgradeCardType(int exclude = -1)
	{
		int type;
		do
		{
			type = Random.Range(0, (int)upgradeType.All);
		} while (type == exclude);
		return type;
	}

	public void SetColorType(colorType color)
	{
		colorType = color;
		oldColorType = color;
	}

	/// <summary>
	/// Difficulty 0-2 is Easy to Hard; the reward is drawn from the two steps at and above it, so
	/// an easy room holds none or a small chest and a hard one a medium or big chest.
	/// </summary>
	public void SetRoomDifficulty(int difficulty)
	{
		combat = (combatType)difficulty;
		reward = (rewardType)Random.Range(difficulty, difficulty + 2);
	}

	public void SetBossRoom(int level)
	{
		roomType = roomTypeEnum.Combat;
		containBossRune = true;
		overrideLevelIndex = level;
		SetRoomDifficulty(level == 6 ? 0 : 1);
	}

	/// <summary>
	/// type picks one of the mystery outcomes by index; -1 draws one at random.
	/// </summary>
	public void ConfigureMystery(bool isLocked, int type)
	{
		roomType = roomTypeEnum.Mystery;
		locked = isLocked;
		special = _MysteryRooms[type < 0 ? Random.Range(0, _MysteryRooms.Length) : type % _MysteryRooms.Length];
		containShop = special == specialRoom.DoubleShop;
		containUpgrade = special == specialRoom.Upgrade;
		if (containUpgrade)
		{
			upgrade = (upgradeType)ChooseUpgradeCardType();
		}
	}

	/// <summary>
	/// Forgets the loot recorded in the room; the room kind (shop, upgrade, boss rune...) stays.
	/// </summary>
	public void ResetContainData()
	{
		containGlyphKeyLoot = containKey = containHealth = containMaxHealth = containPower = containKarma = false;
		containChest = containGlyph = containMaxGlyph = containMaxMobility = containExtraCard = false;
		containBossReveal = containCompass = containBypass = false;
		containedLoots.Clear();
		containedChests.Clear();
	}
}
