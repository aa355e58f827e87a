/*
 * Extends NGUI's key binding so it also fires from a Rewired action of player 0, and only while
 * its parent menu page has focus. Bindings marked ifSelectedOnly act only while selected. Through
 * a static holder shared by all instances, such a binding silences the others while it is
 * selected. When an action sprite is set, each update shows the sprite only in controller mode and
 * picks its icon from the last active joystick. If no matching icon exists, it falls back to a
 * generic icon with a text label.
 */
using UnityEngine;
using Rewired;


[AddComponentMenu("NGUI/Interaction/Key Binding Rewired")]
public class scr_UIKeyBindingRewired : UIKeyBinding
{
    private const string DEFAULT_CONTROLLER_SUFFIXE = "default";
    private const string DEFAULT_ELEMENT_NAME = "Unknown";

	[Tooltip("if set, will update the sprite for the action")]
    public UISprite actionSprite;

    [Tooltip("if set, will also have exclusive use while selected")]
    public bool ifSelectedOnly;

    private UILabel _unknownElementLabel;
    private bool    _IsUnknownElement;

    public ActionType rewiredAction = ActionType.None;

    public bool selectPreviousOnClick;
	public GameObject onClick;

	// Ignores the key up event if it was part of an input
	bool mIgnoreUpChild = false;

	[System.NonSerialized]
	bool mIsInputChild = false;

	[System.NonSerialized]
	bool mPressChild = false;

    private scr_UserInput _userInput;

    protected override void Start()
    {
        base.Start();
        // The cached input is read by Update and UpdateIcon, so Start must run before either of
        // them.
        _userInput = scr_UserInput.Instance;
        if(actionSprite != null)
        {
            actionSprite.gameObject.SetActive(scr_UserInput.Instance.usingController);

            UpdateIcon();
        }

        // Redirects the click target to the button remembered from the previous page, which
        // OnBindingClick then selects.
        if(selectPreviousOnClick && scr_PanelManager.Instance.buttonFromLastPage != null)
        {
	        onClick = scr_PanelManager.Instance.buttonFromLastPage;
        }
    }
    /// <summary>
    /// Because the holder is static, only one binding across all instances can be exclusive at a
    /// time. It is set when an ifSelectedOnly binding is selected and cleared once that binding
    /// loses selection.
    /// </summary>
    static GameObject _ExclusiveHolder;
    

    override protected void OnSubmit ()
	{
        base.OnSubmit();

		// Ignore the up event
		if (UICamera.currentKey == keyCode && IsModifierActive())
		{
			mIgnoreUpChild = true;
		}
	}

    protected override void Update ()
    {
        if (UICamera.inputHasFocus)
            return;

        if (keyCode == KeyCode.None && rewiredAction == ActionType.None)
            return;

        if (!IsModifierActive()) return;
		if(ReInput.players == null) return;

        if (ifSelectedOnly && UICamera.selectedObject == gameObject)
            _ExclusiveHolder = gameObject;
		
        if(_ExclusiveHolder == gameObject && UICamera.selectedObject != gameObject)
        {
            _ExclusiveHolder = null;
            return;
        }
		
        // && binds tighter than ||. An ifSelectedOnly binding skips while it is not selected, and
        // any other binding skips while an exclusive holder exists.
        if(ifSelectedOnly && UICamera.selectedObject != gameObject || !ifSelectedOnly && _ExclusiveHolder != null)
            return;
		
        if(actionSprite != null)
        {
            UIPanel panel = scr_PanelManager.Instance.GetPanel("ControlsSettingsForController");
            // While the ControlsSettingsForController panel exists, the sprite's active state is
            // reapplied every frame, not only when the controller flag changes.
            if (scr_UserInput.Instance.usingController != actionSprite.gameObject.activeSelf || panel != null)
            {
                actionSprite.gameObject.SetActive(scr_UserInput.Instance.usingController);
            }
            UpdateIcon();
        }

        Player rewiredPlayer = ReInput.players.GetPlayer(0);

        bool isKeyDown = Input.GetKeyDown(keyCode) || rewiredPlayer.GetButtonDown(_userInput.GetActionNameFromType(rewiredAction));
        bool isKeyUp = Input.GetKeyUp(keyCode) || rewiredPlayer.GetButtonUp(_userInput.GetActionNameFromType(rewiredAction));

	    // Focus is checked only on frames with a press or release, so idle frames skip the parent
	    // lookup.
	    if(isKeyDown || isKeyUp)
	    {
		    var menu = GetComponentInParent<scr_Panel_MenuWrapper>();
		    if (!scr_PanelManager.Instance.PageHaveFocus(menu))
			    return;
	    }	

		// Changes in the control's state
		if (isKeyDown) mPressChild = true;

		// Event notification
		if (action == Action.PressAndClick || action == Action.All)
		{
            // NGUI's controller touch is pointed at this object so the press and click are
            // dispatched as if it had been hit; it is cleared again after the events.
            UICamera.currentTouch = UICamera.controller;
            UICamera.currentScheme = UICamera.ControlScheme.Mouse;

            UICamera.currentTouch.current = gameObject;
			if (isKeyDown) OnBindingPress(true);
			// mPressChild requires that this binding saw the press, so a release on its own never
			// clicks.
			if (mPressChild && isKeyUp)
			{
				OnBindingPress(false);
				OnBindingClick();
			}
            UICamera.currentTouch.current = null;
		}

		// Select events
		if (action == Action.Select || action == Action.All)
		{
			if (isKeyUp)
			{
				if (mIsInputChild)
				{
					if (!mIgnoreUpChild && !UICamera.inputHasFocus && mPressChild)
						UICamera.selectedObject = gameObject;
					mIgnoreUpChild = false;
				}
				else if (mPressChild)
				{
					UICamera.selectedObject = gameObject;
				}
			}
		}

		if (isKeyUp)
		{
			// Reset after every release, so the next click needs a fresh press.
			mPressChild = false;
		}
	}

    protected override void OnBindingClick()
    {
		// An exclusive binding clicks only when LockButtons returns true.
		if (ifSelectedOnly && !scr_PanelManager.Instance.LockButtons())
        return;

		var menu = GetComponentInParent<scr_Panel_MenuWrapper>();
		// Hover is turned off and back on around the selection change, so onClick shows its
		// highlighted state.
		if (scr_PanelManager.Instance.PageHaveFocus(menu) && NGUITools.GetActive(this) && NGUITools.GetActive(onClick))
		{
			UICamera.Notify(onClick, "OnHover", false);
			UICamera.selectedObject = onClick;
			UICamera.Notify(onClick, "OnHover", true);
		}

        base.OnBindingClick();
    }

    void UpdateIcon()
    {
        Player rewiredPlayer = ReInput.players.GetPlayer(0);
        ActionElementMap actionMap = rewiredPlayer.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(rewiredAction), true);
        Controller lastActiveController = rewiredPlayer.controllers.GetLastActiveController(ControllerType.Joystick);

        // If no joystick has been used yet or the action is unmapped, the sprite keeps its current
        // name.
        if (lastActiveController == null || actionMap == null) return;
        
        string controllerName = lastActiveController.hardwareName.ToLower();
        string controllerSuffixe = DEFAULT_CONTROLLER_SUFFIXE;
        if (controllerName.Contains("playstation"))
        {
            controllerSuffixe = "playstation";
        }
        else if (controllerName.Contains("xbox") || controllerName.Contains("xinput"))
        {
            controllerSuffixe = "xbox";
        }

        // " +" and " -" are stripped before spaces become underscores; in the other order they
        // would leave "_+" behind. For example, "Left Stick X +" becomes "Left_Stick_X", and on an
        // Xbox pad the first sprite tried is "Controller_Button_Left_Stick_X_xbox".
        string buttonName = actionMap.elementIdentifierName.Replace(" +", string.Empty).Replace(" -", string.Empty).Replace(" ", "_");

        string spriteName = "Controller_Button_" + buttonName + "_" + controllerSuffixe;

        _IsUnknownElement = false;
		if (actionSprite.atlas.GetListOfSprites(spriteName).size > 0)
		{
            actionSprite.spriteName = spriteName;
        }
        else
        {
            string defaultSpriteName = "Controller_Button_" + buttonName + "_default";
            actionSprite.spriteName = defaultSpriteName;
            // The fallback goes from the pad-specific sprite, to _default, to the generic unknown
            // icon, whose label shows the raw element name.
            if (actionSprite.atlas.GetListOfSprites(defaultSpriteName).size == 0)
            {
                spriteName = "Controller_Button_Unknown_default";
                actionSprite.spriteName = spriteName;
                _IsUnknownElement = true;
            }
        }

        if (_IsUnknownElement)
        {
            // The label is created once and reused; for known elements its text is simply cleared.
            if (!_unknownElementLabel)
            {
                GenerateUnknownElementLabel();
            }
            
            _unknownElementLabel.text = actionMap.elementIdentifierName;
        }
        else
        {
            if (_unknownElementLabel)
                _unknownElementLabel.text = string.Empty;
        }
    }

    void GenerateUnknownElementLabel()
    {
        var go = new GameObject();
        go.name= "UnknownElementLabel";
        // Parented to the sprite and sized to it, so it moves and hides together with the icon.
        go.transform.parent = actionSprite.transform;
        go.transform.position = actionSprite.transform.position;
        go.transform.localScale = Vector3.one;
        _unknownElementLabel = go.AddComponent<UILabel>();
        _unknownElementLabel.trueTypeFont = scr_MiscellaneousManager.Instance.UnknownElementLabelFont;
        _unknownElementLabel.fontStyle = FontStyle.Normal;
        _unknownElementLabel.fontSize = 40;
        _unknownElementLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
        _unknownElementLabel.depth = 1999;
        _unknownElementLabel.SetDimensions(actionSprite.width, actionSprite.height);
        _unknownElementLabel.text = string.Empty;
        _unknownElementLabel.Invalidate(true);
        _unknownElementLabel.MarkAsChanged();
    }
}
