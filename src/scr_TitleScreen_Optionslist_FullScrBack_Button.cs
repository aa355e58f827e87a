/*
 * A click asks the linked title screen to enable its options list.
 */
using UnityEngine;

public class scr_TitleScreen_Optionslist_FullScrBack_Button : MonoBehaviour {

    public scr_Panel_TitleScreen titleScreen;

    void OnClick()
    {
        titleScreen.EnableOptionsList();
    }
}
