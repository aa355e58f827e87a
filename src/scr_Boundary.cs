/*
 * Sorts boundary objects into outer and inner by a flood fill over two shared static lists.
 * StartCheck queues itself and sends CheckIfOuter to the queue head until the queue empties. Each
 * call either queues the boundaries its rays find and moves itself to boundaryChecked, or finds an
 * open direction and marks everything listed as outer. If no open direction is found, the checked
 * group ends inner.
 */
using UnityEngine;
using System.Collections.Generic;

public class scr_Boundary : MonoBehaviour
{
    public static List<GameObject> boundaryToCheck = new List<GameObject>();
    public static List<GameObject> boundaryChecked = new List<GameObject>();
    private bool _Checked;
    public bool isOuterBoundary;

    public void StartCheck()
    {
        if(_Checked)
            return;
        boundaryToCheck.Add(gameObject);
        while(boundaryToCheck.Count > 0)
        {
            // Each call must dequeue its head or empty the queue, or this loop never ends.
            boundaryToCheck[0].SendMessage("CheckIfOuter");
        }
        if(boundaryChecked.Count > 0)
        {
            SetOuter(false);
            ConfirmLists();
        }
    }
    public void CheckIfOuter()
    {
        if(_Checked)
        {
            // A revisited outer object spreads outer to the group; a revisited inner one, such as
            // a duplicate entry, is just dequeued.
            if(isOuterBoundary)
            {
                Debug.Log("already confirmed outer");
                ConfirmLists();
            }
            else
                boundaryToCheck.RemoveAt(0);
            return;
        }
        int layerMask = 1 << LoF.Layer.InnerBoundary;
        layerMask = layerMask + (1 << LoF.Layer.OuterBoundary);
        layerMask = layerMask + (1 << LoF.Layer.Ground);
        RaycastHit hit;

        Quaternion q = Quaternion.AngleAxis(90, Vector3.up);
        Vector3 pos = new Vector3(2, 0, 0);
        Vector3 height = new Vector3(0.5f, 5, 0);
        for(int i = 0; i < 4; i++)
        {
            // Probes every 2 units outward; ten rays in a row without ground mean the direction is
            // open.
            for(int p = 1; true; p++)
            {
                if(Physics.Raycast(transform.position + (pos * p) + height, -Vector3.up, out hit, 20, layerMask))
                {
                    if(hit.collider.gameObject.layer == LoF.Layer.Ground)
                        break;
                    else
                        boundaryToCheck.Add(hit.collider.gameObject);
                }
                if(p > 9)
                {
                    SetOuter(true);
                    ConfirmLists();
                    return;
                }
            }
            pos = q * pos;
        }
        _Checked = true;

        boundaryChecked.Add(gameObject);
        boundaryToCheck.RemoveAt(0);
    }
    /// <summary>
    /// Copies this object's status to every listed object, emptying both lists.
    /// </summary>
    void ConfirmLists()
    {
        while(boundaryChecked.Count > 0)
        {
            boundaryChecked[0].GetComponent<scr_Boundary>().SetOuter(isOuterBoundary);
            boundaryChecked.RemoveAt(0);
        }
        while(boundaryToCheck.Count > 0)
        {
            boundaryToCheck[0].GetComponent<scr_Boundary>().SetOuter(isOuterBoundary);
            boundaryToCheck.RemoveAt(0);
        }
    }

    /// <summary>
    /// Marks the object checked either way, but only outer changes its layer, name and colour.
    /// </summary>
    public void SetOuter(bool isOuter)
    {
        _Checked = true;
        isOuterBoundary = isOuter;
        if(!isOuter)
            return;

        gameObject.layer = LoF.Layer.OuterBoundary;
        gameObject.name = "OuterBoundary";
        GetComponent<GizmoDad>().myColour = Couleur.red;
    }
}
