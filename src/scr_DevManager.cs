using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// Developer switches, set in the inspector or by the tester screens: saving, cheats, skips,
/// forced interfaces, and a level, room, challenge or modifier to test.
/// </summary>
public class scr_DevManager : MonoBehaviour
{
	private static scr_DevManager _instance;
	public static scr_DevManager Instance { get { return _instance; } }

	public bool enableLoadAndSave = true;
	public bool disableAllAchievement;
	public bool disableMission;
	public bool askForEmail;
	/// <summary>
	/// A player level per character; 0 keeps the saved level.
	/// </summary>
	public int[] playerLevelsOverride = new int[4];
	public int MissionIdOverride1;
	public int MissionIdOverride2;

	public bool cheatMode;
	/// <summary>
	/// The avatar cannot die and spends no charge.
	/// </summary>
	public bool cheatModeAvatar;
	/// <summary>
	/// Every hit of the avatar kills, pierces and goes through.
	/// </summary>
	public bool opMode;
	public bool DontDamage;
	public bool debugDontUseCharge;
	public bool showDamage;
	public bool powerDebug;
	public bool debugTierAndPrice;
	public List<string> cheatedPowerNames = new List<string>();
	public float debugTimeRatio = 1f;

	public bool Skip;
	public bool skipAll;
	public bool skipMost;
	public bool forcePcInterface;
	public bool forceIpadInterface;
	public bool forceTouchControl;
	public bool forcePcControls;
	public bool forceAutoAim;
	public bool alwaysDisplayRoomId;

	public bool useSpecificLevel;
	/// <summary>
	/// The level to play; negative values pick a test: -11 to -16 the demo levels, -20 the tester
	/// run, -42 the card video.
	/// </summary>
	public int levelForTest;
	public bool LevelForVideo;
	public bool LevelForTesting;
	public float delayBetweenCardTurnInCardVideo = 0.5f;
	public bool testAllCombat;
	public bool testAllRoom;
	public combatType combatRoomType;

	public bool useSpecificRoom;
	public string roomForTest;
	public string configForRoomForTest;
	public roomTypeEnum roomType;
	public bool useChallenge;
	public challengeTypeEnum challenge;
	public challengeRewardEnum challengeReward;
	public bool useModifier;
	public modifierTypeEnum roomModifier;
	public bool forceModifierReward;
	public lootType roomModifierReward;
	public bool debugForcedModifier;
	public bool useGoldCard;

	int _I;

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The invincibility asked for by the next SwitchInvincibility: 1 on, 2 off. Reads 0 while off.
	/// </summary>
	public void SetI(int i)
	{
		_I = i;
	}

	public int GetI()
	{
		return _I;
	}

	public void SwitchInvincibility()
	{
		cheatModeAvatar = _I == 1;
		if (!cheatModeAvatar)
			_I = 0;
		Debug.Log("DevManager: avatar invincibility " + (cheatModeAvatar ? "on" : "off"));
	}
}
