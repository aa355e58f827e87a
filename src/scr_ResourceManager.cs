using System.Collections.Generic;
using UnityEngine;
using LoF;

/// <summary>
/// The avatar's resources (keys, health, power, mana, karma, souls), the generation and loot
/// tables of the levels, the enemy searches, and the panels and scenery loaded from resources.
/// </summary>
public class scr_ResourceManager : MonoBehaviour
{
	private static scr_ResourceManager _instance;
	public static scr_ResourceManager Instance { get { return _instance; } }

	public scr_Level currentLevel { get; set; }

	public int[] specialRoomsPerLevel = { 3, 3, 3, 4, 4, 4, 5, 5, 5 };
	public int[] minCombatRoomsPerLevel = { 6, 6, 7, 7, 8, 8, 9, 9, 9 };
	public int[] maxCombatRoomsPerLevel = { 8, 8, 9, 9, 10, 10, 11, 11, 11 };
	public int[] bossRuneMinRowPerLevel = { 3, 3, 3, 4, 4, 4, 5, 5, 5 };
	/// <summary>
	/// Tickets for 0, 1, 2... rooms with a challenge or modifier; level 1 gets none.
	/// </summary>
	public int[] modifiedRoomTickets = { 2, 3, 1 };
	/// <summary>
	/// Cards drawn on each row of the table (row 0 is the first card), from min to max.
	/// </summary>
	public int[] minCardsPerRow = { 1, 1, 2, 2, 3, 3, 3, 3 };
	public int[] maxCardsPerRow = { 1, 1, 2, 3, 3, 4, 4, 5 };
	/// <summary>
	/// Combat difficulty (0 easy, 1 medium, 2 hard) of each challenge type.
	/// </summary>
	public int[] challengeDifficulty = { 1, 1, 2, 1, 0 };

	public int[] trapCardQtyTickets = { 2, 4, 4, 2, 1, 0, 0 };
	public int[] trapCardLevelTickets = { 1, 1, 1, 1, 1, 1 };
	public int[] trapCardTypeTickets = { 3, 3, 3, 2, 2, 1, 1 };

	/// <summary>
	/// Per creature type: mana min, mana max, extra loot chance (%), souls min, souls max.
	/// </summary>
	public float[][] manaDrop = {
		new float[] { 1, 2, 2, 1, 1 }, new float[] { 2, 3, 4, 1, 2 }, new float[] { 3, 5, 6, 2, 3 },
		new float[] { 8, 12, 50, 5, 8 }, new float[] { 0, 0, 0, 0, 0 } };
	public float[][] manaDropLastHit = {
		new float[] { 2, 4, 5, 1, 2 }, new float[] { 4, 6, 8, 2, 3 }, new float[] { 6, 10, 12, 3, 5 },
		new float[] { 15, 20, 100, 8, 12 }, new float[] { 0, 0, 0, 0, 0 } };
	/// <summary>
	/// Tickets of the extra loot of an enemy: health, power, key, scroll, chest, karma, big karma.
	/// </summary>
	public int[] nmeLootTickets = { 30, 20, 20, 5, 5, 15, 5 };
	public int[] nmeLootTicketsLastHit = { 30, 20, 20, 10, 10, 15, 10 };
	/// <summary>
	/// Obstacle loot rows: loot type, min, max, tickets.
	/// </summary>
	public int[][] obstacleLoot = {
		new int[] { (int)lootType.Mana, 1, 3, 60 }, new int[] { (int)lootType.Health, 1, 1, 15 },
		new int[] { (int)lootType.Key, 1, 1, 10 }, new int[] { (int)lootType.Power, 1, 1, 10 },
		new int[] { (int)lootType.LifeEssence, 1, 3, 60 } };
	/// <summary>
	/// Chance that a chest is locked, by chest type.
	/// </summary>
	public float[] chestLockedChance = { 0f, 0.5f, 1f, 0.25f, 0f, 0f };

	Dictionary<string, Object> _Loaded = new Dictionary<string, Object>();
	GameObject[] _LevelNmes = new GameObject[0];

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

	#region resources
	public int GetResource(resourceType type)
	{
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		switch (type)
		{
		case resourceType.Key: return avatar.keys;
		case resourceType.Health: return avatar.health;
		case resourceType.Power: return avatar.powers;
		case resourceType.Mana: return avatar.mana;
		case resourceType.Karma: return scr_Player.Instance.karma.karma;
		case resourceType.Point: return (int)scr_ScoreManager.instance.CurrentPoint;
		case resourceType.LifeEssence:
			scr_Avatar_Rasimov rasimov = avatar as scr_Avatar_Rasimov;
			return rasimov != null ? rasimov.CurrentSouls : 0;
		default: return 0;
		}
	}

	/// <summary>
	/// Adds the amount (negative to spend) to the avatar's resource. A spending is counted and
	/// shown as floating text, at the given NGUI point if there is one; a gain is scored.
	/// </summary>
	public void SetResourceChanges(resourceType type, int amount, Vector2 position = default(Vector2), bool useFloating = true)
	{
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		switch (type)
		{
		case resourceType.Key: avatar.keys = Mathf.Max(0, avatar.keys + amount); break;
		case resourceType.Health: avatar.Heal(amount); break;
		case resourceType.Power: avatar.powers = Mathf.Max(0, avatar.powers + amount); break;
		case resourceType.Mana: avatar.mana = Mathf.Max(0, avatar.mana + amount); break;
		case resourceType.Karma: scr_Player.Instance.karma.SetKarmaChange(amount, useFloating); return;
		case resourceType.LifeEssence:
			scr_Avatar_Rasimov rasimov = avatar as scr_Avatar_Rasimov;
			if (rasimov != null)
				rasimov.LootLifeEssence(amount);
			break;
		}

		if (amount < 0)
		{
			scr_StatsManager.Instance.AddStat("ResourceUsed_" + type, -amount);
			if (useFloating && position != Vector2.zero)
				scr_FloatingTextManager.instance.DisplayResourceUsage(type, position, amount);
			else if (useFloating)
				scr_FloatingTextManager.instance.DisplayResourceUsage(type, amount);
		}
		else if (amount > 0)
		{
			scr_StatsManager.Instance.AddStat("ResourceFound_" + type, amount);
			scr_ScoreManager.instance.GainResource(type, amount);
		}
		SendCurrentRessourceStat();
	}

	public void SendCurrentRessourceStat()
	{
		scr_StatsManager.Instance.SetStat("CurrentResource_Key", GetResource(resourceType.Key), StatOverride.KeepNew);
		scr_StatsManager.Instance.SetStat("CurrentResource_Health", GetResource(resourceType.Health), StatOverride.KeepNew);
		scr_StatsManager.Instance.SetStat("CurrentResource_Power", GetResource(resourceType.Power), StatOverride.KeepNew);
		scr_StatsManager.Instance.SetStat("CurrentResource_Mana", GetResource(resourceType.Mana), StatOverride.KeepNew);
	}
	#endregion

	#region level tables
	static int ByLevel(int[] table, int index)
	{
		return table[Mathf.Clamp(index, 0, table.Length - 1)];
	}

	public int GetNumberOfSpecialRoom(int levelIndex)
	{
		return ByLevel(specialRoomsPerLevel, levelIndex);
	}

	public int DrawNumberOfCombatRooms(int levelIndex)
	{
		return Random.Range(ByLevel(minCombatRoomsPerLevel, levelIndex), ByLevel(maxCombatRoomsPerLevel, levelIndex) + 1);
	}

	public int DrawCardNumberForRow(int row)
	{
		return Random.Range(ByLevel(minCardsPerRow, row), ByLevel(maxCardsPerRow, row) + 1);
	}

	public int GiveMe_BossRuneMiniRowPerLevel_Data(int levelIndex)
	{
		return ByLevel(bossRuneMinRowPerLevel, levelIndex);
	}

	public int[] GetChallengeGenerationData(int levelIndex)
	{
		return levelIndex <= 1 ? new int[] { 1 } : (int[])modifiedRoomTickets.Clone();
	}

	/// <summary>
	/// The fewest easy, medium and hard rooms among the combat rooms: a third easy, a third medium,
	/// a sixth hard.
	/// </summary>
	public int[] GetMinimumCombatRoomDifficulty(int numberOfCombatRoom)
	{
		return new int[] { numberOfCombatRoom / 3, numberOfCombatRoom / 3, numberOfCombatRoom / 6 };
	}

	public int GetChallengeDifficulty(int challenge)
	{
		return ByLevel(challengeDifficulty, challenge);
	}

	// The trap tables are handed out as copies: the trap card manager zeroes the entries it uses.
	public int[] GetTrapCardQtyData()
	{
		return (int[])trapCardQtyTickets.Clone();
	}

	public int[] GetTrapCardLevelDistributionData()
	{
		return (int[])trapCardLevelTickets.Clone();
	}

	public int[] GetTrapCardTypeData()
	{
		return (int[])trapCardTypeTickets.Clone();
	}
	#endregion

	#region loot tables
	/// <summary>
	/// Mana min and max (scaled by the difficulty's loot ratio), extra loot chance, souls min and
	/// max.
	/// </summary>
	public float[] GiveMe_LootNME_ManaDrop_Data(bool lastHit, creatureTypeEnum type)
	{
		float[] drop = (float[])(lastHit ? manaDropLastHit : manaDrop)[(int)type].Clone();
		float ratio = scr_DataManager.Instance ? scr_DataManager.Instance.lootRatio : 1f;
		drop[0] *= ratio;
		drop[1] *= ratio;
		return drop;
	}

	public List<int[]> GiveMe_NMELoot_LootTypeTicket_Data(bool lastHit)
	{
		List<int[]> rows = new List<int[]>();
		foreach (int tickets in lastHit ? nmeLootTicketsLastHit : nmeLootTickets)
			rows.Add(new int[] { tickets });
		return rows;
	}

	public List<int[]> GiveMe_ObstacleLoot_LootTypeTicket_Data()
	{
		return new List<int[]>(obstacleLoot);
	}

	public bool IsChestLocked(chestType type)
	{
		return Random.value < chestLockedChance[(int)type];
	}
	#endregion

	#region enemies
	static bool Alive(scr_NmeMain nme)
	{
		return nme != null && !nme.Dead;
	}

	static bool InSight(Vector3 position, scr_NmeMain nme)
	{
		Vector3 target = nme.tr.position;
		target.y = position.y;
		return !Physics.Raycast(position, target - position, (target - position).magnitude, 1 << Layer.Obstacle);
	}

	/// <summary>
	/// The live enemies within radius (any distance when radius is negative), closest first.
	/// </summary>
	List<scr_NmeMain> Closest(Vector3 position, float radius, bool mustBeRaycastable, scr_NmeMain except)
	{
		List<scr_NmeMain> found = scr_GOList.Instance.nmes.FindAll(nme => Alive(nme) && nme != except
			&& (radius < 0f || (nme.tr.position - position).XZSqrMagnitude() <= radius * radius)
			&& (!mustBeRaycastable || InSight(position, nme)));
		found.Sort((a, b) => (a.tr.position - position).XZSqrMagnitude().CompareTo((b.tr.position - position).XZSqrMagnitude()));
		return found;
	}

	static scr_NmeMain First(List<scr_NmeMain> nmes)
	{
		return nmes.Count > 0 ? nmes[0] : null;
	}

	public scr_NmeMain GetClosestNme(Vector3 position)
	{
		return First(Closest(position, -1f, false, null));
	}

	public scr_NmeMain GetClosestNmeExceptMe(Vector3 position, scr_NmeMain me)
	{
		return First(Closest(position, -1f, false, me));
	}

	public scr_NmeMain GetClosestNmeWithinRadius(Vector3 position, float radius, bool mustBeRaycastable = false, scr_NmeMain except = null)
	{
		return First(Closest(position, radius, mustBeRaycastable, except));
	}

	public List<scr_NmeMain> GetClosestNmesWithinRadius(Vector3 position, int count, float radius, bool mustBeRaycastable)
	{
		List<scr_NmeMain> found = Closest(position, radius, mustBeRaycastable, null);
		return found.GetRange(0, Mathf.Clamp(count, 0, found.Count));
	}

	/// <summary>
	/// The enemies within radius whose direction is at most half the angle away from direction.
	/// </summary>
	public List<scr_NmeMain> GetClosestNmesWithinRadiusWithinAngle(Vector3 position, Vector3 direction, float radius, float angle)
	{
		direction.y = 0f;
		return Closest(position, radius, false, null).FindAll(nme => Mathf.Abs(direction.AngleWith(nme.tr.position - position)) <= angle * 0.5f);
	}

	static bool HasBuff(scr_NmeMain nme, nmeBuffTypeEnum buff)
	{
		return nme.buffParameters.buffList.Exists(item => item.buffType == buff);
	}

	public scr_NmeMain GetClosestNmeWithoutBuff(scr_NmeMain me, nmeBuffTypeEnum buff)
	{
		return First(Closest(me.tr.position, -1f, false, me).FindAll(nme => !HasBuff(nme, buff)));
	}

	static scr_NmeMain Pick(List<scr_NmeMain> nmes)
	{
		return nmes.Count > 0 ? nmes[Random.Range(0, nmes.Count)] : null;
	}

	public scr_NmeMain GetRandomEnemyWithoutBuff(nmeBuffTypeEnum buff)
	{
		return Pick(scr_GOList.Instance.nmes.FindAll(nme => Alive(nme) && !HasBuff(nme, buff)));
	}

	public scr_NmeMain GetRandomEnemy()
	{
		return Pick(scr_GOList.Instance.nmes.FindAll(Alive));
	}

	/// <summary>
	/// The enemy an aim from origin along direction most likely means: within maxDistance and
	/// maxAngle, scored on its angle (by angleWeight, from 0 to 1) and its distance (by the rest).
	/// </summary>
	public scr_NmeMain GetMostProbableTarget(Vector3 origin, Vector3 direction, float maxAngle, float maxDistance, float angleWeight, bool needGround, bool mustBeRaycastable)
	{
		scr_NmeMain best = null;
		float bestScore = float.MaxValue;
		foreach (scr_NmeMain nme in Closest(origin, maxDistance, mustBeRaycastable, null))
		{
			if (needGround && nme.movingParameters.movementType != nmeMovementTypeEnum.Walking)
				continue;
			float angle = Mathf.Abs(direction.AngleWith(nme.tr.position - origin));
			if (angle > maxAngle)
				continue;
			float score = angleWeight * angle / Mathf.Max(maxAngle, 0.001f)
				+ (1f - angleWeight) * Mathf.Sqrt((nme.tr.position - origin).XZSqrMagnitude()) / Mathf.Max(maxDistance, 0.001f);
			if (score < bestScore)
			{
				bestScore = score;
				best = nme;
			}
		}
		return best;
	}

	/// <summary>
	/// Takes the closest dead body that can be grabbed off the list, for the one who asks.
	/// </summary>
	public deadPoint GetClosestDead(Vector3 position)
	{
		deadPoint closest = null;
		foreach (deadPoint dead in scr_GOList.Instance.deadList)
			if (dead.canBeGrabbed() && dead.GetGameObject() != null && (closest == null
				|| (dead.GetGameObject().transform.position - position).sqrMagnitude < (closest.GetGameObject().transform.position - position).sqrMagnitude))
				closest = dead;
		scr_GOList.Instance.deadList.Remove(closest);
		return closest;
	}

	public GameObject GetRandomRagdoll()
	{
		List<deadPoint> bodies = scr_GOList.Instance.deadList.FindAll(dead => dead.GetGameObject() != null);
		return bodies.Count > 0 ? bodies[Random.Range(0, bodies.Count)].GetGameObject() : null;
	}

	/// <summary>
	/// Loads the enemies of the level, so that they are ready when its rooms are built.
	/// </summary>
	public void LoadNMEForLevel(int levelIndex)
	{
		_LevelNmes = Resources.LoadAll<GameObject>("Nmes/Level" + levelIndex);
		Debug.Log("ResourceManager: " + _LevelNmes.Length + " enemies loaded for level " + levelIndex);
	}
	#endregion

	#region assets
	Object Load(string path)
	{
		Object asset;
		if (!_Loaded.TryGetValue(path, out asset) || asset == null)
		{
			asset = Resources.Load(path);
			_Loaded[path] = asset;
			if (asset == null)
				Debug.LogError("ResourceManager: nothing at Resources/" + path);
		}
		return asset;
	}

	public GameObject GetPanelFromRes(string panelName)
	{
		return Load("Panels/" + panelName) as GameObject;
	}

	public Object GetSceneryFromRes(string path, string sceneryName)
	{
		return Load(path + "/" + sceneryName);
	}
	#endregion
}
