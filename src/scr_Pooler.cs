/*
 * Pools GameObjects in three separate families: generic objects, projectiles and effects. Each
 * family keeps a configuration list and a list of queues that must stay index-aligned, so queue i
 * holds the inactive instances of prefab i. Every instance stores that i in its scr_Poolable
 * component. Instantiate calls dequeue an instance or create one, and return calls go through a
 * coroutine that deactivates the instance and enqueues it by that index. EnsureMinimums rebuilds
 * the pools and pre-fills them for a level.
 */
using LoF;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The pooler attaches this component to every instance it creates. poolIndex only has meaning
/// within the family that created the instance, and the virtual hooks let subclasses reset or
/// restart themselves.
/// </summary>
public class scr_Poolable : MonoBehaviour
{
    public bool pooled { get; set; }
    public int poolIndex { get; set; }

    public virtual void PoolReturn() { }
    public virtual void PoolAwake() { }
    public virtual void PoolStart() { }
}

/// <summary>
/// usedInLevel 0 means the minimum is built for every level; isTemp entries let go of their prefab
/// when the pools are emptied or cleaned.
/// </summary>
[Serializable]
public class poolable {
    public GameObject prefab;
    /// <summary>
    /// Number of instances EnsureMinimums builds up front for this entry.
    /// </summary>
    public int minPooled;
    public int usedInLevel;
    [HideInInspector]
    public bool isTemp;
}

public class scr_Pooler : MonoBehaviour {

    public bool keepActive = false;

    #region generic
    public List<poolable> poolableGenericPrefabs;
    private List<Queue<GameObject>> _PooledGenericInstances;
    #endregion

    #region projectile
    public List<poolable> poolableProjPrefabs;
    private List<Queue<GameObject>> _PooledProjInstances;
    #endregion

    #region fx
    public List<poolable> poolableFXes;
    private List<Queue<GameObject>> _PooledFXInstances;
    #endregion

    private static scr_Pooler _Instance;
    public static scr_Pooler instance
    {
        get{ return _Instance; }
    }

    /// <summary>
    /// DontDestroyOnLoad runs before the duplicate check. A second pooler removes only its own
    /// component and leaves the first one as the instance.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (_Instance != null)
        {
            Debug.LogError("2 instances of pooler");
            Destroy(this);
            return;
        }
        else
            _Instance = this;

        // Creates one empty queue per configured prefab, in list order, so an entry's index also
        // addresses its queue.
        _PooledGenericInstances = new List<Queue<GameObject>>();
        for (int i = 0; i < poolableGenericPrefabs.Count; i++)
        {
            _PooledGenericInstances.Add(new Queue<GameObject>());
        }

        _PooledProjInstances = new List<Queue<GameObject>>();
        for (int i = 0; i < poolableProjPrefabs.Count; i++)
        {
            _PooledProjInstances.Add(new Queue<GameObject>());
        }

        _PooledFXInstances = new List<Queue<GameObject>>();
        for (int i = 0; i < poolableFXes.Count; i++)
        {
            _PooledFXInstances.Add(new Queue<GameObject>());
        }
    }

    private void OnDestroy()
    {
        // The reference is cleared only when it points at this pooler, so a destroyed duplicate
        // cannot unset the live one.
        if (_Instance == this)
            _Instance = null;
    }

    #region public functions
    /// <summary>
    /// An unknown prefab is registered as a new permanent entry. The instance goes under parent or,
    /// when parent is null, under the pooler.
    /// </summary>
    public GameObject GenericInstantiate(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        int i = PrefabIndexGeneric(prefab);
        if (i < 0)
        {
            GameObject go = Instantiate(prefab, pos, rot) as GameObject;
            go.transform.parent = parent ?? transform;
            return go;
        }
        return InstantiateGeneric(i, pos, rot, parent);
    }
    /// <summary>
    /// Only prefabs listed in poolableProjPrefabs are pooled. Any other prefab is instantiated
    /// directly, left unparented and gets no scr_Poolable from the pooler.
    /// </summary>
    public GameObject InstantiateProjectileFromPool(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (prefab == null || prefab.Equals(null))
        {
            Debug.LogError("Trying to instantiate NULL!");
            return null;
        }

        int i = PrefabIndexProj(prefab);
        if (i < 0)
        {
            return Instantiate(prefab, pos, rot) as GameObject;
        }
        return InstantiateProjectile(i, pos, rot);
    }
    /// <summary>
    /// The effect spawns at parent's position and rotation; attach decides whether it also goes
    /// under parent or under the pooler.
    /// </summary>
    public GameObject InstantiateFXFromPool(GameObject prefab, Transform parent, bool attach = true, float time = 1f, bool restart = false)
    {
        return InstantiateFXFromPool(prefab, parent.position, parent.rotation, attach? parent : null,time, restart);
    }
    public GameObject InstantiateFXFromPool(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent = null, float time = 1f, bool restart = false)
    {
        if (!prefab)
        {
            return null;
        }
        // Returns null while effects are switched off globally, so callers must accept a null
        // result.
        if (scr_PerformanceManager.instance.noFX)
        {
            return null;
        }

        var index = PrefabIndexFX(prefab);
        var result = InstantiateFXes(index, pos, rot, parent);

        // A positive time schedules the return after that many seconds, 1 by default. With zero or
        // less, the caller must return the effect.
        if (time > 0)
        {
            ReturnFXToPool(result, time);
        }

        return result;
    }

    /// <summary>
    /// Destroys every instance waiting in the queues. Instances currently out of the pool are
    /// untouched and can still be returned later.
    /// </summary>
    void EmptyPool(List<poolable> list, List<Queue<GameObject>> queueList)
    {
        if(list == null || list.Equals(null))
        {
            return;
        }

        // Walks backwards so that RemoveAt on a slot with a null queue does not shift slots not
        // yet visited.
        for (int i = list.Count - 1; i >= 0; --i)
        {
            if (queueList[i] == null || queueList[i].Equals(null))
            {
                list.RemoveAt(i);
                queueList.RemoveAt(i);
                continue;
            }
            
            // Count is read once because the queue shrinks inside the loop.
            int queueSize = queueList[i].Count;
            for (int j = 0; j < queueSize; ++j)
            {
                var go = queueList[i].Dequeue();
                
                if (go && !go.Equals(null))
                {
                    Destroy(go);
                }
            }

            // The slot stays, so live instances still return to their own queue by poolIndex.
            if (list[i].isTemp)
            {
                list[i].prefab = null;
            }
        }
    }
    /// <summary>
    /// Keeps queued instances alive and drops only the entries whose GameObject has already been
    /// destroyed, rebuilding each queue from the survivors in the same order.
    /// </summary>
    void CleanPool(List<poolable> list, List<Queue<GameObject>> queueList)
    {
        if(list == null || list.Equals(null))
        {
            return;
        }

        for (int i = list.Count - 1; i >= 0; --i)
        {
            if (queueList[i] == null || queueList[i].Equals(null))
            {
                list.RemoveAt(i);
                queueList.RemoveAt(i);
                continue;
            }

            int queueSize = queueList[i].Count;
            Queue<GameObject> cleanQueue = new Queue<GameObject>();

            for (int j = 0; j < queueSize; ++j)
            {
                var go = queueList[i].Dequeue();
                if (go && !go.Equals(null))
                {
                    cleanQueue.Enqueue(go);
                }
            }

            queueList[i] = cleanQueue;

            if (list[i].isTemp)
            {
                list[i].prefab = null;
            }
        }
    }

    /// <summary>
    /// Deletes live projectiles through scr_GOList first. A temporary FX slot emptied here keeps a
    /// null prefab, so a later request for that prefab appends a new slot.
    /// </summary>
    public void ResetPools()
    {
        scr_GOList.Instance.DeleteAllProjectile();

        EmptyPool(poolableFXes, _PooledFXInstances);
        EmptyPool(poolableGenericPrefabs, _PooledGenericInstances);
        EmptyPool(poolableProjPrefabs, _PooledProjInstances);
    }

    /// <summary>
    /// Example: an entry with minPooled 3 and usedInLevel 2 gets three instances when level is 2
    /// and none when level is 3.
    /// </summary>
    public void EnsureMinimums(int level, bool resetPool = true)
    {
        if(resetPool)
        {
            ResetPools();
        }

        for (int i = 0; i < poolableGenericPrefabs.Count; i++)
        {
            if (!poolableGenericPrefabs[i].prefab || poolableGenericPrefabs[i].usedInLevel != 0 && poolableGenericPrefabs[i].usedInLevel != level)
                continue;

            for (int j = 0; j < poolableGenericPrefabs[i].minPooled; j++)
            {
                // dontStart keeps PoolAwake and PoolStart from running. poolInit skips PoolReturn
                // and yields before enqueuing, so each pass finds the queue still empty and builds
                // a distinct instance.
                var go = InstantiateGeneric(i, new Vector3(1110, 2220, 3330), Quaternion.identity, null, true);
                ReturnGenericToPool(go, true);
            }
        }
        for (int i = 0; i < poolableProjPrefabs.Count; i++)
        {
            if (!poolableProjPrefabs[i].prefab || poolableProjPrefabs[i].usedInLevel != 0 && poolableProjPrefabs[i].usedInLevel != level)
                continue;

            for (int j = 0; j < poolableProjPrefabs[i].minPooled; j++)
            {
                var go = InstantiateProjectile(i, new Vector3(1110, 2220, 3330), Quaternion.identity, null, true);
                ReturnProjToPool(go, true);
            }
        }
        for (int i = 0; i < poolableFXes.Count; i++)
        {
            if (poolableFXes[i].usedInLevel != 0 && poolableFXes[i].usedInLevel != level)
                continue;

            for (int j = 0; j < poolableFXes[i].minPooled; j++)
            {
                var go = InstantiateFXes(i, new Vector3(1110, 2220, 3330), Quaternion.identity);
                ReturnFXToPool(go, 0f, true);
            }
        }
    }
    #endregion

    #region private use only
    /// <summary>
    /// An unknown prefab is appended with a matching new queue and minPooled 0, so it is pooled
    /// from then on but never pre-filled.
    /// </summary>
    private int PrefabIndexGeneric(GameObject prefab)
    {
        for (int i = 0; i < poolableGenericPrefabs.Count; i++)
        {
            if ((GameObject)poolableGenericPrefabs[i].prefab == prefab)
            {
                return i;
            }
        }

        poolableGenericPrefabs.Add(new poolable { prefab = prefab });
        _PooledGenericInstances.Add(new Queue<GameObject>());

        return poolableGenericPrefabs.Count - 1;
    }

    /// <summary>
    /// FX prefabs not found are added as temporary entries, let go again by the next empty or
    /// clean.
    /// </summary>
    private int PrefabIndexFX(GameObject fxPrefab)
    {
        for (int i = 0; i < poolableFXes.Count; i++)
        {
            if ((GameObject)poolableFXes[i].prefab == fxPrefab)
            {
                return i;
            }
        }

        poolableFXes.Add(new poolable { prefab = fxPrefab, isTemp =  true});
        _PooledFXInstances.Add(new Queue<GameObject>());

        return poolableFXes.Count - 1;
    }

    /// <summary>
    /// Unlike the generic and FX lookups, this one never registers a prefab and returns -1 when
    /// nothing matches.
    /// </summary>
    private int PrefabIndexProj(GameObject prefab)
    {
        for (int i = 0; i < poolableProjPrefabs.Count; i++)
        {
            if ((GameObject)poolableProjPrefabs[i].prefab == prefab)
            {
                return i;
            }
        }

        return -1;
    }
    #endregion

    #region instanciate
    /// <summary>
    /// GetComponent cannot miss here, because InstantiateInternal adds a scr_Poolable to every
    /// fresh instance.
    /// </summary>
    private GameObject InstantiateGeneric(int index, Vector3 pos, Quaternion rot, Transform parent = null, bool dontStart = false)
    {
        GameObject go = InstantiateInternal(_PooledGenericInstances, poolableGenericPrefabs[index].prefab, index, pos, rot, parent);
        if (!dontStart)
        {
            StartCoroutine(LateStart(go.GetComponent<scr_Poolable>()));
        }
        return go;
    }

    private GameObject InstantiateProjectile(int index, Vector3 pos, Quaternion rot, Transform parent = null, bool dontStart = false)
    {
        GameObject go = InstantiateInternal(_PooledProjInstances, poolableProjPrefabs[index].prefab, index, pos, rot, parent);
        if (!dontStart)
        {
            StartCoroutine(LateStart(go.GetComponent<scr_Poolable>()));
        }
        return go;
    }

    /// <summary>
    /// PoolAwake runs at once in the caller's frame, and PoolStart runs after WaitForEndOfFrame.
    /// </summary>
    IEnumerator LateStart(scr_Poolable poolable)
    {
        poolable.PoolAwake();
        yield return new WaitForEndOfFrame();
        poolable.PoolStart();
    }

    /// <summary>
    /// Effects get no PoolAwake or PoolStart call.
    /// </summary>
    private GameObject InstantiateFXes(int index, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        return InstantiateInternal(_PooledFXInstances, poolableFXes[index].prefab, index, pos, rot, parent);
    }

    /// <summary>
    /// Reuses the oldest queued instance when there is one. Otherwise it instantiates the prefab
    /// and tags it with its slot index and the pooled flag that DelayedReturn checks.
    /// </summary>
    private GameObject InstantiateInternal(List<Queue<GameObject>> instances, GameObject prefab, int index, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        GameObject instance;

        if (instances[index].Count == 0)
        {
            instance = (GameObject)Instantiate(prefab, pos, rot);

            var pool = instance.GetComponent<scr_Poolable>();
            if(!pool)
            {
                pool = instance.AddComponent<scr_Poolable>();
            }
            pool.poolIndex = index;
            pool.pooled = true;
        }
        else
        {
            instance = instances[index].Dequeue();

            // A queued object that was destroyed elsewhere is discarded and the call retries. Once
            // the queue runs dry, the retry builds a new instance.
            if (instance == null || instance.Equals(null))
            {
                return InstantiateInternal(instances, prefab, index, pos, rot, parent);
            }

            // Only reused instances need moving, since fresh ones were created at pos and rot.
            instance.transform.position = pos;
            instance.transform.rotation = rot;

        }

        instance.gameObject.SetActive(true);

        instance.transform.parent = parent ?? transform;

        return instance;
    }

    #endregion

    #region return
    /// <summary>
    /// Return an object through the method of the family that created it, because poolIndex only
    /// indexes that family's queues.
    /// </summary>
    public void ReturnGenericToPool(GameObject pooled, bool poolInit = false)
    {
        StartCoroutine(DelayedReturn(pooled, _PooledGenericInstances, 0f, poolInit));
    }

    public void ReturnProjToPool(GameObject pooled, bool poolInit = false)
    {
        StartCoroutine(DelayedReturn(pooled, _PooledProjInstances, 0f, poolInit));
    }

    public void ReturnFXToPool(GameObject pooled, float delay = 0f, bool poolInit = false)
    {
        StartCoroutine(DelayedReturn(pooled, _PooledFXInstances, delay, poolInit));
    }

    public IEnumerator DelayedReturn(GameObject pooled, List<Queue<GameObject>> pooledInstances, float delay, bool poolInit)
    {
        // With no delay and no poolInit the coroutine never yields, so the return completes before
        // StartCoroutine returns to the caller.
        if(delay > 0f || poolInit)
        {
            yield return new WaitForSeconds(delay);
        }

        if (!pooled || pooled.Equals(null))
        {
            yield break;
        }

        var pool = pooled.GetComponent<scr_Poolable>();

        if (!poolInit)
        {
            pool.PoolReturn();
        }

        // Objects whose pooled flag was cleared are destroyed instead of kept.
        if (!pool.pooled)
        {
            Destroy(pooled);
            yield break;
        }

        if (!pooled || pooled.Equals(null))
        {
            yield break;
        }

        Deactivate(pooled);

        // The object is enqueued by the index stored at creation, not by a prefab lookup.
        pooledInstances[pool.poolIndex].Enqueue(pooled);
    }

    private void Deactivate(GameObject pooled)
    {
        pooled.SetActive(false);
    }
    #endregion
}
