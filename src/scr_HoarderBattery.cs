/*
 * Shows a battery bar whose fill is the current Power resource divided by the hoarder's maxPower.
 * The bar is visible only while the hoarder is active or debugProcess is set. Update redraws only
 * when the cached active flag or power value differs from the live ones, or every frame while
 * debugging.
 */
using UnityEngine;

public class scr_HoarderBattery : MonoBehaviour
{
    public bool debugProcess;

    public UIProgressBar batteryProgress;

    private bool _Active;
    private int _Power;

    private void Start()
    {
        _Power = scr_ResourceManager.Instance.GetResource(LoF.resourceType.Power);
        ProcessVisual();
    }

    private void Update()
    {
        if (_Active != scr_PowerInfoManager.instance.attack.hoarder.IsActive ||
            _Power != scr_ResourceManager.Instance.GetResource(LoF.resourceType.Power) ||
            debugProcess) ProcessVisual();
    }

    #region Internal Methods

    private void ProcessVisual()
    {
        scr_AttackPowerHoarder hoarder = scr_GOList.Instance.GetCurrentAvatarScript().attack.hoarder;

        _Power = scr_ResourceManager.Instance.GetResource(LoF.resourceType.Power);
        _Active = hoarder.IsActive || debugProcess;

        batteryProgress.gameObject.SetActive(_Active);

        // Example: 30 power with a maxPower of 120 gives 0.25; a power above maxPower is clamped
        // to a full bar.
        float percentage = Mathf.Clamp01(_Power / (float) hoarder.maxPower);
        if (_Active) batteryProgress.value = percentage;
    }

    #endregion
}
