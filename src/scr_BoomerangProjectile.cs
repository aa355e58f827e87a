/*
 * Drives a thrown boomerang that flies to a destination, curves back to the avatar and destroys
 * itself on arrival, damaging enemies through repeated damage-over-time buffs instead of single
 * hits. DataLoader must run first to copy the relic's values, set the first heading and take a
 * unique id from the relic. Move switches between outbound, return and straight-line phases,
 * Affect forces the straight-line phase, and Update optionally fires mini blades on a random timer
 * whose damage is added to this boomerang's total.
 */
using System;
using LoF;
using UnityEngine;

public class scr_BoomerangProjectile : scr_Projectile
{
	public GameObject miniBlade;
	private ProjectileBasicData _MiniBladeData;
	public bool shootMiniBlade;
	public float returnTime = 2f;
	private bool _FirstTrajectory = true;
	private Vector3 _FirstMainDirection;
	private Vector3 _FirstDestination;
	private float _DistanceToBackSquared;
	private float _ReturnTimer;
	private float _ReturnTimeReverseFraction;
	private float _ReturnTimeFraction;
	private float _DelayBetweenDamage;
	private Vector2 _MiniBladeShootingRate;
	private float _MiniBladeTimer;
	private float _MinibladeShootingAngle;
	private Vector2 _MiniBladeShootingRotation;
	private bool _FirstMiniBlade = true;
	/// <summary>
	/// Unique per boomerang, so each one applies its own buff key to an enemy.
	/// </summary>
	private int _Id;
	private bool _IsRunScrewed;
	public void DataLoader(scr_RelicBoomerang relic, Vector3 destination)
	{
		damageName = "Boomerang";
		statOnKill = "CreatureKilledWithPower_Boomerang";
		ProjectileBasicData projectileBasicData = new ProjectileBasicData(relic.projectileSpeed, Mathf.RoundToInt(relic.GetDamage()), relic.useSpecialDeath, relic.useExplosiveDeath, relic.usePushBack, 0f, destroyable: true);
		// Mini blades are enabled only from the relic's configured tier upward; their data is
		// still built either way.
		shootMiniBlade = relic.tier >= relic.tierForMiniBlade;
		if (shootMiniBlade)
		{
			miniBlade = relic.miniBladeProjectile;
			_MiniBladeShootingRate = relic.miniBladeShootingRate;
			_MiniBladeShootingRotation = relic.miniBladeShootingRotation;
			_MinibladeShootingAngle = UnityEngine.Random.Range(0f, 360f);
			SetMiniBladeTimer();
		}
		_MiniBladeData = new ProjectileBasicData(relic.miniBladeSpeed, relic.miniBladeDamage, relic.useSpecialDeath, relic.useExplosiveDeath, relic.usePushBack, relic.miniBladeDuration, destroyable: true);
		DataLoader(projectileBasicData);
		_FirstDestination = destination;
		// The destination is flattened to the boomerang's height so the outbound heading stays
		// horizontal.
		_FirstDestination.y = transform.position.y;
		transform.LookAt(_FirstDestination);
		mainDirection = transform.forward;
		_FirstMainDirection = mainDirection;
		_DelayBetweenDamage = scr_GOList.Instance.GetCurrentAvatarScript().relics.relicBoomerang.delayBetweenDamage;
		// Stored squared to compare against SqrMagnitude without a square root.
		_DistanceToBackSquared = relic.minDistanceToBack * relic.minDistanceToBack;
		_Id = relic._BoomerangCount;
		relic._BoomerangCount++;
		pushback = relic.pushback;
	}
	protected override void Start()
	{
		base.Start();
		// Stored as a reciprocal so Move turns the return timer into a 0-1 fraction by
		// multiplying.
		_ReturnTimeReverseFraction = 1f / returnTime;
	}
	protected override void Update()
	{
		base.Update();
		if (shootMiniBlade)
		{
			ProcessMiniBlade();
		}
	}
	private void OnDisable()
	{
		LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.glyphs.boomerangMiniBladeSpawn);
	}
	private void SetMiniBladeTimer()
	{
		_MiniBladeTimer = UnityEngine.Random.Range(_MiniBladeShootingRate[0], _MiniBladeShootingRate[1]);
	}
	private void ShootMiniBlade()
	{
		_MinibladeShootingAngle += UnityEngine.Random.Range(_MiniBladeShootingRotation[0], _MiniBladeShootingRotation[1]);
		Quaternion quaternion = Quaternion.Euler(0f, _MinibladeShootingAngle, 0f);
		// Blades spawn 0.3 units from the center in the direction they are rotated toward.
		Vector3 offset = quaternion * new Vector3(0.3f, 0f, 0f);
		GameObject blade = UnityEngine.Object.Instantiate(miniBlade, tr.position + offset, quaternion) as GameObject;
		scr_Projectile bladeProjectile = blade.GetComponent<scr_Projectile>();
		bladeProjectile.DataLoader(_MiniBladeData);
		// When a blade ends, its damage is added to this boomerang's TotalDamage.
		bladeProjectile.endCallback = delegate(scr_Projectile callbackProjectile)
		{
			TotalDamage += callbackProjectile.TotalDamage;
		};
		// The spawn sound starts only for the first blade; OnDisable stops it.
		if (_FirstMiniBlade)
		{
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.boomerangMiniBladeSpawn);
			_FirstMiniBlade = false;
		}
	}
	private void ProcessMiniBlade()
	{
		// Scaled by _TimeRatio like the boomerang's other timers, so blades come slower when time
		// is slowed.
		_MiniBladeTimer -= Time.deltaTime * _TimeRatio;
		if (_MiniBladeTimer < 0f)
		{
			SetMiniBladeTimer();
			ShootMiniBlade();
		}
	}
	public override void Affect(Vector3 force)
	{
		// The first external force permanently switches to plain forward movement along the
		// current heading, and Move then skips the boomerang path.
		if (!_IsRunScrewed)
		{
			_IsRunScrewed = true;
			transform.forward = mainDirection;
			movementType = projectileMovement.Forward;
		}
		base.Affect(force);
	}
	protected override void Move()
	{
		if (_IsRunScrewed)
		{
			base.Move();
			return;
		}
		if (_FirstTrajectory)
		{
			float sqrDistance = Vector3.SqrMagnitude(transform.position - _FirstDestination);
			// Outbound ends once within minDistanceToBack of the destination, and damage is then
			// reported under the returning name.
			if (sqrDistance < _DistanceToBackSquared)
			{
				_FirstTrajectory = false;
				damageName = "ReturningBoomerang";
			}
		}
		else
		{
			if (_ReturnTimer < returnTime)
			{
				_ReturnTimer += Time.deltaTime * _TimeRatio;
				_ReturnTimeFraction = _ReturnTimer * _ReturnTimeReverseFraction;
			}
			Vector3 position = scr_GOList.Instance.GetCurrentAvatar().transform.position;
			position.y = transform.position.y;
			transform.LookAt(position);
			if (_ReturnTimeFraction < 1f)
			{
				// The heading blends from the original outbound direction toward the avatar over
				// returnTime.
				mainDirection = Vector3.Lerp(_FirstMainDirection, transform.forward, _ReturnTimeFraction);
				// The factor 1.5 * |0.5 - f| + 0.25 is 1 at f = 0, 0.25 at f = 0.5 and 1 at f = 1,
				// so the heading vector is at its shortest mid-turn.
				mainDirection *= 1.5f * Mathf.Abs(0.5f - _ReturnTimeFraction) + 0.25f;
			}
			else
			{
				mainDirection = transform.forward;
			}
			float sqrDistance = Vector3.SqrMagnitude(transform.position - position);
			// Within 0.5 units of the avatar (0.25 squared) the loop sound stops and the boomerang
			// removes itself.
			if (sqrDistance < 0.25f)
			{
				LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.powers.glyphs.boomerangLoop);
				SelfDestruct();
			}
		}
		base.Move();
	}
	/// <summary>
	/// Empty so the base contact damage does not apply; OnTriggerStay damages enemies through
	/// buffs.
	/// </summary>
	protected override void DamageEnnemy(scr_NmeMain ennemy, int damage, Vector3 collisionPos)
	{
	}
	private void OnTriggerStay(Collider other)
	{
		if (!other.isTrigger)
		{
			return;
		}
		if (other.tag == "nme")
		{
			scr_NmeMain componentInParent = other.GetComponentInParent<scr_NmeMain>();
			// When ResetBuff reports true for this boomerang's key, no second buff is added.
			if (componentInParent.ResetBuff("Boomerang" + _Id))
			{
				return;
			}
			HitData hitData = new HitData(iscrit: true, basicParam.Damage, basicParam.pushBack, basicParam.specialDeath, basicParam.explosiveDeath, default(Vector3), pushback, damageName);
			// Enemies take damage every _DelayBetweenDamage while the buff lasts, rather than once
			// per contact.
			Nme_BuffItem buff = new Nme_BuffItem_DoT("Boomerang" + _Id, hitData, _DelayBetweenDamage, 0.1f);
			componentInParent.AddBuff(buff);
		}
		else if (other.tag == "destructible")
		{
			// Destructibles get no buff and receive a direct damage message on every frame the
			// triggers overlap.
			HitData value = new HitData(iscrit: true, basicParam.Damage, basicParam.pushBack, basicParam.specialDeath, basicParam.explosiveDeath, default(Vector3), null, damageName);
			other.SendMessageUpwards("ReceiveDamage", value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
