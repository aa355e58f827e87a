/*
 * Marks the enemy closest to the tapped point with a delayed time-bomb buff and a bomb marker.
 * When no enemy is in range, it shows a short zone effect instead. The relic holds the
 * tier-dependent prefabs, radius and damage, and builds the hit data for the explosion and for the
 * burning effect. A per-cast id keeps each cast's buff names distinct.
 */
using UnityEngine;
using LoF;

[System.Serializable]
public class scr_RelicTimeBomb : scr_Relic 
{
    public GameObject explosionPrefabTier1;
    public GameObject explosionPrefabTier3;
    public GameObject bombTier1;
    public GameObject bombTier3;

    

	public GameObject flame;

    public GameObject Explosion
    {
        // Tiers below 3 share the tier 1 prefabs.
        get { return tier < 3 ? explosionPrefabTier1 : explosionPrefabTier3; }
    }
    public GameObject Bomb
    {
        get { return tier < 3 ? bombTier1 : bombTier3; }
    }

    public GameObject zonePrefab;
	public float targetingRadius;
	public float detonationDelay;
	public float fizzleDuration = 0.33f;

    public int detonationDamageTier1;
    public int detonationDamageTier2;
    public int detonationDamageTier3;

	public int tierForBurningDoT;
	public float burningDuration;
	public float burningDamage;
	public float burningRate;
	
	public scr_Pushback explosionPushback;

	public float detonationRadiusTier1;
	public float detonationRadiusTier2;
    public float detonationRadiusTier3;
    public float DetionationRadius
    {
        // Tiers below 2 use the tier 1 radius, tier 2 uses the tier 2 radius, and 3 and above use
        // the tier 3 radius.
        get { return tier < 3 ? (tier < 2 ? detonationRadiusTier1 : detonationRadiusTier2) : detonationRadiusTier3; }
    }

    public int tierForConfusion;
	public float confusionDuration;

    int _TimeBombId;

    public bool explodeOnDeath;

	public override void Shoot()
	{
        base.Shoot();

        // Incremented per cast so that buff names such as TimeBomb1 and TimeBomb2 differ between
        // casts.
        _TimeBombId++;

        Vector3 pos = scr_UserInput.Instance.TargetList[0];

        scr_NmeMain nme = scr_ResourceManager.Instance.GetClosestNmeWithinRadius(pos, targetingRadius, false, null);
        if (nme)
        {
            SetBomb(nme);    
        }
        else
        {
            GameObject go = scr_Pooler.instance.InstantiateFXFromPool(zonePrefab, pos, Quaternion.identity, null, fizzleDuration, false);
            // The zone effect is scaled to match targetingRadius, and fizzleDuration is passed to
            // the pooler.
            go.transform.localScale = Vector3.one * targetingRadius;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.timebombMissile, false);

    }

    void SetBomb(scr_NmeMain target)
    {
        // Both buffs use the same detonationDelay.
        target.AddBuff(new Nme_BuffItem_TimeBomb("TimeBomb" + _TimeBombId, detonationDelay, this), false, false);
        target.AddBuff(new Nme_BuggItem_AddBombMarker("TimeBombMarker" + _TimeBombId, Bomb, detonationDelay), false, false);
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.powers.glyphs.timeBombSet, false);
    }

    public HitData GetExplosionHitData()
    {
        return new HitData(true, GetDetonationDamage(), usePushBack, useSpecialDeath, useExplosiveDeath, Vector3.zero, explosionPushback, "TimeBomb");
    }

    public HitData GetBurningHitData()
    {
        // Burning hits carry no pushback, unlike the explosion.
        return new HitData(true, GetBurnDamage(), false, useSpecialDeath, useExplosiveDeath, Vector3.zero, null, "TimeBomb");
    }

    public float GetBurnDamage()
    {
        return burningDamage * _Avatar.RelicDamageRatio;
    }

    public float GetDetonationDamage()
    {
        // Uses the same tier split as the radius; the result stays a float, so 30 at a 1.2 ratio
        // gives 36.
        int d = tier < 3 ? (tier < 2 ? detonationDamageTier1 : detonationDamageTier2) : detonationDamageTier3;

        return d * _Avatar.RelicDamageRatio;
    }
}
