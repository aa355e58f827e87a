/*
 * Dismissable tip panel whose label says tap or click depending on the iOS-like flag. Clicking
 * restores the debug time scale, resumes avatar controls and pausing, then removes the panel.
 */
using UnityEngine;


using LoF;


public class scr_PanelDidYouKnow : MonoBehaviour {

    public UILabel tapButtonLabel;


	// Use this for initialization
	void Start () {
        tapButtonLabel.text = Localization.Get(scr_PerformanceManager.instance.BehaveLikeIOS ? "TapToContinue" : "ClickToContinue");
   
	}

    public void PanelClicked()
    {
        Time.timeScale = scr_DevManager.Instance.debugTimeRatio;

        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(false, false);

        scr_InGamePauseButton.canPause = true;
        scr_PanelManager.Instance.EnableBlackFilter(false, false);
        scr_PanelManager.Instance.DeletePanel("DidYouKnow", true);
    }
}
