/*
 * Confirmation dialog with yes/no buttons, a label and a filter. While enabled it blocks pausing,
 * and when disabled it restores the earlier pause permission.
 */
using UnityEngine;
using TouchScript.Gestures;

public class scr_PanelConfirmation : MonoBehaviour {
	
	public UITexture filter;
	
	public UIButton buttonYes;
	public UIButton buttonNo;
	
	public UILabel label;

    bool previousCanPause;

    void Update() {
        
	}

    void OnEnable() {
        previousCanPause = scr_InGamePauseButton.canPause;
        scr_InGamePauseButton.canPause = false;
    }

    void OnDisable()
    {
        scr_InGamePauseButton.canPause = previousCanPause;
    }
}
