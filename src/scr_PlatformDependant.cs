/*
 * On enable, deactivates its object unless ios is set and the performance manager behaves like
 * iOS, or pc is set and it does not.
 */
using UnityEngine;
using LoF;

public class scr_PlatformDependant : MonoBehaviour
{
    public bool android;
    public bool ios;
    public bool pc;

    void OnEnable()
    {
        bool show = false;
        if (scr_PerformanceManager.instance.BehaveLikeIOS && ios)
        {
            show = true;
        }
        else if (!scr_PerformanceManager.instance.BehaveLikeIOS && pc)
        {
            show = true;
        }
        if (!show)
        {
            gameObject.SetActive(false);
        }
    }
}
