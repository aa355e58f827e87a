/*
 * Routes NGUI's input through Rewired player 0. OnEnable installs static key and axis functions on
 * UICamera that combine Unity input with the mapped Rewired actions for submit, cancel and the two
 * navigation axes. Awake copies the action names from the inspector into statics so those
 * functions can read them. Update switches the first UICamera between mouse and controller modes
 * to match scr_UserInput, and moves the selection to suit.
 */
using UnityEngine;
using Rewired;

[AddComponentMenu("NGUI/UI/KeyNavigation Rewired")]
public class scr_UIKeyRewired : MonoBehaviour
{
    [System.Serializable]
    public class ControlsMapping
    {
        /// <summary>
        /// Shared by all instances, so the last Awake to run decides the action names.
        /// </summary>
        public static string HorizontalAxis, VerticalAxis, SubmitButton, CancelButton;
        
        public string horizontal = string.Empty;
        public string vertical = string.Empty;
        public string submit = string.Empty;
        public string cancel = string.Empty;
    }

    [Header("Action Names to Unity Keys Mapping")]
    public ControlsMapping actionToKeyMapping = new ControlsMapping();    

	void Awake()
    {
        ControlsMapping.HorizontalAxis = actionToKeyMapping.horizontal;
        ControlsMapping.VerticalAxis = actionToKeyMapping.vertical;
        ControlsMapping.SubmitButton = actionToKeyMapping.submit;
        ControlsMapping.CancelButton = actionToKeyMapping.cancel;
    }

    void OnEnable()
	{
        // Replaces the delegates on NGUI's UICamera, so every NGUI key and axis read goes through
        // the functions below.
        UICamera.GetKey = GetKey;
	    UICamera.GetKeyDown = GetKeyDown;
	    UICamera.GetKeyUp = GetKeyUp;
        UICamera.GetAxis = GetAxis;
    }
    
    void Update()
    {
        // This runs only on the frame the mode changes, because useMouse is flipped right away.
        if(scr_UserInput.Instance.usingController && UICamera.list[0].useMouse)
        {
            UICamera.list[0].useMouse = false;
            UICamera.list[0].useTouch = false;
            UICamera.list[0].useController = true;

            // Select a button
            for(int i = 0; i < scr_PanelManager.Instance.focusStack.Count; i++)
            {
                if(scr_PanelManager.Instance.focusStack[i] != null)
                {
                    var buttons = scr_PanelManager.Instance.focusStack[i].GetComponentsInChildren<scr_UIKeyNavigationOverride>();
                    scr_UIKeyNavigationOverride target = null;
                    for (int j = 0; j < buttons.Length; j++)
                    {
                        if (buttons[j].startsSelected)
                        {
                            target = buttons[j];
                        }
                    }

                    if(target != null)
                    {
                        UICamera.selectedObject = target.gameObject;
                        UICamera.Notify(UICamera.selectedObject, "OnHover", true);
                        break;
                    }
                }                
            }            
        }
        else if(!scr_UserInput.Instance.usingController && !UICamera.list[0].useMouse)
        {
            UICamera.list[0].useMouse = true;
            UICamera.list[0].useTouch = true;
            UICamera.list[0].useController = false;

			// Clears the hover left on the controller selection when mouse input takes over.
			UICamera.Notify(UICamera.selectedObject, "OnHover", false);
        }
    }

	static bool GetKeyDown (KeyCode key)
	{
        var retMappedAction = GetActionDown(key);

	    // Only the submit and cancel keys also accept the Rewired button; every other key reads
	    // Unity input alone.
	    if(key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return Input.GetKeyDown(key) || retMappedAction;
        }
		else if(key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return Input.GetKeyDown(key) || retMappedAction;
        }
		return Input.GetKeyDown(key);
	}
    static bool GetActionDown(KeyCode key)
    {
        // Until Rewired has players, mapped actions read as not pressed, so only Unity keys work.
        if(ReInput.players == null) return false;

		Player rewiredPlayer = ReInput.players.GetPlayer(0);

		if(key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return rewiredPlayer.GetButtonDown(ControlsMapping.SubmitButton);
        }
        else if(key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return rewiredPlayer.GetButtonDown(ControlsMapping.CancelButton);
        }

        return false;
    }

	/// <summary>
	/// Works like GetKeyDown but for the held state; GetKeyUp below does the same for releases.
	/// </summary>
	static bool GetKey (KeyCode key)
	{
        var retMappedAction = GetAction(key);

	    if(key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return Input.GetKey(key) || retMappedAction;
        }
		else if(key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return Input.GetKey(key) || retMappedAction;
        }
		return Input.GetKey(key);
	}
    static bool GetAction (KeyCode key)
	{
        if(ReInput.players == null) return false;

		Player rewiredPlayer = ReInput.players.GetPlayer(0);

		if(key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return rewiredPlayer.GetButton(ControlsMapping.SubmitButton);
        }
        else if(key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return rewiredPlayer.GetButton(ControlsMapping.CancelButton);
        }

		return false;
	}

	static bool GetKeyUp (KeyCode key)
    {
        var retMappedAction = GetActionUp(key);

        if (key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return Input.GetKeyUp(key) || retMappedAction;
        }
        else if (key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return Input.GetKeyUp(key) || retMappedAction;
        }

        return Input.GetKeyUp(key);
    }

    static bool GetActionUp(KeyCode key)
    {
        if (ReInput.players == null) return false;

        Player rewiredPlayer = ReInput.players.GetPlayer(0);

        if (key == UICamera.list[0].submitKey0 || key == UICamera.list[0].submitKey1)
        {
            return rewiredPlayer.GetButtonUp(ControlsMapping.SubmitButton);
        }
        else if (key == UICamera.list[0].cancelKey0 || key == UICamera.list[0].cancelKey1)
        {
            return rewiredPlayer.GetButtonUp(ControlsMapping.CancelButton);
        }

        return false;
    }

	static float GetAxis (string name)
	{
        var retMappedAxis = GetActionAxis(name);

        if (name == UICamera.list[0].horizontalAxisName)
        {
			// The two sources are added, not clamped: a held key at 1 plus a stick at 0.5 gives
			// 1.5.
			return Input.GetAxis(name) + retMappedAxis;
        }
        else if (name == UICamera.list[0].verticalAxisName)
        {
			return Input.GetAxis(name) + retMappedAxis;
        }

        return Input.GetAxis(name);
    }

    static float GetActionAxis(string name)
    {
        // Returns 0 until Rewired is ready, so the Unity axis passes through unchanged.
        if(ReInput.players == null) return 0.0f;

		Player rewiredPlayer = ReInput.players.GetPlayer(0);

        if (name == UICamera.list[0].horizontalAxisName)
        {
            return rewiredPlayer.GetAxis(ControlsMapping.HorizontalAxis);
        }
        else if (name == UICamera.list[0].verticalAxisName)
        {
            return rewiredPlayer.GetAxis(ControlsMapping.VerticalAxis);
        }

        return 0.0f;
    }
}
