using System.Collections;
using LoF;
using UnityEngine;

/// <summary>
/// A pickup. It is thrown out when it appears (unless told not to), can be looted once it has
/// landed, is drawn to the avatar when close and grants its content on contact.
/// </summary>
public class scr_Loot : scr_Poolable
{
	// Read by the loot manager's per-frame cap and dynamic save; reset in its LateUpdate.
	public static int spawnedLootThisFrame;
	public static bool spawnedLootLastFrame;
	public static int lootedFxSpawned;

	public lootType lootType;
	public int value = 1;
	public float throwRadius = 2f;
	public float throwHeight = 1.5f;
	public float throwTime = 0.5f;
	public float vacuumRadius = 3f;
	public float vacuumSpeed = 8f;
	public float lootDistance = 0.5f;
	public GameObject lootedFX;
	public int maxLootedFxPerFrame = 3;

	Transform _Tr;
	bool _Throw;
	bool _Landed;
	float _VacuumRatio;

	void OnEnable()
	{
		_Tr = transform;
		_Throw = true;
		_Landed = false;
		_VacuumRatio = 0;
		spawnedLootThisFrame++;
	}

	void Start()
	{
		// Pooled loot is started by the pooler once its spawner has set it up.
		if (!pooled)
		{
			PoolStart();
		}
	}

	public override void PoolStart()
	{
		if (_Throw)
		{
			StartCoroutine(ThrowCo());
		}
		else
		{
			_Landed = true;
		}
	}

	/// <summary>
	/// Flies in an arc to a random ground point within throwRadius.
	/// </summary>
	IEnumerator ThrowCo()
	{
		Vector3 start = _Tr.position;
		Vector2 offset = Random.insideUnitCircle * throwRadius;
		Vector3 end = LoF.Utils.FindNearestGround(start + new Vector3(offset.x, 0, offset.y));
		for (float t = 0; t < 1; t += Time.deltaTime / throwTime)
		{
			_Tr.position = Vector3.Lerp(start, end, t) + Vector3.up * throwHeight * 4 * t * (1 - t);
			yield return null;
		}
		_Tr.position = end;
		_Landed = true;
	}

	public void SetValue(int newValue)
	{
		value = newValue;
	}

	/// <summary>
	/// Must be called before the loot starts (same frame as its spawn): it stays where it was put.
	/// </summary>
	public void AvoidBeingThrown()
	{
		_Throw = false;
	}

	public virtual bool CanBeLooted()
	{
		return _Landed && !scr_GOList.Instance.GetCurrentAvatarScript().GetDeath();
	}

	/// <summary>
	/// Draws the loot to the avatar; speedRatio scales the vacuum speed and only ever raises it.
	/// </summary>
	public void StartVacuum(float speedRatio)
	{
		_VacuumRatio = Mathf.Max(_VacuumRatio, speedRatio);
	}

	protected virtual void Update()
	{
		if (!CanBeLooted())
		{
			return;
		}
		Vector3 target = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		if ((target - _Tr.position).sqrMagnitude < vacuumRadius * vacuumRadius)
		{
			StartVacuum(1f);
		}
		if (_VacuumRatio <= 0)
		{
			return;
		}
		_Tr.position = Vector3.MoveTowards(_Tr.position, target, vacuumSpeed * _VacuumRatio * Time.deltaTime);
		if ((target - _Tr.position).sqrMagnitude < lootDistance * lootDistance)
		{
			Loot();
		}
	}

	void Loot()
	{
		_Landed = false;
		OnLoot();
		if (lootedFX && lootedFxSpawned < maxLootedFxPerFrame)
		{
			lootedFxSpawned++;
			scr_Pooler.instance.InstantiateFXFromPool(lootedFX, _Tr.position, Quaternion.identity);
		}
		if (pooled)
		{
			scr_Pooler.instance.ReturnGenericToPool(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Grants the loot to the avatar; the subclasses grant their own kinds.
	/// </summary>
	protected virtual void OnLoot()
	{
		scr_Avatar avatar = scr_GOList.Instance.GetCurrentAvatarScript();
		switch (lootType)
		{
			case lootType.Health:
			case lootType.HealthRasimov:
			case lootType.BouncingHealth:
				scr_ResourceManager.Instance.SetResourceChanges(resourceType.Health, value);
				break;
			case lootType.Key:
				scr_ResourceManager.Instance.SetResourceChanges(resourceType.Key, value);
				break;
			case lootType.Power:
				scr_ResourceManager.Instance.SetResourceChanges(resourceType.Power, value);
				break;
			case lootType.Karma:
			case lootType.BigKarma:
				scr_ResourceManager.Instance.SetResourceChanges(resourceType.Karma, value);
				break;
			case lootType.GlyphKey:
				avatar.AddGlyphKey();
				break;
			case lootType.MaxHealth:
			case lootType.AdditionalMaxHealth:
				avatar.AddSecretMaxHealth();
				break;
			case lootType.AdditionalRelicCharge:
				avatar.bonusRelicCharge++;
				avatar.numberOfRelicCharge++;
				break;
			case lootType.AdditionalMobilityCharge:
				avatar.bonusMobilityCharge++;
				avatar.numberOfMobilityCharge++;
				break;
		}
	}
}
