/*
 * A UI row that shows which joystick element fires one action and rebinds it. WaitForInput polls
 * the current joystick for the first pressed element. While it waits, every controller map is
 * disabled and the NGUI selection and focus stack are set aside. When an element arrives, any
 * conflicting action is moved onto the element this action used before, and the new binding is
 * written into either the gameplay map or the "Menu" map. The result is saved and the UI state
 * restored. The manager reads IsInAssignement on every row so only one rebind runs at a time, and
 * this row calls back into the manager to hide warnings and refresh all labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class ControllerInputAssignement : MonoBehaviour
{
    public ActionType actionType;
    public UILabel actionLabel;
    public UISprite inputSprite;
    public UISprite inputWarning;
    public UIToggle invertToggle;

    public bool useMenuMap;

    private scr_UserInput _userInput;
    private Player _inputPlayer;
    private InputAction _action;

    private ControllerInputAssignementManager _inputAssignementManager;

    /// <summary>
    /// Set when StartInputAssignement is called again while this row is waiting; the polling loop
    /// then stops on its next pass without assigning anything.
    /// </summary>
    private bool _cancelled;

    /// <summary>
    /// The running hide-timer coroutine, kept so a new ShowWarning or a HideWarning can stop it
    /// before it hides the icon.
    /// </summary>
    private Coroutine _waitToDisableWarning;

    /// <summary>
    /// True from the start of a rebind until the UI is restored, including the wait after a
    /// successful assignment; the manager uses it to block new rebinds and the back button.
    /// </summary>
    public bool IsInAssignement
    {
        get;
        set;
    }

    /// <summary>
    /// Backed by the toggle, so with no toggle it always reads false and writes are dropped; the
    /// value is copied into each new element assignment so the chosen inversion survives a rebind.
    /// </summary>
    public bool Inverted
    {
        get
        {
            if (invertToggle != null)
            {
                return invertToggle.value;
            }
            return false;
        }
        set
        {
            if (invertToggle != null)
            {
                invertToggle.value = value;
            }
        }
    }

    // Use this for initialization
    void Awake ()
    {
        // Resolves player 0 and this row's action once by the name mapped from actionType; every
        // later lookup goes through these cached values.
        _userInput = scr_UserInput.Instance;
        _inputPlayer = ReInput.players.GetPlayer(0);
        _action = ReInput.mapping.GetAction(_userInput.GetActionNameFromType(actionType));
    }

    void OnEnable()
    {
        // Syncs the toggle with the stored invert flag each time the row is shown; with no
        // existing binding the toggle keeps its current value.
        ActionElementMap actionMapping = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);

        if (actionMapping == null)
            return;
        Inverted = actionMapping.invert;
    }

    // Use this for initialization
    void Start ()
    {
        // Finds the manager through the panel named "ControlsSettingsForController", so this row
        // only works inside that panel.
        _inputAssignementManager = scr_PanelManager.Instance.GetPanel("ControlsSettingsForController").GetComponent<ControllerInputAssignementManager>();

        RefreshAssignementLabel();
        IsInAssignement = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Each row checks this key on its own, so the first row updated in a frame closes the
        // whole controls panel.
        if (Input.GetKeyDown(KeyCode.RightControl))
        {
            scr_PanelManager.Instance.DeletePanel("ControlsSettingsForController", true);
        }
    }

    /// <summary>
    /// Refresh the label with the actual input that triggers the action
    /// </summary>
    public void RefreshAssignementLabel()
    {
        // Uses the first element map holding this action; when unbound, the label shows the
        // localized empty text and the toggle is reset to false.
        ActionElementMap aem = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);
        if (aem != null)
        {
            actionLabel.text = aem.elementIdentifierName;
            Inverted = aem.invert;
        }
        else
        {
            actionLabel.text = Localization.Get("Controls_AssignementEmpty");
            Inverted = false;
        }
    }

    public bool IsAssigned()
    {
        // Same lookup as the label refresh; the manager uses the result to refuse leaving while
        // any action is unbound.
        ActionElementMap aem = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);
        return aem != null;
    }

    /// <summary>
    /// Starts the assignement process and the co routine
    /// </summary>
    public void StartInputAssignement()
    {
        // Starts only when no row at all is waiting. If this row is the one waiting, a second
        // press cancels instead; if another row is waiting, the press does nothing.
        if (_inputAssignementManager.CanStartControlAssignement())
        {
            LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

            actionLabel.text = Localization.Get("Controls_AssignementProcess");
            IsInAssignement = true;
            _cancelled = false;
            StartCoroutine(WaitForInput());
        }
        else if (IsInAssignement)
        {
            _cancelled = true;
        }
    }

    /// <summary>
    /// Waits until the joystick has an input (only the first found on an active view) or 5 seconds
    /// </summary>
    private IEnumerator WaitForInput()
    {
        ControllerPollingInfo info = new ControllerPollingInfo();
        //Get the controller and the action
        Controller controller = _inputPlayer.controllers.GetLastActiveController(ControllerType.Joystick);
        // The action's current binding supplies the element, contribution and map id used below,
        // both to swap conflicts and to replace the binding in place.
        ActionElementMap aem = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);
        if (aem == null)
        {
           // An unbound action borrows its element map from the default layout, so a conflicting
           // action still has an element to be moved onto.
           aem = GetDefaultActionElementMap();
        }

        // Runs after the default lookup, which re-enables maps, so no mapped action fires from the
        // press being captured while the loop waits.
        _inputPlayer.controllers.maps.SetAllMapsEnabled(false);

        // The selection and focus stack saved here are restored after the loop whether it
        // succeeded, timed out or was cancelled.
        GameObject lastSelection = UICamera.selectedObject;
        // to prevent the "press enter" thing to triger another assignment process
        UICamera.selectedObject = null;

        List<GameObject> lastFocusStack = new List<GameObject>();
        lastFocusStack.AddRange(scr_PanelManager.Instance.focusStack);
        scr_PanelManager.Instance.focusStack.Clear();

        float timer = 0;
        bool success = false;
        // Ends on a captured element, after 5 seconds of unscaled time (so it still runs with
        // timeScale at 0), or on cancel. Polling is skipped while the current joystick differs
        // from the one the manager recorded when the panel opened.
        while (!success && timer < 5 && !_cancelled)
        {
            yield return new WaitForEndOfFrame();
            //update the controller and check for input
            controller = _inputPlayer.controllers.GetController(ControllerType.Joystick, _userInput.CurrentJoystickID);
            if (controller != null && controller.type == ControllerType.Joystick && _userInput.CurrentJoystickID == _inputAssignementManager.ActiveJoystickID)
            {
                info = ReInput.controllers.polling.PollControllerForFirstElementDown(ControllerType.Joystick, _userInput.CurrentJoystickID);
                success = info.success;
            }
            timer += Time.unscaledDeltaTime;
        }

        if (success)
        {
            // Layout 0 is taken for the joystick that was polled.
            ControllerMap controllerMap = _inputPlayer.controllers.maps.GetFirstMapInCategory(controller.type, controller.id, 0);

            _inputAssignementManager.ResetWarningInput();
            //Assignement range
            AxisRange AssignedAxisRange = GetAxisRange(info, _action.type, true);

            //check Conflit in other maps
            if (_inputAssignementManager.CheckForConflict && aem != null)
            {
                // aem.id names the element map being replaced, and the polled element is checked
                // against the player's maps.
                ElementAssignmentConflictCheck check = new ElementAssignmentConflictCheck(_inputPlayer.id, controller.type, controller.id, controllerMap.id, info.elementType, info.elementIdentifierId,
                    AssignedAxisRange, info.keyboardKey, ModifierKeyFlags.None, _action.id, aem.axisContribution, Inverted, aem.id);
                IEnumerable<ElementAssignmentConflictInfo> conflicts = ReInput.players.GetPlayer(0).controllers.conflictChecking.ElementAssignmentConflicts(check);
                // Copied to a list before looping because the loop rewrites the maps the conflicts
                // were read from.
                List<ElementAssignmentConflictInfo> l = new List<ElementAssignmentConflictInfo>(conflicts);
                
                foreach (ElementAssignmentConflictInfo c in l)
                {
                    //Get the conflicted action element map
                    ActionElementMap caem;
                    if (useMenuMap) // its a menu map, we get the conflict in the menu map
                    {
                        ControllerMap menuMap = _inputPlayer.controllers.maps.GetMap(ControllerType.Joystick, controller.id, "MenuCat", "Menu");
                        caem = menuMap.GetElementMap(c.elementMapId);
                    }
                    else
                    {
                        caem = controllerMap.GetElementMap(c.elementMapId);
                    }

                    if (caem == null)
                        continue;

                    // Swap: the conflicting action keeps its own contribution, invert and map id
                    // but takes the element this action had. Example: Jump on A and Attack on B;
                    // rebinding Jump to B moves Attack onto A.
                    ElementAssignment conflictedAssignement = new ElementAssignment(controller.type,
                        aem.elementType, aem.elementIdentifierId, aem.axisRange, aem.keyCode, ModifierKeyFlags.None, caem.actionId, caem.axisContribution, caem.invert, caem.id);
                    
                    //Display Warning Icon
                    ControllerInputAssignement other = _inputAssignementManager.GetInputByActionId(caem.actionId);
                    // Flags the displaced action's row, if one exists in this panel, with a
                    // temporary warning icon.
                    if (other != null)
                    {
                        other.ShowWarning();
                    }

                    if (useMenuMap)// its a menu map, we remove the default element map
                    {
                        ControllerMap menuMap = _inputPlayer.controllers.maps.GetMap(ControllerType.Joystick, controller.id, "MenuCat", "Menu");
                        // In menu mode this action's existing element maps are removed from the
                        // menu map before the conflicting action is written there.
                        menuMap.DeleteElementMapsWithAction(_userInput.GetActionNameFromType(actionType));
                        menuMap.ReplaceOrCreateElementMap(conflictedAssignement); // we update the conflit if necessary
                    }
                    else
                    {
                        controllerMap.ReplaceOrCreateElementMap(conflictedAssignement); // we update the conflit if necessary
                    }
                }
            }

            //We must keep the invert that may have been force before
            ElementAssignment assignement;
            if (aem == null)
            {
                // With no previous binding, a new element map is created using the polled axis
                // pole as contribution.
                assignement = new ElementAssignment(controller.type, info.elementType, info.elementIdentifierId, AssignedAxisRange, info.keyboardKey, ModifierKeyFlags.None, _action.id, info.axisPole, Inverted);
            }
            else
            {
                // Passing aem.id replaces the existing element map in place and keeps its axis
                // contribution; only the element and range change.
                assignement = new ElementAssignment(controller.type, info.elementType, info.elementIdentifierId, AssignedAxisRange, info.keyboardKey, ModifierKeyFlags.None, _action.id, 
                    aem.axisContribution, Inverted, aem.id);
            }

            if (useMenuMap)// its a menu map, we remove the default element map
            {
                ControllerMap menuMap = _inputPlayer.controllers.maps.GetMap(ControllerType.Joystick, controller.id, "MenuCat", "Menu");
                menuMap.DeleteElementMapsWithAction(_userInput.GetActionNameFromType(actionType));
                menuMap.ReplaceOrCreateElementMap(assignement);
            }
            else
            {
                controllerMap.ReplaceOrCreateElementMap(assignement);
            }

            scr_UserInput.Instance.SaveCustomControllerMap();

            //Wait a little bit, we could do it better by hanling input locked on hte assignement manager and create a button that retrieves this
            timer = 0;
            // IsInAssignement stays true during this unscaled wait, so no other row can start
            // before the selection is handed back.
            while (timer < scr_PanelManager.Instance.lockButtonTimePC)
            {
                yield return null;
                timer += Time.unscaledDeltaTime;
            }
        }

        UICamera.selectedObject = lastSelection;
        // Re-sends the hover event so the restored selection shows as highlighted.
        UICamera.Notify(lastSelection, "OnHover", true);
        scr_PanelManager.Instance.focusStack = lastFocusStack;

        _inputPlayer.controllers.maps.SetAllMapsEnabled(true);

        // Also replaces this row's "in process" text with the real binding or the empty text.
        _inputAssignementManager.RefreshAllAssignementLabel();
        IsInAssignement = false;
    }

    /// <summary>
    /// Saves the current joystick map (save-data entry 0) as XML and resets to defaults without
    /// saving. It then reads this action's default element map and adds the saved map back from the
    /// XML. It finally re-enables all maps, which the caller disables again right after.
    /// </summary>
    private ActionElementMap GetDefaultActionElementMap()
    {
        //get default controller map before reseting
        PlayerSaveData psb = _inputPlayer.GetSaveData(true);
        JoystickMapSaveData jmsd = psb.joystickMapSaveData[0];
        string xmlDefaultControllerMapJoystick = jmsd.map.ToXmlString();

        _inputAssignementManager.ResetToDefault(false);

        ActionElementMap aem = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);

        Controller controller = _inputPlayer.controllers.GetController(ControllerType.Joystick, _userInput.CurrentJoystickID);

        _inputPlayer.controllers.maps.AddMapFromXml(ControllerType.Joystick, controller.id, xmlDefaultControllerMapJoystick);
        _inputPlayer.controllers.maps.SetAllMapsEnabled(true);

        return aem;
    }

    /// <summary>
    /// Returns the Rewired XBoxAxis from the pole of the XBoxDirection depending of the action type
    /// </summary>
    /// <param name="pollingInfo"></param>
    /// <param name="actionType"></param>
    /// <returns></returns>
    public AxisRange GetAxisRange (ControllerPollingInfo pollingInfo, InputActionType actionType, bool assignFullAxis)
    {
        // A failed poll, and any element that is not an axis (such as a button), falls through to
        // Positive.
        if (!pollingInfo.success)
        {
            return AxisRange.Positive;
        }

        ControllerElementType elementType = pollingInfo.elementType;
        Pole pole = pollingInfo.axisPole;
        AxisRange xBoxAxis = AxisRange.Positive;

        // An axis element bound to an axis-type action gets Full when assignFullAxis is true;
        // otherwise the half matching the pushed pole is used. Example: a stick pushed left for a
        // button action gives Negative.
        if (elementType == ControllerElementType.Axis)
        {
            if (actionType == InputActionType.Axis)
            {
                //when it is a menu, button axis should be full
                if (assignFullAxis)
                {
                    xBoxAxis = AxisRange.Full;
                }
                else
                {
                    xBoxAxis = pole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
                }
            }
            else
            {
                xBoxAxis = pole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
            }
        }

        return xBoxAxis;
    }

    /// <summary>
    /// Show the warning icon
    /// </summary>
    public void ShowWarning()
    {
        // Stops a pending hide so the icon restarts its full 3 seconds.
        if (_waitToDisableWarning != null)
        {
            StopCoroutine(_waitToDisableWarning);
        }
        TweenAlpha ta = inputWarning.GetComponent<TweenAlpha>();
        inputWarning.gameObject.SetActive(true);
        // Reverse, reset, reverse restarts the alpha tween from its end point even if it was
        // mid-play.
        ta.PlayReverse();
        ta.ResetToBeginning();
        ta.PlayReverse();
        inputWarning.color = Color.green;
        _waitToDisableWarning = StartCoroutine(WaitToDisableWarning());
    }

    /// <summary>
    /// Hide the warning icon
    /// </summary>
    public void HideWarning()
    {
        // Used by the manager to clear every row's warning before a new assignment shows fresh
        // ones.
        if(_waitToDisableWarning != null)
        {
            StopCoroutine(_waitToDisableWarning);
        }
        inputWarning.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutine to disable the warning icon after 3 seconds
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitToDisableWarning()
    {
        // Counted with unscaled time so the icon still hides while the game is paused; clearing
        // the field marks that no timer is running.
        float time = 0f;
        while (time < 3.0f)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
        }
        inputWarning.gameObject.SetActive(false);
        _waitToDisableWarning = null;
    }
}
