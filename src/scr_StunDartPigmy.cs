/*
 * Configures a pigmy enemy from a scr_RelicStunDart relic. DataLoad picks its look from the relic
 * tier and random choices, writes the relic's damage and death options into its ranged projectile,
 * plays a spawn effect and registers the death effect. While the pigmy is alive, FixedUpdate keeps
 * the enemy's speed in step with the avatar's reverse time ratio. Die spawns the death effect and
 * destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_StunDartPigmy : MonoBehaviour
{
    public scr_NmeMain mainScript;
    public State_RangedAttack rangedState;
    public GameObject spawnFxPrefab;
    public GameObject deathFxPrefab;
    private int _Tier;
    public List<GameObject> masks = new List<GameObject>();
    public List<GameObject> masksCrown = new List<GameObject>();
    public List<GameObject> meleeWeapons = new List<GameObject>();

    private float _ReverseTimeRatio = 1f;

    public void DataLoad(scr_RelicStunDart relic)
    {
        _Tier = relic.tier;

        // Crowns are shown only at tier 2 and above.
        masksCrown.ForEach(go => go.SetActive(_Tier >= 2));

        // One mask and one melee weapon stay active. An empty list leaves nothing active.
        int randMask1 = Random.Range(0, masks.Count);
        for (int i = 0; i < masks.Count; i++)
        {
            masks[i].SetActive(i == randMask1);
        }

        int randMask2 = Random.Range(0, meleeWeapons.Count);
        for (int i = 0; i < meleeWeapons.Count; i++)
        {
            meleeWeapons[i].SetActive(i == randMask2);
        }

        var projectileScript = rangedState.generalParameters.projectile.GetComponent<scr_Projectile>();
        projectileScript.basicParam.Damage = relic.GetPigmyDamage();
        projectileScript.basicParam.specialDeath = relic.pigmySpecialDeath;
        projectileScript.basicParam.explosiveDeath = relic.pigmyExplosiveDeath;
        projectileScript.basicParam.pushBack = relic.pigmyUsePushback;

        scr_Pooler.instance.InstantiateFXFromPool(spawnFxPrefab, transform.position, transform.rotation, transform.parent, 6f);

        // Add the death prefab
        mainScript.deathParameters.normalDFX = deathFxPrefab;
    }

    public void Die()
    {
        if (mainScript)
        {
            Vector3 position = mainScript.tr.position;
            // The death effect is placed at ground height below the enemy.
            position.y = 0;
            if (deathFxPrefab)
            {
                Instantiate(deathFxPrefab, position, mainScript.tr.rotation);
            }
            // Clearing mainScript makes a repeated Die skip the effect.
            mainScript = null;
        }

        Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        UpdateTimeFactor();
    }

    private void UpdateTimeFactor()
    {
        float newTimeFactor = scr_GOList.Instance.GetCurrentAvatarScript().GetReverseTimeRatio();
        if (_ReverseTimeRatio != newTimeFactor)
        {
            // Passing the ratio of new to old lets AffectSpeed scale the current speed. Going from
            // 1 to 0.5 passes 0.5, and going back to 1 passes 2, which restores the original
            // speed.
            float changeFactor = newTimeFactor / _ReverseTimeRatio;
            mainScript.AffectSpeed(changeFactor);
            _ReverseTimeRatio = newTimeFactor;
        }
    }
}
