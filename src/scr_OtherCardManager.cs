using System;
using LoF;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Chooses which floors carry a skip card and a sacrificial card, and turns room configs into
/// them. Also holds the tier of the relics the sacrificial altar offers on each floor.
/// </summary>
public class scr_OtherCardManager : MonoBehaviour
{
	[Serializable]
	public class AffectedLevel
	{
		[Range(0, 100)]
		public int skipsChance = 20;
		[Range(0, 100)]
		public int sacrificialChance = 30;
		public int glyphTierNormal = 1;
		public int glyphTierHard = 2;
	}

	public static scr_OtherCardManager Instance;

	public bool activated = true;
	// One entry per floor, floor 1 first.
	public AffectedLevel[] affectedLevels = { new AffectedLevel(), new AffectedLevel(), new AffectedLevel(), new AffectedLevel(), new AffectedLevel(), new AffectedLevel() };

	bool[] _SkipsInLevel = new bool[6];
	bool[] _SacrificialInLevel = new bool[6];

	void Awake()
	{
		Instance = this;
	}

	public void DistributeSpecialCards()
	{
		for (int i = 0; i < _SkipsInLevel.Length; i++)
		{
			_SkipsInLevel[i] = activated && Random.Range(0, 100) < affectedLevels[i].skipsChance;
			_SacrificialInLevel[i] = activated && Random.Range(0, 100) < affectedLevels[i].sacrificialChance;
		}
	}

	/// <summary>
	/// levelIdx is 1-based, as for the other card queries.
	/// </summary>
	public bool LevelContainSkipsCard(int levelIdx)
	{
		return activated && _SkipsInLevel[levelIdx - 1];
	}

	public bool LevelContainSacrificialCard(int levelIdx)
	{
		return activated && _SacrificialInLevel[levelIdx - 1];
	}

	/// <summary>
	/// The number of cards the floor must reserve for these cards.
	/// </summary>
	public int GetOtherCardsTotalPerLevel(int levelIdx)
	{
		return (LevelContainSkipsCard(levelIdx) ? 1 : 0) + (LevelContainSacrificialCard(levelIdx) ? 1 : 0);
	}

	public void ApplySkipsMods(scr_RoomConfig config)
	{
		config.roomType = roomTypeEnum.Skip;
		config.special = specialRoom.Skip;
	}

	public void ApplySacrificialMods(scr_RoomConfig config)
	{
		config.roomType = roomTypeEnum.Sacrificial;
		config.special = specialRoom.Sacrificial;
		config.containShop = true;
	}
}
