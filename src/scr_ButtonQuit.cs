/*
 * Quits the application, either at once or, when pause is set, after a yes/no confirmation panel;
 * the button hides itself on enable while the dev manager asks for an email.
 */
using UnityEngine;

public class scr_ButtonQuit : MonoBehaviour
{
    public bool pause;

    public GameObject toDisapearWhileConfirmation;

    void OnEnable()
    {
        if (scr_DevManager.Instance.askForEmail)
        {
            gameObject.SetActive(false);
        }
    }
    void OnClick()
    {
        // A false result from LockButtons drops the click; each confirmation delegate checks it
        // again.
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);
        if (pause)
        {
            scr_PanelConfirmation confirmPanel = scr_PanelManager.Instance.GetOrAddPanel("Confirm").GetComponent<scr_PanelConfirmation>();
            confirmPanel.label.text = Localization.Get("QuitConfirm");
            if (toDisapearWhileConfirmation)
                toDisapearWhileConfirmation.SetActive(false);
            EventDelegate yes = new EventDelegate(() =>
            {
                if (!scr_PanelManager.Instance.LockButtons())
                    return;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick, false);
                Quit();
            });

            // No removes the confirmation panel and shows the hidden object again, leaving the
            // game running.
            EventDelegate no = new EventDelegate(() =>
            {
                if (!scr_PanelManager.Instance.LockButtons())
                    return;
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
                scr_PanelManager.Instance.DeletePanel("Confirm", true);
                if (toDisapearWhileConfirmation)
                    toDisapearWhileConfirmation.SetActive(true);
            });

            confirmPanel.buttonYes.onClick.Add(yes);
            confirmPanel.buttonNo.onClick.Add(no);
        }
        else
        {
            Quit();
        }
    }

    /// <summary>
    /// Clears all panels and turns on the black screen before requesting the quit.
    /// </summary>
    void Quit()
    {
        scr_PanelManager.Instance.DeleteAllPanel(false, false);
        scr_PanelManager.Instance.EnableBlackScreen(true, 1);
        Application.Quit();
    }
}
