/*
 * Only holds a public GameObject reference named myChildren, with no behaviour.
 */
using UnityEngine;

public class scr_LifeBarParent : MonoBehaviour {
    public GameObject myChildren;
}
