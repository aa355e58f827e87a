/*
 * A toggle that inverts one menu axis, either horizontal or vertical. When changed, it writes the
 * same invert flag onto every element map of the menu action in the "Menu" map and of the matching
 * move and aim actions in the first gameplay map, then saves. Its displayed state is read back
 * from the first element map of the menu action, on enable and whenever the manager refreshes.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class ControllerInputInvertMenuAxis : MonoBehaviour
{
    public MenuAxis menuAxis;
    public UIToggle invertToggle;

    private scr_UserInput _userInput;
    private Player _inputPlayer;
    private InputAction _menuAction;
    private InputAction _movementAction;
    private InputAction _aimAction;

    public enum MenuAxis
    {
        /// <summary>
        /// The member name is used as written in the inspector value and the Awake check.
        /// </summary>
        Horizonal, 
        Vertical
    }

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
        _userInput = scr_UserInput.Instance;
        _inputPlayer = ReInput.players.GetPlayer(0);

        // Fixed action names per axis; the menu action decides the displayed state, and the move
        // and aim actions follow it.
        if(menuAxis == MenuAxis.Horizonal)
        {
            _menuAction = Rewired.ReInput.mapping.GetAction("HorizontalMenu");
            _movementAction = Rewired.ReInput.mapping.GetAction("HorizontalMove");
            _aimAction = Rewired.ReInput.mapping.GetAction("HorizontalAim");
        }
        else
        {
            _menuAction = Rewired.ReInput.mapping.GetAction("VerticalMenu");
            _movementAction = Rewired.ReInput.mapping.GetAction("VerticalMove");
            _aimAction = Rewired.ReInput.mapping.GetAction("VerticalAim");
        }
    }

    void OnEnable()
    {
        // Unbound menu action leaves the toggle unchanged here, unlike Refresh, which sets it
        // false.
        ActionElementMap actionMapping = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_menuAction.name, true);

        if (actionMapping == null)
            return;
        Inverted = actionMapping.invert;
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void OnInvertChanged()
    {
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        //Horizontal or Vertical Menu
        Controller c = _inputPlayer.controllers.GetLastActiveController(ControllerType.Joystick);

        ControllerMap menuMap = _inputPlayer.controllers.maps.GetMap(ControllerType.Joystick, c.id, "MenuCat", "Menu");

        //HorizontalMove and HorizonalAim or Vertical Move VerticalAim
        ControllerMap map = _inputPlayer.controllers.maps.GetMap(ControllerType.Joystick, c.id, 0, 0);

        List<ActionElementMap> aems = new List<ActionElementMap>();

        aems.AddRange(menuMap.GetElementMapsWithAction(_menuAction.id));
        aems.AddRange(map.GetElementMapsWithAction(_movementAction.id));
        aems.AddRange(map.GetElementMapsWithAction(_aimAction.id));

        // Every collected element map, whatever its direction, receives the one toggle value,
        // keeping menu, move and aim inversion in step.
        for (int i = 0; i < aems.Count; i++)
        {
            aems[i].invert = Inverted;
        }
        _userInput.SaveCustomControllerMap();
    }

    public void Refresh()
    {
        // Called by the manager after rebinding or resetting; an unbound menu action shows as not
        // inverted.
        ActionElementMap actionMapping = _inputPlayer.controllers.maps.GetFirstElementMapWithAction(_menuAction.name, true);

        if (actionMapping != null)
        {
            Inverted = actionMapping.invert;
        }
        else
        {
            Inverted = false;
        }
    }
}
