using UnityEngine;
using LoF;

/// <summary>
/// Shared tuning and assets of the enemies and obstacles: status icons, health bars, pushbacks,
/// regeneration, crowd control on bosses, limits on enemies and ragdolls, damages and prices.
/// </summary>
public class scr_MiscellaneousManager : MonoBehaviour
{
	private static scr_MiscellaneousManager _instance;
	public static scr_MiscellaneousManager Instance { get { return _instance; } }

	public GameObject iconStunned;
	public GameObject iconConfused;
	public GameObject iconSlow;
	public GameObject iconBerserk;
	public GameObject iconShield;
	public GameObject iconBrokenShield;
	public float iconShieldLenght = 1f;
	public Font UnknownElementLabelFont;

	/// <summary>
	/// Health bars by creature type; the miniboss one is used for minibosses.
	/// </summary>
	public GameObject[] healthBarPrefabs = new GameObject[0];
	public GameObject minibossHealthBarPrefab;
	public GameObject secondHealthBarPrefab;
	public GameObject minibossSecondHealthBarPrefab;

	public scr_Pushback standardPushback;
	public scr_Pushback specialPushback;
	public float speedMultiplier = 1f;
	public float chanceBaitImmune = 0.1f;

	public float delayBeforeRegen = 3f;
	public float hpPerSecond = 1f;
	public float percentPerSecond = 0.01f;
	public float percentPerSecondBoss = 0.005f;

	public float bossCrowdControlRatioStep1 = 0.5f;
	public float bossCrowdControlRatioStep2 = 0.25f;
	public float bossCrowdControlRatioStep3 = 0.1f;
	public float bossCrowdControlRatioCooldown = 10f;

	public bool LimitMinibossToElites;
	public int maxNme = 40;
	public int maxRagdoll { get; private set; }
	public int maxRagdollNormal = 20;
	public int maxRagdollLowPerformance = 5;

	public float[] obstacleToNmeDamagePerLevel = { 5f, 5f, 6f, 7f, 8f, 9f, 10f, 11f, 12f };
	public float obstacleToObstacleDamage = 10f;
	/// <summary>
	/// Mana prices by difficulty (noob, normal, hardcore).
	/// </summary>
	public float[] manaCostMultiplierByDifficulty = { 0.75f, 1f, 1.25f };

	void Awake()
	{
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		maxRagdoll = maxRagdollNormal;
	}

	/// <summary>
	/// Fewer ragdolls are kept on a low-performance device.
	/// </summary>
	public void UpdateMaxRagdoll()
	{
		maxRagdoll = scr_PerformanceManager.instance.isLowPerformance ? maxRagdollLowPerformance : maxRagdollNormal;
	}

	public GameObject GetHealthBarPrefab(creatureTypeEnum type, bool miniboss)
	{
		if (miniboss && minibossHealthBarPrefab != null)
			return minibossHealthBarPrefab;
		return (int)type < healthBarPrefabs.Length ? healthBarPrefabs[(int)type] : null;
	}

	public GameObject GetSecondHealthBarPrefab(bool miniboss)
	{
		return miniboss && minibossSecondHealthBarPrefab != null ? minibossSecondHealthBarPrefab : secondHealthBarPrefab;
	}

	public float GetObstaclesToNmeDamages(int levelIndex)
	{
		return obstacleToNmeDamagePerLevel[Mathf.Clamp(levelIndex, 0, obstacleToNmeDamagePerLevel.Length - 1)];
	}

	public float GetObstaclesToObstaclesDamages()
	{
		return obstacleToObstacleDamage;
	}

	public float GetManaCostMultiplier()
	{
		return manaCostMultiplierByDifficulty[(int)scr_GameManager.Instance.difficulty];
	}
}
