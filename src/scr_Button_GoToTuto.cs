/*
 * Restarts the cards tutorial from a menu button that stays hidden until that tutorial has been
 * completed once. On click it resets the saved tutorial progress, forces the Aeon avatar, flags
 * analytics as a tutorial redo, clears every panel, switches to tutorial music and loads the
 * tutorial behind a black screen.
 */
using LoF;
using UnityEngine;

public class scr_Button_GoToTuto : MonoBehaviour
{
    void OnEnable()
    {
        // The button hides itself each time it is enabled if the saved flag is false or missing,
        // which reads as false because the default passed is false.
        if (!scr_SaveManager.instance.GetBool("CardsTutorialCompleted", false, false))
        {
            gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        // When LockButtons returns false the click is dropped before any save data is touched.
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        scr_GameManager.Instance.inTutorial = InTutorialEnum.CardsTutorial;

        // The tutorial progress flags and the completed-room list are cleared before GotoTutorial,
        // so the save no longer records any tutorial step as done.
        scr_SaveManager.instance.SetBool("ControlsTutorialCompleted", false, false);
        scr_SaveManager.instance.SetBool("CardsTutorialCompleted", false, false);
        scr_SaveManager.instance.SetBool("TutoNPCPlayed", false, false);
        scr_SaveManager.instance.SetString("CardTutorial_CompletedRooms", string.Empty, false);
        scr_SaveManager.instance.SetBool("DidYouKnowShown", false, false);

        scr_GOList.Instance.SetAvatar(CharacterEnum.Aeon);
        scr_Analytic.Instance.SetIsRedoingTuto(true);

        scr_PanelManager.Instance.DeleteAllPanel(true);

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick);
        LoF_AudioManager.Instance.StopAllMusic();
        LoF_AudioManager.Instance.Play_TutorialMusic(0);

        scr_PanelManager.Instance.EnableBlackScreen(true);
        scr_TitleScreen.GotoTutorial();
    }


}
