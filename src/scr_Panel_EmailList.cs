/*
 * Lists player names from the score manager in a table and can show them as one copyable text
 * block. Start takes the score list and builds one prefab row per entry. The copy popup and base
 * popup are shown in turn, and opening the copy popup rebuilds its text.
 */
using System.Collections.Generic;

using UnityEngine;

public class scr_Panel_EmailList : MonoBehaviour
{
    public GameObject emailPartPrefab = null;

    public GameObject emailTable = null;

    public List<GameObject> emailList = new List<GameObject>();

    public List<Score> emailByScore = null;

    /// <summary>
    /// Link to the popup panel (for copy and format the text).
    /// </summary>
    public GameObject basePopup = null;

    /// <summary>
    /// Link to the panel for copy formatted text.
    /// </summary>
    public GameObject copyFormatPopup = null;

    public UILabel copyFormatLabel = null;

    private void Start()
    {
        emailByScore = scr_ScoreManager.instance.scoreList;

        PopulateInterface();
    }

    private void PopulateInterface()
    {
        for (int i = 0; i < emailByScore.Count; i++)
        {
            // Each row shows only the player text; its score label is hidden and the label resizes
            // to fit its text.
            GameObject emailPart = NGUITools.AddChild(emailTable, emailPartPrefab);

            emailList.Add(emailPart);

            emailPart.GetComponent<scr_EmailListPart>().label.text = emailByScore[i].player;

            emailPart.GetComponent<scr_EmailListPart>().label.overflowMethod = UILabel.Overflow.ResizeFreely;
            emailPart.GetComponent<scr_EmailListPart>().label.SetDirty();

            emailPart.GetComponent<scr_EmailListPart>().score.gameObject.SetActive(false);
        }

        // Lays the rows out once all have been added.
        emailTable.GetComponent<UITable>().Reposition();
    }

    public void OkButton()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack);
        scr_PanelManager.Instance.DeletePanel("EmailList", true);
    }

    private void FormatForCopy()
    {
        // Text is written to both the label and its UIInput, between start and end marker lines,
        // one player per line followed by " | ".
        copyFormatLabel.text = "****EMAILS****";
        copyFormatLabel.GetComponent<UIInput>().value = "****EMAILS****";

        for(int i = 0; i < emailByScore.Count; i++)
        {
            copyFormatLabel.text += "\n" + emailByScore[i].player + " | ";
            copyFormatLabel.GetComponent<UIInput>().value += "\n" + emailByScore[i].player + " | ";
        }

        copyFormatLabel.text += "\n****END****";
        copyFormatLabel.GetComponent<UIInput>().value += "\n****END****";
    }

    public void CloseCopyFormatting()
    {
        copyFormatPopup.SetActive(false);
        basePopup.SetActive(true);
    }

    public void OpenCopyFormatting()
    {
        copyFormatPopup.SetActive(true);
        basePopup.SetActive(false);

        FormatForCopy();
    }
}
