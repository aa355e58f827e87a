/*
 * Keyboard controls settings panel. On enable it gathers its scr_ControlsSectionData children, and
 * RefreshValues reloads each section and flags any whose key is KeyCode.None. BackButton refuses
 * to close while a key is unset or input is awaited, playing an invalid sound instead, and
 * otherwise returns to Options. Each Update sets the controller tooltip according to joystick
 * presence and, once controller input is in use and no key is awaited, swaps this panel for the
 * controller variant. ResetToDefault opens a Confirm panel whose yes handler restores the default
 * bindings.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;
using LoF;
using Sirenix.OdinInspector;

public class scr_PanelControlsSettings : MonoBehaviour
{
    public scr_ControlsSectionData[] sectionsList;

    public GameObject backButton;
    public bool waitingInput;
    public UISprite seeControllerButton;
    public scr_ToolTip_Zone controllerToolTip;

    #region Monobehavior Messages

    void OnEnable()
    {
        StartCoroutine(Init());
    }

    void Update()
    {
        // The tooltip is on when no joystick is counted and off when one exists and has been
        // active. A joystick that is connected but never used leaves the tooltip unchanged.
        var player = ReInput.players.GetPlayer(0);
        var joystick = player.controllers.GetLastActiveController(ControllerType.Joystick);
        if (player.controllers.joystickCount == 0)
        {
            controllerToolTip.enabled = true;
        }
        else if (player.controllers.joystickCount > 0 && joystick != null)
        {
            controllerToolTip.enabled = false;
        }
        // The switch happens without any click as soon as scr_UserInput reports controller use,
        // unless a key rebind is being awaited.
        if (scr_UserInput.Instance.usingController && !waitingInput)
        {
            ToggleControllerControlsShown();            
        }
    }

    #endregion

    #region Private Functions

    IEnumerator Init()
    {
        // This runs synchronously inside OnEnable up to the first yield, so sectionsList is filled
        // before the next Update. The two yields that follow only delay the end of the coroutine.
        sectionsList = GetComponentsInChildren<scr_ControlsSectionData>();

        yield return null;

        yield return new WaitForEndOfFrame();
    }

    #endregion

    #region Public Functions

    public void RefreshValues()
    {
        // The flag ends up true if at least one section has KeyCode.None. For example, two bound
        // keys and one None gives true, and BackButton reads the result.
        bool oneOrMoreNone = false;
        for (int i = 0; i < sectionsList.Length; i++)
        {
            sectionsList[i].SetCurrentValues();
            if (sectionsList[i].inputData.key == KeyCode.None)
            {
                sectionsList[i].inputData.inputWarning.gameObject.SetActive(true);
                oneOrMoreNone = true;
            }
            else
            {
                sectionsList[i].inputData.inputWarning.gameObject.SetActive(false);
            }
        }
        _OneOrMoreNone = oneOrMoreNone;
    }

    public void ToggleControllerControlsShown()  
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
        scr_PanelManager.Instance.DeletePanel("ControlsSettings", true);
        scr_PanelManager.Instance.AddPanel("ControlsSettingsForController", true);
    }


    public void ResetToDefault()
    {
        // Both this entry point and each dialog handler return early when LockButtons reports
        // false.
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        scr_PanelConfirmation panel =scr_PanelManager.Instance.GetOrAddPanel("Confirm").GetComponent<scr_PanelConfirmation>();

        panel.label.text = Localization.Get("Controls_ConfirmDefault");

        // The yes handler restores the bindings through scr_InputManager, then RefreshValues
        // updates the labels and warning icons before the dialog is closed.
        EventDelegate yes = new EventDelegate(() =>
        {
            if (scr_PanelManager.Instance.LockButtons())
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
                scr_InputManager.SetDefault();
                RefreshValues();
                scr_PanelManager.Instance.DeletePanel("Confirm", true);
            }

        });

        EventDelegate no = new EventDelegate(() =>
        {
            if (scr_PanelManager.Instance.LockButtons())
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);
                scr_PanelManager.Instance.DeletePanel("Confirm", true);
            }

        });

        panel.buttonYes.onClick.Add(yes);
        panel.buttonNo.onClick.Add(no);
    }

    bool _OneOrMoreNone;

    public void BackButton()
    {
        // Leaving is blocked while a key is being awaited and, below, while any action has no key.
        if (waitingInput || !scr_PanelManager.Instance.LockButtons())
            return;

        if (_OneOrMoreNone)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);

            return;
        }
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
      
        scr_PanelManager.Instance.DeletePanel("ControlsSettings", true);

        scr_PanelManager.Instance.UnhidePanel("Options");

    }
    #endregion

    [System.Serializable]
    public class InputData
    {
        public UIInput inputField;

        public UILabel inputLabel;

        public UISprite inputWarning;

        public KeyboardControlAction buttonName;

        public KeyCode key;
        
        /// <summary>
        /// Returns the enum name, except for the two exit actions, which get spaced display names;
        /// for example, ExitButtonLeft becomes "Exit Button Left".
        /// </summary>
        public string GetButtonName()
        {
            string result = buttonName.ToString();

            if (buttonName == KeyboardControlAction.ExitButtonLeft)
            {
                result = "Exit Button Left";
            }

            if (buttonName == KeyboardControlAction.ExitButtonRight)
            {
                result = "Exit Button Right";
            }

            return result;
        }
    }
}
