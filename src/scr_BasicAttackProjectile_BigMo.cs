/*
 * Turns the basic attack into a beam. Each frame, Update measures how far the beam reaches before
 * something stops it and sets its visual and collider length to match. Trigger enter and exit
 * events keep lists of enemies, destructibles and shields in the beam. A coroutine started by
 * BeginShoot damages everything in those lists at a fixed interval until EndShoot stops it. The
 * movement, collision, piercing-dedupe and destroy logic of the base projectile is emptied, since
 * the beam stays in place and persists between shots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_BasicAttackProjectile_BigMo : scr_BasicAttackProjectile {
    public int tiers;

    public bool usePushback = true;

    public GameObject beam, beamCollider;
    public float extraLenght;

    private float _MaxDistance;
    private bool _dealingDoT;
    private bool _Piercing, _Spectral, _PierceShield;

    private List<Collider> _PeopleInRayZone = new List<Collider>();
    private List<Collider> _ObjectInRayZone = new List<Collider>();
    private List<scr_NmeShield> _ShieldInRayZone = new List<scr_NmeShield>();


    /// <summary>
    /// Beam reach, including any amplifier range bonus.
    /// </summary>
    private float _RealMaxDistance {
        get {
            return _MaxDistance + amplifiedRangeAdded;
        }
    }

    protected override void SetDefaultHitPos() {
        SetHitPos(beam.transform.position + beam.transform.forward * distTravelled);
    }

    protected override void Start() {
        av = scr_GOList.Instance.GetCurrentAvatarScript();
    }

    float _BeamScale = 1;
    /// <summary>
    /// The layers in the mask stop the beam: each layer is left out when its piercing or spectral
    /// option lets the beam pass. The beam length d ends at the nearest blocker, or at full reach
    /// if nothing is hit.
    /// </summary>
    protected override void Update() {

        _Piercing = IsPiercing() || tiers == 2 || scr_DevManager.Instance.opMode;
        _Spectral = IsSpectral() || scr_DevManager.Instance.opMode;
        _PierceShield = (_Piercing && scr_BasicAttackProjectile.powers.piercing.pierceShield) || (_Spectral && scr_BasicAttackProjectile.powers.spectral.bypassShield);

        float radius = _CachedCapsuleCollider.radius;
        float size = radius * 2;


        float d = _RealMaxDistance;

        int mask = 0;
        // set the mask with the layers we want to hit
        if(!_Piercing)
            mask += LoF.Layer.AllEnemyMask;

        if(!_Spectral)
            mask += 1 << LoF.Layer.Obstacle;

        if(!_PierceShield)
            mask += 1 << LoF.Layer.Shield;

        // safety check : if all is piercing mask is 0, the beam goes to the max distance
        if(mask == 0) {
            d = _RealMaxDistance;
            SetHitPos(beam.transform.position + beam.transform.forward * d);
        }
        else {

            // check if nme is in actual collider, if yes then start a USUAL collider distance is radius
            if(Physics.CheckSphere(beam.transform.position + beam.transform.forward * radius, radius, mask)) {
                d = radius + extraLenght;
                SetHitPos(beam.transform.position + beam.transform.forward * d);
            }
            else {

                // check if nme is in rectangle behind the big mo
                // sideways rectangle
                for(int i = 1; i < 6; i++) {
                    float x = 0, y = 0;
                    float yoffset = size;

                    float multiplier = Mathf.Abs(i - 3);

                    switch(multiplier) {
                        case 0:
                            y = radius;
                            yoffset = radius;
                            break;
                        case 1:
                            x = radius * 0.5f;
                            y = radius * (0.5f * Mathf.Sqrt(3)) + (radius);
                            break;
                        case 2:
                            x = radius * 0.70716f;
                            y = radius * 0.70716f + (radius);
                            break;
                        case 3:
                            x = radius;
                            y = radius;
                            break;
                    }
                    if(i < 3)
                        x = -x;

                    RaycastHit hit;
                    if(Physics.Raycast(beam.transform.position + beam.transform.right * x + beam.transform.forward * y, beam.transform.forward, out hit, (_RealMaxDistance - yoffset), mask)) {
                        // The ray's start offset is added back to give the distance from the beam
                        // origin: with radius 1, a centre ray hitting at 3 gives 3 + 1 + 0.05 =
                        // 4.05. Only the shortest result is kept.
                        float dist = hit.distance + yoffset + 0.05f;
                        if(dist < d) {
                            d = dist;
                            SetHitPos(hit.point);
                        }
                    }
                }
            }
        }

        beam.transform.localScale = new Vector3(_BeamScale, _BeamScale, d - 0.1f);
        beamCollider.transform.localScale = new Vector3(1, 1, d + extraLenght);
        // distTravelled holds the beam length, which SetDefaultHitPos, CalculateCollisionPosition
        // and GenerateHitEffect read.
        distTravelled = d;
    }

    /// <summary>
    /// Always true, so the same enemy can take damage on every DoT tick.
    /// </summary>
    protected override bool ProcessPiercing(scr_Damageable damageable) {
        return true;
    }

    protected override void SetPhysicOption() {
        // big mo never stop, so no physic, just let old rigid in kinematic because of old setting
    }

    protected override void Move() {
    }

    public override void OnCollisionEnter(Collision collision) {
        // no collision hit, only trigger
    }

    protected override void ChangeScale(float newScale) {
        _BeamScale = newScale;
    }

    /// <summary>
    /// Tracks what enters the beam, then still runs the base dispatch: enemy and object hits are
    /// emptied here, but shields reach HitShield and amplifiers call GetAmplified.
    /// </summary>
    public override void OnTriggerEnter(Collider otherCollider) {
        switch(otherCollider.tag) {
            case "nme":
                if(!_PeopleInRayZone.Contains(otherCollider)) {
                    _PeopleInRayZone.Add(otherCollider);
                }
                break;
            case "destructible":
                if(!_ObjectInRayZone.Contains(otherCollider)) {
                    _ObjectInRayZone.Add(otherCollider);
                }
                break;
            case "shield":
                if(_PierceShield) return;

                scr_NmeShield shield = otherCollider.GetComponent<scr_NmeShield>();
                if(shield) {
                    _ShieldInRayZone.Add(shield);
                }
                break;
            case "Amplifier":

                break;
        }
        CollideWith(otherCollider);
    }

    /// <summary>
    /// Removes whatever leaves the beam from the damage lists; leaving an amplifier ends the
    /// amplification.
    /// </summary>
    public void OnTriggerExit(Collider otherCollider) {
        switch(otherCollider.tag) {
            case "nme":
                _PeopleInRayZone.Remove(otherCollider);
                break;
            case "destructible":
                _ObjectInRayZone.Remove(otherCollider);
                break;
            case "shield":
                if(_ShieldInRayZone.Count > 0)
                    _ShieldInRayZone.Remove(otherCollider.GetComponent<scr_NmeShield>());
                break;
            case "Amplifier":
                StopAmplified();
                break;
        }
    }
    public void OnCollisionExit(Collision collision) {
        switch(collision.collider.tag) {
            case "nme":
                _PeopleInRayZone.Remove(collision.collider);
                break;
            case "destructible":
                _ObjectInRayZone.Remove(collision.collider);
                break;
            case "shield":
                if(_ShieldInRayZone.Count > 0)
                    _ShieldInRayZone.Remove(collision.collider.GetComponent<scr_NmeShield>());
                break;
            case "Amplifier":
                StopAmplified();
                break;
        }
    }

    /// <summary>
    /// Chooses delay and reach by tier, adds the extra-range bonus and 15 more in opMode, then
    /// starts the damage coroutine. Calling Update right away sizes the beam before the next frame.
    /// </summary>
    public void BeginShoot(BasicAttack_BigMo param) {
        _dealingDoT = true;
        hitPosOk = false;

        float dotDamageDelay = param.dotDamageDelayTiers1;
        _MaxDistance = param.maxDistanceTiers1;
        if(tiers == 2) {
            dotDamageDelay = param.dotDamageDelayTiers2;
            _MaxDistance = param.maxDistanceTiers2;
        }

        if(scr_BasicAttackProjectile.powers.extraRange.IsActive)
            _MaxDistance += scr_BasicAttackProjectile.powers.extraRange.GetAddedRange(this);

        if(scr_DevManager.Instance.opMode)
            _MaxDistance += 15f;

        SetMaterial();

        StartCoroutine(DoT(dotDamageDelay));
        Update();
    }

    /// <summary>
    /// Ends the DoT loop at its next check and empties the tracked lists, so a new shot starts with
    /// nothing in the beam.
    /// </summary>
    public void EndShoot() {
        _dealingDoT = false;
        _ObjectInRayZone.Clear();
        _PeopleInRayZone.Clear();
        _ShieldInRayZone.Clear();

        if(amplified)
            StopAmplified();
    }

    protected override void HitSomeone(Collider otherCollider) {
        // no use for the beam
    }
    protected override void HitSomething(Collider otherCollider) {
        // no use for the beam
    }

    protected override float GetBasicDamage() {
        BasicAttack_BigMo p = GetParam() as BasicAttack_BigMo;
        if(tiers == 2) return p.dotDamageTiers2;
        return p.dotDamageTiers1;
    }

    /// <summary>
    /// Pushback comes from the usePushback field and is applied from the beam's own position rather
    /// than the impact point, with no death effects.
    /// </summary>
    protected override LoF.HitData GetNormalData(Vector3 hitPos) {
        string name = GetDamageName();
        return new LoF.HitData(false, GetDamage(), usePushback, false, false, tr.position, null, name, false);
    }

    /// <summary>
    /// The timer is scaled by the avatar's time ratio. The inner loop catches up missed ticks: with
    /// delay 0.2 and 0.45 accumulated, it runs two ticks and keeps 0.05.
    /// </summary>
    IEnumerator DoT(float dotDamageDelay) {
        yield return new WaitForEndOfFrame();

        float timer = 0;
        while(_dealingDoT) {
            timer += Time.deltaTime * scr_BasicAttackProjectile.av.GetReverseTimeRatio();

            while(timer > dotDamageDelay) {

                //running DoT
                timer -= dotDamageDelay;

                for(int i = 0; i < _PeopleInRayZone.Count; i++) {
                    if(_PeopleInRayZone[i]) {
                        if(!OnHitEffect(_PeopleInRayZone[i], true)) continue;

                        // money drop (hit)
                        if(scr_PowerInfoManager.instance.passive.moneyDrop.IsActive) {

                            // chance to drop
                            if(Random.value * 100 < scr_PowerInfoManager.instance.passive.moneyDrop.manaPer100Hit * GetParam().percentageRatio) {
                                _PeopleInRayZone[i].GetComponentInParent<scr_NmeMain>().DropMana(1);
                            }
                        }

                        // The regular stun chance applies to every enemy here; only the stun
                        // duration is scaled for minibosses.
                        if(scr_BasicAttackProjectile.powers.stun.IsActive && Random.value < scr_BasicAttackProjectile.powers.stun.stunChance * GetParam().percentageRatio) {
                            scr_NmeMain nmeScr = _PeopleInRayZone[i].GetComponentInParent<scr_NmeMain>();
                            if(nmeScr && !nmeScr.Dead && !nmeScr.Equals(null)) {
                                float stunTime = nmeScr.generalParameters.creatureType == LoF.creatureTypeEnum.miniboss ? scr_BasicAttackProjectile.powers.stun.stunDuration * nmeScr.BossCrowdControlRatio : scr_BasicAttackProjectile.powers.stun.stunDuration;

                                nmeScr.AddBuff(new Nme_BuffItem_Stun("AttackStun", stunTime), true, true);
                                nmeScr.AddBuff(new Nme_BuffItem_AddFX("AttackStunFX", scr_BasicAttackProjectile.powers.stun.stunFX, false, stunTime), true, true);

                                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.magicAttacks.taser_StunProc, false);
                            }
                        }
                    }
                }

                for(int i = 0; i < _ObjectInRayZone.Count; i++) {
                    // Destructibles take a third of the damage when the beam is spectral.
                    OnHitEffect(_ObjectInRayZone[i], false, _Spectral ? 0.333f : 1f);
                }

                for(int i = 0; i < _ShieldInRayZone.Count; i++) {
                    if(_PierceShield) {
                        continue;
                    }

                    if(_ShieldInRayZone[i] != null) {
                        _ShieldInRayZone[i].Process(this);
                    }
                }

            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Empty, so the beam never flags itself destroyed or returns to the pool when something hits
    /// it.
    /// </summary>
    public override void GetDestroyed() {
    }

    /// <summary>
    /// Hit FX are skipped while the beam is shorter than 0.25 units.
    /// </summary>
    protected override void GenerateHitEffect(bool isNme) {
        // don't generate impact if beam is too young
        if(distTravelled < 0.25f) {
            return;
        }

        base.GenerateHitEffect(isNme);
    }
}
