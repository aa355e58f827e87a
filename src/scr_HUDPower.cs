/*
 * Keeps a cancel-outline flag and a no-charge flag, and calls the overridable SetMaterials only
 * when one of them actually changes. It also manages a crit effect instance that is parented to a
 * dummy transform and removed when no-charge is turned off.
 */
using UnityEngine;

public class scr_HUDPower : MonoBehaviour
{
    public GameObject dummyForFX;
    public GameObject critFXPrefab;
    protected bool _CanCancel;
    protected bool _NoCharge;
    private GameObject _CritFX;

    public void SetOutlineCancel(bool activate)
    {
        if (_CanCancel == activate) return;
        _CanCancel = activate;
        SetMaterials();
    }

    public void SetNoCharge(bool activate)
    {
        if (_NoCharge == activate) return;

        // Turning no-charge off also removes any crit effect that is showing.
        if (!activate) DestroyCritFX();
        _NoCharge = activate;
        SetMaterials();
    }

    protected virtual void SetMaterials()
    {
    }

    public void ShowCritFx(bool show)
    {
        if (show) ShowCritFx();
        else DestroyCritFX();
    }

    #region Internal methods

    private void ShowCritFx()
    {
        // Returns early while an effect is still alive, so repeated show calls do not stack extra
        // instances.
        if (_CritFX) return;

        GameObject effect = Instantiate(critFXPrefab, dummyForFX.transform.position, Quaternion.identity) as GameObject;
        effect.transform.parent = dummyForFX.transform;
        effect.transform.localScale = Vector3.one;
        _CritFX = effect;
    }

    private void DestroyCritFX()
    {
        if (_CritFX) Destroy(_CritFX);
    }

    #endregion
}
