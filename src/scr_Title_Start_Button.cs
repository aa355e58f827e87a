/*
 * Awake enables the iOS collider only when BehaveLikeIOS is true.
 */
using UnityEngine;
using LoF;

public class scr_Title_Start_Button : MonoBehaviour {

    public Collider iosCollider;
    public Collider pcCollider;

    private void Awake()
    {
        iosCollider.enabled = scr_PerformanceManager.instance.BehaveLikeIOS;
    }

}
