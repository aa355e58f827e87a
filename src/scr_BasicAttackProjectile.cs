/*
 * Drives a pooled basic-attack projectile. Each physics step sets its velocity and adds to the
 * distance travelled until it passes its range. On contact it sends the collider by tag to enemy,
 * obstacle, shield or amplifier handling. An enemy hit finds an impact point, spawns hit FX,
 * builds a HitData and sends damage, then rolls the money-drop and stun powers. The static param,
 * powers and av are shared by every projectile and must be set through InitParameter before
 * projectiles read them. The pooler calls PoolStart to reset the per-shot state.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class scr_BasicAttackProjectile : scr_Poolable {
	public Transform tr { get; set; }
	public LoF.impactsSFXTypeEnum sfxType;
	public bool explodeAtMaxRange;

	public List<Renderer> basicRenderers = new List<Renderer>();
	public Material spectralMat, amplifierMat, poweredMat, normalMat;

	public GameObject piercingFX;

	public GameObject onHitFx, onHitSpectral, onHitPoweredFx;

	/// <summary>
	/// Collider radius read in Awake; StopAmplified puts it back after an amplifier has widened it.
	/// </summary>
	protected float _NormalRadius;
	/// <summary>
	/// Time scale from the avatar, refreshed in Update and FixedUpdate, and applied to speed and
	/// distance in Move.
	/// </summary>
	protected float _TimeRatio;

	public float amplifiedRadius = 3.6f, distTravelled;
	private float _FadedPercent;
	public float slowDownRatio { get; set; }

	public bool paused, destroyed;
	protected bool _OverrideSpeed;
	protected float _OverridenSpeed;
	public bool amplified;
	public float amplifiedRangeAdded = 0;
	/// <summary>
	/// Additive bonus: each amplifier adds its damageMultiple minus 1, and ProcessDamageMultiplier
	/// uses the total minus 1.
	/// </summary>
	protected float _AmplifiedDamageMultiple = 1;//1 = x1	2 = x2

	private bool 
	_AmplifiedUsePushBack, 
	_AmplifiedUseSpecialDeath, 
	_AmplifiedUseExplosiveDeath;
	private scr_Pushback _AmplifiedPushBack;

	protected int _KillCount = 0;

	public Rigidbody Rigid { get; set; }
	/// <summary>
	/// These static members are shared by all projectiles, so setting them through InitParameter
	/// changes every live projectile.
	/// </summary>
	public static BasicAttack param { get; set; }
	public static scr_AttackPowerManager powers { get; set; }
	public static scr_Avatar av { get; set; }

	protected CapsuleCollider _CachedCapsuleCollider;
	/// <summary>
	/// Damageables already hit during this flight while piercing; PoolStart replaces the list so
	/// each shot starts empty.
	/// </summary>
	protected List<scr_Damageable> _PiercingHits = new List<scr_Damageable>();

	// Layer Masks
	public int LayerMask { get; set; }

	/// <summary>
	/// False until an impact point is stored; GetHitPos then falls back to SetDefaultHitPos.
	/// </summary>
	protected bool hitPosOk;
	private Vector3 _HitPos;
	public void SetHitPos(Vector3 pos) {
		_HitPos = pos;
		hitPosOk = true;
	}

	/// <summary>
	/// Places the impact a quarter of one frame's travel behind the projectile; at speed 20 and
	/// deltaTime 0.02 that is 0.1 units back along forward.
	/// </summary>
	protected virtual void SetDefaultHitPos() {
		SetHitPos(tr.position - tr.forward * Time.deltaTime * GetSpeed() * 0.25f);
	}

	/// <summary>
	/// Computes the default point lazily, so a caller always gets a position even if no collision
	/// point was recorded.
	/// </summary>
	public Vector3 GetHitPos() {
		if(!hitPosOk) {
			SetDefaultHitPos();
		}
		return _HitPos;
	}

	/// <summary>
	/// Moves one unit back along the flight direction, so pushback is computed from a point behind
	/// the impact.
	/// </summary>
	public virtual Vector3 GetHitPosForPushback() {
		return GetHitPos() - tr.forward;
	}

	public virtual BasicAttack GetParam() {
		return param;
	}


	public static void InitParameter(scr_Avatar avatarScript) {
		av = avatarScript;
		param = av.basicAttackParam;
		powers = av.attack;
	}
	protected virtual void Awake() {
		_HitPos = Vector3.one * 412;
		Rigid = GetComponent<Rigidbody>();
		tr = transform;
		_CachedCapsuleCollider = GetComponentInChildren<CapsuleCollider>();
		if(_CachedCapsuleCollider) {
			_NormalRadius = _CachedCapsuleCollider.radius;
		}

		// Enemy layers plus the obstacle, amplifier and shield bits form the mask this projectile
		// is meant to interact with.
		LayerMask = LoF.Layer.AllEnemyMask;
		LayerMask += (1 << LoF.Layer.Obstacle);
		LayerMask += (1 << LoF.Layer.Amplifier);
		LayerMask += (1 << LoF.Layer.Shield);

		hitPosOk = false;
	}

	protected virtual void Start() {
		scr_GOList.Instance.AddProjectileToList(gameObject);

		av = scr_GOList.Instance.GetCurrentAvatarScript();
	}

	/// <summary>
	/// Reads the time ratio each frame; in cheat mode, pressing Numlock logs each damage component
	/// and the multiplied total.
	/// </summary>
	protected virtual void Update() {
		if(destroyed) return;
		_TimeRatio = av.GetReverseTimeRatio();

		if(scr_DevManager.Instance.cheatMode) {
			//DEBUG show damage

			if(Input.GetKeyDown(KeyCode.Numlock)) {
				float basicDamage = GetBasicDamage() + av.permBuffBasicAttackDamage;

				float powersAdded = 0;
				powersAdded += powers.berzerk.GetExtraDamage();
				if(powers.hoarder.IsActive) powersAdded += powers.hoarder.GetAddedDamage();
				if(powers.extraDamage.IsActive) powersAdded += powers.extraDamage.addedDamage;
				if(powers.extraDamage2.IsActive) powersAdded += powers.extraDamage2.addedDamage;

				powersAdded *= GetParam().extraDamageRatio;

				float finalTotal = ProcessDamageMultiplier(basicDamage + powersAdded);

				Debug.Log("Basic : " + GetBasicDamage());
				Debug.Log("P.Buff : " + av.permBuffBasicAttackDamage);
				Debug.Log("Berzerk : " + powers.berzerk.GetExtraDamage());
				if(powers.hoarder.IsActive) Debug.Log("Hoarder : " + powers.hoarder.GetAddedDamage());
				if(powers.extraDamage.IsActive) Debug.Log("extraDamage : " + powers.extraDamage.addedDamage);
				if(powers.extraDamage2.IsActive) Debug.Log("extraDamage2 : " + powers.extraDamage2.addedDamage);

				Debug.Log("Added with ratio : " + powersAdded);
				Debug.Log("final Multiplied : " + finalTotal);
			}
		}
	}
	protected virtual void FixedUpdate() {
		if(destroyed) return;
		_TimeRatio = av.GetReverseTimeRatio();
		Move();
	}

	/// <summary>
	/// Base range from the parameters, plus the extra-range power's bonus for this projectile when
	/// that power is active.
	/// </summary>
	protected virtual float GetMaxRange() {

		float maxRange = GetParam().maxRange;

		if(powers.extraRange.IsActive)
			maxRange += powers.extraRange.GetAddedRange(this);


		return maxRange;
	}
	protected virtual void CheckAgainstRange() {
		// An amplifier's range bonus counts only while the projectile is amplified, and
		// StopAmplified clears it.
		if(distTravelled > GetMaxRange() + (amplified ? amplifiedRangeAdded : 0)) {
			GeneratedExpireFx();
			GetDestroyed();
		}
	}

	protected virtual void Move() {
		// slowDownRatio scales the velocity only; the distance below counts the unslowed speed, so
		// a slowed shot still expires on the same distance.
		Rigid.velocity = tr.forward * GetSpeed() * _TimeRatio * slowDownRatio;
		distTravelled += Time.fixedDeltaTime * GetSpeed() * _TimeRatio;
		CheckAgainstRange();
	}
	/// <summary>
	/// Adds an outside force to the current heading: speed 10 forward plus force 10 sideways gives
	/// an override speed of about 14.14 and a 45-degree turn. GetSpeed keeps returning that
	/// override until PoolStart clears it.
	/// </summary>
	public void Affect(Vector3 force) {
		// big mo can not be affected
		if(this is scr_BasicAttackProjectile_BigMo) return;

		Vector3 mouvement = tr.forward * GetSpeed() + force;
		_OverrideSpeed = true;
		_OverridenSpeed = mouvement.magnitude;
		tr.forward = mouvement;
	}

	public virtual float GetSpeed() {
		return _OverrideSpeed ? _OverridenSpeed : GetParam().projectileSpeed;
	}

	/// <summary>
	/// Undoes GetAmplified: damage bonus, material, range bonus and collider radius. ChangeScale(1)
	/// leaves the scale unchanged, and PoolStart resets the scale separately.
	/// </summary>
	public void StopAmplified() {
		_AmplifiedDamageMultiple = 1;
		ChangeScale(1);
		amplified = false;
		SetMaterial();
		amplifiedRangeAdded = 0;

		// reset the collider size		
		if(_CachedCapsuleCollider) {
			_CachedCapsuleCollider.radius = _NormalRadius;
		}
	}

	/// <summary>
	/// Material priority: powered, then amplified, then spectral, then normal. The piercing FX is
	/// toggled only when its active state differs from IsPiercing.
	/// </summary>
	protected virtual void SetMaterial() {
		Material m = normalMat;
		if(powers.lowHealthPowerup.IsPowered())
			m = poweredMat;
		else if(amplified)
			m = amplifierMat;
		else if(IsSpectral()) {
			m = spectralMat;
		}
		foreach(Renderer rend in basicRenderers) {
			rend.material = m;
		}

		if(piercingFX && piercingFX.activeSelf != IsPiercing()) {
			piercingFX.SetActive(IsPiercing());
		}
	}

	protected virtual bool IsSpectral() {
		return powers.spectral.IsActive || scr_DevManager.Instance.opMode;
	}

	public void GetAmplified(Collider otherCollider) {
		GetAmplified(otherCollider.GetComponentInParent<scr_Amplifier>());
	}
	/// <summary>
	/// Damage bonuses stack: multiple 1 plus an amplifier of 2 gives 2, and a second one gives 3.
	/// The range bonus is replaced instead of summed, and the scale multiplies, so two amplifiers
	/// of 1.5 give 2.25.
	/// </summary>
	public void GetAmplified(scr_Amplifier ampli) {
		if(!ampli) return;

		amplified = true;
		SetMaterial();
		ChangeScale(ampli.projectileScale);

		// Damage multiplier
		_AmplifiedDamageMultiple += ampli.damageMultiple - 1;

		amplifiedRangeAdded = ampli.rangeAdded;

		// Change the collider of the projectile
		if(_CachedCapsuleCollider) {
			_CachedCapsuleCollider.radius = amplifiedRadius;
		}

		// for the damage module
		_AmplifiedUsePushBack = ampli.usePushBack;
		_AmplifiedUseSpecialDeath = ampli.useSpecialDeath;
		_AmplifiedUseExplosiveDeath = ampli.useExplosiveDeath;
		_AmplifiedPushBack = ampli.pushback;
	}

	protected virtual void ChangeScale(float newScale) { 
		tr.localScale = tr.localScale * newScale;
	}

	#region POOLER

	/// <summary>
	/// Resets a reused projectile. It returns early when no avatar is set yet. Amplification is
	/// undone before the scale is forced back to one.
	/// </summary>
	public override void PoolStart() {
		if(!av) return;
		if(!gameObject.activeSelf)
			gameObject.SetActive(true);

		if(amplified) {
			StopAmplified();
		}
		SetMaterial();

		tr.localScale = Vector3.one;
		_OverrideSpeed = false;
		slowDownRatio = 1;

		// A new list, so hits recorded by the previous shot cannot block piercing hits in this
		// one.
		_PiercingHits = new List<scr_Damageable>();

		destroyed = false;
		paused = false;
		distTravelled = 0;
		hitPosOk = false;
		_KillCount = 0;

		SetPhysicOption();
	}

	protected virtual void SetPhysicOption() {
		Rigid.isKinematic = false;
		Rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		// Spectral or piercing shots use a trigger collider and so pass through targets via
		// OnTriggerEnter; other shots collide physically and use OnCollisionEnter.
		_CachedCapsuleCollider.isTrigger = IsSpectral() || IsPiercing();
	}

	public override void PoolReturn() {
		paused = true;
	}
		
	#endregion

		
	protected virtual float GetBasicDamage() {
		return GetParam().damage;
	}

	# region DAMAGE

	/// <summary>
	/// Flat bonuses are summed and scaled by extraDamageRatio before being added to the base: base
	/// 10 with berzerk 2 and extraDamage 3 at ratio 0.5 gives 12.5 before multipliers.
	/// </summary>
	protected float GetDamage() {

		float damageWithPowers = GetBasicDamage();

		float powersAdded = 0;
		powersAdded += av.permBuffBasicAttackDamage;
		powersAdded += powers.berzerk.GetExtraDamage();
		if(powers.hoarder.IsActive) powersAdded += powers.hoarder.GetAddedDamage();
		if(powers.extraDamage.IsActive) powersAdded += powers.extraDamage.addedDamage;
		if(powers.extraDamage2.IsActive) powersAdded += powers.extraDamage2.addedDamage;

		powersAdded *= GetParam().extraDamageRatio;
		return ProcessDamageMultiplier(damageWithPowers + powersAdded);
	}
	/// <summary>
	/// The bonuses add rather than multiply: 10 damage with a low-health multiplier of 1.5 and an
	/// amplified multiple of 2 gives 10 × (1 + 0.5 + 1) = 25.
	/// </summary>
	protected float ProcessDamageMultiplier(float damage) {
		return damage * (1 + 
			(powers.lowHealthPowerup.GetDamageMultiplier() - 1) +
			(_AmplifiedDamageMultiple - 1));
	}

	/// <summary>
	/// A non-piercing shot is marked destroyed first but still applies its hit this call. A false
	/// from OnHitEffect, such as a repeat piercing hit, skips the drop and stun rolls.
	/// </summary>
	protected virtual void HitSomeone(Collider otherCollider) {
		if(!IsPiercing()) {
			GetDestroyed();
		}

		if(!OnHitEffect(otherCollider, true)) return;

		// money drop (hit)
		if(scr_PowerInfoManager.instance.passive.moneyDrop.IsActive) {
			//chance de drop 
			float v = Random.value;
			if(scr_GOList.Instance.GetCurrentAvatarScript() is scr_Avatar_Rasimov) {
				// Chance is per hundred, scaled by percentageRatio: xpPer100Hit 5 at ratio 1 means
				// roughly a 5% chance per hit. This avatar type drops XP; the others drop mana.
				if(v * 100 < scr_PowerInfoManager.instance.passive.moneyDrop.xpPer100Hit * GetParam().percentageRatio) {
					otherCollider.GetComponentInParent<scr_NmeMain>().DropXp(1);
				}
			}
			else {
				if(v * 100 < scr_PowerInfoManager.instance.passive.moneyDrop.manaPer100Hit * GetParam().percentageRatio) {
					otherCollider.GetComponentInParent<scr_NmeMain>().DropMana(1);
				}
			}
		}

		// stun
		if(powers.stun.IsActive) {
			scr_NmeMain nmeScr = otherCollider.GetComponentInParent<scr_NmeMain>();
			// Minibosses use their own stun chance, and their stun time is scaled by
			// BossCrowdControlRatio.
			float stunChance = nmeScr && nmeScr.generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ? powers.stun.stunChanceMiniBoss : powers.stun.stunChance;
			if(Random.value < (stunChance * GetParam().percentageRatio) && nmeScr && !nmeScr.Dead && !nmeScr.Equals(null)) {
				float stunTime = nmeScr.generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ? powers.stun.stunDuration * nmeScr.BossCrowdControlRatio : powers.stun.stunDuration;

				nmeScr.AddBuff(new Nme_BuffItem_Stun("AttackStun", stunTime),true,true);
				nmeScr.AddBuff(new Nme_BuffItem_AddFX("AttackStunFX", powers.stun.stunFX, false, stunTime), true, true);

				LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.magicAttacks.taser_StunProc, false);
			}
		}
	}


	protected virtual void HitSomething(Collider otherCollider) {
		// Spectral shots deal 20% damage to obstacles and keep flying; others deal full damage and
		// are destroyed.
		OnHitEffect(otherCollider, false, IsSpectral() ? 0.2f : 1);
		if(!IsSpectral()) {
			GetDestroyed();
		}
	}

	protected virtual bool IsPiercing() {
		return powers.piercing.IsActive || scr_DevManager.Instance.opMode;
	}

	/// <summary>
	/// Returns false only when piercing and this damageable was already hit during this flight.
	/// Otherwise it records the hit and returns true, so non-piercing shots always pass.
	/// </summary>
	protected virtual bool ProcessPiercing(scr_Damageable damageable) {
		if(IsPiercing() && damageable && !damageable.Equals(null)) {
			if(_PiercingHits.Contains(damageable)) {
				return false;
			}
				
			_PiercingHits.Add(damageable);
		}

		return true;
	}

	/// <summary>
	/// Returns true when the hit counts, even if the collider has no damageable and so takes no
	/// damage. The impact position is computed before the FX, because GenerateHitEffect places the
	/// FX at GetHitPos.
	/// </summary>
	public bool OnHitEffect(Collider otherCollider, bool isNME = false, float damagePercent = 1) {

		if(!otherCollider || otherCollider.Equals(null)) return false;

		scr_Damageable damageable = otherCollider.GetComponentInParent<scr_Damageable>();
		if(!ProcessPiercing(damageable)) return false;

		if(scr_GOList.Instance.GetCurrentAvatarScript().attack.lowHealthPowerup.IsActive) {
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.magicAttacks.lowHealthDmg_Impact, false);
		}

		if(!damageable) return true;

		CalculateCollisionPosition(otherCollider);

		GenerateHitEffect(isNME);

		Vector3 hitPosForPushback = GetHitPosForPushback();

		LoF.HitData hitData = GetHitData(hitPosForPushback, isNME);
		hitData.damage = hitData.damage * damagePercent;

		if(isNME) {
			// Special case : MaskChain stun
			if((damageable as scr_NmeMain).GetBuff("MaskChainStun") != null) {
				hitData.usingSpecialImpact = true;
			}
		}

		bool hasDestroyed = SendBasicDamage(damageable, hitData);
		// A kill is counted only when ReceiveDamage returned true and the enemy reports itself
		// dead; chain lightning also needs only that true result.
		if(hasDestroyed && isNME && (damageable as scr_NmeMain).Dead) {
			EnemyKilled(damageable as scr_NmeMain);
		}

		if(hasDestroyed && isNME && powers.chainLightning.IsActive) {
			powers.chainLightning.ShootFrom(damageable as scr_NmeMain, GetParam().extraDamageRatio);
		}

		return true;
	}

	protected virtual void EnemyKilled(scr_NmeMain nme) {
		_KillCount++;
	}

	protected virtual void GeneratedExpireFx() { }
	protected virtual void GenerateHitEffect(bool isNme) {
		// Spectral FX are used only on non-enemy hits; otherwise the powered FX wins over the
		// normal one.
		GameObject onhitObject = (powers.spectral.IsActive && !isNme ? onHitSpectral : powers.lowHealthPowerup.IsPowered() ? onHitPoweredFx : onHitFx);
		scr_Pooler.instance.InstantiateFXFromPool(onhitObject, GetHitPos(), Quaternion.identity, av.tr.parent, 0.5f, false);
	}

	protected bool SendBasicDamage(scr_Damageable damageable, LoF.HitData hitData) {
		return damageable.ReceiveDamage(hitData);
	}

	/// <summary>
	/// Obstacles get plain damage with no pushback or death effects; enemy hits use the amplifier's
	/// flags while amplified, or the parameter flags otherwise.
	/// </summary>
	protected LoF.HitData GetHitData(Vector3 hitPos, bool isNME) {
		if(!isNME) {
			return GetObstacleHitData();
		}

		if(amplified) {
			return GetAmplifiedData(hitPos);
		}
		else {
			return GetNormalData(hitPos);
		}
	}

	protected virtual string GetDamageName() {
		return "BasicAttack";
	}

	protected virtual LoF.HitData GetObstacleHitData() {
		return new LoF.HitData(
				false,
				GetDamage(),
				false,
				false,
				false,
				new Vector3(),
				null,
				null,
				false
			);
	}

	protected LoF.HitData GetAmplifiedData(Vector3 hitPos) {
		bool powered = powers.lowHealthPowerup.IsPowered();

		return new LoF.HitData(
				false,
				GetDamage(),
				_AmplifiedUsePushBack,
				_AmplifiedUseSpecialDeath || powered,
				_AmplifiedUseExplosiveDeath,
				hitPos,
				_AmplifiedPushBack,
				GetDamageName(),
				false
			);
	}

	protected virtual LoF.HitData GetNormalData(Vector3 hitPos) {
		bool powered = powers.lowHealthPowerup.IsPowered();

		return new LoF.HitData(
				false,
				GetDamage(),
				GetParam().usePushback,
				GetParam().useSpecialDeath || powered,
				GetParam().useExplosiveDeath,
				hitPos,
				GetParam().pushback,
				GetDamageName(),
				false
			);
	}

	#endregion

	#region POWERS

	private void Explode() {
		List<scr_NmeMain> listEnnemyTouched = scr_GOList.Instance.GetNmesWithinRadius(tr.position, powers.pulseExplosive.radius, null);

		LoF.HitData hitData = new LoF.HitData(
				false,
				powers.pulseExplosive.damage, 
				powers.pulseExplosive.usePushBack,
				powers.pulseExplosive.useSpecialDeath,
				powers.pulseExplosive.useExplosiveDeath,
				tr.position, 
				null,
				null,
				false
			);

		foreach(scr_NmeMain nmeMain in listEnnemyTouched) {
			nmeMain.ReceiveDamage(hitData);
		}
	}

	#endregion

	/// <summary>
	/// Guarded by the destroyed flag, so repeated calls in one flight unregister and return the
	/// projectile to the pool only once.
	/// </summary>
	public virtual void GetDestroyed() {
		if(destroyed) return;
		destroyed = true;

		scr_GOList.Instance.DeleteProjectileFromList(gameObject);

		scr_BasicAttackGroupProjectile.instance.ReturnProj(this);
	}

	public virtual void OnCollisionEnter(Collision collision) {
		// A physical collision gives an exact contact point; triggers have none, so their point
		// comes from CalculateCollisionPosition.
		SetHitPos(collision.contacts[0].point);
		CollideWith(collision.collider);
	}

	public virtual void OnTriggerEnter(Collider otherCollider) {
		CollideWith(otherCollider);
	}

	/// <summary>
	/// Dispatches by tag; colliders with any other tag are ignored, and nothing happens once the
	/// projectile is destroyed.
	/// </summary>
	protected virtual void CollideWith(Collider otherCollider) {
		if(destroyed) return;

		switch(otherCollider.tag) {
			case "nme":
				HitSomeone(otherCollider);
				break;
			case "obstacle":
			case "destructible":
				HitSomething(otherCollider);
				break;
			case "shield":
				HitShield(otherCollider);
				break;
			case "Amplifier":
				GetAmplified(otherCollider);
				break;
		}
	}

	/// <summary>
	/// Spectral or piercing shots with the matching power option pass shields untouched. Otherwise
	/// the shield's Process decides the outcome, and a shield-tagged collider without the component
	/// just destroys the projectile.
	/// </summary>
	protected virtual void HitShield(Collider otherCollider) {
		// spectral can pass over shield
		if(IsSpectral() && powers.spectral.bypassShield) return;
		// can pierce shield ?
		if(IsPiercing() && powers.piercing.pierceShield) return;

		scr_NmeShield shield = otherCollider.GetComponent<scr_NmeShield>();
		if(shield) {
			shield.Process(this);
		}
		else {
			// used for micro step, prevent basic attack hit a missing shield
			GetDestroyed();
		}
	}

	#region IMPACT POSITION

	/// <summary>
	/// Sweeps a sphere back along the path, on the target's layer only, to find where the
	/// projectile touched it. With distTravelled 4 the cast starts 6 units back and ends at the
	/// current position. The trigger flag is switched off around the cast and restored afterwards.
	/// </summary>
	public virtual void CalculateCollisionPosition(Collider target) {
		bool foundGoodCollisionPoint = false;
		int _bitLayer = 1 << target.gameObject.layer;

		/* turn off the collider, because if it's a trigger, the raycast will return colliders with isTrigger on
         * even raycastNonAlloc has the same problem */
		bool wasTurnedOff = target.isTrigger;
		if(wasTurnedOff) {
			target.isTrigger = false;
		}

		float radius = GetRadius();

		RaycastHit[] hits;
		if(this is scr_BasicAttackProjectile_BigMo) {
			// The beam starts its sweep only 1.25 radii behind, because distTravelled stores its
			// length rather than flown distance.
			hits = Physics.SphereCastAll(tr.position - tr.forward * radius * 1.25f, radius, tr.forward, distTravelled + (radius * 1.25f), _bitLayer);
		}
		else {
			hits = Physics.SphereCastAll(tr.position - tr.forward * distTravelled * 1.5f, radius, tr.forward, distTravelled * 1.5f, _bitLayer);
		}

		for(int i = 0; i < hits.Length; i++) {
			// Zero points are skipped because Unity reports them for colliders already overlapping
			// the sphere at the start of the sweep.
			if(hits[i].collider == target && hits[i].point != Vector3.zero) {
				Vector3 hitPos = hits[i].point;
				// Flattened to the projectile's height, so impact FX spawn level with the shot.
				hitPos.y = tr.position.y;
				SetHitPos(hitPos);
				foundGoodCollisionPoint = true;
				break;
			}
		}

		if(!foundGoodCollisionPoint) {
			SetDefaultHitPos();
		}

		if(wasTurnedOff) {
			target.isTrigger = true;
		}
	}

	protected virtual float GetRadius() {
		return _CachedCapsuleCollider.radius;
	}

	#endregion

}
