/*
 * Links a preset dropdown to the performance manager: enabling fills each item's data with its
 * index and shows the current preset, and picking one sets low performance.
 */
using UnityEngine;

public class scr_VideoQuality : MonoBehaviour {

    public UIPopupList presetSettingsDropDown;

    private void OnEnable()
    {
        for (int i = 0; i < presetSettingsDropDown.items.Count; i++)
        {
            presetSettingsDropDown.itemData.Add(i);
        }

        // Low performance shows item 0, otherwise item 1, so the list needs at least two items.
        int presetIndex = scr_PerformanceManager.instance.isLowPerformance ? 0 : 1;
        presetSettingsDropDown.value = presetSettingsDropDown.items[presetIndex];
    }

    public void SetPresets()
    {
        PlayButtonSound();

        // 0 is low performance
        bool isLowPerf = (int)presetSettingsDropDown.data == 0;
        scr_PerformanceManager.instance.SetLowPerf(isLowPerf);
    }

    public void PlayButtonSound()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
    }
}
