/*
 * Spawns batches of minions around the enemy up to a total rolled in Awake, and kills them when
 * the enemy dies. CanRun blocks once the tracked list reaches that total, and
 * RemoveMinionsFromsList frees room for more. The animator calls SpawnMinions, whose coroutine
 * picks a batch size and starts a move sound shared through static fields. It optionally places a
 * pooled effect, then instantiates minions at random spawn points with spread-out headings and an
 * optional impulse. Update reacts once to the parent's death by hitting or destroying every listed
 * minion.
 */
using System.Collections;
using System.Collections.Generic;
using LoF;
using UnityEngine;

[System.Serializable]
public class State_Spawner : scr_BehaviorState
{
    public GameObject minionGameObject;

    /// <summary>
    /// Batch size range; the int overload of Random.Range excludes the max, so 3 and 6 give 3 to 5
    /// minions per batch before clamping.
    /// </summary>
    public int minMinionBySpawn = 3;
    public int maxMinionBySpawn = 6;

    public bool useRandomTotalOfMinions;
    public int fixedTotalOfMinion;
    /// <summary>
    /// GiveMeTotalOfMinions adds one to the max, so unlike the batch range this one includes both
    /// bounds.
    /// </summary>
    public int minTotalMinions = 3;
    public int maxTotalMinions = 6;

    public bool usePushForceOnSpawn;
    public bool useRandomPushForce;
    public float fixedPushForce;
    public float minRandomPushForce;
    public float maxRandomPushForce;

    public bool totalRandomDirectionOfSpawn;

    public List<Transform> spawnPointList = new List<Transform>();

    public bool useSpawnFx;
    public GameObject spawnFxPrefab;
    public Transform spawnFxDummy;
    public float spawnFxDuration;
    GameObject m_SpawnFx;

    public LoF_AudioItem MinionMoveSfx;

    /// <summary>
    /// Minions spawned by this state that are still registered; CanRun and SpawnMinionsCo compare
    /// its count with _RealTotalOfMinions.
    /// </summary>
    List<scr_NmeMain> myNmesList = new List<scr_NmeMain>();

    int _RealTotalOfMinions;
    bool _CanKillAllMinion;
    bool _SpawningEnded;

    /// <summary>
    /// Shared by every spawner: the first one to spawn starts the move sound and becomes owner, and
    /// only that owner stops it when disabled.
    /// </summary>
    static bool _minionMoveSfxAlreadyPlayed;
    static State_Spawner _minionMoveSfxOwner;

    public State_Spawner() { }

    public override string MyName { get { return "Spawner State"; } }

    public override void Awake()
    {                                 
        base.Awake();

        _RealTotalOfMinions = GiveMeTotalOfMinions();
        _CanKillAllMinion = true;
    }

    /// <summary>
    /// Only the owning spawner stops the shared sound and clears the static flag, which lets
    /// another spawner start it again.
    /// </summary>
    public void OnDisable()
    {
        if (_minionMoveSfxAlreadyPlayed &&
            _minionMoveSfxOwner != null &&
            _minionMoveSfxOwner == this)
        {
            LoF_AudioUtilities.StopSFX(MinionMoveSfx);
            _minionMoveSfxOwner = null;
            _minionMoveSfxAlreadyPlayed = false;                                 
        }
    }
                        
    public override bool CanRun()
    {
        return ((myNmesList.Count < _RealTotalOfMinions) && base.CanRun());
    }

    public override void StartBehavior()
    {
        _SpawningEnded = false;
        base.StartBehavior();
    }

    public override void EndBehavior(bool resetCool = true)
    {
        base.EndBehavior(resetCool);
    }

    public override void Update()
    {
        base.Update();
                    
        // Runs once after the parent dies: each minion receives a damage hit, and any that survive
        // have their object destroyed.
        if(_MyParentNmeScript.Dead && _CanKillAllMinion)
        {
            for(int i = 0; i < myNmesList.Count; ++i)
            {
                myNmesList[i].ReceiveDamage(new LoF.HitData(true, 100, true, false, true, tr.position));

                if (!myNmesList[i].Dead)
                {
                    Destroy(myNmesList[i].gameObject);
                }
            }
            _CanKillAllMinion = false;
        }
    }

    public override BehaviorUpdateResult UpdateBehavior()
    {
        if (_SpawningEnded)
        {
            return BehaviorUpdateResult.FAILURE;
        }

        return BehaviorUpdateResult.RUNNING;
    }

    //  Called from the animator
    public void SpawnMinions()
    {
        StartCoroutine(SpawnMinionsCo());
    }

    IEnumerator SpawnMinionsCo()
    {
        if (_MyParentNmeScript.Dead)
        {
            yield break;
        }

        // The batch is limited to the remaining room: a total of 6 with 4 alive leaves 2, so a
        // roll of 4 is clamped to 2.
        int maxNeededAmount = (_RealTotalOfMinions - myNmesList.Count);
        int randomAmountForSpawn = Mathf.Clamp(Random.Range(minMinionBySpawn, maxMinionBySpawn), 0, maxNeededAmount);
                                           
        if (!_minionMoveSfxAlreadyPlayed)
        {
            LoF_AudioUtilities.PlaySFX(MinionMoveSfx);
            _minionMoveSfxAlreadyPlayed = true;
            _minionMoveSfxOwner = this;
        }

        _MyParentNmeScript.Play_NmeSound(10);

        if (useSpawnFx)
        {
            // A previous effect still held is returned to the pool, and one frame passes before
            // the new one is taken.
            if (m_SpawnFx != null)
            {
                scr_Pooler.instance.ReturnFXToPool(m_SpawnFx);
                m_SpawnFx = null;

                yield return null;
            }

            m_SpawnFx = scr_Pooler.instance.InstantiateFXFromPool(spawnFxPrefab, spawnFxDummy.position, spawnFxDummy.rotation, _MyParentNmeScript.tr.parent, spawnFxDuration);
        }

        // Splits the circle into equal slices, one per minion; with 4 minions, each gets a random
        // heading inside its own 90-degree slice. A batch of 0 skips the loop.
        float angle = 360.0f / randomAmountForSpawn;

        for (int i = 0; i < randomAmountForSpawn; ++i)
        {
            GameObject minion = Instantiate(minionGameObject, GiveMeSpawnPoint().position, Quaternion.identity) as GameObject;
            // Each minion must carry State_RotateAround and scr_NmeMain, and it is given this
            // enemy's object as its center.
            minion.GetComponent<State_RotateAround>().SetParentCenter(gameObject);

            scr_NmeMain minionScr = minion.GetComponent<scr_NmeMain>();
            minionScr.healthParameters.heavenOfHell = _MyParentNmeScript.healthParameters.heavenOfHell;
            myNmesList.Add(minionScr);

            minion.transform.localEulerAngles = new Vector3(minion.transform.localEulerAngles.x,
                GiveMeRandomDirection(i, angle),
                minion.transform.localEulerAngles.z);

            if (usePushForceOnSpawn && minion.GetComponent<Rigidbody>() != null)
            {
                // The impulse follows the heading just set, so the spread of headings becomes a
                // spread of launch directions.
                minion.GetComponent<Rigidbody>().AddForce(minion.transform.forward * GiveMePushForce(), ForceMode.Impulse);
            }
        }
    }

    void EndSpawning()
    {
        _SpawningEnded = true;
        updateResult = BehaviorUpdateResult.FAILURE;
    }

    public void RemoveMinionsFromsList(scr_NmeMain minion)
    {
        myNmesList.Remove(minion);
    }

    float GiveMePushForce()
    {
        return useRandomPushForce ? Random.Range(minRandomPushForce, maxRandomPushForce) : fixedPushForce;
    }

    float GiveMeRandomDirection(int index, float angle)
    {
        // In the fully random case, the int overload returns a whole degree from 0 to 359.
        return totalRandomDirectionOfSpawn ? Random.Range(0, 360) : Random.Range(index * angle, (index + 1) * angle);
    }

    Transform GiveMeSpawnPoint()
    {
        // spawnPointList must hold at least one transform.
        return spawnPointList[Random.Range(0, spawnPointList.Count)];
    }

    int GiveMeTotalOfMinions()
    {
        return useRandomTotalOfMinions ? Random.Range(minTotalMinions, maxTotalMinions + 1) : fixedTotalOfMinion;
    }
}
