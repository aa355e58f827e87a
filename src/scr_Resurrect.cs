/*
 * Replaces a dying enemy with a spawned prefab unless the death came from the last hit; the new
 * enemy inherits the aggro zone and takes its health from difficulty or an override.
 */
using UnityEngine;
using LoF;

public class scr_Resurrect : MonoBehaviour
{
    public scr_NmeMain mainScript = null;
    public GameObject resurrectedPrefab;

    private bool _CanResurrect;

    public bool overrideHealth;
    [HideInInspector]public DifficultyInt newHealth;
    void Start()
    {
        mainScript.onDie += nmeDie;
    }

    void nmeDie(scr_NmeMain nme, bool lastHit)
    {
        _CanResurrect = !lastHit;
        Resurrect();

        // Unsubscribing means a single death spawns at most one replacement.
        mainScript.onDie -= nmeDie;
    }

    void Resurrect()
    {
        if (!_CanResurrect)
            return;
        Vector3 pos = transform.position;
        int layerMask = 1 << Layer.Ground;
        layerMask += 1 << Layer.Obstacle;

        RaycastHit hit;

        // The ray starts 5 units above the enemy and reaches 1 unit below it. With no ground or
        // obstacle hit, or with a destructible hit, the spawn snaps to the nearest node of graph 0
        // at the original height.
        if (!Physics.Raycast(pos + Vector3.up * 5, -Vector3.up, out hit, 6, layerMask) || hit.collider.CompareTag("destructible"))
        {
            Pathfinding.NNConstraint nnc = new Pathfinding.NNConstraint();
            nnc.graphMask = 1 << 0;

            Pathfinding.NNInfo nni = AstarPath.active.GetNearest(pos, nnc);
            pos = (Vector3)nni.node.position;
            pos.y = transform.position.y;
        }

        GameObject go = Instantiate(resurrectedPrefab, pos, transform.rotation) as GameObject;
        go.transform.parent = transform.parent;

        scr_NmeMain nmeScript = go.GetComponent<scr_NmeMain>();
        LoF_AudioUtilities.PlaySFX(nmeScript.audioParams.spawn, false);
        nmeScript.IsRessurected = true;
        nmeScript.deathParameters.dontDropLoop = true;

        nmeScript.myAggroZone = mainScript.myAggroZone;
        if (nmeScript.myAggroZone)
        {
            nmeScript.myAggroZone.AddMeToTheList(go);
        }

        if (!overrideHealth)
        {
            nmeScript.healthParameters.realHealth = nmeScript.healthParameters.healths[(int)scr_GameManager.Instance.difficulty];
        }
        else
        {
            nmeScript.healthParameters.realHealth = (int)newHealth;
        }
        // MaxHealth is set equal to the chosen health.
        nmeScript.MaxHealth = nmeScript.healthParameters.realHealth;
    }
}
