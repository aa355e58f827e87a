/*
 * Toggles a card help popup on click, closing it again with the Cancel button or Escape while it
 * is open. Each toggle also switches the popup collider, the black filter and pause permission,
 * and raises the parent panel depth to 16 while open (1 when closed). The popup tweens play
 * forward on open and backward on close.
 */
using UnityEngine;

public class scr_Button_HelpMe_Card : MonoBehaviour
{
    public GameObject popUpPanel;
    public Collider popupCollider;
    public UIPanel parent;

    private bool _AlreadyOpen;
    private bool _Toggle;

    void Update()
    {
        if (_Toggle)
        {
            // The Cancel check runs only while the popup is open, so it can only close the popup.
            var player = Rewired.ReInput.players.GetPlayer(0);
            if (player.GetButtonDown("Cancel") || Input.GetKeyDown(KeyCode.Escape))
                OnClick();
        }
    }

    void OnEnable()
    {
        gameObject.SetActive(true);
        popUpPanel.SetActive(true);
    }

    void OnHover(bool isOver)
    {
        scr_UserInput.Instance.SetOffensiveSuspend(isOver);
    }

    void OnClick()
    {
        // Clicks are ignored during the title screen's scripted sequence and when LockButtons
        // returns false.
        if (scr_Panel_TesterTitleScreen.scriptedSequenceActive)
            return;

        if (!scr_PanelManager.Instance.LockButtons())
            return;

        _Toggle = !_Toggle;
        popupCollider.enabled = _Toggle;

        StartHelpPanelTween(_Toggle);
        scr_PanelManager.Instance.EnableBlackFilter(_Toggle);
        parent.depth = _Toggle ? 16 : 1;
        // Pausing is blocked while the popup is open.
        scr_InGamePauseButton.canPause = !_Toggle;

        if (_Toggle)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton);
        }
        else
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.cardPowerClose);
        }
        
    }

    public void StartHelpPanelTween(bool enable)
    {
        if (enable == _AlreadyOpen)
            return;

        popUpPanel.GetComponent<TweenPosition>().Play(enable);
        popUpPanel.GetComponent<TweenScale>().Play(enable);
        popUpPanel.GetComponent<TweenAlpha>().Play(enable);

        _AlreadyOpen = enable;
    }
}
