/*
 * Handles the Back and Ok buttons of the options screen, chosen by isBack. Ok opens or prepares
 * the Options panel over either the pause menu or the title screen. Back returns to whichever
 * screen opened it and then deletes the Options panel.
 */
using UnityEngine;
using LoF;

public class scr_OptionsButton : MonoBehaviour {

    public bool isBack;
    public bool isFromSplash;

    private void OnClick()
    {
        if(isBack)
        {
            // Back is ignored while an open popup list blocks panel navigation.
            if(UIPopupList.s_blockPanelNavigation == true)
                return;

            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);

            if (scr_PanelManager.Instance.GetOrAddPanel("Options").GetComponent<scr_PanelVolumes>().IsPanelFromSplash())
            {
                scr_PanelManager.Instance.EnableBlackFilter(false, false);
                scr_PanelManager.Instance.GetOrAddPanel("TitleScreen").GetComponent<scr_Panel_TitleScreen>().EnableButton(true);
            }
            else if((int)scr_GameManager.Instance.inTutorial != 0)
            {
                // In a tutorial, Back goes through the HUD pause button's OnPress handler instead
                // of reopening the Pause panel.
                scr_PanelManager.Instance.GetPanelLevel().hudComponents.pauseButton.SendMessage("OnPress", true);
            }
            else
            {
                scr_PanelManager.Instance.GetOrAddPanel("Pause");
            }

            scr_PanelManager.Instance.DeletePanel("Options", true);
        }
        else //Is Ok button
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);

            scr_PanelVolumes myOptionsPanel = scr_PanelManager.Instance.GetOrAddPanel("Options").GetComponent<scr_PanelVolumes>();

            if (scr_PerformanceManager.instance.BehaveLikeIOS)
            {
                scr_Button_Controls mscr = myOptionsPanel.GetComponentInChildren<scr_Button_Controls>();
                if (mscr)
                {
                    mscr.SetFromPause(!isFromSplash);
                }
            }

            // From the splash screen the panel is flagged, so a later Back knows to return to the
            // title screen; otherwise the Pause panel is removed while the options show.
            if (isFromSplash)
            {
                scr_PanelManager.Instance.EnableBlackFilter(true, false);
                myOptionsPanel.SetPanelFromSplash();
                scr_PanelManager.Instance.GetOrAddPanel("TitleScreen").GetComponent<scr_Panel_TitleScreen>().EnableButton(false);
            }
            else
            {
                scr_PanelManager.Instance.DeletePanel("Pause", true);
            }
        }
    }
}
