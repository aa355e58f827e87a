/*
 * Stretches a chain link between its holder and the avatar and, for spiky chains, lays spike
 * objects along it that apply a damage-over-time to enemies they touch. The head calls
 * UpdateTransform each frame so the length and spikes follow the avatar. DataLoad has two forms:
 * relic chains turn spiky from a tier and ignore one enemy, basic chains are never spiky so the
 * trigger does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_ChainBody : MonoBehaviour
{
    public LoF.HitData hitData;
    public float tickRate;
    public bool spiky;
    public GameObject spikePrefab;
    public float spikeDist;

    public scr_NmeMain enemyToIgnore { get; set; }

    List<GameObject> _Spikes = new List<GameObject>();

    public Transform tr { get; set; }

    void Start ()
    {
        tr = transform;
        UpdateTransform();
    }

    /// <summary>
    /// The z scale is set to the distance to the avatar, so the mesh is expected to be one unit
    /// long along local z.
    /// </summary>
    public void UpdateTransform()
    {
        Vector3 toPlayer = scr_GOList.Instance.GetCurrentAvatarScript().tr.position - tr.position;
        float toPlayerDist = toPlayer.magnitude;
        
        Vector3 localScale = tr.localScale;
        localScale.z = toPlayerDist;
        tr.localScale = localScale;

        if (!spiky)
            return;

        ((CapsuleCollider)(GetComponent<Collider>())).height = toPlayerDist;
        toPlayerDist -= 0.25f;
        // The last 0.25 units get no spike; e.g. distance 3.25 with spikeDist 1 gives floor(3.0 /
        // 1) = 3 spikes at 1, 2 and 3 units along forward.
        int nbRequiredSpikes = Mathf.FloorToInt(toPlayerDist / spikeDist);

        // The spike list only grows; spikes beyond the required count are deactivated and kept for
        // reuse.
        while (_Spikes.Count < nbRequiredSpikes)
        {
            _Spikes.Add(Instantiate(spikePrefab));
            // Spikes are parented to the chain's parent, not to this scaled transform, so the z
            // stretch does not deform them.
            _Spikes[_Spikes.Count - 1].transform.parent = tr.parent;
        }

        for(int i = 0; i < _Spikes.Count; ++i)
        {
            if(i < nbRequiredSpikes)
            {
                _Spikes[i].SetActive(true);
                _Spikes[i].transform.position = tr.position + tr.forward * spikeDist * (i + 1);
                _Spikes[i].transform.rotation = tr.rotation;
            }
            else
            {
                _Spikes[i].SetActive(false);
            }
        }
    }

    float distFromAvatar()
    {
        return (transform.position - scr_GOList.Instance.GetCurrentAvatarScript().tr.position).magnitude;
    }

    void OnTriggerStay(Collider other)
    {
        if (!spiky)
            return;

        if(other.CompareTag("nme"))
        {
            scr_NmeMain nme = other.GetComponentInParent<scr_NmeMain>();
            // The chained enemy itself is exempt from its own spikes.
            if (nme == enemyToIgnore || !nme)
                return;

            // Enemies that hold a "Chain" buff are skipped.
            if (nme.GetBuff("Chain") != null)
                return;

            // When ResetBuff returns false, a new chainSpike DoT is added; otherwise no new buff
            // is added.
            if(!nme.ResetBuff("chainSpike"))
            {
                Nme_BuffItem buff = new Nme_BuffItem_DoT("chainSpike", hitData, tickRate, 0.1f);
                nme.AddBuff(buff, false, false);
            }
        }
    }

    public void DataLoad(scr_RelicChains relic, scr_NmeMain toIgnore)
    {
        // Spike damage per tick is scaled by the avatar's relic damage ratio.
        hitData = new LoF.HitData(true, relic.spikeDamagePerTick * scr_GOList.Instance.GetCurrentAvatarScript().RelicDamageRatio, relic.usePushBack, relic.useSpecialDeath, relic.useExplosiveDeath, new Vector3(), relic.pushback, null, false);
        tickRate = relic.spikeTickRate;
        spiky = relic.tier >= relic.tierForSpikeEffect;
        spikeDist = relic.spikeDist;
        // The relic's ring prefab is used as the spike object.
        spikePrefab = relic.ringPrefab;
        enemyToIgnore = toIgnore;
    }

    public void DataLoad(scr_RelicBasicChain relic)
    {
        hitData = new LoF.HitData(true, relic.Damage, relic.usePushBack, relic.useSpecialDeath, relic.useExplosiveDeath, new Vector3(), relic.pushback, null, false);
        tickRate = relic.tickRate;
        spiky = false;
        spikeDist = 0;
        spikePrefab = null;
    }
}
