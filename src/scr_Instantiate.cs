/*
 * At Start, spawns one copy of toInstantiate unless it is unset. It can then parent the copy to
 * this object and reset its local position, rotation and scale.
 */
using UnityEngine;

public class scr_Instantiate : MonoBehaviour {

    public GameObject toInstantiate;
    public bool resetPos=false;
    public bool resetRotation=false;
    public bool resetScale=false;
    public bool attach=false;

    void Start () {
        
        if(toInstantiate == null)
            return;
        if( toInstantiate.Equals(null)){
            return;
        }
        GameObject newGo = (GameObject) Instantiate( toInstantiate );
        
        if(attach)
            newGo.transform.parent = this.transform;

        // The resets run after parenting, so with attach set they put the copy at this object's
        // origin; without a parent, local values are world values.
        if(resetPos)
            newGo.transform.localPosition = Vector3.zero;
        if(resetRotation)
            newGo.transform.localRotation = Quaternion.identity;
        if(resetScale)
            newGo.transform.localScale = Vector3.one;
    }
}
