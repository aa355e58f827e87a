/*
 * A single scene-level manager creates every pickup the player can collect: reward chests and
 * bonus items once a room is resolved, drops from defeated enemies and broken obstacles, and
 * individual loot objects. The public entry points (SpawnRoomLoot, SpawnNMELoot,
 * SpawnObstacleLoot) work out types and counts from resource tables, character and passives, then
 * call SpawnLoot, which places chests at once and sends everything else through the SpawnLootCo
 * coroutine. SpawnLootCo waits while too many loot objects are counted in the current frame, using
 * static scr_Loot counters that LateUpdate rolls over each frame; DynamicSave polls the same
 * counters before saving. A room's Health budget lives in _PossibileHealthDrop, so InitRoom has to
 * run for a room before its Health drops are spawned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LoF;




/// <summary>
/// Awake overwrites the static reference, so if several of these components exist, the last one to
/// wake is the one everyone reaches through instance.
/// </summary>
public class scr_LootManager : MonoBehaviour {

	/// <summary>
	/// Stays null until Awake has run, so callers that use instance earlier get null.
	/// </summary>
	private static scr_LootManager _Instance;

    /// <summary>
    /// Used as a loop bound in SpawnNMELoot for minibosses that are not real bosses, or for any
    /// miniboss in hardcore mode; the Act1 value applies while scr_GameManager.levelIndex is below
    /// 4, and Act2 applies from level 4 on.
    /// </summary>
    [HideInInspector]
    public DifficultyInt healthPerBossAct1;
    [HideInInspector]
    public DifficultyInt healthPerBossAct2;
    [HideInInspector]
    public DifficultyInt maxHealthInRoom;
    public bool maxHealthIncludeChest;

    /// <summary>
    /// Remaining Health pickups allowed in the current room. Each Health spawn takes one, and once
    /// it reaches 0 further Health spawns are silently dropped. Other room types get 10000, which
    /// in practice means no cap.
    /// </summary>
    private int _PossibileHealthDrop;

    /// <summary>
    /// Placement band for FindChestSpawnPos: a ray must travel farther than the minimum to be
    /// chosen, and the chest is then placed at most the maximum distance from the start point.
    /// </summary>
    public float minChestRadius = 6.0f;
    public float maxChestRadius = 9.0f;
    public float minBossRuneRadius = 9.0f;
    public float maxBossRuneRadius = 12.0f;

    /// <summary>
    /// SpawnLootCo picks one of the two mana prefabs according to
    /// scr_PerformanceManager.isLowPerformance.
    /// </summary>
    public GameObject lootManaLowPerf;
    public GameObject lootManaHighPerf;
    public GameObject lootHealth;
    public GameObject lootHealthRasimov;
    public GameObject lootLifeEssence;
    public GameObject lootKey;
    public GameObject lootPower;
    public GameObject lootRelic;
    public GameObject lootKarma;
    public GameObject lootBigKarma;

    public GameObject lootGlyphKey;
    
    public GameObject lootMaxHealth;
    public GameObject lootCardPower;
    public GameObject lootExtraCard;

    public GameObject lootAdditionalRelicCharge;
    public GameObject lootAdditionalMobilityCharge;

    public GameObject lootSkill;

    /// <summary>
    /// SpawnChest looks prefabs up by their exact GameObject name and falls back to element 0, so
    /// the list must not be empty.
    /// </summary>
    public List<GameObject> chestPrefabs;

    private static System.Action<int> amp;
    /// <summary>
    /// Called with the value of each Mana pickup before its spawn is throttled. It starts as a
    /// no-op, so it can be invoked without a null check, and SpawnRoomLootCo puts the no-op back
    /// after a room's loot has been queued.
    /// </summary>
    public System.Action<int> manaSpawned = (a) => { return; };

    public static scr_LootManager instance
    {
        get
        {
            return _Instance;

        }
    }

    void Awake()
    {
        _Instance = this;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the loot counters it resets hold the
    /// whole frame's activity.
    /// </summary>
    void LateUpdate()
    {
        // CHEAT

        if (Input.GetKey(KeyCode.T) && scr_DevManager.Instance.cheatMode)
        {
            // While T is held in cheat mode, two Mana pickups of value 100 are spawned at the
            // cursor every frame.
            Vector3 mousePos = scr_UserInput.Instance.GetTouchPosition(Input.mousePosition, false);

            SpawnLoot(lootType.Mana, mousePos, 100, 2);
            SpawnLoot(lootType.Mana, mousePos, 100, 2);
        }

        if (Input.GetKeyDown(KeyCode.U) && scr_DevManager.Instance.cheatMode)
        {
            // Pressing U in cheat mode calls Cheat on every chest present in the scene.
            scr_Loot_Chest[] chests = FindObjectsOfType<scr_Loot_Chest>();
            foreach (scr_Loot_Chest chestScript in chests)
            {
                chestScript.Cheat();
            }
        }
        
        // spawnedLootLastFrame records whether anything was counted this frame, and then the
        // per-frame counters start over. SpawnLootCo's throttle and DynamicSave's wait both depend
        // on this rollover.
        scr_Loot.spawnedLootLastFrame = (scr_Loot.spawnedLootThisFrame != 0);
        scr_Loot.spawnedLootThisFrame = 0;
        scr_Loot.lootedFxSpawned = 0;
    }


    /// <summary>
    /// Sets the Health budget for the room being entered; only Standard rooms use the configured
    /// cap.
    /// </summary>
    public void InitRoom(scr_Room roomScript)
    {
        if(roomScript.roomType == roomType.Standard)
        {
            _PossibileHealthDrop = maxHealthInRoom;
        }
        else
        {
            _PossibileHealthDrop = 10000;
        }   
    }


    public void SpawnRoomLoot(scr_Room roomScript)
    {
        StartCoroutine(SpawnRoomLootCo(roomScript));
    }

    /// <summary>
    /// Spawns a cleared room's rewards, waiting two frames before reading its config. Non-standard
    /// rooms get nothing and no save. A room holding a boss rune gets only the save, with no chest,
    /// challenge or modifier reward.
    /// </summary>
    public IEnumerator SpawnRoomLootCo(scr_Room roomScript)
    {
        yield return null;
        yield return null;

        if(roomScript.roomType != roomType.Standard)
        {
            yield break;
        }
        
        if(roomScript.myConfig.containBossRune)
        {
            StartCoroutine(DynamicSave());
            yield break;
        }
        
        GameObject chest = null;
        // chest rand
        rewardType reward = roomScript.myConfig.reward;

        // Rule : no synergy between chtulhu and treasure chest
        if (roomScript.myConfig.containModifier && roomScript.myConfig.modifierType == modifierTypeEnum.Chtulhu)
            reward = rewardType.None;
        
        // A reward of None, or any value not listed, spawns no chest. Double places two Large
        // chests, but only the first is kept in chest, so only that one can receive the glyph key.
        switch(reward )
        {
            case rewardType.Small:        //S
                chest = SpawnChest(chestType.Small);
                break;
            case rewardType.Medium:        //M
                chest = SpawnChest(chestType.Medium);
                break;
            case rewardType.Big:        //XL
                chest = SpawnChest(chestType.Large);
                break;
            case rewardType.Double:        //2 chest
                chest = SpawnChest(chestType.Large);
                SpawnChest(chestType.Large);
                break;
        }
        
        if (chest && roomScript.myConfig.containGlyphKey)
        {
            chest.GetComponent<scr_Loot_Chest>().AddLoot(lootType.GlyphKey);
        }

        // A successful challenge gives one AdditionalMaxHealth per unit of count (the gold
        // multiplier in gold rooms, else 1). Each one gets its own placement search and drops
        // without the initial throw.
        if (roomScript.myConfig.containChallenge && roomScript.roomChallenge.success)
        {
            int count = roomScript.myConfig.isGold ? scr_GoldCardManager.Instance.rewardMultiplier : 1;
            for(int i = 0; i < count; i++)
            {
                Vector3 lootPos = FindChestSpawnPos(scr_GOList.Instance.GetCurrentAvatar().transform.position, minChestRadius, maxChestRadius);
                SpawnLoot(lootType.AdditionalMaxHealth, lootPos, 0, 2, false);
            }
        }

        if (roomScript.myConfig.containModifier && roomScript.myConfig.modifierReward != null)
        {
            // The modifier quantity is scaled by the same gold multiplier; for example qty 2 with
            // a multiplier of 3 gives 6 rewards.
            SpawnModifierLoot(roomScript.myConfig.modifierReward.type, roomScript.myConfig.modifierReward.qty * (roomScript.myConfig.isGold ? scr_GoldCardManager.Instance.rewardMultiplier : 1));
        }
        
        // StartCoroutine runs SpawnLootCo up to its first yield right away, so every Mana queued
        // above has already called manaSpawned before it is reset here.
        StartCoroutine(DynamicSave());
        manaSpawned = (a) => { return; };
    }

    /// <summary>
    /// Captures the room when it starts, then waits fixed-update steps until neither the previous
    /// frame nor the current one counted any spawned loot. It skips the save if that room is no
    /// longer active, for example after the player has left.
    /// </summary>
    private IEnumerator DynamicSave()
    {
        // Dynamic Save
        scr_Room room = scr_GOList.Instance.GetCurrentRoomScript();
        while(scr_Loot.spawnedLootLastFrame || scr_Loot.spawnedLootThisFrame > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        if(!room.isActiveAndEnabled)
            yield break;

        room.ProcessLootDynamic();
        scr_SaveManager.instance.SaveCurrentState();
    }

    /// <summary>
    /// Each unit gets its own position from FindChestSpawnPos. Relic rewards use the relic id from
    /// GetGlyphReward, and Chest rewards pass 4 through SpawnLoot, which casts it to a chestType.
    /// </summary>
    void SpawnModifierLoot(lootType loot, int qty)
    {
        for(int i = 0; i < qty; i++)
        {
            Vector3 lootPos = FindChestSpawnPos(scr_GOList.Instance.GetCurrentAvatar().transform.position, minChestRadius, maxChestRadius);
            if (loot == lootType.Relic)
            {
                SpawnSpecificRelic(scr_ChallengeData.instance.GetGlyphReward(), lootPos);
            }
            else if(loot == lootType.Chest)
            {
                SpawnLoot(lootType.Chest, lootPos, 4);
            }
            else
                SpawnLoot(loot, lootPos, 0, 2, false);
        }
    }

    /// <summary>
    /// Random.value lies in [0,1], so the drop chance is a 0–1 probability; with 0.25, about one
    /// obstacle in four drops loot. Rasimov uses a separate chance.
    /// </summary>
    public void SpawnObstacleLoot(Vector3 pos)
    {
        if(!scr_PowerInfoManager.instance.passive.obstacleLoot.IsActive)          
            return;

        if (Random.value > (scr_GOList.Instance.currentCharacter != CharacterEnum.Rasimov ? scr_PowerInfoManager.instance.passive.obstacleLoot.dropChance : scr_PowerInfoManager.instance.passive.obstacleLoot.dropChanceRasimov))
            return;

        // From the way the rows are read here, element 0 is cast to lootType and elements 1 and 2
        // are inclusive count bounds. The +1 is needed because the int overload of Random.Range
        // excludes its upper bound, so a row with 2 and 4 yields 2, 3 or 4.
        List<int[]> ticketsAndValues = scr_ResourceManager.Instance.GiveMe_ObstacleLoot_LootTypeTicket_Data();
        int id;
        lootType loot;
        int count;
        bool isRasimov = scr_GOList.Instance.currentCharacter == CharacterEnum.Rasimov;
        // The draw repeats until the type suits the character: Mana is never kept for Rasimov, and
        // LifeEssence is kept only for Rasimov.
        do
        {
            id = scr_WorkManager.WeightedProbability(ticketsAndValues, 3);
            loot = (lootType)ticketsAndValues[id][0];
            count = Random.Range(ticketsAndValues[id][1], ticketsAndValues[id][2] + 1);
        } while ((loot == lootType.Mana && isRasimov) || (loot == lootType.LifeEssence && !isRasimov));

        if (loot == lootType.Mana)
        {
            scr_StatsManager.Instance.AddStat(Statistics.Stat.ManaGeneratedBy_Obstacles, count);
            if (count > LoF_AudioManager.Instance.loots.miniManaValue)
                LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
        }

        if (loot == lootType.LifeEssence)
        {
            LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
        }

        // Changement de hauteur du loot
        Vector3 groundPos = LoF.Utils.FindNearestGround(pos);

        // Pushes the drop point 0.5 units past the ground along the direction from pos toward the
        // ground. If pos is already on the ground, the difference normalizes to zero and the drop
        // stays at groundPos.
        Vector3 dropPos = groundPos + (groundPos - pos).normalized * 0.5f;

        for (int i = 0; i < count; i++)
        {
            SpawnLoot(loot, dropPos, 0, 2);
        }
    }

    /// <summary>
    /// A golden flag only counts on a last hit; a golden kill that is not a last hit becomes a
    /// plain last hit. Mana is spawned at the raw position, and everything after uses the grounded
    /// position.
    /// </summary>
    public void SpawnNMELoot(creatureTypeEnum type, bool lastHit, Vector3 nmePos, bool isRealBoss, bool golden)
    {
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.ControlsTutorial)
            return;

        if (golden && !lastHit)
        {
            golden = false;
            lastHit = true;
        }
            

        // A golden kill scales the drop by the challenge data's mana multiplier for most
        // characters, or by its XP multiplier for Rasimov, since Rasimov receives life essence
        // instead of mana.
        float manaMultiplier = 1.0f;
        if(scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter != CharacterEnum.Rasimov)
            manaMultiplier = (golden ? scr_ChallengeData.instance.lastHitManaMultiplier : 1.0f);
        else
            manaMultiplier = (golden ? scr_ChallengeData.instance.lastHitXpMultiplier : 1.0f);

        SpawnNMEMana(type, lastHit, nmePos, manaMultiplier);

        
        // Changement de hauteur du loot
        nmePos = LoF.Utils.FindNearestGround(nmePos);
        

        float extraLootChance = 0.0f;
        if (golden)
            extraLootChance += scr_ChallengeData.instance.lastHitExtraLootChange;

        extraLootChance += scr_PowerInfoManager.instance.passive.extraLoot.GetExtraLootChance();

        // Element 2 of the drop data is read as a percentage; with 10 in the table, a 5 point
        // passive bonus and no golden bonus, extra loot drops when Random.value * 100 is below 15.
        if ((Random.value * 100.0f) < scr_ResourceManager.Instance.GiveMe_LootNME_ManaDrop_Data(lastHit, type)[2] + extraLootChance)
        {
            SpawnNMEExtraLoot(type, nmePos, lastHit);
        }

        if (scr_PowerInfoManager.instance.passive.rasimovExtraHealthDrop.IsActive)
        {
            scr_PowerInfoManager.instance.passive.rasimovExtraHealthDrop.SpawnExtraHealth(nmePos, lastHit);
        }

        // Extra loot for miniboss
        if (type == creatureTypeEnum.miniboss)
        {
            // All Health drops here pass bypassHealth, so they do not use up the room's Health
            // budget. A golden kill doubles each of these drops.
            if (isRealBoss && scr_GameManager.Instance.difficulty != Difficulty.HardcoreMode)
            {
                SpawnLoot(lootType.AdditionalMaxHealth, nmePos, 0, 2);
                if(golden)
                    SpawnLoot(lootType.AdditionalMaxHealth, nmePos, 0, 2);
                    
                if (scr_GameManager.levelIndex < 4)
                {
                    SpawnLoot(lootType.Health, nmePos, 0, 2, true, true);
                    if(golden)
                        SpawnLoot(lootType.Health, nmePos, 0, 2, true, true);
                }
            }
            else
            {
                for (int i = 0; i < (scr_GameManager.levelIndex < 4 ? healthPerBossAct1 : healthPerBossAct2); i++)
                {
                    SpawnLoot(lootType.Health, nmePos, 0, 2, true, true);
                    if(golden)
                        SpawnLoot(lootType.Health, nmePos, 0, 2, true, true);
                }
            }
        }
    }

    /// <summary>
    /// Averages elements 0 and 1 of the last-hit drop data; for example 4 and 8 give 6. Passives,
    /// multipliers and the Rasimov-specific elements are not included.
    /// </summary>
    public float GetMeanLoot(creatureTypeEnum type)
    {
        return 0.5f * (scr_ResourceManager.Instance.GiveMe_LootNME_ManaDrop_Data(true, type)[0] + scr_ResourceManager.Instance.GiveMe_LootNME_ManaDrop_Data(true, type)[1]);
    }

    /// <summary>
    /// Elements 0 and 1 of the drop data bound the mana count for most characters, and elements 3
    /// and 4 bound Rasimov's life essence count. fromSelf switches Rasimov's drop to
    /// LongLifeEssence and adds a separate mana statistic for other characters.
    /// </summary>
    public void SpawnNMEMana(creatureTypeEnum type, bool lastHit, Vector3 nmePos, float multiple = 1.0f, bool fromSelf = false)
    {
        float[] manaDrop = scr_ResourceManager.Instance.GiveMe_LootNME_ManaDrop_Data(lastHit, type);

        // Change the NME Loot drop for special character
        if (scr_GOList.Instance.GetCurrentAvatarScript().currentCharacter == CharacterEnum.Rasimov)
        {
            // The int draw is stored in a float and scaled before the passives apply, so the
            // result can be fractional. The loop below truncates: for example 3 * 1.5 = 4.5 spawns
            // 4 essences.
            float count = UnityEngine.Random.Range((int)manaDrop[3], (int)manaDrop[4] + 1);
            count *= multiple;
            ProcessExtraLootPower(ref count, lastHit, true);
            if (scr_PowerInfoManager.instance.passive.rasimovExtraXpDrop.IsActive && count >= 1)
            {
                // The bonus only applies when at least one essence would already drop.
                if (UnityEngine.Random.value < scr_PowerInfoManager.instance.passive.rasimovExtraXpDrop.chanceToDropExtraXP)
                    count += scr_PowerInfoManager.instance.passive.rasimovExtraXpDrop.extraXp;
            }

            if(count > 0)
            {
                // Changement de hauteur du loot
                nmePos = LoF.Utils.FindNearestGround(nmePos);
                LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);
            }
            
            for (int i = 0; i < (int)count; i++)
            {
                SpawnLoot(fromSelf ? lootType.LongLifeEssence : lootType.LifeEssence, nmePos, 0, 2);
            }

            scr_StatsManager.Instance.AddStat(Statistics.Stat.RasimovXP_SoulsGeneratedByLastHit, (int)count);
        }
        else
        {
            // To tutorial at this point, everything is hardcoded
            if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial && scr_TutorialManager.Instance.m_IsLastHitTuto && lastHit)
            {
                // During the last-hit step of the cards tutorial, the amount comes from the
                // tutorial manager instead of the tables.
                int count = scr_LastHit_Tutorial_Manager.Instance.manaGivenByEnemies;
                if (count > LoF_AudioManager.Instance.loots.miniManaValue)
                    LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);

                scr_StatsManager.Instance.AddStat(Statistics.Stat.ManaGeneratedBy_LastHit, count);
                for (int i = 0; i < count; i++)
                {
                    SpawnLoot(lootType.Mana, nmePos, 0, 2);
                }
            }
            else
            {
                // Here multiple is applied after ProcessExtraLootPower. The loop runs while i <
                // count * multiple, so a fractional total rounds up: 3 * 1.5 = 4.5 spawns 5 Mana,
                // while the statistics record (int)4.5 = 4.
                float count = Random.Range((int)manaDrop[0], (int)manaDrop[1] + 1);
                ProcessExtraLootPower(ref count, lastHit);

                if (lastHit && (count * multiple) > LoF_AudioManager.Instance.loots.miniManaValue)
                    LoF_AudioUtilities.PlaySFX_withCombatParam(LoF_AudioManager.Instance.loots.lootExplosionLarge, -1);

                scr_StatsManager.Instance.AddStat(Statistics.Stat.ManaGeneratedBy_LastHit, (int)(count * multiple));
                for (int i = 0; i < count * multiple; i++)
                {
                    SpawnLoot(lootType.Mana, nmePos, 0, 2);
                }
                if (fromSelf)
                {
                    scr_StatsManager.Instance.AddStat(Statistics.Stat.ManaGeneratedBy_SelfLastHit, (int)(count * multiple));
                }
            }
        }
    }

    public void SpawnNMEExtraLoot(creatureTypeEnum type, Vector3 nmePos, bool lastHit = true)
    {
        // Changement de hauteur du loot
        nmePos = LoF.Utils.FindNearestGround(nmePos);
                   
        // Picks an index by weight from the enemy loot ticket table and lets SpawnLootFromID turn
        // it into a loot type.
        SpawnLootFromID( nmePos, LoF.scr_WorkManager.WeightedProbability(scr_ResourceManager.Instance.GiveMe_NMELoot_LootTypeTicket_Data(lastHit), 0));
    }

    /// <summary>
    /// Maps a ticket index to a loot type. During the cards tutorial every index becomes 0
    /// (Health), and an index outside 0–6 spawns nothing. Index 4 passes 3 as the chestType.
    /// </summary>
    void SpawnLootFromID(Vector3 pos, int lootID)
    {
        if(scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
        {
            lootID = 0;
        }
        
        switch (lootID)
        {
            case 0:                           
                SpawnLoot(lootType.Health, pos, 0, 2);
                break;

            case 1:
                SpawnLoot(lootType.Power, pos, 0, 2);
                break;

            case 2:
                SpawnLoot(lootType.Key, pos, 0, 2);
                break;
                
            case 3:
                SpawnLoot(lootType.Scroll, pos, 0, 2);
                break;

            case 4:
                SpawnLoot(lootType.Chest, pos, 3, 2);
                break;

            case 5:
                SpawnLoot(lootType.Karma, pos, 0, 2);
                break;

            case 6:
                SpawnLoot(lootType.BigKarma, pos, 0, 2);
                break;

        }
    }

    /// <summary>
    /// Multiplies first and then adds, so loot 4 with a multiple of 1.5 and an addition of 2
    /// becomes 8. If specialDeathOnly is set, drops that are not a last hit are left unchanged.
    /// </summary>
    void ProcessExtraLootPower(ref float loot, bool lastHit, bool isRasimov = false)
    {
        var avatar = scr_GOList.Instance.GetCurrentAvatarScript();
        var extraLootPassive = avatar.passive.extraLoot;
        if (extraLootPassive.IsActive && extraLootPassive.isOn)
        {
            if (!lastHit && extraLootPassive.specialDeathOnly)
            {
                return;
            }
            if (!isRasimov)
            {
                loot *= extraLootPassive.standardManaMultiple;
                loot += extraLootPassive.additionalMana;
            }
            else
            {
                loot *= extraLootPassive.standardXpMultiple;
                loot += extraLootPassive.additionalXp;
            }
        }
    }

    /// <summary>
    /// Chests are placed at once, with value cast to chestType. Every other type goes through a
    /// coroutine, so the object may appear a few fixed steps later, or not at all.
    /// </summary>
    public void SpawnLoot(lootType type, Vector3 pos, int value = 0, int maxPerFrame = 2, bool initialImpulse = true, bool bypassHealth = false)
    {
        if(type == lootType.Chest)
        {
            SpawnChest((chestType) value, pos);
            return;
        }
            
        StartCoroutine(SpawnLootCo(type, pos, value, maxPerFrame, initialImpulse, bypassHealth));
    }

    /// <summary>
    /// Starts at 1, adds 1 for the bonus health orb passive, then adds the blood karma bonus; with
    /// the orb and a karma bonus of 2 a pickup is worth 4.
    /// </summary>
    private int GetHealthValue()
    {
        int value = 1;
        if(scr_PowerInfoManager.instance.passive.bonusHealthOrb.IsActive)
        {
            value++;
        }
        value += scr_PowerInfoManager.instance.passive.rasimovBloodKarma.GetExtraHealth();

        return value;
    }
	
	/// <summary>
	/// Value 0 becomes 1 for most types. Relic, Health and HealthRasimov keep 0 as a marker so that
	/// the relic or the health amount is chosen further down.
	/// </summary>
	IEnumerator SpawnLootCo(lootType type, Vector3 pos, int value, int maxPerFrame, bool initialImpulse, bool bypassHealth)
	{
        if(value == 0 && type != lootType.Relic && type != lootType.Health && type != lootType.HealthRasimov)
        {
            value = 1;
        }

        // With the master key passive, keys either turn into Power or are not spawned at all.
        if(type == lootType.Key)
        {
            if(scr_PowerInfoManager.instance.passive.masterKey.IsActive)
            {
                if(scr_PowerInfoManager.instance.passive.masterKey.transformIntoPower)
                {
                    type = lootType.Power;
                }
                else
                {
                    yield break;
                }
            }
        }

        // manaSpawned fires before the throttle wait, and even if the object is created later.
        if (type == lootType.Mana)
        {
            if (scr_GOList.Instance.currentCharacter == CharacterEnum.Rasimov)
                yield break;

            manaSpawned((int)value);
        }
        else if (type == lootType.LifeEssence || type == lootType.LongLifeEssence)
        {
            if (scr_GOList.Instance.currentCharacter != CharacterEnum.Rasimov)
                yield break;
        }

        // Waits one fixed-update step at a time while the frame's spawn count is above
        // maxPerFrame, and goes on once the count is at most that value.
        while (scr_Loot.spawnedLootThisFrame > maxPerFrame)
        {
            yield return new WaitForFixedUpdate();
        }

        // Loot is parented to the current room when there is one, and placed at the scene root
        // otherwise.
        GameObject room = scr_GOList.Instance.GetCurrentRoom();
        Transform parent = (room ? room.transform : null);

        GameObject loot;
        switch (type)
        {
            case lootType.Health :
            {
                // The extra unit cancels the decrement below, so bypassing drops spawn even with
                // an empty budget and leave it unchanged.
                if (bypassHealth)
                    _PossibileHealthDrop++;

                if (_PossibileHealthDrop > 0)
                {
                    _PossibileHealthDrop--;

                    if (value < 1)
                    {
                        value = GetHealthValue();
                    }
       
                    loot = scr_Pooler.instance.GenericInstantiate(lootHealth, pos, Quaternion.identity, parent);
                    loot.GetComponent<scr_Loot>().SetValue((int)value);
                }
                else
                {
                    yield break;
                }
            }
            break;

            case lootType.HealthRasimov:
            {
                if (value < 1)
                {
                    value = GetHealthValue();
                }

                loot = scr_Pooler.instance.GenericInstantiate(lootHealthRasimov, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot>().SetValue((int)value);
            }
            break;

            case lootType.Key :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootKey, pos, Quaternion.identity, parent);
            }
            break;

            case lootType.Power :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootPower, pos, Quaternion.identity, parent);
            }
            break;

            case lootType.Mana :
            {
                loot = scr_Pooler.instance.GenericInstantiate(scr_PerformanceManager.instance.isLowPerformance ? lootManaLowPerf : lootManaHighPerf, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_Mana>().SetValue((int)value);
            }
            break;

            // Relics are created with Instantiate instead of the pooler, and a value of 0 lets the
            // relic system choose both relic and tier.
            case lootType.Relic :
            {
                loot = Instantiate(lootRelic, pos, Quaternion.identity) as GameObject;
                loot.transform.parent = parent;
                scr_Loot_Relic script = loot.GetComponent<scr_Loot_Relic>();

                if (value == 0)
                {
                    value = scr_PowerInfoManager.instance.relics.ChooseRelicAndTier();
                }
                script.SetRelic(value);
            }
            break;

            case lootType.GlyphKey:
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootGlyphKey, pos, Quaternion.identity, parent);
            }
            break;

            // Karma never drops on the first run; the same rule applies to BigKarma.
            case lootType.Karma :
            {
                if (scr_GameManager.Instance.IsFirstRun())
                {
                    yield break;    
                }
                loot = scr_Pooler.instance.GenericInstantiate(lootKarma, pos, Quaternion.identity, parent);
            }
            break;

            case lootType.AdditionalMaxHealth :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootMaxHealth, pos, Quaternion.identity, parent);
            }
            break;

            case lootType.AdditionalRelicCharge :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootAdditionalRelicCharge, pos, Quaternion.identity, parent);
            }
            break;

            case lootType.AdditionalMobilityCharge:
                {
                    loot = scr_Pooler.instance.GenericInstantiate(lootAdditionalMobilityCharge, pos, Quaternion.identity, parent);
                }
                break;

            case lootType.ExtraCardMystery :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootExtraCard, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_ExtraCard>().SetType(extraCardType.Mystery);
            }
            break;

            case lootType.ExtraCardSacrifical :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootExtraCard, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_ExtraCard>().SetType(extraCardType.Sacrificial);
            }
            break;

            case lootType.ExtraCardUpgrade :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootExtraCard, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_ExtraCard>().SetType(extraCardType.Upgrade);
            }
            break;

            case lootType.ExtraCardFreeUpgrade :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootExtraCard, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_ExtraCard>().SetType(extraCardType.FreeUpgrade);
            }
            break;

            case lootType.ExtraCardResource :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootExtraCard, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_ExtraCard>().SetType(extraCardType.Resource);
            }
            break;

            case lootType.CardPowerBypass :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootCardPower, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_CardPower>().SetType(cardPower.BypassCard);
            }
            break;

            case lootType.CardPowerRuneRevealer :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootCardPower, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_CardPower>().SetType(cardPower.BossRuneRevealer);
            }
            break;

            case lootType.CardPowerCompass :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootCardPower, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_CardPower>().SetType(cardPower.Compass);
            }
            break;

            case lootType.CardPowerRandom :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootCardPower, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_CardPower>().SetType(cardPower.RandomEffect);
            }
            break;

            case lootType.BigKarma :
            {
                if (scr_GameManager.Instance.IsFirstRun())
                {
                    yield break;
                }
                loot = scr_Pooler.instance.GenericInstantiate(lootBigKarma, pos, Quaternion.identity, parent);
            }
            break;
            case lootType.MaxHealth :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootMaxHealth, pos, Quaternion.identity, parent);
            }
            break;
            case lootType.SkillPassive :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootSkill, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_SkillUpgrade>().type = upgradeType.Passive;
            }
            break;
            case lootType.SkillMobility :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootSkill, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_SkillUpgrade>().type = upgradeType.Mobility;
            }
            break;
            case lootType.SkillAttack :
            {
                loot = scr_Pooler.instance.GenericInstantiate(lootSkill, pos, Quaternion.identity, parent);
                loot.GetComponent<scr_Loot_SkillUpgrade>().type = upgradeType.Attack;
            }
            break;
            case lootType.LifeEssence:
                loot = scr_Pooler.instance.GenericInstantiate(lootLifeEssence, pos, Quaternion.identity, parent);
                break;
            case lootType.LongLifeEssence:
                loot = scr_Pooler.instance.GenericInstantiate(lootLifeEssence, pos, Quaternion.identity, parent);
                scr_Loot_LifeEssence lifeEssenceScript = loot.GetComponent<scr_Loot_LifeEssence>();
                // LongLifeEssence is the normal essence prefab with an unlootable delay of 0.4
                // seconds.
                lifeEssenceScript.unlootableTime = 0.4f;
                break;
            default:
                {
                    // An unhandled type logs an error and creates nothing.
                    Debug.LogError("Undefined lootType : " + type);
                    yield break;
                }
        }

        // Without the initial impulse, the pickup is told to stay where it was placed instead of
        // being thrown out.
        if(!initialImpulse)
        {
            scr_Loot lootScript = loot.GetComponent<scr_Loot>();
            if(lootScript)
            {
                lootScript.AvoidBeingThrown();
            }
        }
	}

    /// <summary>
    /// Creates Power directly: there is no throttle, no master key check and no coroutine, and the
    /// loot script is returned to the caller.
    /// </summary>
    public scr_Loot SpawnPowerTuto(Vector3 pos, Transform parent, int value = 1, bool initialImpulse = true)
    {
        GameObject loot = scr_Pooler.instance.GenericInstantiate(lootPower, pos, Quaternion.identity, parent);
        scr_Loot lootScript = loot.GetComponent<scr_Loot>();
        if(!initialImpulse && lootScript)
        {
            lootScript.AvoidBeingThrown();
        }
        return lootScript;
    }

    /// <summary>
    /// Converts a relic and tier into the single id that the other overload expects.
    /// </summary>
    public GameObject SpawnSpecificRelic(scr_Relic relicType, int relicTier, Vector3 pos, bool initialImpulse = true)
    {
        return SpawnSpecificRelic(relicType.GetUniqueId(relicTier), pos, initialImpulse);
    }

    /// <summary>
    /// Pooled and created at once, with no throttle and no character or first-run checks.
    /// </summary>
    public GameObject SpawnSpecificRelic(int relic, Vector3 pos, bool initialImpulse = true)
    {
        GameObject parent = scr_GOList.Instance.GetCurrentRoom();
        Transform parentTransform = (parent ? parent.transform : null);
        GameObject loot = scr_Pooler.instance.GenericInstantiate(lootRelic, pos, Quaternion.identity, parentTransform);
        scr_Loot_Relic script = loot.GetComponent<scr_Loot_Relic>();
        script.SetRelic(relic);

        if(!initialImpulse && script)
        {
            script.AvoidBeingThrown();
        }
        return loot;
    }

    /// <summary>
    /// Places a chest near the avatar, using the same search FindChestSpawnPos performs for room
    /// rewards.
    /// </summary>
    public GameObject SpawnChest(chestType type, bool forceUnlocked = false, bool forceLocked = false)
    {
        Vector3 initialPos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
        Vector3 chestPos = FindChestSpawnPos(initialPos, minChestRadius, maxChestRadius);
        GameObject chest = SpawnChest(type, chestPos, forceUnlocked, forceLocked);
        return chest;
    }

    //Spawn chest at a specific location
    public GameObject SpawnChest(chestType type, Vector3 pos, bool forceUnlocked = false, bool forceLocked = false)
    {
        // forceLocked always locks; otherwise the resource table decides unless forceUnlocked is
        // set, and Boss chests are never locked by the table. The cards tutorial then unlocks
        // every chest, even a forced one.
        bool locked = (forceLocked || (!forceUnlocked && scr_ResourceManager.Instance.IsChestLocked(type) && (type != chestType.Boss)));
        if (scr_GameManager.Instance.inTutorial == InTutorialEnum.CardsTutorial)
            locked = false;

        // The prefab is found by name; for example a locked Small chest looks for
        // "lootSmallChestLocked".
        GameObject prefabToInstantiate = chestPrefabs.Find( go => {return (go.name == "loot" + type + "Chest" + (locked ? "Locked" : string.Empty));} );
        if(prefabToInstantiate == null)
        {
            Debug.LogError("Chest not found : " + type + (locked ? " - Locked" : string.Empty));
            // A missing prefab is logged, and the first prefab in the list is used instead.
            prefabToInstantiate = chestPrefabs[0];
        }

        GameObject chest = Instantiate(prefabToInstantiate, pos, Quaternion.identity) as GameObject;
        chest.GetComponent<scr_Loot_Chest>().locked = locked;
        GameObject parent = scr_GOList.Instance.GetCurrentRoom();
        if(parent)
        {
            chest.transform.parent = parent.transform;
        }
        return chest;
    }

    /// <summary>
    /// Searches for a clear spot on a flattened (y = 0) circle around initialPos, casting rays 0.5
    /// units up against obstacle, boundary and amplifier layers. Rays that hit nothing within 100
    /// units are ignored.
    /// </summary>
    Vector3 FindChestSpawnPos(Vector3 initialPos, float minRadius, float maxRadius)
    {
        initialPos.y = 0;
		Vector3 chestPos = Vector3.zero;
        RaycastHit hit;

        SortedList<float, Vector3> possibleChestHits = new SortedList<float, Vector3>();

        int layerMask = 1 << (LoF.Layer.Obstacle);
        layerMask += 1 << (LoF.Layer.InnerBoundary);
        layerMask += 1 << (LoF.Layer.OuterBoundary);
        layerMask += 1 << (LoF.Layer.Amplifier);
        
		Vector3 rayStart = initialPos + Vector3.up * 0.5f;
        // The search starts roughly behind the avatar, within 105 degrees either side of its
        // reversed direction, or in a random direction when the avatar has none.
        Vector3 chestDir = -scr_GOList.Instance.GetCurrentAvatarScript().GetDirection();

        if (chestDir == Vector3.zero)
        {
            chestDir = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;
        }
        else
        {
            chestDir = chestDir.normalized;
            chestDir = Quaternion.Euler(0, UnityEngine.Random.Range(-105f, 105f), 0) * chestDir;
        }

        // The step is 101.25 degrees, which is 9 × 11.25. Because 9 and 32 share no factor, the 32
        // steps reach each multiple of 11.25 degrees from the start exactly once.
        Quaternion rotation = Quaternion.Euler(0, 11.25f * 9, 0);
        for(int a = 0; a < 32; a++)
        {
            if(a != 0)
            {
                chestDir = rotation * chestDir;
            }

            if (Physics.Raycast(rayStart, chestDir, out hit, 100, layerMask))
            {
                if (hit.distance > minRadius)
                {
                    // The first ray that travels past minRadius wins, and the chest goes 2 units
                    // short of the hit, capped at maxRadius. With min 6 and max 9, a hit at 20
                    // places it at 9, and a hit at 7 places it at 5.
                    chestPos = initialPos + chestDir * Mathf.Min(maxRadius, hit.distance - 2.0f);
                    break;
                }
                else if (possibleChestHits.ContainsKey(hit.distance) == false)
                {
                    // Closer hits are kept keyed by distance, 1 unit short of the obstacle, and
                    // repeated distances are dropped. When no direction qualifies, the farthest of
                    // these candidates is used.
                    possibleChestHits.Add(hit.distance, initialPos + chestDir * (hit.distance - 1.0f));
                }
            }  
		}

		
		// When no ray qualified, the candidate with the largest hit distance is used. With no
		// candidates at all the position stays at the world origin.
		if (chestPos == Vector3.zero && possibleChestHits.Count > 0)
		{
			chestPos = possibleChestHits.Values[possibleChestHits.Count - 1];
		}

		// Whatever point is chosen is moved onto the nearest ground before it is returned.
		chestPos = LoF.Utils.FindNearestGround(chestPos);
		
        return chestPos;
    }
}
