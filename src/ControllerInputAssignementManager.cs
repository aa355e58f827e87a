/*
 * Coordinates all rebind rows and menu-axis invert toggles beneath this panel, collected once at
 * Start. Rows ask it whether a rebind may start, whether conflicts are checked, and which joystick
 * is active, and they call it to refresh every label and hide warnings. A refresh also records
 * whether any action is unbound, which blocks the back button. Reset-to-default runs through a
 * confirmation panel. Each frame, losing the joystick or leaving controller mode swaps this panel
 * for the keyboard controls panel.
 */
using UnityEngine;

public class ControllerInputAssignementManager : MonoBehaviour
{
    /// <summary>
    /// Read by each row before it resolves conflicts between bindings.
    /// </summary>
    public bool CheckForConflict;

    private ControllerInputAssignement[] _inputAssignementsButtons;
    private ControllerInputInvertMenuAxis[] _inputAssignementsInvertMenuToggle;
    
    /// <summary>
    /// Written only by RefreshAllAssignementLabel; stays false until the first refresh.
    /// </summary>
    private bool _OneOrMoreNone;

    /// <summary>
    /// While the reset confirmation is open, the automatic switch to keyboard controls is held
    /// back.
    /// </summary>
    private bool _defaultConfirmationOpen;

    /// <summary>
    /// Captured at Start; rows poll only while the current joystick id still equals this value.
    /// </summary>
    public int ActiveJoystickID
    {
        get;
        set;
    }

	// Use this for initialization
	void Start ()
    {
        // Children are gathered once, so rows created after Start are not refreshed, checked or
        // found by action id.
        _inputAssignementsButtons = GetComponentsInChildren<ControllerInputAssignement>();
        _inputAssignementsInvertMenuToggle = GetComponentsInChildren<ControllerInputInvertMenuAxis>();
        ActiveJoystickID = scr_UserInput.Instance.CurrentJoystickID;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        // Checked every frame; the switch is also held back while any row is waiting for input, so
        // a rebind isn't cut off midway.
        if ((player.controllers.joystickCount == 0 || !scr_UserInput.Instance.usingController))
        {
            if(!_defaultConfirmationOpen && !IsAnyInputOnAssignement())
            {
                ToggleKeyboardControlsShown();
            }    
        }
    }

    private bool IsAnyInputOnAssignement()
    {
        for (int i = 0; i < _inputAssignementsButtons.Length; i++)
        {
            if (_inputAssignementsButtons[i].IsInAssignement)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Pass false during a temporary reset, such as GetDefaultActionElementMap; the defaults are
    /// then not saved.
    /// </summary>
    public void ResetToDefault(bool refleshLabels = true)
    {
        // With false, labels are not refreshed and the defaults are not saved, so the caller can
        // restore the previous map.
        scr_UserInput.Instance.ResetToDefaultMap();
        if (refleshLabels)
        {
            RefreshAllAssignementLabel();
            scr_UserInput.Instance.SaveCustomControllerMap();
        }
    }

    public void OnClickDefault()
    {
        // A click is ignored while the panel manager's button lock is active.
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        scr_PanelConfirmation panel = scr_PanelManager.Instance.GetOrAddPanel("Confirm").GetComponent<scr_PanelConfirmation>();

        panel.label.text = Localization.Get("Controls_ConfirmDefault");

        _defaultConfirmationOpen = true;

        // Yes resets and saves the defaults, then deletes and re-adds the controls panel so every
        // row reruns its setup against the new map.
        EventDelegate ed = new EventDelegate(delegate()
        {
            if (scr_PanelManager.Instance.LockButtons())
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

                ResetToDefault();
                scr_PanelManager.Instance.DeletePanel("Confirm");

                //refresh the page, as there is no better implementation yet
                scr_PanelManager.Instance.DeletePanel("ControlsSettingsForController");
                scr_PanelManager.Instance.AddPanel("ControlsSettingsForController");

                _defaultConfirmationOpen = false;
            }
        });

        // No only closes the confirmation and reopens the automatic keyboard switch.
        EventDelegate ed2 = new EventDelegate(delegate()
        {
            if (scr_PanelManager.Instance.LockButtons())
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);

                scr_PanelManager.Instance.DeletePanel("Confirm");
                _defaultConfirmationOpen = false;
            }
        });

        // Handlers are added to the confirmation panel's buttons on each click.
        panel.buttonYes.onClick.Add(ed);
        panel.buttonNo.onClick.Add(ed2);
    }


    public void RefreshAllAssignementLabel()
    {
        bool oneOrMoreNone = false;
        // Every row is refreshed; the flag becomes true if at least one action has no element map.
        for (int i = 0; i < _inputAssignementsButtons.Length; i++)
        {
            _inputAssignementsButtons[i].RefreshAssignementLabel();
            if (!_inputAssignementsButtons[i].IsAssigned())
            {
                oneOrMoreNone = true;
            }
        }

        for (int i = 0; i < _inputAssignementsInvertMenuToggle.Length; i++)
        {
            _inputAssignementsInvertMenuToggle[i].Refresh();
        }

        _OneOrMoreNone = oneOrMoreNone;
    }

    public void ResetWarningInput()
    {
        for (int i = 0; i < _inputAssignementsButtons.Length; i++)
        {
            _inputAssignementsButtons[i].HideWarning();
        }
    }


    public void BackButton()
    {
        // Refused while a rebind is running, while buttons are locked, or (with an error sound)
        // while any action is unbound.
        if (!CanStartControlAssignement() || !scr_PanelManager.Instance.LockButtons())
            return;

        if (_OneOrMoreNone)
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget, false);
            return;
        }

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        scr_PanelManager.Instance.DeletePanel("ControlsSettingsForController");

        scr_PanelManager.Instance.UnhidePanel("Options");
    }

    /// <summary>
    /// Deletes this panel and opens the keyboard controls panel in its place.
    /// </summary>
    public void ToggleKeyboardControlsShown()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        scr_PanelManager.Instance.DeletePanel("ControlsSettingsForController");
        scr_PanelManager.Instance.AddPanel("ControlsSettings");
    }

    #region Public utility methods

    /// <summary>
    /// returns true if no buttons are waiting for inputs
    /// </summary>
    /// <returns></returns>
    public bool CanStartControlAssignement()
    {
        for (int i = 0; i < _inputAssignementsButtons.Length; i++)
        {
            if (_inputAssignementsButtons[i].IsInAssignement)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the ControllerInputAssignement that has the action map id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ControllerInputAssignement GetInputByActionId(int id)
    {
        // Each row's action id is looked up by name on every call; the first matching row wins,
        // and null means the action has no row here.
        for (int i = 0; i < _inputAssignementsButtons.Length; i++)
        {
            int _id = Rewired.ReInput.mapping.GetAction(scr_UserInput.Instance.GetActionNameFromType(_inputAssignementsButtons[i].actionType)).id;
            if (_id == id)
            {
                return _inputAssignementsButtons[i];
            }   
        }
        return null;
    }
    #endregion
}
