using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Continue panel script.
/// </summary>
public class scr_Panel_Continue : MonoBehaviour
{
    /// <summary>
    /// Panel header (widget).
    /// </summary>
    public UILabel header = null;

    /// <summary>
    /// Panel first label.
    /// </summary>
    public UILabel label1 = null;

    /// <summary>
    /// Panel second label.
    /// </summary>
    public UILabel label2 = null;

    /// <summary>
    /// All the avatars.
    /// </summary>
    public List<GameObject> avatars;

    private void Start()
    {
        scr_PanelManager.Instance.GetOrAddPanel("Background");
        scr_PanelManager.Instance.GetOrAddPanel("Background").GetComponent<scr_Panel_Background>().SetSigil(false);

        scr_SaveState tempSaveState = scr_SaveManager.instance.saveStateLoading;

        // With no loaded save state there is nothing to resume, so it behaves as if No were
        // pressed.
        if (!tempSaveState)
        {
            NoButton();
            return;
        }

        //personnalize the texts 
        string tempString = Localization.Get("PanelContinue1");
        // Localization.Get returns the key itself when missing, so that case falls back to English
        // text.
        if(tempString == "PanelContinue1")
        {
            tempString = "You were playing {0} in Level {1}";
        }

        string tempCharacter = Localization.Get(tempSaveState.currentCharacter + "_Special");
        string tempLevel = tempSaveState.currentLevel.ToString();

        int currentCharacter = (int)tempSaveState.currentCharacter;

        // Hides the default avatar 0 and shows the saved character's one; an index outside the
        // list leaves the default.
        if (avatars.Count > currentCharacter)
        {
            avatars[0].SetActive(false);
            avatars[currentCharacter].SetActive(true);
        }

        // {0} is the character's "_Special" name, {1} the level number.
        tempString = string.Format(tempString, tempCharacter, tempLevel);
        label1.text = tempString;

        string tempHeader = Localization.Get("PanelContinueHeader");
        if(tempHeader == "PanelContinueHeader")
        {
            tempHeader = "Your previous game was left unfinished";
        }
        header.text = tempHeader;

        string tempLabel2 = Localization.Get("PanelContinue2");
        if(tempLabel2 == "PanelContinue2")
        {
            tempLabel2 = "Do you want to resume that game?";
        }
        label2.text = tempLabel2;

        return;
    }

    /// <summary>
    /// Triggered when the player click the 'Yes' button.
    /// </summary>
    public void YesButton()
    {
        scr_GameManager.Instance.StartSavedGame();
    }

    /// <summary>
    /// Triggered when the player click the 'No' button.
    /// </summary>
    public void NoButton()
    {
        // Runs on the game manager because this panel is deleted while the coroutine is still
        // waiting.
        scr_GameManager.Instance.StartCoroutine(NoButtonCo());
    }

    public IEnumerator NoButtonCo()
    {
        // The save state is deleted before returning to the title, so declining cannot be undone.
        scr_SaveManager.instance.DeleteSaveState();
        scr_PanelManager.Instance.DeletePanel("Continue", true);

        // Wait 2 frames, since scr_Panel.OnDestroy coroutine will happen after 1 frame
        yield return null;
        yield return null;

        // Wait 2 more frames at least
        yield return null;
        yield return null;

        // Sidebars come back only after the deleted panel's own cleanup has had time to run.
        scr_PanelManager.Instance.sidebars.gameObject.SetActive(true);
        scr_GameManager.Instance.AssignTitleScreen(false);
    }
}
