/*
 * A damageable scene object loses hp on hits and breaks when hp reaches zero, or at once on relic
 * or mobility hits. Awake registers it with scr_GOList and caches its renderers, colliders and
 * materials. ReceiveDamage leads to BreakObstacle, which spawns pooled FX, plays sounds, swaps
 * meshes on a timer, shows a hidden trap, damages whatever lies in a capsule, updates the A*
 * graph, spawns loot and records stats. _AlreadyBroken blocks further damage and decides what
 * OnDisable shuts down. BreakObstacleInstant jumps straight to the broken state without FX, damage
 * or loot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_DestructibleObjects : scr_Damageable
{
    //----HP & Damages
    public float hp;
    /// <summary>
    /// _MyRenderers, _MyColliders and _MyMaterials are filled once by CacheItems; later code
    /// iterates these lists instead of querying components again.
    /// </summary>
    protected List<Renderer> _MyRenderers = new List<Renderer>();
    protected List<Collider> _MyColliders = new List<Collider>();
    protected List<Material> _MyMaterials = new List<Material>();
    /// <summary>
    /// ColorHit applies this tint for 0.1 s to every cached material that has a _Color property.
    /// </summary>
    public Color hitTint;

    public GameObject primaryBase;

    public LoF_AudioItem sfxAudio;

    //---- FX & SFX
    public GameObject[] explosionFXPrefabs;
    public GameObject[] explosionFXParents;
    public GameObject[] idleAfterExplosionFXsPrefab;
    public GameObject[] idleAfterExplosionFXsParent;
    public float explosionDuration = 2f;
    protected List<GameObject> _IdleFX = new List<GameObject>();
    public bool playIdleSfxAfterExplosion;
    private bool idleSFXPlaying;
    public LoF_AudioItem idleSfxLoop;

    //---- Explosion damage

    public DestructibleObjects_Damage damageParameters; 

    //---- Animation
    public bool changeMeshOnBreak;
    /// <summary>
    /// Three mesh states switched with SetActive: original before breaking, animated for
    /// animationDuration, replacement afterwards.
    /// </summary>
    public GameObject originalMesh, animatedMesh, replacementMesh;
    public float animationDuration;

    //---- Active FX for destroyables
    public bool killActiveFXOnBreak;
    public GameObject activeFXPrefab;
    public GameObject activeFXParent;

    //---- Pathfinding
    public bool fullDestruction;
    /// <summary>
    /// Size of the box, centred 0.5 units above the object, passed to AstarPath.UpdateGraphs when
    /// the trap is shown or fullDestruction applies.
    /// </summary>
    public Vector3 aStarBounds;

    //----Private
    protected Transform _Tr;
    /// <summary>
    /// _AlreadyBroken turns ReceiveDamage into a no-op after breaking; _OnColorHit stops ColorHit
    /// coroutines from overlapping.
    /// </summary>
    protected bool _AlreadyBroken = false, _OnColorHit = false;
    protected Animation _MyAnimation;
    protected GameObject _ActiveFX;

    private LoF.HitData _HitMemory;

    //---------
    //Awake
    //---------
    void Awake()
    {
        // Without a game manager the object skips registration and caching, so its renderer list
        // stays empty and ReceiveDamage always returns false.
        if (scr_GameManager.Instance == null)
            return;

        _Tr = transform;
        //Add to destructible list
        scr_GOList.Instance.AddDestructibleToList(gameObject);

        // Registered as an explosive only when it has both an area radius and avatar damage;
        // BreakObstacle removes it again.
        if (damageParameters.radius > 0 && damageParameters.damageToAvatar > 0)
            scr_GOList.Instance.AddExplosiveToList(gameObject);

        // The active FX comes from the generic pool, so BreakObstacle can return it there;
        // activeFXParent must be set whenever the prefab is.
        if (activeFXPrefab)
            _ActiveFX = CreateObject(activeFXParent.transform, activeFXPrefab);

        CacheItems();
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive children, so renderers and
    /// colliders on meshes that are hidden at this moment are not cached.
    /// </summary>
    protected void CacheItems()
    {
        //---- Get Renderers & Colliders
        //--Renderers
        Renderer[] rens = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rens.Length; i++)
        {
            _MyRenderers.Add(rens[i]);
        }

        //----Colliders
        Collider[] cols = GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            _MyColliders.Add(cols[i]);
        }

        // With continuous damage, hiddenTrap must be assigned and carry a scr_Trap; its colliders
        // are cached so full destruction can re-enable them, and its onlyInCombat value replaces
        // the inspector one.
        if (damageParameters.continuousDamages)
        {
            Collider[] trapCols = damageParameters.hiddenTrap.GetComponentsInChildren<Collider>();
            for (int i = 0; i < trapCols.Length; i++)
            {
                damageParameters._TrapColliders.Add(trapCols[i]);
            }
            damageParameters.onlyInCombat = damageParameters.hiddenTrap.GetComponent<scr_Trap>().onlyInCombat;
        }

        // Renderer.materials yields per-renderer material instances, so ColorHit tints only this
        // object and not shared assets.
        for (int i = 0; i < _MyRenderers.Count; i++)
        {
            for (int j = 0; j < _MyRenderers[i].materials.Length; j++)
            {
                _MyMaterials.Add(_MyRenderers[i].materials[j]);
            }
        }

        // Only the first Animation found among the children is kept; ChangeMeshToAnimatedMesh
        // plays it if one exists.
        _MyAnimation = GetComponentInChildren<Animation>();
    }

    /// <summary>
    /// Linear scan with Unity's == on each element; an empty array returns false.
    /// </summary>
    bool Search(GameObject[] array, GameObject target)
    {
        for (int i = 0; i < array.Length; i++)
            if (array[i] == target) return true;
        return false;
    }

    //----------
    //Damage
    //----------
    public override bool ReceiveDamage(LoF.HitData hData)
    {
        // Returns true only when this call breaks the object; already broken objects and objects
        // whose renderers are all off-screen ignore the hit.
        if (_AlreadyBroken)
            return false;

        //Check visible
        if (!_MyRenderers.Exists(ren => ren.isVisible))
            return false;

        // Relic and mobility hits break the object without touching hp. For other hits, hp 30
        // takes 12 to reach 18 and returns false, and the third such hit takes it to -6 and breaks
        // it.
        if (!hData.isRelic && !hData.isMobility)
        {
            //Remove hp
            hp -= hData.damage;

            // The flash also starts on the hit that breaks the object.
            StartCoroutine(ColorHit());

            //Break if no hp
            if (hp <= 0)
            {
                //Break object
                BreakObstacle(hData);
                return true;
            }
            else
                return false;
        }
        else
        {
            //Break object directly
            BreakObstacle(hData);
            return true;
        }
    }

    void Update()
    {
        // Runs every frame, so while the avatar is out of combat the trap is hidden and the sounds
        // and idle FX are shut down again on each frame.
        if (damageParameters.onlyInCombat && damageParameters.continuousDamages)
        {
            if (!scr_GOList.Instance.GetCurrentAvatarScript().IsInCombat())
            {
                damageParameters.hiddenTrap.SetActive(false);
                StopSFXs();
                KillIdleFXs();
            }
        }
    }

    public virtual void OnDisable()
    {
        // Only a broken object has an idle loop or a visible trap to shut down when it is
        // disabled.
        if (playIdleSfxAfterExplosion && _AlreadyBroken)
            LoF_AudioUtilities.StopSFX(idleSfxLoop);
        if (_AlreadyBroken)
            if(damageParameters.continuousDamages)
                damageParameters.hiddenTrap.SetActive(false);
    }

    void OnEnable()
    {
        // The trap starts hidden on every enable, and only BreakObstacle shows it.
        if (damageParameters.continuousDamages)
            damageParameters.hiddenTrap.SetActive(false);
    }

    public virtual void BreakObstacle(LoF.HitData hData)
    {
        // Set before DamageExplosion runs, so a capsule that overlaps this object's own colliders,
        // or a chain reaction coming back from a neighbour, cannot break it a second time.
        _AlreadyBroken = true;

        //FX
        ActiveExplosionFXs();
        ActiveIdleFXs();

        //SFX
        LoF_AudioUtilities.PlaySFX(sfxAudio);

        //---Change mesh (ex: Breakable urns)
        if (changeMeshOnBreak)
        {
            ChangeMeshToAnimatedMesh();
        }

        //---Kill active FX
        if (killActiveFXOnBreak && _ActiveFX != null)
        {
            // The instance goes back to the generic pool and the reference is cleared so it is not
            // reused from here.
            scr_Pooler.instance.ReturnGenericToPool(_ActiveFX);
            _ActiveFX = null;
        }

        if (damageParameters.continuousDamages)
        {
            // Showing the trap changes walkable space, so the graph is updated inside the
            // aStarBounds box; without an active AstarPath this step is skipped.
            damageParameters.hiddenTrap.SetActive(true);
            if (AstarPath.active != null)
                AstarPath.active.UpdateGraphs(new Bounds(transform.position + new Vector3(0, 0.5f, 0), aStarBounds), 1f);
        }

        if (damageParameters.dealDamageAround)
        {
            DamageExplosion(hData);
        }

        //---Apply global destruction
        if (fullDestruction && AstarPath.active != null)
        {
            // All cached colliders are turned off next. The trap colliders are then turned back
            // on, which matters when the trap sits under this object and the loop above disabled
            // its colliders too.
            AstarPath.active.UpdateGraphs(new Bounds(transform.position + new Vector3(0, 0.5f, 0), aStarBounds), 1f);

            for (int i = 0; i < _MyColliders.Count; i++)
            {
                _MyColliders[i].enabled = false;
            }

            if (damageParameters.continuousDamages)
            {
                for (int i = 0; i < damageParameters._TrapColliders.Count; i++)
                {
                    damageParameters._TrapColliders[i].enabled = true;
                }
            }
        }

        //Loot spawn
        scr_LootManager.instance.SpawnObstacleLoot(transform.position);

        scr_StatsManager.Instance.AddStat("ObstacleDestroyed");

        // Only the explosive registration is dropped here; the destructible entry remains until
        // InstantFullDestroyObstacle runs.
        scr_GOList.Instance.DeleteExplosiveFromList(gameObject);
    }

    public void BreakObstacleInstant()
    {
        // Sets the final broken look without FX, sound, area damage, loot or stats; all three mesh
        // references must be assigned.
        _AlreadyBroken = true;
        replacementMesh.SetActive(true);
        animatedMesh.SetActive(false);
        originalMesh.SetActive(false);
        // For scr_FullDestruction_Obstacle the object is destroyed. Destroy takes effect at the
        // end of the frame, so the fullDestruction block below still runs.
        if (this is scr_FullDestruction_Obstacle)
        {
            InstantFullDestroyObstacle();
        }
        if (fullDestruction)
        {
            foreach (Collider c in _MyColliders)
            {
                c.enabled = false;
            }
            ScanGrid();
        }

    }
    protected virtual IEnumerator FullDestroyObstacle(float delai)
    {
        // WaitForSeconds uses scaled time, so pausing through timeScale also delays the teardown.
        yield return new WaitForSeconds(delai);
        InstantFullDestroyObstacle();


    }
    void InstantFullDestroyObstacle()
    {
        // The teardown disables colliders and renderers, rescans the grid, removes the object from
        // both scr_GOList lists, and then destroys it.
        Debug.Log("Full Destroy Object");
        foreach (Collider c in _MyColliders)
        {
            c.enabled = false;
        }
        foreach (Renderer r in _MyRenderers)
        {
            r.enabled = false;
        }
        ScanGrid();
        scr_GOList.Instance.DeleteDestructibleFromList(gameObject);
        scr_GOList.Instance.DeleteExplosiveFromList(gameObject);
        Destroy(gameObject);
    }

    void ScanGrid()
    {
        // Without fullDestruction nothing happens. Otherwise a 5×5×5 box around the object is
        // updated, using scr_GOList's astar reference or, if that is missing, the scene object
        // named "Astar 1".
        if (!fullDestruction)
            return;

        if (scr_GOList.Instance.astar)
            scr_GOList.Instance.astar.GetComponent<AstarPath>().UpdateGraphs(new Bounds(transform.position, Vector3.one * 5));
        else
            GameObject.Find("Astar 1").GetComponent<AstarPath>().UpdateGraphs(new Bounds(transform.position, Vector3.one * 5));
    }

    //----------
    //Change mesh
    //----------
    void ChangeMeshToAnimatedMesh()
    {
        // The original mesh stays hidden from here on; ChangeMeshToFinalPose then swaps animated
        // for replacement after animationDuration.
        animatedMesh.SetActive(true);
        originalMesh.SetActive(false);
        if (_MyAnimation)
            _MyAnimation.Play();

        StartCoroutine(ChangeMeshToFinalPose());
    }

    IEnumerator ChangeMeshToFinalPose()
    {
        yield return new WaitForSeconds(animationDuration);
        replacementMesh.SetActive(true);
        animatedMesh.SetActive(false);
    }

    //----------
    //Color Hit
    //----------
    protected virtual IEnumerator ColorHit()
    {
        // A hit during the 0.1 s flash is dropped instead of extending it; afterwards materials
        // are set to white, not back to their earlier colour.
        if (_OnColorHit)
            yield break;

        _OnColorHit = true;

        for (int i = 0; i < _MyMaterials.Count; i++)
        {
            if (_MyMaterials[i].HasProperty("_Color"))
                _MyMaterials[i].color = hitTint;
        }

        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < _MyMaterials.Count; i++)
        {
            if (_MyMaterials[i].HasProperty("_Color"))
                _MyMaterials[i].color = Color.white;
        }

        _OnColorHit = false;
    }

    protected void ApplyDestructionForce(GameObject obj, float force, Vector3 hPos, float rad)
    {
        // Objects without a Rigidbody are left alone. Otherwise physics is switched on, an
        // explosion force with a 0.25 upwards modifier is applied, and the object is detached from
        // its parent.
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb == null)
            return;

        rb.isKinematic = false;
        rb.useGravity = true;
        rb.AddExplosionForce(force, hPos, rad, 0.25f);
        obj.transform.parent = null;
    }

    protected void ActiveExplosionFXs()
    {
        // Prefab i pairs with parent i, so explosionFXParents must be at least as long as
        // explosionFXPrefabs; each FX gets explosionDuration as its lifetime.
        for (int i = 0; i < explosionFXPrefabs.Length; i++)
        {
            CreateFX(explosionFXParents[i].transform, explosionFXPrefabs[i], explosionDuration);
        }
    }

    protected void ActiveIdleFXs()
    {
        // Idle FX use the default lifeTime of 0 and are kept in _IdleFX so KillIdleFXs can remove
        // them; idleSFXPlaying enables PlaySFXs.
        for (int i = 0; i < idleAfterExplosionFXsPrefab.Length; i++)
        {
            _IdleFX.Add(CreateFX(idleAfterExplosionFXsParent[i].transform, idleAfterExplosionFXsPrefab[i]));
        }
        idleSFXPlaying = true;
        PlaySFXs();
    }

    protected void KillIdleFXs()
    {
        // Clearing idleSFXPlaying makes later PlaySFXs and PauseSFXs calls do nothing until
        // ActiveIdleFXs runs again.
        for (int i = 0; i < _IdleFX.Count; i++)
        {
            Destroy(_IdleFX[i]);

        }
        _IdleFX.Clear();
        idleSFXPlaying = false;
    }

    public void PauseSFXs()
    {
        // Pause and resume act only while the option is on and the loop is marked as playing.
        if (playIdleSfxAfterExplosion && idleSFXPlaying)
            LoF_AudioUtilities.PauseSFX(idleSfxLoop);
    }
    public void PlaySFXs()
    {
        if (playIdleSfxAfterExplosion && idleSFXPlaying)
            LoF_AudioUtilities.PlaySFX(idleSfxLoop);
    }
    public void StopSFXs()
    {
        // Stops the idle loop whether or not idleSFXPlaying is set, and stops the break sound when
        // its playWithMemories flag is set.
        if (playIdleSfxAfterExplosion)
            LoF_AudioUtilities.StopSFX(idleSfxLoop);
        if (sfxAudio.playWithMemories)
            LoF_AudioUtilities.StopSFX(sfxAudio);
    }

    void OnDrawGizmos()
    {
        if (!damageParameters.dealDamageAround)
            return;

        Gizmos.color = Color.red;
        // en moves both spheres so the start sphere rests on y 0: a start point at y 3 with radius
        // 2 gives en (0,-1,0) and a centre at y 2.
        Vector3 en = Vector3.up * (-damageParameters.startExplosionPoint.position.y + damageParameters.radius);
        Gizmos.DrawWireSphere(damageParameters.startExplosionPoint.position + en, damageParameters.radius);
        Gizmos.DrawWireSphere(damageParameters.endExplosionPoint.position + en, damageParameters.radius);

        Vector3 a = damageParameters.endExplosionPoint.position - damageParameters.startExplosionPoint.position;
        // Swapping x and z and negating the new z gives a horizontal perpendicular for points at
        // equal height: (4,0,0) becomes (0,0,-4), and scaling it to the radius places the two side
        // lines.
        float temp = a.z;
        a.z = -a.x;
        a.x = temp;
        a = a.normalized * damageParameters.radius;
        Gizmos.DrawLine(damageParameters.startExplosionPoint.position+a + en, damageParameters.endExplosionPoint.position+a + en);
        Gizmos.DrawLine(damageParameters.startExplosionPoint.position-a + en, damageParameters.endExplosionPoint.position-a + en);
    }

    protected void DamageExplosion(LoF.HitData hData)
    {
        // Combines LoF.Layer.AllEnemyMask with the Obstacle and Character bits; & 31 keeps each
        // shift inside an int mask. Adding behaves like OR only when the bits do not overlap.
        int mask = LoF.Layer.AllEnemyMask + (1 << (LoF.Layer.Obstacle & 31)) + (1 << (LoF.Layer.Character & 31));
        // The capsule is swept 15 units upward, so colliders above the area within that height are
        // also hit; the camera shakes on every explosion.
        RaycastHit[] hits = Physics.CapsuleCastAll(damageParameters.startExplosionPoint.position, damageParameters.endExplosionPoint.position, damageParameters.radius, Vector3.up, 15f, mask);
        scr_GOList.Instance.GetCameraScript().ShakeCam();

        // victims ensures a scr_NmeMain with several trigger colliders takes the explosion damage
        // only once.
        List<scr_NmeMain> victims = new List<scr_NmeMain>();

        foreach (RaycastHit h in hits)
        {
            switch (h.collider.tag)
            {
                case "Player":
                    if (damageParameters.dealItToAvatar)
                    {
                        scr_Avatar p = h.collider.GetComponent<scr_Avatar>();
                        if (p != null && !p.Equals(null))
                        {
                            p.ReceiveDamage(damageParameters.damageToAvatar, "Obstacle", null, this.gameObject);
                        }
                    }
                    break;
                case "nme":
                    if (damageParameters.dealItToNmes)
                    {
                        // Only trigger colliders count for "nme" hits; continue moves on to the
                        // next hit.
                        if (!h.collider.isTrigger) continue;
                        scr_NmeMain n = h.collider.GetComponentInParent<scr_NmeMain>();
                        if (n != null)
                        {
                            if (!victims.Contains(n))
                            {
                                victims.Add(n);
                                // Damage is looked up per level through scr_MiscellaneousManager,
                                // and the hit position is the one from the blow that broke this
                                // object.
                                n.ReceiveDamage(new LoF.HitData(iscrit: false,
                                                                damage: scr_MiscellaneousManager.Instance.GetObstaclesToNmeDamages(scr_GameManager.levelIndex),
                                                                isExplosion: true,
                                                                isSees: true,
                                                                isMagic: true,
                                                                hitPos: hData.hitPosition,
                                                                sourceType: "Obstacle"
                                                                ));
                                // A kill is counted when realHealth is at or below zero after this
                                // hit. It is recorded once in general and once under the nme ID,
                                // with a separate key prefix for minibosses.
                                if (n.healthParameters.realHealth <= 0)
                                {
                                    scr_StatsManager.Instance.AddStat("CreatureKilledWithObstacle");

                                    scr_NmeMain nme = n as scr_NmeMain;
                                    string nmeID = nme.GetNmeID();
                                    if (nme.generalParameters.creatureType == creatureTypeEnum.miniboss)
                                    {
                                        scr_StatsManager.Instance.AddStat("SpecificCreatureKilledWithObstacle_Miniboss" + nmeID);
                                    }
                                    else
                                    {
                                        scr_StatsManager.Instance.AddStat("SpecificCreatureKilledWithObstacle_" + nmeID);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case "obstacle":
                case "destructible":
                    if (damageParameters.dealItToDestructibles)
                    {
                        // SendMessageUpwards reaches ReceiveDamage on the hit object and its
                        // parents. Because the call is synchronous, a neighbour that breaks and
                        // explodes does so inside this loop.
                        h.collider.gameObject.SendMessageUpwards("ReceiveDamage",
                                                                    new LoF.HitData(false, scr_MiscellaneousManager.Instance.GetObstaclesToObstaclesDamages(), true, true, true, _Tr.position),
                                                                    SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    protected void ActiveObject(GameObject obj, bool enable)
    {
        obj.SetActive(enable);
    }
    protected GameObject CreateFX(Transform parent, GameObject prefab, float lifeTime = 0)
    {
        // Pooled FX spawn at the parent's position and rotation and are parented to it.
        return scr_Pooler.instance.InstantiateFXFromPool(prefab, parent.position, parent.rotation, parent.transform, lifeTime);
    }

    protected void DestroyFX(GameObject fxToDestroy)
    {
        scr_Pooler.instance.ReturnFXToPool(fxToDestroy, 0);
        fxToDestroy = null;
    }

    protected GameObject CreateObject(Transform parent, GameObject prefab)
    {
        // Generic pooled instance placed at the parent's pose; used for the active FX.
        return scr_Pooler.instance.GenericInstantiate(prefab, parent.position, parent.rotation, parent);
    }
}
