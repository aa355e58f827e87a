/*
 * Moves a flame tornado along a looping list of points, spending pathSegmentDuration on each
 * segment, and applies a FlameTornado DoT to enemies it overlaps.
 */
using System.Collections.Generic;
using UnityEngine;
using LoF;

public class scr_FlameTornado : MonoBehaviour
{
    public HitData hitData;
    public float tickRate;

    public List<Vector3> path = new List<Vector3>();

    public float pathSegmentDuration;

    float _PathTimer;


    void Update ()
    {
        _PathTimer += Time.deltaTime;

        // Example: three points, 2 s per segment, timer 5 gives floor(3.5) % 3 = 0, so it lerps
        // from path[2] to path[0] at t = 0.5.
        int segment = Mathf.FloorToInt(_PathTimer / pathSegmentDuration + 1) % path.Count;
        transform.position = Vector3.Lerp(path[(segment - 1 + path.Count) % path.Count], path[segment], (_PathTimer % pathSegmentDuration) / pathSegmentDuration);
	}

    void OnTriggerStay(Collider other)
    {
        if (other.tag != "nme")
            return;

        scr_NmeMain nme = other.GetComponent<scr_NmeMain>();
        // Child colliders fall back to the enemy script held by scr_Nme_DamageByChildrenCollision.
        if (!nme)
            nme = other.GetComponent<scr_Nme_DamageByChildrenCollision>().nmeScript;

        if(!nme.ResetBuff("FlameTornado"))
        {
            Nme_BuffItem buff = new Nme_BuffItem_DoT("FlameTornado", hitData, tickRate, 0.1f);
            nme.AddBuff(buff, false, false);
        }
    }
}
