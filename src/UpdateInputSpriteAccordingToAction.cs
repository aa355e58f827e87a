/*
 * Shows the gamepad button bound to an action, using Rewired's first element map for the action's
 * name and the last active joystick. UpdateIcon builds a sprite name from the element and the
 * controller family. It falls back first to the default family and then to an Unknown sprite; in
 * that last case it writes the raw element name into a child label that
 * GenerateUnknownElementLabel creates. With BehaveLikeIOS every step returns early, so the label
 * is never created and never used.
 */
using UnityEngine;
using Rewired;
using System;

public class UpdateInputSpriteAccordingToAction : MonoBehaviour {

	private const string DEFAULT_CONTROLLER_SUFFIXE = "default";
	private const string DEFAULT_ELEMENT_NAME = "Unknown";
	public ActionType actionType;
	
	private UISprite _sprite;
	private scr_UserInput _userInput;
	private UILabel _unknownElementLabel;
	private bool _wasUsingController;
	
	void Awake()
	{
		_sprite = GetComponent<UISprite>();
		_userInput = scr_UserInput.Instance;
		// The label is sized from _sprite, so the sprite must be fetched first.
		GenerateUnknownElementLabel();
		UpdateIcon();
	}
	
	void OnEnable()
	{	
		_sprite = GetComponent<UISprite>();
		_userInput = scr_UserInput.Instance;
		UpdateIcon();
	}

	void Update()
	{
		if (scr_PerformanceManager.instance.BehaveLikeIOS)
		{
			return;
		}

		UIPanel panel = scr_PanelManager.Instance.GetPanel("ControlsSettingsForController");

		// Refreshes once on a switch to controller, and every frame while GetPanel returns the
		// controls panel.
		if ((!_wasUsingController && _userInput.usingController) || panel != null)
		{
			UpdateIcon();			
		}	
		
		_wasUsingController = _userInput.usingController;
	}

	private void UpdateIcon()
	{
		// ios don't like behaving this way so icons straight up won't work
		if (scr_PerformanceManager.instance.BehaveLikeIOS)
		{
			return;
		}

		Player player = ReInput.players.GetPlayer(0);
		ActionElementMap actionElement = player.controllers.maps.GetFirstElementMapWithAction(_userInput.GetActionNameFromType(actionType), true);
		Controller controller = player.controllers.GetLastActiveController(ControllerType.Joystick);


		if (controller == null)
		{
			return;
		}

		if (actionElement == null)
		{
			return;
		}

		// FIND THE SPRITE!!!
		bool unknownElement = false;
		string controllerType = controller.name.ToLower();
		string controllerType2 = controller.hardwareName.ToLower();
		string controllerSuffixe = DEFAULT_CONTROLLER_SUFFIXE;
		// The name is checked first, so a "sony" device whose hardware name mentions xinput still
		// counts as playstation.
		if (controllerType.Contains("ps3") || controllerType.Contains("sony"))
		{
			controllerSuffixe = "playstation";
		}
		else if (controllerType.Contains("xbox") || controllerType2.Contains("xinput"))
		{
			controllerSuffixe = "xbox";
		}

		// " +" and " -" are removed before spaces become underscores; otherwise they would turn
		// into "_+". For example, "Left Stick X +" becomes "Left_Stick_X", giving
		// "Controller_Button_Left_Stick_X_xbox".
		string elementName = actionElement.elementIdentifierName.Replace(" +", string.Empty).Replace(" -", string.Empty).Replace(" ", "_");
		string spriteName = "Controller_Button_" + elementName + "_" + controllerSuffixe;
		if (_sprite.atlas.GetListOfSprites(spriteName).size == 0)
		{
			spriteName = "Controller_Button_" + elementName + "_" + DEFAULT_CONTROLLER_SUFFIXE;
			if (_sprite.atlas.GetListOfSprites(spriteName).size == 0)
			{
				// Only here is unknownElement set, so only this case puts text in the label.
				spriteName = "Controller_Button_" + DEFAULT_ELEMENT_NAME + "_" + DEFAULT_CONTROLLER_SUFFIXE;
				unknownElement = true;
			}
		}

		_sprite.spriteName = spriteName;
		if (unknownElement)
		{
			_unknownElementLabel.text = actionElement.elementIdentifierName;
		}
		else
		{
			_unknownElementLabel.text = string.Empty;
		}
	}

	private void GenerateUnknownElementLabel()
	{
		// ios don't like behaving this way so nothing straight up won't work
		if (scr_PerformanceManager.instance.BehaveLikeIOS)
		{
			return;
		}

		GameObject go = new GameObject();
		go.name = "UnknownElementLabel";
		go.transform.parent = this.transform;
		go.layer = this.gameObject.layer;
		go.transform.position = this.transform.position;
		go.transform.localScale = Vector3.one;

		this._unknownElementLabel = go.AddComponent<UILabel>();
		this._unknownElementLabel.trueTypeFont = scr_MiscellaneousManager.Instance.UnknownElementLabelFont;
		this._unknownElementLabel.fontStyle = FontStyle.Normal;
		this._unknownElementLabel.fontSize = 40;
		// ShrinkContent scales long element names down to fit the sprite-sized box.
		this._unknownElementLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
		this._unknownElementLabel.depth = 20;
		this._unknownElementLabel.SetDimensions((int)this._sprite.width, (int)this._sprite.height);
		this._unknownElementLabel.text = string.Empty;
		this._unknownElementLabel.Invalidate(true);
		this._unknownElementLabel.MarkAsChanged();
	}
}
