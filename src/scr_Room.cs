using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// One room of the level, built from its card's config. A combat room fights until every aggro
/// zone is cleared and no enemy is left; it is then marked visited, its reward spawned and the exit
/// opened. Other rooms open their exit as soon as the avatar has landed in them.
/// </summary>
public class scr_Room : MonoBehaviour
{
	public roomType roomType;
	public scr_EnemyManager nmeManager;
	public List<Light> lights;

	public scr_RoomConfig myConfig { get; set; }
	public int myRoomIndex { get; set; }
	public scr_Challenge roomChallenge { get; private set; }
	public bool endButtonActivated { get; private set; }
	public bool IsTriggeringCinematicCylinder { get; set; }

	bool _Started;
	scr_AggroCylinder[] _AggroZones;

	void Awake()
	{
		if (!nmeManager)
		{
			nmeManager = GetComponentInChildren<scr_EnemyManager>(true);
		}
		lights = new List<Light>(GetComponentsInChildren<Light>(true));
	}

	void Update()
	{
		if (!_Started || !IsInCombat())
		{
			return;
		}
		if (roomChallenge != null)
		{
			roomChallenge.Update();
		}
		for (int i = 0; i < _AggroZones.Length; i++)
		{
			if (_AggroZones[i] && !_AggroZones[i].IsCleared)
			{
				return;
			}
		}
		// Enemies raised from the dead belong to no zone but still hold the room.
		if (!scr_GOList.Instance.nmes.Exists(nme => nme != null && !nme.Dead))
		{
			ForceEndRoom();
		}
	}

	/// <summary>
	/// Called once the avatar stands in the room: health cap, saved loot, exit or challenge.
	/// </summary>
	public void InitManager()
	{
		scr_LootManager.instance.InitRoom(this);
		if (myConfig.mustSpawnLoot)
		{
			myConfig.mustSpawnLoot = false;
			SpawnSavedLoot();
		}
		_AggroZones = GetComponentsInChildren<scr_AggroCylinder>(true);
		_Started = true;
		if (!IsInCombat())
		{
			// Shown before the avatar lands, the exit buttons would give it back its paused controls.
			scr_GOList.Instance.GetCurrentAvatarScript().onRoomArrival += OpenOnArrival;
			return;
		}
		roomChallenge = myConfig.containChallenge ? CreateChallenge(myConfig.challengeType) : null;
		if (roomChallenge != null)
		{
			roomChallenge.Init(this);
		}
	}

	scr_Challenge CreateChallenge(challengeTypeEnum type)
	{
		switch (type)
		{
			case challengeTypeEnum.NoDamage:
				return new scr_ChallengeNoDamage();
			case challengeTypeEnum.NoShadowWalk:
				return new scr_ChallengeNoShadowWalk();
			case challengeTypeEnum.Hitman:
				return new scr_ChallengeHitman();
			case challengeTypeEnum.Timed:
				return new scr_ChallengeTimer();
			default:
				return new scr_ChallengeGenerateMana();
		}
	}

	public bool IsInCombat()
	{
		return myConfig != null && myConfig.roomType == roomTypeEnum.Combat && !myConfig.visited;
	}

	/// <summary>
	/// Ends the fight now: the challenge gets its verdict, the reward spawns and the exit opens.
	/// </summary>
	public void ForceEndRoom()
	{
		if (!IsInCombat())
		{
			return;
		}
		myConfig.visited = true;
		if (roomChallenge != null)
		{
			roomChallenge.EndRoom();
		}
		scr_LootManager.instance.SpawnRoomLoot(this);
		ActivateEndButton();
	}

	void OpenOnArrival()
	{
		scr_GOList.Instance.GetCurrentAvatarScript().onRoomArrival -= OpenOnArrival;
		ActivateEndButton();
	}

	public void ActivateEndButton()
	{
		endButtonActivated = true;
		scr_PanelManager.Instance.UnhideExitUI();
	}

	public void UnactivateEndbutton(bool onContainer)
	{
		endButtonActivated = false;
		scr_PanelManager.Instance.HideExitUI(onContainer);
	}

	public bool HaveWeather(float chance)
	{
		return myConfig.roomType == roomTypeEnum.Combat && Random.value < chance;
	}

	/// <summary>
	/// Loot recorded before a reload is thrown again from the spawn point, outside the health cap.
	/// </summary>
	void SpawnSavedLoot()
	{
		Vector3 pos = GetComponentInChildren<wrp_SpawnPoint>().transform.position;
		foreach (lootType loot in myConfig.containedLoots)
		{
			scr_LootManager.instance.SpawnLoot(loot, pos, 0, 2, true, true);
		}
		foreach (chestType chest in myConfig.containedChests)
		{
			scr_LootManager.instance.SpawnChest(chest);
		}
	}

	/// <summary>
	/// Records the loot still lying in the room into the config, for the card icons and the save.
	/// </summary>
	public void ProcessLootDynamic()
	{
		myConfig.ResetContainData();
		foreach (scr_Loot loot in GetComponentsInChildren<scr_Loot>())
		{
			if (!loot.enabled)
			{
				continue;
			}
			scr_Loot_Chest chest = loot as scr_Loot_Chest;
			if (chest)
			{
				myConfig.containChest = true;
				myConfig.containedChests.Add(chest.type);
				continue;
			}
			myConfig.containedLoots.Add(loot.lootType);
			switch (loot.lootType)
			{
				case lootType.Key:
					myConfig.containKey = true;
					break;
				case lootType.Health:
				case lootType.HealthRasimov:
				case lootType.BouncingHealth:
					myConfig.containHealth = true;
					break;
				case lootType.MaxHealth:
				case lootType.AdditionalMaxHealth:
					myConfig.containMaxHealth = true;
					break;
				case lootType.Power:
					myConfig.containPower = true;
					break;
				case lootType.Karma:
				case lootType.BigKarma:
					myConfig.containKarma = true;
					break;
				case lootType.Relic:
					myConfig.containGlyph = true;
					break;
				case lootType.GlyphKey:
					myConfig.containGlyphKeyLoot = true;
					break;
				case lootType.AdditionalRelicCharge:
					myConfig.containMaxGlyph = true;
					break;
				case lootType.AdditionalMobilityCharge:
					myConfig.containMaxMobility = true;
					break;
				case lootType.ExtraCardMystery:
				case lootType.ExtraCardSacrifical:
				case lootType.ExtraCardUpgrade:
				case lootType.ExtraCardFreeUpgrade:
				case lootType.ExtraCardResource:
					myConfig.containExtraCard = true;
					break;
				case lootType.CardPowerRuneRevealer:
					myConfig.containBossReveal = true;
					break;
				case lootType.CardPowerCompass:
					myConfig.containCompass = true;
					break;
				case lootType.CardPowerBypass:
					myConfig.containBypass = true;
					break;
			}
		}
	}

	/// <summary>
	/// Loot is left where it lies when the room is left; only the record is refreshed.
	/// </summary>
	public void ProcessLootOnRoomEnd()
	{
		ProcessLootDynamic();
	}
}
