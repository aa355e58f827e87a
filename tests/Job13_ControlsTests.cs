// Job 13, controls: the controller and keyboard bindings pages as their prefabs hold them (in the
// Resources), opened from the options over the Start scene booted to the title with a pad plugged
// in; the bindings read back by the next boot.
using System;
using Rewired;
using UnityEngine;
using Xunit;
using static TestScenes;

public class Job13_ControlsTests : GameTest
{
	[Fact]
	public void APadButtonBoundOnThePageFiresItsActionAndTheNextBootKeepsIt()
	{
		Boot();
		ControllerInputAssignementManager page = Open<ControllerInputAssignementManager>("ControlsSettingsForController");
		ControllerInputAssignement cancel = Row(page, ActionType.MenuCancel);
		Bind(cancel.gameObject, KeyCode.JoystickButton3);
		Assert.Equal("Y", cancel.actionLabel.text);
		Assert.Equal("Controller_Button_Y_xbox", cancel.inputSprite.spriteName);

		// The page's back button answers the pad's cancel, now on Y.
		Press(KeyCode.JoystickButton1);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("ControlsSettingsForController"));
		Press(KeyCode.JoystickButton3);
		Assert.Null(scr_PanelManager.Instance.GetPanel("ControlsSettingsForController"));
		Assert.True(scr_PanelManager.Instance.GetPanel("Options").gameObject.activeSelf);

		NewStart();
		Boot();
		Assert.Equal("Y", ReInput.players.GetPlayer(0).controllers.maps.GetFirstElementMapWithAction("Cancel", true).elementIdentifierName);
	}

	// A pad button taken from another action gives that action the old button and flags its row
	// for 3 s; the menu axis toggle inverts the moves too; the default button, once confirmed,
	// puts every binding back.
	[Fact]
	public void PadConflictSwapsAndFlagsInvertTurnsTheMoveDefaultsRestore()
	{
		Boot();
		ControllerInputAssignementManager page = Open<ControllerInputAssignementManager>("ControlsSettingsForController");
		ControllerInputAssignement glyph = Row(page, ActionType.Glyph), shopLeft = Row(page, ActionType.ShopLeft);
		Bind(glyph.gameObject, KeyCode.JoystickButton2);
		Assert.Equal(new[] { "X", "Right Shoulder" }, new[] { glyph.actionLabel.text, shopLeft.actionLabel.text });
		Assert.True(shopLeft.inputWarning.gameObject.activeSelf);
		EngineLoop.RunFor(3f);
		Assert.False(shopLeft.inputWarning.gameObject.activeSelf);

		UICamera.Click(page.transform.Find("InvertHorizontal").gameObject);
		Input.SetAxis("Joystick Axis 1", 1f);
		EngineLoop.Step();
		Assert.Equal(-1f, ReInput.players.GetPlayer(0).GetAxis("HorizontalMove"));

		Click(page.transform.Find("Default").gameObject);
		Click(Panel<scr_PanelConfirmation>("Confirm").buttonYes.gameObject);
		page = Panel<ControllerInputAssignementManager>("ControlsSettingsForController");
		Assert.Equal(new[] { "Right Shoulder", "X" }, new[] { Row(page, ActionType.Glyph).actionLabel.text, Row(page, ActionType.ShopLeft).actionLabel.text });
		Assert.Equal(1f, ReInput.players.GetPlayer(0).GetAxis("HorizontalMove"));
	}

	// A pad plugged in after the boot, under a new id, is the one the page binds.
	[Fact]
	public void APadPluggedInLaterIsTheOneThePageBinds()
	{
		Boot();
		ReInput.controllers.DisconnectJoystick(0);
		ReInput.controllers.ConnectJoystick("Pad 2", "XInput Gamepad");
		ControllerInputAssignementManager page = Open<ControllerInputAssignementManager>("ControlsSettingsForController");
		ControllerInputAssignement glyph = Row(page, ActionType.Glyph);
		Bind(glyph.gameObject, KeyCode.JoystickButton2);
		Assert.Equal("X", glyph.actionLabel.text);
	}

	// On the keyboard page a key taken from another action leaves that action unbound and its row
	// flagged; leaving is refused until the defaults, once confirmed, bind it again.
	[Fact]
	public void KeyTakenUnbindsTheOtherLeavingRefusedUntilDefaults()
	{
		Boot();
		scr_PanelControlsSettings page = Open<scr_PanelControlsSettings>("ControlsSettings");
		scr_PanelControlsSettings.InputData up = KeyRow(page, KeyboardControlAction.Up), mobility = KeyRow(page, KeyboardControlAction.Mobility);
		UILabel prompt = page.transform.Find("MobilityPrompt").GetComponent<UILabel>();
		Assert.Equal("Space bar", prompt.text);
		Bind(mobility.inputField.gameObject, KeyCode.W);
		Assert.Equal(new[] { "W", "W", "None" }, new[] { prompt.text, mobility.inputLabel.text, up.inputLabel.text });
		Assert.True(up.inputWarning.gameObject.activeSelf);

		Click(page.backButton);
		Assert.NotNull(scr_PanelManager.Instance.GetPanel("ControlsSettings"));

		Click(page.transform.Find("Default").gameObject);
		Click(Panel<scr_PanelConfirmation>("Confirm").buttonYes.gameObject);
		Assert.Equal(new[] { "Space bar", "Space", "W" }, new[] { prompt.text, mobility.inputLabel.text, up.inputLabel.text });
		Assert.False(up.inputWarning.gameObject.activeSelf);
		Click(page.backButton);
		Assert.Null(scr_PanelManager.Instance.GetPanel("ControlsSettings"));
	}

	// The Start scene booted to the title with a pad plugged in, and the panels' prefabs in the
	// Resources.
	static void Boot()
	{
		ReInput.controllers.ConnectJoystick("Pad", "XInput Gamepad");
		BootScenes.BuildStartScene();
		// The PC build's interface, as its dev manager is set.
		scr_DevManager.Instance.forcePcInterface = true;
		EngineLoop.RunFor(1f);
		PanelPrefab("Options");
		scr_PanelConfirmation confirm = PanelPrefab("Confirm").AddComponent<scr_PanelConfirmation>();
		confirm.buttonYes = Child<UIButton>(confirm.gameObject, "Yes");
		confirm.buttonNo = Child<UIButton>(confirm.gameObject, "No");
		confirm.label = Child<UILabel>(confirm.gameObject, "Label");
		PadPagePrefab();
		KeyboardPagePrefab();
	}

	// The options hide themselves and open the page; a pad page is opened on the pad's input.
	static T Open<T>(string name) where T : Component
	{
		if (typeof(T) == typeof(ControllerInputAssignementManager))
			Press(KeyCode.JoystickButton0);
		scr_PanelManager.Instance.AddPanel("Options");
		scr_PanelManager.Instance.HideThisPanel("Options");
		scr_PanelManager.Instance.GetOrAddPanel(name);
		EngineLoop.RunFor(0.1f);
		return Panel<T>(name);
	}

	static T Panel<T>(string name) where T : Component
	{
		return scr_PanelManager.Instance.GetPanel(name).GetComponent<T>();
	}

	static ControllerInputAssignement Row(ControllerInputAssignementManager page, ActionType action)
	{
		return Array.Find(page.GetComponentsInChildren<ControllerInputAssignement>(), row => row.actionType == action);
	}

	static scr_PanelControlsSettings.InputData KeyRow(scr_PanelControlsSettings page, KeyboardControlAction action)
	{
		return Array.Find(page.sectionsList, row => row.inputData.buttonName == action).inputData;
	}

	// A row clicked, then the key or button pressed.
	static void Bind(GameObject row, KeyCode key)
	{
		UICamera.Click(row);
		EngineLoop.Step();
		Press(key);
		EngineLoop.RunFor(0.1f);
	}

	static void Click(GameObject button)
	{
		UICamera.Click(button);
		EngineLoop.RunFor(0.1f);
	}

	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.Step();
		Input.SetKey(key, false);
		EngineLoop.Step();
	}

	// The controller page: a row per action with its label, button prompt and warning; the
	// horizontal invert toggle; the default and back buttons (back also on the pad's cancel).
	static void PadPagePrefab()
	{
		GameObject page = PanelPrefab("ControlsSettingsForController");
		ControllerInputAssignementManager manager = page.AddComponent<ControllerInputAssignementManager>();
		manager.CheckForConflict = true;
		UIAtlas atlas = Child<UIAtlas>(page, "Atlas");
		atlas.spriteList.Add(new UISpriteData { name = "Controller_Button_Y_xbox" });
		foreach (ActionType action in new[] { ActionType.Glyph, ActionType.ShopLeft, ActionType.MenuCancel })
		{
			ControllerInputAssignement row = Child<ControllerInputAssignement>(page, action.ToString());
			row.actionType = action;
			row.useMenuMap = action == ActionType.MenuCancel;
			row.actionLabel = Child<UILabel>(row.gameObject, "Label");
			row.inputSprite = Child<UISprite>(row.gameObject, "Prompt");
			row.inputSprite.atlas = atlas;
			row.inputSprite.gameObject.AddComponent<UpdateInputSpriteAccordingToAction>().actionType = action;
			row.inputWarning = Child<TweenAlpha>(row.gameObject, "Warning").gameObject.AddComponent<UISprite>();
			row.inputWarning.gameObject.SetActive(false);
			row.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(row, "StartInputAssignement"));
		}
		ControllerInputInvertMenuAxis invert = Child<ControllerInputInvertMenuAxis>(page, "InvertHorizontal");
		invert.invertToggle = invert.gameObject.AddComponent<UIToggle>();
		invert.invertToggle.onChange.Add(new EventDelegate(invert, "OnInvertChanged"));
		Child<UIButton>(page, "Default").onClick.Add(new EventDelegate(manager, "OnClickDefault"));
		UIButton back = Child<UIButton>(page, "Back");
		back.onClick.Add(new EventDelegate(manager, "BackButton"));
		back.gameObject.AddComponent<scr_UIKeyBindingRewired>().rewiredAction = ActionType.MenuCancel;
	}

	// The keyboard page: a row per action with its input field, label and warning; the mobility
	// key's prompt; the default and back buttons.
	static void KeyboardPagePrefab()
	{
		GameObject page = PanelPrefab("ControlsSettings");
		scr_PanelControlsSettings panel = page.AddComponent<scr_PanelControlsSettings>();
		panel.controllerToolTip = Child<scr_ToolTip_Zone>(page, "ControllerToolTip");
		foreach (KeyboardControlAction action in Enum.GetValues(typeof(KeyboardControlAction)))
		{
			scr_PanelControlsSettings.InputData row = Child<scr_ControlsSectionData>(page, action.ToString()).inputData;
			row.buttonName = action;
			row.inputField = Child<UIInput>(page.transform.Find(action.ToString()).gameObject, "Input");
			row.inputLabel = Child<UILabel>(row.inputField.gameObject, "Label");
			row.inputWarning = Child<UISprite>(row.inputField.gameObject, "Warning");
		}
		Child<UILabel>(page, "MobilityPrompt").gameObject.AddComponent<UpdateInputTextAccordingToKeyboardAction>().keyboardControlAction = KeyboardControlAction.Mobility;
		Child<UIButton>(page, "Default").onClick.Add(new EventDelegate(panel, "ResetToDefault"));
		UIButton back = Child<UIButton>(page, "Back");
		back.onClick.Add(new EventDelegate(panel, "BackButton"));
		panel.backButton = back.gameObject;
	}
}
