using System.Collections.Generic;
using LoF;
using UnityEngine;

/// <summary>
/// Base of the non-pooled projectiles: relic shots, drone rockets and enemy shots. It moves by
/// movementType every frame, times out after basicParam.selfDestructDelay, and deals its damage on
/// trigger contact: Player shots hurt enemies and obstacles, Normal shots hurt the avatar or the
/// bait. endCallback runs once, whatever ends the projectile.
/// </summary>
public class scr_Projectile : MonoBehaviour
{
	public ProjectileBasicData basicParam;
	public enm_ProjectileType projType;
	public projectileMovement movementType;
	public Transform target;
	/// <summary>
	/// Degrees per second when turning toward the target; without rotateTowardTarget it snaps.
	/// </summary>
	public float rotationSpeed = 180f;
	public bool rotateTowardTarget = true;
	/// <summary>
	/// A Normal shot with friendlyFire also hurts the enemies it touches.
	/// </summary>
	public bool friendlyFire;
	public bool piercing;
	public string damageName;
	public string statOnKill;
	public scr_Pushback pushback;
	public float slowdownRatio = 1f;
	/// <summary>
	/// Flight vector of the Vector movement; its length scales the speed.
	/// </summary>
	[HideInInspector]
	public Vector3 mainDirection;
	public System.Action<scr_Projectile> endCallback = (a) => { };

	public Transform tr { get; set; }
	public float TotalDamage { get; protected set; }
	protected float _TimeRatio = 1f;
	protected float _Timer;
	private List<scr_NmeMain> _Hits = new List<scr_NmeMain>();

	private void Awake()
	{
		tr = transform;
		mainDirection = tr.forward;
	}

	protected virtual void Start()
	{
		scr_GOList.Instance.AddProjectileToList(gameObject);
		Init();
	}

	protected virtual void Init()
	{
		_Timer = 0f;
	}

	protected virtual void Update()
	{
		// Player shots keep their pace in bullet time, like the avatar; enemy shots slow down with
		// the game.
		_TimeRatio = projType == enm_ProjectileType.Player ? scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio() : 1f;
		ProcessTimer();
		Move();
	}

	protected virtual void ProcessTimer()
	{
		_Timer += Time.deltaTime * _TimeRatio;
		if (basicParam.selfDestructDelay > 0f && _Timer > basicParam.selfDestructDelay)
		{
			SelfDestruct();
		}
	}

	protected virtual void Move()
	{
		Vector3 dir = tr.forward;
		switch (movementType)
		{
		case projectileMovement.Vector:
			dir = mainDirection;
			break;
		case projectileMovement.TowardTarget:
			if (target)
			{
				Vector3 pos = target.position;
				pos.y = tr.position.y;
				TurnTowardTarget(pos);
				dir = tr.forward;
			}
			break;
		case projectileMovement.Custom:
			return;
		}
		tr.position += dir * basicParam.Speed * slowdownRatio * Time.deltaTime * _TimeRatio;
	}

	protected virtual void TurnTowardTarget(Vector3 targetPos)
	{
		Vector3 dir = targetPos - tr.position;
		float angle = Vector3.Angle(tr.forward, dir);
		float step = rotationSpeed * Time.deltaTime * _TimeRatio;
		// The sign of the cross product's y picks a left or right turn around the up axis.
		float side = Vector3.Cross(tr.forward, dir).y > 0f ? 1f : -1f;
		tr.Rotate(Vector3.up * side, rotateTowardTarget ? Mathf.Min(angle, step) : angle);
	}

	/// <summary>
	/// Pushes the flight like the basic attack does: the force bends it and the resulting length
	/// becomes the new speed.
	/// </summary>
	public virtual void Affect(Vector3 force)
	{
		Vector3 movement = tr.forward * basicParam.Speed + force;
		basicParam.Speed = movement.magnitude;
		tr.forward = movement;
		mainDirection = tr.forward;
	}

	/// <summary>
	/// Entering a slowing zone and leaving it both call this with the same ratio: the first call
	/// slows the shot, the second gives it back its full speed.
	/// </summary>
	public void Slowdown(float ratio)
	{
		slowdownRatio = slowdownRatio == 1f ? ratio : 1f;
	}

	/// <summary>
	/// Loads the data of a shot fired by the avatar's side.
	/// </summary>
	public void DataLoader(ProjectileBasicData data)
	{
		basicParam = data;
		piercing = data.piercing;
		projType = enm_ProjectileType.Player;
	}

	/// <summary>
	/// Turns an enemy shot into the avatar's: it flies straight along direction, and its kills are
	/// counted as reflected by the reflector ("Bait" gives "_BaitReflectedProjectile").
	/// </summary>
	public void Reflect(Vector3 direction, string reflector)
	{
		projType = enm_ProjectileType.Player;
		movementType = projectileMovement.Forward;
		tr.forward = direction;
		mainDirection = tr.forward;
		damageName += "_" + reflector + "ReflectedProjectile";
		_Hits.Clear();
	}

	public void SelfDestruct()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// The hit on an enemy: its damage, and the end of the shot unless it pierces. A shot that
	/// hurts another way (the boomerang's damage over time) overrides it and flies on.
	/// </summary>
	protected virtual void DamageEnnemy(scr_NmeMain ennemy, int damage, Vector3 collisionPos)
	{
		if (!piercing)
		{
			SelfDestruct();
		}
		HitData hitData = new HitData(projType == enm_ProjectileType.Player, damage, basicParam.pushBack, basicParam.specialDeath, basicParam.explosiveDeath, collisionPos, pushback, damageName);
		if (!ennemy.ReceiveDamage(hitData))
		{
			return;
		}
		TotalDamage += damage;
		if (ennemy.Dead && !string.IsNullOrEmpty(statOnKill))
		{
			scr_StatsManager.Instance.AddStat(statOnKill);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		bool byPlayer = projType == enm_ProjectileType.Player;
		switch (other.tag)
		{
		case "nme":
			// Enemies are hit through their trigger colliders, once per projectile.
			scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();
			if (!other.isTrigger || !(byPlayer || friendlyFire) || !nme || _Hits.Contains(nme))
			{
				return;
			}
			_Hits.Add(nme);
			DamageEnnemy(nme, basicParam.Damage, tr.position);
			break;
		case "Player":
			if (byPlayer)
			{
				return;
			}
			scr_Avatar avatar = other.GetComponentInParent<scr_Avatar>();
			scr_BaitClone bait = other.GetComponent<scr_BaitClone>();
			if (avatar)
			{
				avatar.ReceiveDamage(basicParam.Damage, this);
			}
			else if (bait)
			{
				bait.ReceiveDamage();
			}
			else
			{
				return;
			}
			SelfDestruct();
			break;
		case "obstacle":
		case "destructible":
			if (byPlayer)
			{
				other.SendMessageUpwards("ReceiveDamage", new HitData(true, basicParam.Damage, hitPos: tr.position, sourceType: damageName), SendMessageOptions.DontRequireReceiver);
			}
			if (basicParam.destroyable)
			{
				SelfDestruct();
			}
			break;
		case "shield":
			if (byPlayer && !piercing)
			{
				SelfDestruct();
			}
			break;
		}
	}

	private void OnDestroy()
	{
		endCallback(this);
		if (scr_GOList.Instance)
		{
			scr_GOList.Instance.DeleteProjectileFromList(gameObject);
		}
	}
}
