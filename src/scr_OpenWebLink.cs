/*
 * When OnClick runs, plays the menu special button click sound and then opens weblink with
 * Application.OpenURL.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class scr_OpenWebLink : MonoBehaviour {

    public string weblink;

    public void OnClick()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuSpecialButtonClick);
        Application.OpenURL(weblink);
    }
}
