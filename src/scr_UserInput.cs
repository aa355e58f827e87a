/*
 * Turns player input into avatar movement, basic-attack directions and power targets. It picks one
 * of two paths: a PC path using keyboard, mouse and a Rewired gamepad on player 0, or a touch path
 * using two on-screen ControllerScript sticks plus power-button zones. Unity's Update keeps the
 * screen-space cursorPosition following the mouse or the gamepad aim stick. UpdateInputs, given a
 * time ratio, runs the control logic for the active path. Suspend flags decide what may fire.
 * Powers that need targets call InitiateTapTarget once, then LookForTapTarget every frame; these
 * calls share TargetList, SkipThisFrame and the wall preview state. Gamepad bindings are saved to
 * and restored from the save manager as Rewired map XML.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

using System.Text;

public class scr_UserInput : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the most recently awoken instance replaces any earlier one.
	/// </summary>
	public static scr_UserInput Instance { get; set; }

	/// <summary>
	/// When true, the pause, resume, reset and suspend methods write their calls to the console
	/// log.
	/// </summary>
	public bool debugControlActivation = false;

	/// <summary>
	/// Read from the current avatar on every access, so it follows avatar switches.
	/// GetTouchPosition uses it to aim at attack height rather than at the ground.
	/// </summary>
	public float AttackAimHeight {
		get {
			return scr_GOList.Instance.GetCurrentAvatarScript ().attackHeight;
		}
	}

	/// <summary>
	/// Selects the input path: true runs keyboard, mouse and gamepad handling, false runs the touch
	/// sticks. Start resets it to false, and only the dev manager's forcePcControls turns it back
	/// on.
	/// </summary>
	[System.NonSerialized] public bool pcControls = false;
	/// <summary>
	/// Becomes true on any gamepad button, on a stick move past the thresholds, or on a free-cursor
	/// move. Becomes false when the mouse moves or keyboard movement exceeds 0.5. Many paths read
	/// it to choose between mouse and stick aiming.
	/// </summary>
	[System.NonSerialized] public bool usingController = false;
	
	/// <summary>
	/// While true, LookForTapTarget rejects every tap, so a press on the cancel button is never
	/// taken as a power target.
	/// </summary>
	bool _OverCancelButton;

	/// <summary>
	/// Blocks basic attacks; on touch it also keeps the right stick suspended.
	/// </summary>
	bool _BasicAttackSuspend;

	/// <summary>
	/// The glyph and mobility flags each block only their own TryFire method. The offensive flag
	/// blocks both powers and also makes CanBasicAttack false.
	/// </summary>
	bool _GlyphsSuspend;
	bool _MobilitySuspend;
	bool _OffensiveSuspend;

	/// <summary>
	/// Global pause: CanUpdateInputs returns false while it is set, so UpdateInputs skips all
	/// control handling except the key axis easing.
	/// </summary>
	bool _Suspend;

	/// <summary>
	/// World-space move vector on the XZ plane. On PC it is rebuilt every frame and capped at
	/// length 1; on touch it is copied from the left stick.
	/// </summary>
	public Vector3 MoveDirection { get; set; }
	/// <summary>
	/// Vector from the avatar to the basic-attack target. Zero means no attack this frame.
	/// </summary>
	public Vector3 AttackDirection { get; set; }
	/// <summary>
	/// World-space power targets collected so far. InitiateTapTarget replaces it with a new empty
	/// list.
	/// </summary>
	public List<Vector3> TargetList { get; set; }
	/// <summary>
	/// When set, the next LookForTapTarget call only clears the flag and returns false. This stops
	/// the tap that opened target mode, or that was just used, from being read again.
	/// </summary>
	bool SkipThisFrame { get; set; }

	/// <summary>
	/// Found in Start by the names LeftController and RightController. They are driven only on the
	/// touch path, but the reset and hide calls reach them on both paths.
	/// </summary>
	public ControllerScript leftController { get; private set; }
	public ControllerScript rightController { get; private set; }

	[Header("Mobile Controls")]
	public float offset;
	/// <summary>
	/// Half the screen size in NGUI units. Touch points are converted to NGUI coordinates centred
	/// on 0, so x runs from -halfScreen.x to halfScreen.x.
	/// </summary>
	public Vector2 halfScreen { get; set; }
	/// <summary>
	/// Refreshed by UpdateTouchVariables each touch frame. The left and right counts match the
	/// lengths of the left and right index lists.
	/// </summary>
	public int currentNumberTouchs { get; set; }
	public int currentNumberLeftScreenTouchs { get; set; }
	public int currentNumberRightScreenTouchs { get; set; }
	public int currentNumberInventoryTouchs { get;set;  }
	public List<int> leftTouchIndexArray { get; set; }
	public List<int> rightTouchIndexArray { get; set; }
	public List<int> inventoryTouchIndexArray { get; set; }
	
	/// <summary>
	/// Given to both sticks in Start. It is also the margin that keeps a stick's circle inside its
	/// allowed area.
	/// </summary>
	public float controllerRadius;

	public float controllerInnerDeadZone;

	/// <summary>
	/// Half-widths, in NGUI units, of a central strip. Power-button taps and stick placement are
	/// only accepted outside it.
	/// </summary>
	public float middleHorizontalBufferForPowerButton;
	public float middleHorizontalBufferForController;
	/// <summary>
	/// Highest NGUI y at which a stick may be placed or dragged.
	/// </summary>
	public float topZone_MaxDrag; 

	/// <summary>
	/// Exclusive y band that DetermineZone tests for power-button taps. The slider and side-switch
	/// methods move it.
	/// </summary>
	public float _CurrentMinYPowersButton;
	public float _CurrentMaxYPowersButton;

	/// <summary>
	/// Start copies these into the current band, and YValueIsDefault compares the current band
	/// against them.
	/// </summary>
	public float default_minYPowersButton;
	public float default_maxYPowersButton;

	/// <summary>
	/// On the Normal side the slider adjusts the band's lower edge; on the Inverted side it adjusts
	/// the upper edge.
	/// </summary>
	public enum ctrlSideEnum {Normal,Inverted}; 
	public ctrlSideEnum defaultCtrlSide;
	ctrlSideEnum _CurrentCtrlSide;

	/// <summary>
	/// Normal side: the slider lerps the lower edge between the MinY and MaxY bounds and then adds
	/// the offset. The upper edge is fixed at the normal default max.
	/// </summary>
	public float normalCtrl_DefaultMinY_PowerButton; public float normalCtrl_DefaultMaxY_PowerButton;
	public float normalCtrl_MinYForMinY_PowerButton; public float normalCtrl_MaxYForMinY_PowerButton;
	public float normalCtrl_YOffsetForMinY_PowerButton;

	/// <summary>
	/// Inverted side: the slider moves the upper edge the same way, and the lower edge stays at the
	/// inverted default min.
	/// </summary>
	public float invertedCtrl_DefaultMinY_PowerButton; public float invertedCtrl_DefaultMaxY_PowerButton;
	public float invertedCtrl_MinYForMaxY_PowerButton; public float invertedCtrl_MaxYForMaxY_PowerButton;
	public float invertedCtrl_YOffsetForMaxY_PowerButton;

	/// <summary>
	/// Y positions for the glyph and mobility HUD groups. SetPositionForHudComponents fills the
	/// four current values from saved preferences and leaves the default fields untouched.
	/// </summary>
	[Serializable]
	public class PositionForHudComponents{
		public float glyph_YPos_MainGrp;
		public float glyph_YPos_IconGrp;
		public float mobility_YPos_MainGrp;
		public float mobility_YPos_IconGrp;

		// Default value
		public float default_YPos_GlyphMainGrp;
		public float default_YPos_GlyphIconGrp;
		public float default_YPos_MobilityMainGrp;
		public float default_YPos_MobilityIconGrp;
	}
	public PositionForHudComponents posForHudComponents;

	[Header("Controller Controls")]
	public float freeCursorSpeed = 1600f;
	public float freeBulletTimeCursorSpeed = 1000f;
	
	/// <summary>
	/// World distances from the avatar's aim point for the gamepad cursor. minimumAimDist applies
	/// with the stick at rest and maximumAimDist at full tilt; powerMaxAimDistance replaces the
	/// maximum while a power is being aimed.
	/// </summary>
	public float minimumAimDist = 1.66f;
	public float maximumAimDist = 7.0f;
	public float powerMaxAimDistance = 12.0f;

	/// <summary>
	/// GetMinimumAimDist subtracts this value times the stick's y, so aiming up gives a shorter
	/// minimum than aiming down.
	/// </summary>
	public float perspectiveOffsetForMinimumAimDistance = 1.0f;
			
	/// <summary>
	/// _AimingDir is where the stick asks the aim to be, and _AimedDir is the smoothed value that
	/// trails it. Both are stick-space 2D offsets whose length is used as a world distance.
	/// </summary>
	Vector2 _AimingDir = new Vector2(0, 0);
	Vector2 _AimedDir = new Vector2(0, 0);

	
	/// <summary>
	/// Stick magnitude needed before the gamepad takes the cursor over from the mouse.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float startUsingControllerDeadZone = 0.33f;
	
	/// <summary>
	/// Below this stick magnitude the aim counts as released.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float deadZone = 0.1f;
	
	/// <summary>
	/// Fraction of the distance kept per second while a released aim shrinks back to its minimum.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float cursorReturnSmooth = 0.9f;
	
	/// <summary>
	/// Fraction of the remaining distance covered per second in CalculateAimedDir. The glyph and
	/// mobility variants take over through SetCursorStat while those powers are aimed.
	/// </summary>
	[Range(0.5f, 1.0f)]
	public float cursorSmooth = 0.98f;

    [Range(0.5f, 1.0f)]
    public float glyphCursorSmooth = 0.9f;

    [Range(0.5f, 1.0f)]
    public float mobilityCursorSmooth = 0.5f;

    /// <summary>
    /// Per-second lower and upper bounds on how far the smoothed aim may move in one frame.
    /// SetCursorStat picks which set applies.
    /// </summary>
    public float cursorMinMove = 5;
	public float glyphCursorMinMove = 5;
	public float mobilityCursorMinMove = 5;
    public float cursorMaxMove = 25;
	public float glyphCursorMaxMove = 25;
	public float mobilityCursorMaxMove = 50;
	
	/// <summary>
	/// A drop in stick magnitude larger than this within one frame counts as the stick snapping
	/// back to centre.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float sentitivityForCursorReturn = 0.5f;
	
	/// <summary>
	/// Seconds a released aim is held in place before it starts shrinking.
	/// </summary>
	public float cursorReturnDelay = 0.4f;
	
	/// <summary>
	/// With either option on, pressing mobility first moves the cursor dynamicShadowWalkMaxDist
	/// from the avatar. dynamicShadowWalk also makes the button release stop an active shadow walk.
	/// </summary>
	public bool dynamicShadowWalk;
	public bool dynamicDragonJump;
	public float dynamicShadowWalkMaxDist;
	
	/// <summary>
	/// Read by InitiateTapTarget: with a gamepad, either option turns on wall-style bullet time.
	/// useBulletTimeOnGlyph also makes AimWithController drive a free cursor during bullet time.
	/// </summary>
	public bool useBulletTimeOnShadowWalk;
	public bool useBulletTimeOnGlyph;
	
	/// <summary>
	/// shootBasicAttackOnAim makes tilting the aim stick past deadZone fire basic attacks instead
	/// of the button. shootPowerOnRelease makes the power buttons aim on press and fire on release.
	/// </summary>
	public bool shootBasicAttackOnAim;
	public bool shootPowerOnRelease;
	
	/// <summary>
	/// Upper aim distance in use. It is switched between maximumAimDist and powerMaxAimDistance by
	/// the power-mode methods.
	/// </summary>
	float effectiveMaximumAimDist;
	
	/// <summary>
	/// Cursor position in screen pixels. GetTouchPosition(bool) and CheckForTap read it for aiming
	/// and for gamepad taps.
	/// </summary>
	[NonSerialized] public Vector2 cursorPosition;
	/// <summary>
	/// Last mouse position seen. Any change hands the cursor back to the mouse.
	/// </summary>
	Vector3 _RealMousePosition;

	Vector2 _FinalCursorPosition;

	/// <summary>
	/// Cursor smoothing values in use, chosen each PC frame by SetCursorStat from the normal, glyph
	/// or mobility sets.
	/// </summary>
	float _EffectiveCursorSmooth;
	float _EffectiveCursorMinMove;
	float _EffectiveCursorMaxMove;

	/// <summary>
	/// In mobility aim mode, the cursor keeps the mobility stats for mobilityCursorFastTime seconds
	/// and then lerps toward the glyph stats over mobilityCursorFastToSlowTime.
	/// </summary>
	public float mobilityCursorFastTime;
	public float mobilityCursorFastToSlowTime;


    /// <summary>
    /// Lets a gamepad button count as a tap: CheckForTap treats it as a tap at cursorPosition.
    /// ProcessController clears it at the start of each PC control frame.
    /// </summary>
    bool _QueuedTap = false;
	
	/// <summary>
	/// On release, a wall drag shorter than this gives the player another try when
	/// secondChanceForWall is on.
	/// </summary>
	public float minimalWallDistance;
	/// <summary>
	/// Horizontal plane through y = 0 that screen rays are cast onto.
	/// </summary>
	Plane _TouchTargetPlane = new Plane(Vector3.up, 0f);

	/// <summary>
	/// secondChanceForWall lets a too-short wall drag be redone. wallFixedLenght is the wall's
	/// world length and also its uniform scale.
	/// </summary>
	[Header("Wall")]
	public bool secondChanceForWall = true;
	public float wallFixedLenght = 8f;
	/// <summary>
	/// Finger that placed the first wall point, recorded by CheckForTap so the drag follows only
	/// that finger.
	/// </summary>
	int _WallFingerId;
	/// <summary>
	/// Latest world point of the wall drag. It is seeded by StartWall and checked against
	/// minimalWallDistance on release.
	/// </summary>
	Vector3 _WallTouchLastPos;
	/// <summary>
	/// When true, the wall drag waits for a fresh tap before following input again.
	/// </summary>
	bool _WallWaitForNewTouch;
	public GameObject wallArrowPrefab;
	GameObject _WallArrow;
	public GameObject wallPrefab;
	GameObject _Wall;

	public bool updatingCursor;
	/// <summary>
	/// Previous frame's usingController, so the analytics flag is set only on the switch to the
	/// gamepad.
	/// </summary>
	private bool _wasUsingController;


	/// <summary>
	/// Seconds spent in mobility aim mode; reset to 0 when that mode starts.
	/// </summary>
	private float _OnMobilityTimer;

	/// <summary>
	/// Custom keyboard axes, eased by Axis.Update and preferred over Unity's axes when non-zero.
	/// </summary>
	public Axis horizontalAxis;
	public Axis verticalAxis;

	/// <summary>
	/// Keyboard axis driven by two named keys. Its value eases toward -1, 0 or 1 instead of
	/// jumping.
	/// </summary>
	[System.Serializable]
	public class Axis {
		public string positiveKey;
		public string negativeKey;

		public float activeWeight;
		public float deadWeight;

		float _CurrentValue;

		/// <summary>
		/// Target step is +1, -1 or 0, and 0 when both keys are held. Held keys use activeWeight
		/// and released keys use deadWeight, as units per second scaled by timeRatio.
		/// </summary>
		public void Update(float timeRatio) {
			float step = 0;

			if (scr_InputManager.GetKey(positiveKey)) {
				step++;
			}

			if (scr_InputManager.GetKey(negativeKey)) {
				step--;
			}

			// Example: with activeWeight 5, delta 0.02 s and timeRatio 1, move is 0.1, so going
			// from 0 to 1 takes 10 frames.
			float dist = step - _CurrentValue;

			float weight = step != 0 ? activeWeight : deadWeight;
			float move = weight * Time.deltaTime * timeRatio * (dist < 0 ? -1 : 1);

			// When the step would overshoot the target, the value snaps to it exactly, so it never
			// oscillates around -1, 0 or 1.
			if (Mathf.Abs(move) > Mathf.Abs(dist)) {
				_CurrentValue = step;
			} else {
				_CurrentValue += move;
			}

		}

		public float GetValue() {
			return _CurrentValue;
		}
	}

	/// <summary>
	/// Cone and range for auto-aiming power targets through PowerAutoAim. The weight is passed on
	/// to GetMostProbableTarget.
	/// </summary>
	[Header("Relic Auto Aim")]
	public float relicAutoAimAngle = 30f;
	public float relicAutoAimDist = 10f;
	public float relicAutoAimAngleWeight = 0.1f;
	
	/// <summary>
	/// BigMo basic-attack auto-aim tuning. _T moves at _Step per second, the turn is capped at
	/// _MaxAngle degrees and scaled by _M, and _MM is where the _MMM falloff starts.
	/// </summary>
	float _Step = 2.5f; float _M = 0.75f;
	float _MaxAngle = 45f;
	float _MM = 22.5f;

	
	
	/// <summary>
	/// Runs before Start. It registers the singleton, binds the gamepad, and seeds the effective
	/// aim and cursor values with their normal settings.
	/// </summary>
	void Awake ()
	{
		Instance = this;
		
		InitController();
		
		effectiveMaximumAimDist = maximumAimDist;
		
		_EffectiveCursorSmooth = cursorSmooth;
		_EffectiveCursorMinMove = cursorMinMove;
		_EffectiveCursorMaxMove = cursorMaxMove;

		// -1 marks that no tutorial press has been timed yet.
		_InputTimer = -1;
	}
	
	/// <summary>
	/// Caches the touch sticks and screen size and restores the power-button band. It needs
	/// scr_GOList, ControlsPrefManager and scr_DevManager to be ready by Start.
	/// </summary>
	void Start ()
	{
        leftController = scr_GOList.Instance.GetController ("LeftController").GetComponent<ControllerScript>();
		rightController = scr_GOList.Instance.GetController ("RightController").GetComponent<ControllerScript>();
									   
		leftController.Radius = controllerRadius;
        rightController.Radius = controllerRadius;
		
		// Half of the screen in NGUI units, which matches the centred NGUI coordinates used by the
		// touch checks.
		halfScreen = LoF.Utils.ScreenPosToNGUI (new Vector2 (Screen.width, Screen.height));
		_CurrentMinYPowersButton = default_minYPowersButton;
		_CurrentMaxYPowersButton = default_maxYPowersButton;
		// Loading the saved preferences may then move the band away from the defaults just set.
		ControlsPrefManager.Instance.TryLoadDataValue ();

		pcControls = false;

		// Forcing touch keeps pcControls false. forcePcControls is checked last, so it wins when
		// both dev flags are set.
		if (scr_DevManager.Instance.forceTouchControl) {
			pcControls = false;
		}

		if (scr_DevManager.Instance.forcePcControls) {
			pcControls = true;
		}
	}
	
	
	/// <summary>
	/// Subscribes to Rewired's connection events and assigns one joystick to player 0 at start.
	/// </summary>
	void InitController ()
	{
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
		
		if ( ReInput.controllers.joystickCount > 0  )
		{
			// Every joystick is first detached from player 0. SwitchController then attaches the
			// one whose name matches the last saved name, or the first joystick if none match.
			Joystick newJoystick = ReInput.controllers.Joysticks [ 0 ];
			foreach (Joystick j in ReInput.controllers.Joysticks) {
				ReInput.players.GetPlayer (0).controllers.RemoveController (j); 
				if (j.name == scr_SaveManager.instance.GetString ("LastUsedJoystickName", true)) {
					newJoystick = j;
				}
			} 
			SwitchController(newJoystick);
		} 
	}
	
	public bool GetControlsArePaused() {
		return _Suspend;
	}
	
	/// <summary>
	/// Gate used by UpdateInputs: input is handled only when not paused and when the current game
	/// state allows control.
	/// </summary>
	bool CanUpdateInputs ()
	{
		if (_Suspend) {
			return false;
		}
		
		if (!scr_GameManager.Instance.currentGameState.UseControl ())
		{
			return false;
		}
		
		
		return true;
	}
	
	/// <summary>
	/// Rewired id of the joystick last assigned to player 0, by SwitchController or by
	/// OnControllerConnected.
	/// </summary>
	public int CurrentJoystickID
	{
		get; set;
	}
	
	/// <summary>
	/// Makes the given joystick the only one on player 0 and saves its name for the next launch.
	/// Null, or a joystick already assigned to player 0, leaves everything unchanged.
	/// </summary>
	void SwitchController (Joystick newJoystick)
	{
		if (newJoystick == null)
			return;
		
		if (ReInput.controllers.IsJoystickAssignedToPlayer (newJoystick.id, 0))
			return;
		
		foreach (Joystick j in ReInput.controllers.Joysticks) {
			ReInput.players.GetPlayer (0).controllers.RemoveController (j);  
		}
		ReInput.players.GetPlayer (0).controllers.AddController (newJoystick, true);

		CurrentJoystickID = newJoystick.id;
		scr_SaveManager.instance.SetString ("LastUsedJoystickName", newJoystick.name, true);
	}

	/// <summary>
	/// value below 0.9 selects the normal cursor stats. Otherwise value - 1 lerps from the glyph
	/// stats at 1 to the mobility stats at 2; Mathf.Lerp clamps, so values above 2 stay at the
	/// mobility stats. Example: 1.5 gives smoothing halfway between glyphCursorSmooth and
	/// mobilityCursorSmooth.
	/// </summary>
	void SetCursorStat(float value) {
		if (value < 0.9f) {
			_EffectiveCursorSmooth = cursorSmooth;
			_EffectiveCursorMinMove = cursorMinMove;
			_EffectiveCursorMaxMove = cursorMaxMove;
		} else {
			_EffectiveCursorSmooth = Mathf.Lerp (glyphCursorSmooth, mobilityCursorSmooth, value - 1f);
			_EffectiveCursorMinMove = Mathf.Lerp (glyphCursorMinMove, mobilityCursorMinMove, value - 1f);
			_EffectiveCursorMaxMove = Mathf.Lerp (glyphCursorMaxMove, mobilityCursorMaxMove, value - 1f);
		}
	}

	/// <summary>
	/// Runs every frame even while input is suspended. It sets the cursor stats, aims with the
	/// gamepad on PC, hands the cursor to the mouse when the mouse moves, and picks the cursor
	/// icon.
	/// </summary>
	public void Update () {
		if (pcControls) {
			if (_onMobilityPowerMode) {
				// step counts up from -mobilityCursorFastTime. The lerp holds at 2 (mobility
				// stats) until step reaches 0, then falls toward 1 over
				// mobilityCursorFastToSlowTime. The ternary avoids dividing by a near-zero time.
				float step = _OnMobilityTimer - mobilityCursorFastTime;
				SetCursorStat (mobilityCursorFastToSlowTime < 0.01f ? (step > 0 ? 2 : 1) : Mathf.Lerp (2, 1, step / mobilityCursorFastToSlowTime));

				_OnMobilityTimer += Time.unscaledDeltaTime;
			} else if (_onRelicPowerMode) {
				SetCursorStat (1f);
			} else {
				SetCursorStat (0);
			}
			AimWithController();
		}
		updatingCursor = true;
		// Only a real mouse move takes the cursor from the gamepad, so a still mouse does not
		// override stick aiming.
		if (_RealMousePosition != Input.mousePosition) {
			_RealMousePosition = Input.mousePosition;
			cursorPosition = _RealMousePosition;
			usingController = false;
		}

		if (!usingController) {
			scr_Avatar avatarScript = scr_GOList.Instance.GetCurrentAvatarScript ();

			// The cursor icon follows the avatar's bullet time: glyph icon for a relic action,
			// mobility icon for a mobility action, normal otherwise.
			if (avatarScript.GetBulletTime () && avatarScript.GetOnRelicPowerAction ()) {
				scr_GOList.Instance.GetCameraScript ().cursor.SetCursor (scr_Cursor.CursorType.Glyph);
			} else if (avatarScript.GetBulletTime () && avatarScript.GetOnMobilityPowerAction ()) {
				scr_GOList.Instance.GetCameraScript ().cursor.SetCursor (scr_Cursor.CursorType.Mobility);
			} else {
				scr_GOList.Instance.GetCameraScript ().cursor.SetCursor (scr_Cursor.CursorType.Normal);
			}
			
			Rewired.Player player = ReInput.players.GetPlayer(0);	
			// Any gamepad button press switches to gamepad mode, so the next frame's PC update
			// processes gamepad input.
			if(player.GetAnyButtonDown ()) {
				usingController = true;
			}

		}
		// Sets the analytics flag only on the frame the switch to the gamepad happens.
		if (usingController && !_wasUsingController) {
			scr_Analytic.Instance.controllerUsedThisPlaythrough = true;
		}
		_wasUsingController = usingController;
	}

	/// <summary>
	/// Per-frame control entry point. reverseTimeRatio scales only the key axis easing.
	/// </summary>
	public void UpdateInputs(float reverseTimeRatio) {
		// The axes are eased before the suspend check, so their values keep settling even while
		// controls are paused.
		if (pcControls) {
			horizontalAxis.Update (reverseTimeRatio);
			verticalAxis.Update (reverseTimeRatio);
		}

		if (!CanUpdateInputs())
		{
			return;
		}

		if (pcControls) {
			PcControlsUpdate();
		} else {
			TouchControlsUpdate();
		}

        // The tutorial timing runs only after the suspend check passes.
        ProcessTutorial();
	}

    /// <summary>
    /// Presses shorter than this are reported to the tutorial manager. _InputTimer counts the
    /// current press and _TimedInputFingerID is not used in this class.
    /// </summary>
    public float durationForTutorialTimedInput = 0.5f;
    public float _InputTimer { get; set; }
    public int _TimedInputFingerID { get; set; }
    /// <summary>
    /// Only on PC, in the controls tutorial, during phase 2: times each left-mouse press from down
    /// to up and reports presses shorter than durationForTutorialTimedInput.
    /// </summary>
    void ProcessTutorial() {
        if (pcControls) {
			if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial) {
				if ((scr_TutorialManager.Instance.currentPhase == 2)) {
					if (Input.GetMouseButtonDown(0)) {
						_InputTimer = 0;
					}

					if (Input.GetMouseButton(0)) {
						_InputTimer += Time.deltaTime;
					}

					if (Input.GetMouseButtonUp(0)) {
						if (_InputTimer < durationForTutorialTimedInput) {
							scr_TutorialManager.Instance.AddTimedInput(_InputTimer);
						}
					}
				}
			}
        }
    }

	/// <summary>
	/// True only when neither offensive nor basic-attack suspension is active.
	/// </summary>
	public bool CanBasicAttack() {
		return !_OffensiveSuspend && !_BasicAttackSuspend;
	}
	
	/// <summary>
	/// Clears every suspension and re-enables both sticks. The setters get noDebug true, so only
	/// the single log line and, with debug, the texts for the flags that were set before the reset
	/// appear.
	/// </summary>
	public void ResetControls(bool debug)
	{
		if (debug || debugControlActivation) {
			Debug.Log ("Reset Controls");
		}
		if (debug) {
			if (_OffensiveSuspend) {
				scr_FloatingTextManager.instance.DisplayStaticText ("Offensive Controls paused");
			}
			
			if (_GlyphsSuspend) {
				scr_FloatingTextManager.instance.DisplayStaticText ("Glyph is suspended (only in tutorial)");
			}
			
			if (_MobilitySuspend) {
				scr_FloatingTextManager.instance.DisplayStaticText ("Mobility is suspended (only in tutorial)");
			}
			
			if (_BasicAttackSuspend) {
				scr_FloatingTextManager.instance.DisplayStaticText ("Basic attack is suspended (only in tutorial)");
			}
		}
				
		
		// _Suspend must be cleared before SetOffensiveSuspend, because that method resumes the
		// right stick only when _Suspend is false. SetBasicAttackSuspend then resumes the right
		// stick in case the basic-attack flag kept it suspended a moment earlier.
		_Suspend = false;
		SetOffensiveSuspend(false, true);
		SetBasicAttackSuspend(false, true);
		SetGlyphsSuspend(false, true);
		SetMobilitySuspend(false, true);
		
		// On touch the sticks are shown, resumed and stop blinking. On PC they are only hidden
		// through Hide(false).
		if (!pcControls) {
			leftController.Hidden = false;
			rightController.Hidden = false;
			 
			leftController.ResumeController ();
			rightController.ResumeController ();
			 
			leftController.SetCanBlink(false);
        	rightController.SetCanBlink(false);
		} else {
			leftController.Hide(false);
			rightController.Hide(false);
		}
	}
	
	/// <summary>
	/// Sets the global pause. On touch both sticks are suspended; the individual suspend flags are
	/// kept.
	/// </summary>
	public void PauseControllers()
	{
		if (debugControlActivation) {
			Debug.Log ("Pause Controls");
		}
		_Suspend = true;
		if (!pcControls) {
			leftController.SuspendController ();
			rightController.SuspendController ();
		}
	}
	
	/// <summary>
	/// Lifts the global pause and offensive suspension but keeps the glyph, mobility and
	/// basic-attack flags. Does nothing while the current avatar's object is inactive.
	/// </summary>
	public void ResumeControllers(){
		if (debugControlActivation) {
			Debug.Log ("Resume Controls");
		}
		
		if (!scr_GOList.Instance.GetCurrentAvatarScript ().gameObject.activeInHierarchy)
			return;
		
		
		_Suspend = false;
		SetOffensiveSuspend(false, true);
 
		if (!pcControls) {

			leftController.ResumeController ();
			rightController.ResumeController ();
		}
	}

	/// <summary>
	/// Each setter stores its flag. With debugControlActivation on and noDebug false, it also logs
	/// the new value.
	/// </summary>
	public void SetGlyphsSuspend(bool enable, bool noDebug = false) {
		if (!noDebug && debugControlActivation) {
			Debug.Log ("Set Offensive Suspend : " + enable);
		}
		_GlyphsSuspend = enable;
	}

	public void SetMobilitySuspend(bool enable, bool noDebug = false) {
		if (!noDebug && debugControlActivation) {
			Debug.Log ("Set Offensive Suspend : " + enable);
		}
		_MobilitySuspend = enable;
	}

	/// <summary>
	/// On touch the right stick follows this flag directly, suspending or resuming with it.
	/// </summary>
	public void SetBasicAttackSuspend(bool enable, bool noDebug = false) {
		if (!noDebug && debugControlActivation) {
			Debug.Log ("Set Offensive Suspend : " + enable);
		}
		_BasicAttackSuspend = enable;
		if (!pcControls) {
			if (enable) {
				rightController.SuspendController ();
			} else {
				rightController.ResumeController ();
			}
		}
	}
	
	public bool GetOffensiveSuspend() {
		return _OffensiveSuspend;
	}
	
	/// <summary>
	/// On touch the right stick resumes only when offensive, basic-attack and global suspension are
	/// all off; any one of them keeps it suspended.
	/// </summary>
	public void SetOffensiveSuspend(bool enable, bool noDebug = false) {
		if (!noDebug && debugControlActivation) {
			Debug.Log ("Set Offensive Suspend : " + enable);
		}
		
		_OffensiveSuspend = enable;
		if (!pcControls) {
			if (!_OffensiveSuspend && !_BasicAttackSuspend && !_Suspend) {
				rightController.ResumeController ();
			} else {
				rightController.SuspendController ();
			}
		}
	}
	
	public void SetOverCancelButton(bool enable) {
		_OverCancelButton = enable;
	}
	
	/* UTILITY FUNCTION */
	public void TryFireGlyph() {
		// Fires the relic (glyph) power, or handles a press while it is already running.
		// behaveLikeAndroid is the opposite of the BehaveLikeIOS setting and decides whether a
		// second press cancels or is ignored.
		bool behaveLikeAndroid = !scr_PerformanceManager.instance.BehaveLikeIOS; 
		if (_OffensiveSuspend) {
			return;
		}
		
		if (_GlyphsSuspend) {
			return;
		}

		// In iOS-like mode a glyph cannot start while a mobility power is in action.
		if (!behaveLikeAndroid && scr_GOList.Instance.GetCurrentAvatarScript ().GetOnMobilityPowerAction ()) {
			return;
		}
		
		// Using a power in the controls tutorial hides the adjust-controls button.
		if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial) {
			scr_PanelManager.Instance.GetOrAddPanel ("Tuto").GetComponent<scr_PanelTutorial>().ShowAdjustControlsButton (false);
		}
		
		// With the relic already active, a cancellable relic in Android-like mode plays the cancel
		// sound; every other case returns silently.
		if (scr_GOList.Instance.GetCurrentAvatarScript ().GetOnRelicPowerAction ()) {
			if (!scr_GOList.Instance.GetCurrentAvatarScript ().relics.currentRelic.CanBeCancelled) {
				return;
			}
			
			if (!behaveLikeAndroid) {
				return;
			}
			
			LoF_AudioUtilities.PlaySFX (LoF_AudioManager.Instance.uiSFX.cancelPower);
		} else {

			// StartUsingATK reports whether the power started, and the level panel's sensor effect
			// is told either way. The bullet-time sound plays only on success, in iOS-like mode or
			// when the relic needs a click on PC.
			bool power = scr_GOList.Instance.GetCurrentAvatarScript ().StartUsingATK();
			if (scr_PanelManager.Instance.GetPanelLevel () != null && scr_PanelManager.Instance.GetPanelLevel ().gameObject.activeInHierarchy) {
				scr_PanelManager.Instance.GetPanelLevel ().FireGlyphPowerSensorFX (power);
			}
			if (power) {
				if (!behaveLikeAndroid || scr_GOList.Instance.GetCurrentAvatarScript ().relics.needClickOnPC) {
					LoF_AudioUtilities.PlaySFX (LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs);
				}
			}
		}
	}
	
	/// <summary>
	/// Mirror of TryFireGlyph for the mobility power. Here a second press in Android-like mode
	/// cancels the pending touch target itself.
	/// </summary>
	public void TryFireMobility() {
		bool behaveLikeAndroid = !scr_PerformanceManager.instance.BehaveLikeIOS; 
		if (_OffensiveSuspend) {
			return;
		}
		
		if (_MobilitySuspend) {
			return;
		}
		 
		// In iOS-like mode mobility cannot start while a relic power is in action.
		if (!behaveLikeAndroid && scr_GOList.Instance.GetCurrentAvatarScript ().GetOnRelicPowerAction ()) {
			return;
		}
		
		if (scr_GameManager.Instance.inTutorial == LoF.InTutorialEnum.ControlsTutorial) {
			scr_PanelManager.Instance.GetOrAddPanel ("Tuto").GetComponent<scr_PanelTutorial>().ShowAdjustControlsButton (false);
		}
		
		if (scr_GOList.Instance.GetCurrentAvatarScript ().GetOnMobilityPowerAction ()) {
			if (!behaveLikeAndroid) {
				return;
			}

			scr_GOList.Instance.GetCurrentAvatarScript ().CancelTouchTarget (); 

			LoF_AudioUtilities.PlaySFX (LoF_AudioManager.Instance.uiSFX.cancelPower);
		} else {
			bool power = scr_GOList.Instance.GetCurrentAvatarScript ().StartUsingTP ();
			
			if (scr_PanelManager.Instance.GetPanelLevel () != null && scr_PanelManager.Instance.GetPanelLevel ().gameObject.activeInHierarchy) {
				scr_PanelManager.Instance.GetPanelLevel ().FireMobilityPowerSensorFX (power); 
			}
			if (power) {
				if (!behaveLikeAndroid || scr_GOList.Instance.GetCurrentAvatarScript ().mobility.needClickOnPC) {
					LoF_AudioUtilities.PlaySFX (LoF_AudioManager.Instance.uiSFX.bulletTimeShadowWalk);
				}
			}
		}
	}
	
	/// <summary>
	/// Checks the point under cursorPosition. When needGround is set and the point is not on
	/// ground, it plays the invalid-target sound, shows the wrong-target effect and returns false.
	/// SkipThisFrame is set in every case.
	/// </summary>
	public bool TestMousePos(bool aimAtAttackHeight = false, bool needGround = false) {
		Vector3 mousePos = GetTouchPosition(aimAtAttackHeight);
		SkipThisFrame = true;
		
		if (needGround && !CheckForGround(mousePos)) {
			LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget);
			scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
			scr_PromptTarget promptTargetScript = panel.GetComponent<scr_PromptTarget>();
			// The effect is pooled, then parented to the level panel and placed at the point's
			// NGUI position with unit scale.
			var screenPos = LoF.Utils.ScreenPosToNGUI(scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(mousePos));
			var tr = panel.transform;
			var wrongTargetFeedback = scr_Pooler.instance.InstantiateFXFromPool(promptTargetScript.fxWrongTargetPrefab, screenPos, Quaternion.identity, null);
			wrongTargetFeedback.transform.parent = tr;
			wrongTargetFeedback.transform.localPosition = screenPos;
			wrongTargetFeedback.transform.localScale = Vector3.one;
			return false;
		}
		 
		return true;
	}

	/// <summary>
	/// Adds the cursor's world point as a target directly, bypassing the tap checks, and clears
	/// SkipThisFrame so the next LookForTapTarget call runs normally.
	/// </summary>
	public void AddMouseAsTap(bool aimAtAttackHeight, bool needWall = false, bool autoAim = false) {
		Vector3 pos = GetTouchPosition (aimAtAttackHeight);

		if (autoAim && ShouldAutoAim ()) {
			pos = PowerAutoAim (pos);
		}

		TargetList.Add (pos);
		SkipThisFrame = false;
		
		// _WallWaitForNewTouch is cleared so the wall follows the pointer at once instead of
		// waiting for another tap.
		if (needWall) {
			StartWall (aimAtAttackHeight);
			_WallWaitForNewTouch = false;
		}
	}

	/// <summary>
	/// Snaps pos to the aim point of the most probable enemy inside the relic auto-aim cone from
	/// the avatar. Without a candidate, pos is returned unchanged.
	/// </summary>
	Vector3 PowerAutoAim(Vector3 pos) {
		Vector3 avatarPos = scr_GOList.Instance.GetCurrentAvatar ().transform.position;

		scr_NmeMain target = scr_ResourceManager.Instance.GetMostProbableTarget (avatarPos, pos - avatarPos, relicAutoAimAngle, relicAutoAimDist, relicAutoAimAngleWeight, false, true);

		return target ? target.generalParameters.toAim.transform.position : pos;
	}
	
	/// <summary>
	/// Starts target mode for a power that needs count targets. It resets TargetList, shows the
	/// prompt, the cancel button and, when needed, bullet time.
	/// </summary>
	public void InitiateTapTarget(LoF.chargesType type, bool showPrompt, int count = 1) {
		TargetList = new List<Vector3>();
		
		// With count 0 the list is still reset, but no prompt, cancel button or bullet time is
		// shown.
		if (count == 0)
			return;
		
		if (scr_PerformanceManager.instance.BehaveLikeIOS || showPrompt) {
			// Skipping a frame keeps the press that opened target mode from counting as the first
			// target.
			SkipThisFrame = true;
			
			PromptData newPromptData = new PromptData();
			
			// TargetList was just recreated and is empty here, so counts 1 and 2 both select
			// message 1. Other counts leave the index as PromptData sets it.
			switch(count) {
			case 1:
				newPromptData.promptMessageIndex = 1;
				break;
			case 2:
				if (TargetList.Count <= 0)
					newPromptData.promptMessageIndex = 1;
				else
					newPromptData.promptMessageIndex = 2;
				break;
			}
			
			newPromptData.promptMessageFontSize = 45;
			newPromptData.scaling = true;
			newPromptData.scalingDestination = new Vector3(1.1f, 1.1f, 1.1f);
			newPromptData.tweenDuration = .3f;
			newPromptData.scalingStyle = UITweener.Style.PingPong;
			
			scr_PanelManager.Instance.GetOrAddPanel ("Level").GetComponent<scr_PromptTarget>().ShowPrompt(newPromptData);
		}
		
		scr_PanelManager.Instance.GetPanelLevel().ShowCancelButton(true, type);
		
		// Wall mode is used for the multiple-shot relic on an attack charge, or with a gamepad
		// when either bullet-time option is on.
		bool hasMultipleTargets = type == LoF.chargesType.AttackCharge && scr_GOList.Instance.GetCurrentAvatarScript ().relics.currentRelic is scr_RelicMultipleShot;
		bool needSpecialManipulation = (useBulletTimeOnGlyph || useBulletTimeOnShadowWalk) && usingController; 
		bool usingWall = hasMultipleTargets || needSpecialManipulation;
		
		// Bullet time starts in iOS-like mode or in wall mode; the second argument tells the
		// avatar whether this is wall mode.
		if (scr_PerformanceManager.instance.BehaveLikeIOS || usingWall) {
			scr_GOList.Instance.GetCurrentAvatarScript().SetBulletTime(true, usingWall);
		}
	}
	
	/// <summary>
	/// Called every frame during target mode. It returns true once TargetList holds count targets:
	/// one tap for a single target, or a tap followed by a wall drag for two. A false result means
	/// keep waiting.
	/// </summary>
	public bool LookForTapTarget(int count, bool aimAtAttackHeight = false, bool needGround = false, bool isMultiShot = false) {
		//Valid exit
		if (count == 0) {
			return true;
		}
		
		//Cancel button global rule
		if (_OverCancelButton) {
			return false;
		}
		
		if (SkipThisFrame) {
			SkipThisFrame = false;
			return false;
		}
		
		//If is the first tap
		if (TargetList.Count == 0) {
			Vector2 screenPos;
			if (CheckForTap(out screenPos)) {

				// The first tap's screen point is turned into a world point, and the next frame is
				// skipped so the same tap is not read twice.
				Vector3 pos = GetTouchPosition(screenPos, aimAtAttackHeight);
				SkipThisFrame = true;
				
				// An off-ground tap is rejected with sound and effect, and target mode stays open
				// for another try.
				if (needGround && !CheckForGround(pos)) {
					LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.invalidTarget);
					scr_PanelLevel panel = scr_PanelManager.Instance.GetPanelLevel();
					scr_PromptTarget promptTargetScript = panel.GetComponent<scr_PromptTarget>();
					var screenPos2 = LoF.Utils.ScreenPosToNGUI(scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(pos));
					var tr = panel.transform;
					var wrongTargetFeedback = scr_Pooler.instance.InstantiateFXFromPool(promptTargetScript.fxWrongTargetPrefab, screenPos2, Quaternion.identity, null);
					wrongTargetFeedback.transform.parent = tr;
					wrongTargetFeedback.transform.localPosition = screenPos2;
					wrongTargetFeedback.transform.localScale = Vector3.one;
					return false;
				}
				TargetList.Add (pos);
				
				// With more than one target, the first tap becomes the wall's anchor and a preview
				// wall appears.
				if (count > 1) {
					StartWall (aimAtAttackHeight);
				}
			}
		}
		//Else, if double tap it a wall
		else if (TargetList.Count == 1 && count > 1) {
			// Only two-target walls take this path; a target count above 2 never gets past one
			// entry here.
			LookingForWallSecondTap (aimAtAttackHeight);
		}
		
		// On completion the buttons are locked, bullet time and the prompt end, and, except for
		// multi-shot, the cursor and bullet-time sounds reset.
		if (TargetList.Count == count) {
			scr_PanelManager.Instance.LockButtons();
			scr_GOList.Instance.GetCurrentAvatarScript().SetBulletTime(false, false);
			scr_PanelManager.Instance.GetOrAddPanel ("Level").GetComponent<scr_PromptTarget>().EndPrompt();
			
			//Reset the Cursor Icon
			if (!isMultiShot) {
				scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
				LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeGlyphs);
				LoF_AudioUtilities.StopSFX(LoF_AudioManager.Instance.uiSFX.bulletTimeShadowWalk);
			}
			
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Destroys the wall preview if one exists; safe to call when none was made.
	/// </summary>
	public void ClearWall() {
		if (_Wall) {
			Destroy(_Wall);
		}
	}
	
	/// <summary>
	/// Builds the wall preview at TargetList[0] and seeds the drag point. Needs at least one target
	/// in TargetList.
	/// </summary>
	void StartWall(bool aimAtAttackHeight) {		
		//Remove prompt
		scr_PromptTarget panelLevelPromptTarget = scr_PanelManager.Instance.GetOrAddPanel ("Level").GetComponent<scr_PromptTarget>();
		panelLevelPromptTarget.EndPrompt();
		
		//Set orientation
		Vector3 orientationVector = scr_GOList.Instance.GetCurrentAvatar().transform.position - TargetList[0];
		float saveForward = orientationVector.x;
		orientationVector.x = -orientationVector.z;
		orientationVector.y = 0;
		orientationVector.z = saveForward;			
		
		// The drag point starts on that sideways vector, so an immediate release already leaves
		// the wall across the avatar's line.
		_WallTouchLastPos = TargetList[0] + orientationVector;
		
		//Create Wall
		if (_Wall) {
			Destroy(_Wall);
		}

		_Wall = Instantiate(wallPrefab) as GameObject;
 
		bool defaultToPerpendicular = true;

		scr_RelicWall wall = scr_PowerInfoManager.instance.relics.currentRelic as scr_RelicWall;
        if (wall != null) {
            defaultToPerpendicular = wall.defaultToPerpendicular;
        }

		// By default the wall's forward axis follows the sideways vector. A wall relic with
		// defaultToPerpendicular off aligns the wall's right axis with it instead.
		if (defaultToPerpendicular) {
			_Wall.transform.forward = orientationVector;
		} else {
			_Wall.transform.right = orientationVector;
		}

		// The object is moved half a length back along its forward axis from the anchor, and its
		// scale is the full length.
		_Wall.transform.position = TargetList[0] - _Wall.transform.forward * wallFixedLenght * 0.5f;

		_Wall.transform.localScale = Vector3.one * wallFixedLenght;
	}
	
	/// <summary>
	/// Updates the drag point and reports whether the drag is still held. On PC this means the left
	/// mouse button or the Relic button; on touch, the finger stored by CheckForTap still being
	/// present.
	/// </summary>
	bool FindNewWallPos(bool aimAtAttackHeight) {
		if (pcControls) {
			_WallTouchLastPos = GetTouchPosition(aimAtAttackHeight);
			return Input.GetMouseButton(0) || Input.GetButton("Relic");
		}
		//Try to find the good touch
		foreach (Touch touch in Input.touches) {
			if (touch.fingerId != _WallFingerId) {
				continue;
			}
			
			_WallTouchLastPos = GetTouchPosition(touch.position, aimAtAttackHeight);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// One frame of the wall drag. While the pointer is held, the wall turns toward it around
	/// TargetList[0]. On release, the two wall end points are written to TargetList.
	/// </summary>
	void LookingForWallSecondTap(bool aimAtAttackHeight) {
		// After a rejected short drag, nothing happens until CheckForTap sees a new tap, which
		// also records the new finger.
		if (_WallWaitForNewTouch) {
			Vector2 screenPos;
			if (CheckForTap(out screenPos)) {
				_WallWaitForNewTouch = false;
			} else {
				return;
			}
		}
		
		if (FindNewWallPos(aimAtAttackHeight)) {
			Vector3 newWallDirection = _WallTouchLastPos - TargetList[0];
			float newWallDirectionMagnitude = newWallDirection.magnitude;
			// Drags under 0.05 units are ignored, so the wall keeps its direction instead of
			// turning toward a near-zero vector.
			if (newWallDirectionMagnitude > 0.05f) {
				_Wall.transform.forward = newWallDirection;
				_Wall.transform.position =  TargetList[0] - _Wall.transform.forward * wallFixedLenght * 0.5f;
			}
		} else {
			if (secondChanceForWall) {
				// A release closer than minimalWallDistance to the anchor is treated as an
				// accidental drag: the wall stays and the player taps again.
				if ((_WallTouchLastPos - TargetList[0]).magnitude < minimalWallDistance) {
					SkipThisFrame = true;
					_WallWaitForNewTouch = true;
					return;
				}
			}
			
			// The anchor becomes the midpoint: TargetList[1] is half a length ahead and
			// TargetList[0] a full length behind that. Example: anchor (0,0,0), forward (0,0,1),
			// length 8 gives ends (0,0,-4) and (0,0,4).
			TargetList.Add (TargetList[0] + _Wall.transform.forward * wallFixedLenght * 0.5f);
			TargetList[0] = TargetList[1] - _Wall.transform.forward * wallFixedLenght;
			Destroy(_Wall);
		}
	}
	
	/// <summary>
	/// Reports a new tap this frame. It checks, in order, the first touch in the Began phase, a
	/// left-mouse press, and a gamepad queued tap. Mouse and queued taps use cursorPosition and
	/// leave _WallFingerId unchanged.
	/// </summary>
	bool CheckForTap(out Vector2 screenPos) {
		screenPos = new Vector2();
		
		for (int i = 0; i < Input.touchCount; i++) {
			if (Input.touches[i].phase == TouchPhase.Began) {
				screenPos = Input.touches[i].position;
				//Store its fingerId
				_WallFingerId = Input.touches[i].fingerId;	
				return true;
			}
		}

		if (Input.GetMouseButtonDown (0)) {
			screenPos = cursorPosition;
			return true;
		}

		if (_QueuedTap) {
			screenPos = cursorPosition;
			return true;
		}
		
		return false;
	}

	bool CheckForBasicAttackControllerInput() {
		return ReInput.players.GetPlayer (0).GetButtonDown ("BasicAttack");
	}
	

	
	/// <summary>
	/// Casts down from 5 units above pos for 20 units against ground and obstacle layers. It is
	/// true only when the first hit is tagged ground, so an obstacle above the ground counts as a
	/// miss.
	/// </summary>
	bool CheckForGround(Vector3 pos) {
		RaycastHit hitInfo;
		
		int layerMask = 1 << LoF.Layer.Ground | 1 << LoF.Layer.Obstacle;
		
		if (Physics.Raycast (pos + Vector3.up * 5, -Vector3.up, out hitInfo, 20f, layerMask)) {

            bool isGround = hitInfo.collider.gameObject.tag == "ground";
            return isGround;
		}
		
		return false;
	}
	
	/// <summary>
	/// Uses the current cursorPosition as the screen point.
	/// </summary>
	public Vector3 GetTouchPosition(bool aimAtAttackHeight) {
		return GetTouchPosition (cursorPosition, aimAtAttackHeight);
	}

	/// <summary>
	/// Turns a screen point into a world point on the y = 0 plane. With aimAtAttackHeight, the
	/// point is shifted so aiming works at the avatar's attack height.
	/// </summary>
	public Vector3 GetTouchPosition(Vector2 screenPoint, bool aimAtAttackHeight) {
		// A NaN screen x returns the avatar's position instead of casting a ray.
		if (float.IsNaN(screenPoint.x)) {
			return scr_GOList.Instance.GetCurrentAvatarScript ().tr.position;
		}

		// The plane is set back to y = 0 on every call, so each cast hits the ground plane.
		_TouchTargetPlane.distance = 0;

		float height = aimAtAttackHeight ? AttackAimHeight : 0;
		var camera = scr_GOList.Instance.GetCameraScript().MyCamera;

		var ray = camera.ScreenPointToRay(screenPoint);

		float rayDist;

		_TouchTargetPlane.Raycast (ray, out rayDist);
		Vector3 pos = ray.GetPoint(rayDist);

		// Heights under 0.01 count as zero and return the ground hit directly.
		if (Math.Abs(height) < 0.01) {
			return pos;
		}

		// The ground hit is lowered by the height and projected back to the screen. That screen
		// point is cast onto the ground again, and the result is raised by the height.
		pos.y -= height;

		var wtP = camera.WorldToScreenPoint (pos);

		ray = camera.ScreenPointToRay (wtP);
		_TouchTargetPlane.Raycast (ray, out rayDist);

		var finalPos = ray.GetPoint (rayDist);
		finalPos.y += height;
		
		return finalPos;
	}
	
	/// <summary>
	/// PC control frame. Directions start at zero each frame, movement is read first, and the
	/// gamepad runs before keyboard and mouse, so a gamepad queued tap is already decided when
	/// mouse input is read.
	/// </summary>
	void PcControlsUpdate ()
	{
		AttackDirection = Vector3.zero;
		MoveDirection = Vector3.zero;
		
		MoveCharacter();
		ProcessController();
		ProcessKeyboardAndMouse();
	}
	
	/// <summary>
	/// Keyboard movement takes priority. The gamepad is read only when the keyboard gave zero. The
	/// sum is then capped at length 1.
	/// </summary>
	public void MoveCharacter() {
		MoveCharacterByKeyBoard();
		
		if (MoveDirection == Vector3.zero) {
			MoveCharacterByController();
		}
		
		// Example: vertical 1 plus horizontal 1 gives (1,0,1) + (1,0,-1) = (2,0,0). Its length is
		// 2, so it becomes (1,0,0). Vertical alone gives (1,0,1), which is scaled to about
		// (0.71,0,0.71).
		float magnitude = MoveDirection.magnitude;
		if (magnitude > 1)
		{
			MoveDirection /= magnitude;
		}
	}
	
	/// <summary>
	/// Screen-up maps to the world diagonal forward+right and screen-right to right+back. The eased
	/// custom axis is used when non-zero, otherwise Unity's Input axis.
	/// </summary>
	public void MoveCharacterByKeyBoard() {
		float value = verticalAxis.GetValue ();

		MoveDirection += (value == 0 ? Input.GetAxis ("Vertical") : value) * (Vector3.forward + Vector3.right);
		
		float value2 = horizontalAxis.GetValue ();

		MoveDirection += (value2 == 0 ? Input.GetAxis ("Horizontal") : value2) * (Vector3.right + Vector3.back);
		
		// Real keyboard movement above 0.5 hands control back from the gamepad.
		if (MoveDirection.magnitude > 0.5f) {
			usingController = false;
		}
	}
	
	/// <summary>
	/// Same diagonal mapping from the Rewired move axes; movement above 0.5 switches to gamepad
	/// mode.
	/// </summary>
	public void MoveCharacterByController() {
		Rewired.Player player = ReInput.players.GetPlayer(0);
		
		MoveDirection += player.GetAxis ("VerticalMove") * (Vector3.forward + Vector3.right);
		MoveDirection += player.GetAxis ("HorizontalMove") * (Vector3.right + Vector3.back);
		
		if (MoveDirection.magnitude > 0.5f) {
			usingController = true;
		}
	}
	
	/// <summary>
	/// Mouse and key actions run only while the gamepad is not the active device.
	/// </summary>
	private void ProcessKeyboardAndMouse ()
	{				
		if (usingController) {
			return;
		}

		MouseFireBasicAttack();
		
		if (scr_InputManager.GetKeyDown("Mobility")) {
			TryFireMobility();
		}

		if (scr_InputManager.GetKeyDown("Relic")) {
			TryFireGlyph();
		}
	}
	
	/// <summary>
	/// While BasicAttack is held, aims the attack at the cursor's world point at attack height,
	/// unless basic attacks are suspended.
	/// </summary>
	public void MouseFireBasicAttack() {
		if (_BasicAttackSuspend) {
			return;
		}

		if (!scr_InputManager.GetKey ("BasicAttack")) {
			return;
		}

		Vector3 pos = GetTouchPosition(true);
		SetBasicAttackDirection(pos);
	}
	
	/// <summary>
	/// Same conditions as UseFreeCursor except the card table, so the gamepad cursor stays visible
	/// there but is hidden in the other free-cursor states.
	/// </summary>
	public bool ShouldHideCursorWithController() {
		bool finalCondition = 
				scr_GameManager.Instance.currentGameState == null ||
				!scr_GameManager.Instance.currentGameState.UseControl () ||
				scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.UpgradeCard ||
			scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.VictoryScreen ||
				scr_VideoManager.Instance.isPlaying ||
			Time.timeScale == 0f ||
			scr_InGamePauseButton.onPause ||
			scr_GOList.Instance.GetCurrentAvatarScript().GetDeath() || 
			scr_GameManager.Instance.InPostGameOver ||
			scr_PanelManager.Instance.inBossRunePanel;
		
		return UseFreeCursor() && finalCondition;
	}
	
	/// <summary>
	/// True in menu-like states: no game state, a state without control, card table, upgrade card,
	/// victory screen, video, time scale 0, pause, avatar death, post game over, or the boss rune
	/// panel. With a null state, the || chain stops before the state is used.
	/// </summary>
	public bool UseFreeCursor() {
		bool finalCondition = 
				scr_GameManager.Instance.currentGameState == null ||
				!scr_GameManager.Instance.currentGameState.UseControl () ||
				scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable ||
			scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.UpgradeCard ||
			scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.VictoryScreen ||
				scr_VideoManager.Instance.isPlaying ||
			Time.timeScale == 0f ||
			scr_InGamePauseButton.onPause ||
			scr_GOList.Instance.GetCurrentAvatarScript().GetDeath() || 
			scr_GameManager.Instance.InPostGameOver ||
			scr_PanelManager.Instance.inBossRunePanel;

		return finalCondition;
	}
	
	/// <summary>
	/// Gamepad cursor update for the PC path, in one of three modes: bullet-time free cursor, menu
	/// free cursor, or avatar-relative aiming. Afterwards the cursor is clamped to the visible
	/// area.
	/// </summary>
	void AimWithController ()
	{
		bool useFreeCursor = UseFreeCursor();
		bool needBulletTime = scr_GOList.Instance.GetCurrentAvatarScript().GetBulletTime();
		Rewired.Player player = ReInput.players.GetPlayer(0);
		
		// During bullet time with the glyph option, the aim stick drives a free cursor that starts
		// at the avatar's aim point.
		if (needBulletTime && useBulletTimeOnGlyph) {
			var dir = new Vector2 (player.GetAxis ("HorizontalAim"), player.GetAxis ("VerticalAim"));
			MoveBulletTimeCursor(dir);
		} else if (useFreeCursor) {
			
			Vector2 dir = Vector2.zero;
			
			scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
			
			var menuDir = new Vector2 (player.GetAxis ("HorizontalMenu"), player.GetAxis ("VerticalMenu"));
			var aimDir = new Vector2 (player.GetAxis ("HorizontalAim"), player.GetAxis ("VerticalAim"));
			// In free-cursor mode the stronger of the menu and aim sticks wins.
			dir = menuDir.magnitude > aimDir.magnitude ? menuDir : aimDir;
			
			// A weak stick cannot take the cursor from the mouse; the early return also skips the
			// clamp and leaves usingController unchanged.
			if (!usingController && dir.magnitude <= startUsingControllerDeadZone) {
				return;
			}
			
			if (!usingController) {
				ResetControllerCursor();
			}
			
			// The free cursor moves only on the card table; in other free states the stick only
			// switches the device and the cursor icon.
			if (scr_GameManager.Instance.currentGameState.currentLevelState == LoF.inGameState.CardTable) {
				MoveCursor(dir);
			}
			
			if (usingController) {
				if (ShouldHideCursorWithController ()) {
					scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.None);
				} else {
					scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
				}
			}
		} else {
			// Leaving a free mode restores the normal cursor icon.
			if (_WasFree)
			{
				scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
			}
			
			var dir = new Vector2 (player.GetAxis ("HorizontalAim"), player.GetAxis ("VerticalAim"));
			float distMove = dir.magnitude;
			
			// Diagonal stick readings above length 1 are scaled back to 1, so full tilt is the
			// same in every direction.
			if (distMove > 1f)
			{
				dir /= distMove;
				distMove = 1;
			}
			
			_NoAimingInput = distMove <= deadZone;
			
			if (!usingController && distMove <= startUsingControllerDeadZone) {
				return;
			}
			
			if (!usingController) {
				ResetControllerCursor();
			}
			

			// With an inactive avatar there is nothing to aim from, so the aim offset resets
			// instead of moving.
			if (scr_GOList.Instance.GetCurrentAvatarScript().isActiveAndEnabled) {
				AimToward(dir, distMove);
			} else {
				ResetAimedCursorPosition();
			}
		}
		
		// Any path that reaches here counts as gamepad use. _WasFree lets the next frame see a
		// change of mode.
		usingController = true;
		_WasFree = useFreeCursor || needBulletTime;

		var w = Screen.width;
		var h = Screen.height;

		var camMaskScript = scr_PanelManager.Instance.sidebars;
		// The playable width is the screen height times the sidebar size, centred horizontally.
		// Example: 1920x1080 with size 1 gives effH 1080 and effStartX 420, so x is clamped to
		// 441.6..1478.4 and y to 21.6..1058.4.
		var effH = h * camMaskScript.GetCurrentSize();
		var effStartX = (w - effH) / 2;

		cursorPosition.x = Mathf.Clamp(cursorPosition.x, effH * 0.02f + effStartX, effH * 0.98f + effStartX);
		cursorPosition.y = Mathf.Clamp(cursorPosition.y, h * 0.02f, h * 0.98f);
	}
	
	/// <summary>
	/// Updates the aim target from the stick and moves the cursor. It holds the aim briefly when
	/// the stick snaps back or is released, and shrinks a released aim to its minimum distance.
	/// </summary>
	void AimToward (Vector2 rawDir, float rawMagnitude)
	{
		bool forceTimer = false;

		// A snap-back is a drop in magnitude larger than sentitivityForCursorReturn since the last
		// recorded frame.
		bool controllerReturn = rawMagnitude < _LastRawMagnitude && _LastRawMagnitude - rawMagnitude > sentitivityForCursorReturn;

		
		// On a snap-back the aim is frozen while _NoChangeTimer is under 0.01 s. Once the timer
		// passes that, the freeze ends; a frame without a snap-back resets the timer.
		if (controllerReturn && _NoChangeTimer < 0.01f) {
			_NoChangeTimer += Time.unscaledDeltaTime;
			forceTimer = true;
		} else if (!controllerReturn) {
			_NoChangeTimer = 0;
		} 
		
		// A released stick freezes the aim for cursorReturnDelay seconds before it begins
		// returning.
		if (_NoAimingInput) {
			forceTimer = _CursorReturnTimer < cursorReturnDelay;
			_CursorReturnTimer += Time.unscaledDeltaTime;
		} else {
			_CursorReturnTimer = 0;
		}
		
		// While frozen, the aim target is left as it was.
		if (forceTimer) {
			
		} else if (_NoAimingInput) {
			float dist = _AimedDir.magnitude;
			Vector2 dir = dist == 0 ? Vector2.zero : _AimedDir / dist;
			
			float minAimDistance = GetMinimumAimDist(dir.y);
			
			// Only an aim beyond the minimum shrinks. Example: with cursorReturnSmooth 0.9,
			// distance falls by 10% per second and stops at the minimum.
			if (minAimDistance <= dist) {
				dist *= Mathf.Pow(cursorReturnSmooth, Time.unscaledDeltaTime);
				dist = Math.Max(minAimDistance, dist);
			}
			
			_AimingDir = dir * dist;
		} else {
			// The offset length is min + magnitude * (max - min). Example: straight right (y = 0)
			// with defaults gives a min of 1.66; half tilt then gives 1.66 + 0.5 * 5.34 = 4.33 and
			// full tilt 7.
			var dir = rawDir / rawMagnitude;
			var minAimDistance = GetMinimumAimDist(dir.y);
			_AimingDir = dir * minAimDistance + rawDir * (effectiveMaximumAimDist - minAimDistance);
		}
		
		// While frozen, the last magnitude is kept, and the no-input flag is taken from whether
		// that last magnitude was zero.
		if (!forceTimer)
		{
			_LastRawMagnitude = _NoAimingInput ? 0 : rawMagnitude;
		} else {
			_NoAimingInput = _LastRawMagnitude == 0;
		}
		
		// The smoothed aim does not move during a freeze, but the cursor is still recomputed so it
		// follows the avatar.
		if (!forceTimer) {
			CalculateAimedDir();
		}
		SetCursorFromAimedDir();
	}
	
	/// <summary>
	/// Moves _AimedDir toward _AimingDir. With no stick input it snaps at once. Otherwise it eases
	/// exponentially, with the step clamped between the effective min and max moves for this frame.
	/// </summary>
	void CalculateAimedDir ()
	{
		if (_NoAimingInput) {
			_AimedDir = _AimingDir;
			return;
		} 
		
		Vector2 moveDir = _AimingDir - _AimedDir;
		
		float distToGo = moveDir.magnitude;
		
		var minMove = _EffectiveCursorMinMove * Time.unscaledDeltaTime;
		var maxMove = _EffectiveCursorMaxMove * Time.unscaledDeltaTime;
		
		// If the remaining gap is no more than the minimum step, it closes exactly, so there is no
		// endless tiny approach.
		if (distToGo <= minMove) {
			_AimedDir = _AimingDir;
			return;
		}
		
		moveDir /= distToGo;
		
		
		float smoothNess = _EffectiveCursorSmooth;
		// Example: smoothing 0.98 at 0.016 s gives 1 - 0.02^0.016, about 6%. A gap of 3 then moves
		// 0.18, which is inside the 0.08 to 0.4 bounds from the default 5 and 25.
		distToGo = Mathf.Min(maxMove, Mathf.Max(minMove, distToGo * (1 - Mathf.Pow(1 - smoothNess, Time.unscaledDeltaTime))));
		
		_AimedDir += moveDir * distToGo;
	}
	
	/// <summary>
	/// Example: with defaults, y = 1 gives 0.66, y = 0 gives 1.66 and y = -1 gives 2.66.
	/// </summary>
	float GetMinimumAimDist (float y)
	{
		return minimumAimDist + y * -perspectiveOffsetForMinimumAimDistance;
	}
	
	/// <summary>
	/// Sets cursorPosition from the smoothed aim, keeping _FinalCursorPosition in step.
	/// </summary>
	void SetCursorFromAimedDir ()
	{
		_FinalCursorPosition = GetScreenPosFromAimedDir();
		cursorPosition = _FinalCursorPosition;
	}

	Vector2 GetScreenPosFromAimedDir ()
	{

		return GetScreenPosFromDir (_AimedDir);
	}

	/// <summary>
	/// Turns a stick-space offset into a screen point. The offset picks a screen direction from the
	/// avatar's aim point, which is cast to the ground to get a world direction. The target is then
	/// placed that offset's length away in world units and projected back.
	/// </summary>
	Vector2 GetScreenPosFromDir (Vector2 dir)
	{

		float dist = dir.magnitude;

		// Only the direction of the 3%-of-height screen step matters; a zero offset normalises to
		// zero and returns the default point itself.
		Vector2 aiminPos = GetDefaultCursorPos() + dir          * (Screen.height * 0.03f);
		Vector3 targetPos = GetTouchPosition(aiminPos, false);
		
		Vector3 defaultPos = GetDefaultInGameCursorPos();

		var touchPosToAvatar = targetPos - defaultPos;
		
		touchPosToAvatar = touchPosToAvatar.normalized;
		targetPos = defaultPos + touchPosToAvatar * dist;
		
		return scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(targetPos);
	}
	
	/// <summary>
	/// Flat (XZ) world distance from the avatar to the cursor's ground point.
	/// </summary>
	float InGameDistanceCursorFromAvatar() {
		Vector3 pos = GetTouchPosition(cursorPosition, false);
		Vector3 distance = pos - scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		distance.y = 0;
		return distance.magnitude;
	}
	
	/// <summary>
	/// Keeps the cursor's direction from the avatar but moves it to dist world units away. Does
	/// nothing unless the gamepad is the active device.
	/// </summary>
	void RepositionCursorToInGameDist(float dist) {
		if (!usingController)
			return;
		
		Vector3 pos = GetTouchPosition(false);
		Vector3 avatarPos = scr_GOList.Instance.GetCurrentAvatarScript().tr.position;
		Vector3 distance = pos - avatarPos;
		
		distance = distance.normalized;
		pos = avatarPos + distance * dist;
		
		cursorPosition = scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(pos);
	}
	
	/// <summary>
	/// Aim state carried between frames by AimToward: the released-stick flag, the previous
	/// free-mode flag, the snap-back and return timers, and the last recorded stick magnitude.
	/// </summary>
	bool _NoAimingInput;
	bool _WasFree;
	Vector2 _ControllerAimTarget;
	float _NoChangeTimer;
	float _CursorReturnTimer;
	float _LastRawMagnitude;
	
	/// <summary>
	/// Leaves both power aim modes and restores the normal maximum aim distance.
	/// </summary>
	public void ResetControllerPowerActions ()
	{
		effectiveMaximumAimDist = maximumAimDist;
		
		_onRelicPowerMode = false;
		_onMobilityPowerMode = false;
	}
	
	
	/// <summary>
	/// Extends the aim range only if a power mode is still on after 0.07 s, so a quick press and
	/// release keeps the normal range. WaitForSeconds follows scaled time.
	/// </summary>
	IEnumerator ApplyMaxAimDistanceExtentionCo ()
	{
		yield return new WaitForSeconds(0.07f);
		
		if (_onMobilityPowerMode || _onRelicPowerMode) {
			effectiveMaximumAimDist = powerMaxAimDistance;
		}
	}
	
	/// <summary>
	/// Applies the aim range for the current mode immediately, without the delay.
	/// </summary>
	public void ForceApplyEffectiveMaxAimDistance() {
		if (_onMobilityPowerMode || _onRelicPowerMode) {
			effectiveMaximumAimDist = powerMaxAimDistance;
		} else {
			effectiveMaximumAimDist = maximumAimDist;
		}
	}

	/// <summary>
	/// Reads gamepad buttons in gamepad mode. Power buttons are handled on both press and release,
	/// then basic attack by stick tilt or button.
	/// </summary>
	void ProcessController ()
	{
		// Cleared first on every PC control frame, so a queued tap lasts only until the next one,
		// even when the gamepad is not in use.
		_QueuedTap = false;
		
		if (!usingController) {
			return;
		}
		
		Rewired.Player player = ReInput.players.GetPlayer(0);	
		
		if (player.GetButtonDown("ControllerMobility")) {
			ControllerShadowWalk(true);
		}
		
		if (player.GetButtonUp("ControllerMobility")) {
			ControllerShadowWalk(false);
		}

		if (player.GetButtonDown("ControllerGlyph")) {
			ControllerGlyph(true);
		}
		
		if (player.GetButtonUp("ControllerGlyph")) {
			ControllerGlyph(false);
		}

		if (player.GetButtonDown("Cancel")) {
			ControllerCancel(true);
		}
		
		if (player.GetButtonUp("Cancel")) {
			ControllerCancel(false);
		}
		
		bool wasAttacking = false;
		
		if (shootBasicAttackOnAim) {
			Vector2 dir = new Vector2 (player.GetAxis ("HorizontalAim"), player.GetAxis ("VerticalAim"));
			
			float distMove = dir.magnitude;
			
			// Stick-triggered basic attacks are held back while a power is being aimed, so the
			// stick can aim the power.
			if (distMove > deadZone && !_onRelicPowerMode && !_onMobilityPowerMode)
			{
				ControllerBasicAttack();
				wasAttacking = true;
			}
		} else if (player.GetButton("BasicAttack")) {
			ControllerBasicAttack();
			wasAttacking = true;
		}
		

		// Recorded for the next frame, so the BigMo auto-aim restarts only when a new attack
		// begins.
		_wasControllerBasicAttacking = wasAttacking;
	}

	/// <summary>
	/// _T is the current auto-aim bend as a fraction of _MaxAngle, from -1 to 1. _MMM scales that
	/// bend and keeps its last value while no target is found.
	/// </summary>
	float _T;
	float _MMM;
	bool _wasControllerBasicAttacking;
	bool _wasQueuedTap;

	void ControllerBasicAttack ()
	{
		Vector3 pos = GetTouchPosition(true);
		SetBasicAttackDirection(pos);
	}

	/// <summary>
	/// Sets AttackDirection toward inGameTarget. With auto-aim active, BigMo's direction is bent
	/// toward a likely enemy over time and Rasimov's big shot is retargeted onto one.
	/// </summary>
	void SetBasicAttackDirection(Vector3 inGameTarget) {
		if (scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.BigMo && ShouldAutoAim ()) {
			// A new attack starts with no bend.
			if (!_wasControllerBasicAttacking) {
				_T = 0;
			}

			var avatar = scr_GOList.Instance.GetCurrentAvatarScript () as scr_Avatar_BigMo;
			var parameters = avatar.basicAttackParameters;
			if (parameters.useBasicAttackAutoAim) {
				// The target search requires ground unless the spectral attack is active.
				var needGround = !avatar.attack.spectral.IsActive;
				var avatarPos = scr_GOList.Instance.GetCurrentAvatar ().transform.position;
				scr_NmeMain target = scr_ResourceManager.Instance.GetMostProbableTarget (avatarPos, inGameTarget - avatarPos, 
				                                                                         parameters.basicAttackAutoAimAngle, parameters.basicAttackAutoAimDistance, parameters.basicAttackAutoAimWeight, needGround, true);
				if (target) {
					var targetDir = target.generalParameters.toAim.transform.position - avatarPos;
					targetDir.y = 0;
					var avatarDir = inGameTarget - avatarPos;
					avatarDir.y = 0;

					var avatarTargetAngle = LoF.MyExtensions.AngleWith (avatarDir, targetDir);

					// The signed angle to the enemy is wrapped to -180..180 and clamped to plus or
					// minus 45.
					float finalAngleDiff = Clamp (-_MaxAngle, WrapAngle (avatarTargetAngle), _MaxAngle);
					float avatarAngle = _T * _MaxAngle;

					float dist = finalAngleDiff - avatarAngle;
					bool neg = 0 > dist;
					
					// _T moves toward the wanted fraction at _Step per second, 2.5, so a full
					// 45-degree bend takes 0.4 s, and snaps to it when the remaining gap is
					// smaller than this frame's step.
					var dTime = Time.deltaTime * _Step;
					
					if (Mathf.Abs (dist / _MaxAngle) < dTime) {
						_T = finalAngleDiff / _MaxAngle;
					} else {
						_T += dTime * (neg ? -1f : 1f);
					}
					
					// The curve input is 0 when the angle difference is 22.5 degrees and 1 when it
					// is 45.
					_MMM = 1 - LoF.MyExtensions.Get (LoF.CurveType.Squared, (Mathf.Abs (finalAngleDiff) - _MM) / (_MaxAngle - _MM));
				} else {
					// Without a target, the bend relaxes toward zero at half speed.
					var dTime = Time.deltaTime * _Step * 0.5f;
					
					if (Mathf.Abs (_T) < dTime) {
						_T = 0;
					} else {
						_T -= dTime * (_T < 0 ? -1f : 1f);
					}
				}

				// Final yaw is _T * 45 * 0.75 * _MMM degrees, so the bend is at most 33.75 degrees
				// times _MMM.
				AttackDirection = Quaternion.Euler (0, _T * _MaxAngle * _M * _MMM, 0) * (inGameTarget - scr_GOList.Instance.GetCurrentAvatarScript().tr.position);

				return;
			}
		}

		if (scr_GOList.Instance.currentCharacter == LoF.CharacterEnum.Rasimov && ShouldAutoAim ()) {
			scr_Avatar_Rasimov avatar = scr_GOList.Instance.GetCurrentAvatarScript() as scr_Avatar_Rasimov;
			BasicAttack_Rasimov parameters = avatar.basicAttackParameters;
			// Only Rasimov's big attack is auto-aimed, and only with the option on.
			if (parameters.useAutoAimOnBigShot && avatar.IsTimeForBigAttack()) {
				var needGround = !avatar.attack.spectral.IsActive;
				var avatarPos = scr_GOList.Instance.GetCurrentAvatar ().transform.position;
				scr_NmeMain target = scr_ResourceManager.Instance.GetMostProbableTarget (avatarPos, inGameTarget - avatarPos, 
				                                                                         parameters.bigShotAutoAimAngle, parameters.bigShotAutoAimDistance, parameters.bigShotAutoAimWeight, needGround, true);
				if (target) {
					inGameTarget = target.tr.position;
				}
			}
		}

		AttackDirection = inGameTarget - scr_GOList.Instance.GetCurrentAvatarScript ().tr.position;
	}

	/// <summary>
	/// Auto-aim applies with a gamepad, when forced from the dev manager, or on a small display.
	/// </summary>
	bool ShouldAutoAim() {
		return usingController || scr_DevManager.Instance.forceAutoAim || scr_PerformanceManager.instance.isSmallDisplay;
	}

	/// <summary>
	/// Arguments are ordered (low, value, high), unlike Mathf.Clamp.
	/// </summary>
	float Clamp(float l, float c, float g) {
		if (c > g) {
			return g;
		}

		if (c < l) {
			return l;
		}

		return c;
	}

	/// <summary>
	/// Folds an angle into the -180..180 range: 200 becomes -160 and -200 becomes 160. Callers
	/// then clamp the result to plus or minus _MaxAngle.
	/// </summary>
	float WrapAngle(float a) {
		for (; a > 180; a -= 360) {

		}

		for (; a < -180; a += 360) {

		}

		return a;
	}

	/// <summary>
	/// On press, cancels only a cancellable multiple-shot relic while a power action is running;
	/// releases are ignored.
	/// </summary>
	void ControllerCancel (bool pressed)
	{
		if (!pressed) {
			return;
		}
		
		scr_Avatar avatarScript = scr_GOList.Instance.GetCurrentAvatarScript();
		if (avatarScript.GetOnRelicPowerAction() || avatarScript.GetOnMobilityPowerAction()) {
			if (avatarScript.relics.currentRelic is scr_RelicMultipleShot) {
				var multipleShotScript = avatarScript.relics.currentRelic as scr_RelicMultipleShot;
				if (multipleShotScript.CanBeCancelled) {
					scr_GOList.Instance.GetCurrentAvatarScript().CancelTouchTarget(); 
				}
			}
		}
	}

	

	/// <summary>
	/// Press and release handling for the gamepad glyph button. With shootPowerOnRelease, the press
	/// enters relic aim mode and the release fires, unless the press was used as a queued tap.
	/// </summary>
	void ControllerGlyph (bool pressed)
	{
		//Check for aim then release
		if (!pressed) {
			// _wasQueuedTap stops a release from firing again when its press was already taken as
			// a target tap.
			if (shootPowerOnRelease && scr_GOList.Instance.GetCurrentAvatarScript().CanUseATK() && _onRelicPowerMode && !_wasQueuedTap) {
				TryFireGlyph();
			}
			
			ResetControllerPowerActions();
			 
			scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
            _wasQueuedTap = false;
            return;
		}
		
		// Without release firing, or when the relic cannot be used now, the press fires at once,
		// and TryFireGlyph applies its own checks.
		if (!shootPowerOnRelease || !scr_GOList.Instance.GetCurrentAvatarScript().CanUseATK()) {
			TryFireGlyph();
		} else { 
			_onRelicPowerMode = true;
			scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Glyph);
			StartCoroutine(ApplyMaxAimDistanceExtentionCo());
		}
		
		// With the relic action already running, the press becomes a tap at the cursor for
		// LookForTapTarget.
		if (scr_GOList.Instance.GetCurrentAvatarScript().GetOnRelicPowerAction()) {
			_QueuedTap = true;
		}

        _wasQueuedTap = _QueuedTap;
    }

	/// <summary>
	/// Mobility version of ControllerGlyph. It can also reposition the cursor on press and stop a
	/// dynamic shadow walk on release.
	/// </summary>
	void ControllerShadowWalk (bool pressed)
	{
		if (!pressed) {
			if (dynamicShadowWalk && scr_GOList.Instance.GetCurrentAvatarScript().ReturnShadowWalkStatus()) {
				scr_GOList.Instance.GetCurrentAvatarScript().StopDynamicShadowWalk();
			}
			
			if (shootPowerOnRelease && scr_GOList.Instance.GetCurrentAvatarScript().CanUseTP() && _onMobilityPowerMode) {
				TryFireMobility();
			}
			
			ResetControllerPowerActions();
			scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Normal);
			return;
		}
		
		if (!scr_GOList.Instance.GetCurrentAvatarScript().GetOnMobilityPowerAction()) {
			bool jumping = scr_PowerInfoManager.instance.mobility.jump.IsActive;

			// The cursor jumps to dynamicShadowWalkMaxDist for dynamic shadow walk when not
			// jumping, or for dynamic dragon jump.
			if ((dynamicShadowWalk && !jumping) || dynamicDragonJump) {
				RepositionCursorToInGameDist(dynamicShadowWalkMaxDist);
			}
			
			if (!shootPowerOnRelease || !scr_GOList.Instance.GetCurrentAvatarScript().CanUseTP()) {
				TryFireMobility();
			} else { 
				_onMobilityPowerMode = true;
				// Starts the timer that Update uses to move from the mobility cursor stats to the
				// slower glyph stats.
				_OnMobilityTimer = 0;
				scr_GOList.Instance.GetCameraScript().cursor.SetCursor(scr_Cursor.CursorType.Mobility);
				StartCoroutine(ApplyMaxAimDistanceExtentionCo());
			}
		} else {
			// A press during an active mobility action becomes a tap at the cursor.
			_QueuedTap = true;
		}
	}
	
	/// <summary>
	/// Free menu cursor move. On entering the free mode from another mode, it first recentres on
	/// the screen.
	/// </summary>
	void MoveCursor (Vector2 dir)
	{
		if (!_WasFree) {
			ResetFreeCursorPosition();
		}
		
		float moveSpeed = freeCursorSpeed * LoF.Utils.NguiToScreenRatio;
		
		usingController = true;
		cursorPosition = cursorPosition + dir * moveSpeed * Time.unscaledDeltaTime;
	}

	/// <summary>
	/// Bullet-time free cursor move. On entering the mode, it starts from the avatar's aim point.
	/// </summary>
	void MoveBulletTimeCursor (Vector2 dir)
	{
		if (!_WasFree) {
			ResetFreeBulletTimeCursorPosition();
		}
		
		float moveSpeed = freeBulletTimeCursorSpeed * LoF.Utils.NguiToScreenRatio;
		
		usingController = true;
		cursorPosition = cursorPosition + dir * moveSpeed * Time.unscaledDeltaTime;
	}
	
	/// <summary>
	/// Centres the cursor, but only in gamepad mode so the mouse position is kept.
	/// </summary>
	public void ResetFreeCursorPosition () 
	{
		if (usingController) {
			cursorPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
		}
	}
	
	public void ResetFreeBulletTimeCursorPosition () 
	{
		cursorPosition = GetDefaultCursorPos();
	}
	
	/// <summary>
	/// Resets only _FinalCursorPosition; cursorPosition is left as it is.
	/// </summary>
	public void ResetAimedCursorPosition () 
	{
		_FinalCursorPosition = GetDefaultCursorPos();
	}
	
	/// <summary>
	/// Screen point of the avatar's position raised by its attack height.
	/// </summary>
	Vector2 GetDefaultCursorPos () 
	{
		return (Vector2) scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(scr_GOList.Instance.GetCurrentAvatarScript().tr.position + 
		                                                       Vector3.up * scr_GOList.Instance.GetCurrentAvatarScript().attackHeight);
	}

	/// <summary>
	/// The same avatar aim point cast back onto the ground plane; GetScreenPosFromDir measures
	/// directions from it.
	/// </summary>
	Vector3 GetDefaultInGameCursorPos() {
		return GetTouchPosition (scr_GOList.Instance.GetCameraScript().MyCamera.WorldToScreenPoint(scr_GOList.Instance.GetCurrentAvatarScript().tr.position + 
		                                                                                         Vector3.up * scr_GOList.Instance.GetCurrentAvatarScript().attackHeight),
		                         false);
	}

	Vector3 GetDefaultCursorDir () 
	{
		return Vector3.zero;
	}
	
	void ResetControllerCursor () 
	{
		cursorPosition = GetDefaultCursorPos();
	}

	bool _onRelicPowerMode;
	bool _onMobilityPowerMode;
	
	/// <summary>
	/// Touch control frame. New taps in the power-button zones fire a power and end the frame
	/// early; otherwise the sticks update and provide movement and attack.
	/// </summary>
	void TouchControlsUpdate ()
	{
		UpdateTouchVariables();
		
		//Control Buttons Check
		for (int i = 0; i < currentNumberTouchs; i++) {
			if (Input.touchCount == 0) {
				if (!Input.GetMouseButtonDown (0)) {
					continue;
				}
			} else if (Input.touches[i].phase != TouchPhase.Began) {
				continue;
			}

			// The first new tap in a zone fires and returns, so the sticks are not updated that
			// frame.
			LoF.buttonZoneEnum zone = DetermineZone (TouchPointPosition (i));
			switch (zone) {
			case LoF.buttonZoneEnum.LeftUpperButtonZone:
				TryFireMobility ();
				return;
			case LoF.buttonZoneEnum.RightUpperButtonZone:
				TryFireGlyph ();
				return;
			}
		}
		
		//Controller Update
		if (!_Suspend) {
			leftController.UpdateState();
		}

		if (!_Suspend && !_BasicAttackSuspend) {
			rightController.UpdateState();
		}

		MoveDirection = leftController.GetDirection ();
		Vector3 attackDir = rightController.GetAttackDirection ();
		
		if (attackDir == Vector3.zero) {
			AttackDirection = Vector3.zero;
		} else {
			TouchBasicAttack(attackDir);
		}
	}

	/// <summary>
	/// Scales the stick direction to length 10 before mapping it like a gamepad aim. Example:
	/// (3,0,4) has length 5, so it is divided by 0.5 to give (6,0,8). The resulting screen point is
	/// then cast back at attack height.
	/// </summary>
	void TouchBasicAttack(Vector3 attackDir) {
		attackDir /= attackDir.magnitude * 0.1f;
		Vector2 aimPos = GetScreenPosFromDir(attackDir);
		
		Vector3 pos = GetTouchPosition(aimPos, true);
		SetBasicAttackDirection(pos);
	}
	
	/// <summary>
	/// Counts active touches and splits their indices by screen side. A held mouse counts as one
	/// touch when there are none. The left and right lists are rebuilt on every call.
	/// </summary>
	public void UpdateTouchVariables ()
	{
		currentNumberTouchs = Input.touchCount;
		if (currentNumberTouchs == 0 && Input.GetMouseButton (0)) {
			currentNumberTouchs = 1;
		}
		
		currentNumberLeftScreenTouchs = 0;
		currentNumberRightScreenTouchs = 0;
		
		leftTouchIndexArray = new List<int>();
		rightTouchIndexArray = new List<int>();
		inventoryTouchIndexArray = new List<int>();
		
		for (int i = 0 ; i < currentNumberTouchs ; i++) {
			// A touch exactly at NGUI x = 0 is not on the left, so it is counted on the right.
			if (TouchOnLeftSideOfScreen(i)) {
				currentNumberLeftScreenTouchs++;	
				leftTouchIndexArray.Add(i);
			} else {
				currentNumberRightScreenTouchs++;
				rightTouchIndexArray.Add(i);
			}	
		}	
	}
	
	/// <summary>
	/// NGUI position of a touch. When there are no touches, it uses the mouse position whatever the
	/// index.
	/// </summary>
	public Vector2 TouchPointPosition(int index)
	{
		Vector2 newPoint;
		
		if (Input.touchCount == 0) {
			newPoint = Input.mousePosition;
		} else {
			newPoint = Input.GetTouch (index).position;
		}
		
		newPoint = LoF.Utils.ScreenPosToNGUI (newPoint);
		
		return newPoint;
	}
	
	/// <summary>
	/// These two tests are strict, so a point at x = 0 is on neither side.
	/// </summary>
	public bool TouchOnLeftSideOfScreen (int index)
	{
		Vector2 touchPoint;
		
		touchPoint = TouchPointPosition(index);
		return touchPoint.x < 0;
	}
	
	public bool TouchOnRightSideOfScreen (int index)
	{
		Vector2 touchPoint;
		
		touchPoint = TouchPointPosition(index);
		return touchPoint.x > 0;
	}
	
	/// <summary>
	/// A stick position is valid outside the central buffer on its own side and below
	/// topZone_MaxDrag.
	/// </summary>
	public bool ValidLeftControllerPos (Vector2 point)
	{
		return point.x < -middleHorizontalBufferForController && point.y < topZone_MaxDrag;
	}
	
	public bool ValidRightControllerPos (Vector2 point)
	{
		return point.x > middleHorizontalBufferForController && point.y < topZone_MaxDrag;
	}

	/// <summary>
	/// Clamps a point so a stick of controllerRadius fits on the left half. Example: halfScreen.x
	/// 960, radius 100 and buffer 50 give x from -860 to -150. The vertical limits come from
	/// ForceValidInitialPointForController.
	/// </summary>
	public Vector2 ForceValidInitialPointForLeftController (Vector2 newPoint)
	{
		newPoint = ForceValidInitialPointForController(newPoint);
		if (newPoint.x < -halfScreen.x + controllerRadius) {
			newPoint.x = -halfScreen.x + controllerRadius;
		} 
		else if (newPoint.x > -middleHorizontalBufferForController - controllerRadius) {
			newPoint.x = -middleHorizontalBufferForController - controllerRadius; 
		}
		return newPoint;
	}


	/// <summary>
	/// Keeps y at least a radius above the bottom edge and no higher than the lower of
	/// topZone_MaxDrag and a radius below the top edge.
	/// </summary>
	Vector2 ForceValidInitialPointForController (Vector2 newPoint)
	{
		if (newPoint.y < -halfScreen.y + controllerRadius) {
			newPoint.y = -halfScreen.y + controllerRadius; 
		} else {
			var a = Mathf.Min(topZone_MaxDrag, halfScreen.y - controllerRadius);
			if (newPoint.y > a) {
				newPoint.y = a;
			}
		}
		return newPoint;
	}
	
	/// <summary>
	/// Right-half mirror of the left-stick clamp.
	/// </summary>
	public Vector2 ForceValidInitialPointForRightController (Vector2 newPoint)
	{
		newPoint = ForceValidInitialPointForController(newPoint);
		if (newPoint.x > halfScreen.x - controllerRadius) {
			newPoint.x = halfScreen.x - controllerRadius;  
		} 
		else if (newPoint.x < middleHorizontalBufferForController + controllerRadius) {
			newPoint.x = middleHorizontalBufferForController + controllerRadius; 
		}
		return newPoint;
	}
	
	/// <summary>
	/// The centre limits are the same as the initial-point limits.
	/// </summary>
	public Vector2 ForceValidCenterPointForLeftController (Vector2 newPoint)
	{
		newPoint = ForceValidInitialPointForLeftController(newPoint);
		return newPoint;
	}
	
	public Vector2 ForceValidCenterPointForRightController (Vector2 newPoint)
	{
		newPoint = ForceValidInitialPointForRightController(newPoint);
		return newPoint;
	}
	
	
	
	/// <summary>
	/// Menu buttons take priority. Otherwise a point is a power-button zone when it lies outside
	/// the central buffer and strictly inside the current y band; the side picks mobility (left) or
	/// glyph (right).
	/// </summary>
	public LoF.buttonZoneEnum DetermineZone (Vector2 touchPoint)
	{
		if (IsOverButtonMenu(touchPoint, true)) {
			return LoF.buttonZoneEnum.None;
		}

		if (touchPoint.x < -middleHorizontalBufferForPowerButton&& 
		    touchPoint.y < _CurrentMaxYPowersButton&& 
		    touchPoint.y > _CurrentMinYPowersButton){ 
			return LoF.buttonZoneEnum.LeftUpperButtonZone;
		}
		 
		if (touchPoint.x > middleHorizontalBufferForPowerButton &&
			touchPoint.y < _CurrentMaxYPowersButton&& 
		    touchPoint.y > _CurrentMinYPowersButton){
			return LoF.buttonZoneEnum.RightUpperButtonZone;
		}
		
		return LoF.buttonZoneEnum.None;
	}
	
	
	/// <summary>
	/// Casts through the 2D UI camera at the touch point and checks for a hit on the pause, talent,
	/// or either exit button while that button is active. The button list is rebuilt on every call.
	/// </summary>
	bool IsOverButtonMenu (Vector2 touchPoint, bool NGUIPosition)
	{
		List<GameObject> buttonList = new List<GameObject> ();
		buttonList.Add (scr_PanelManager.Instance.GetPanelLevel().hudComponents.pauseButton);
		buttonList.Add (scr_PanelManager.Instance.GetPanelLevel().hudComponents.talentMenButton.GetComponent<scr_Button_HUD_TalentMan>().collider.gameObject);
		buttonList.Add (scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.leftExitButton.gameObject);
		buttonList.Add (scr_PanelManager.Instance.GetPanelLevel().endRoomComponents.rightExitButton.gameObject);
		Camera cam = scr_GOList.Instance.uiCamera2d.GetComponent<Camera>();
		if (NGUIPosition) {
			touchPoint = LoF.Utils.NGUIToScreenPos(touchPoint);
		}

		var ray = cam.ScreenPointToRay (touchPoint);

		// Hits are compared against the button list and must also be active in the hierarchy.
		RaycastHit[] hitInfos= Physics.RaycastAll (ray, Mathf.Infinity, cam.cullingMask);
		for (int i = 0 ; i < hitInfos.Length ; i++) {
			for (int j = 0 ; j < buttonList.Count ; j++) {
				if (hitInfos[i].collider.gameObject== buttonList[j] && buttonList[j].activeInHierarchy) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Lerps one edge of the band: the lower edge on the Normal side, the upper edge on Inverted.
	/// Unlike SetSlider, no offset is added.
	/// </summary>
	public void SetNewMinYValueForPowersButton(float ratio) {
		switch (_CurrentCtrlSide) {
		case ctrlSideEnum.Normal:
			float YMaxValue = Mathf.Lerp(normalCtrl_MinYForMinY_PowerButton,normalCtrl_MaxYForMinY_PowerButton,ratio);
			_CurrentMinYPowersButton = YMaxValue;
			break;
		case ctrlSideEnum.Inverted:
			float YMinValue = Mathf.Lerp(invertedCtrl_MinYForMaxY_PowerButton,invertedCtrl_MaxYForMaxY_PowerButton,ratio);
			_CurrentMaxYPowersButton = YMinValue;
			break;
		}
	}
	
	/// <summary>
	/// Sets both band edges for the current side from a 0..1 slider ratio, adding that side's
	/// offset to the moving edge.
	/// </summary>
	public void SetSlider (float sliderRatio) {
		switch (_CurrentCtrlSide) {
		case ctrlSideEnum.Inverted :
			_CurrentMinYPowersButton = invertedCtrl_DefaultMinY_PowerButton;
			_CurrentMaxYPowersButton = Mathf.Lerp(invertedCtrl_MinYForMaxY_PowerButton, invertedCtrl_MaxYForMaxY_PowerButton, sliderRatio) + invertedCtrl_YOffsetForMaxY_PowerButton;
			break;
		case ctrlSideEnum.Normal :
			_CurrentMinYPowersButton = Mathf.Lerp(normalCtrl_MinYForMinY_PowerButton, normalCtrl_MaxYForMinY_PowerButton, sliderRatio) + normalCtrl_YOffsetForMinY_PowerButton;
			_CurrentMaxYPowersButton = normalCtrl_DefaultMaxY_PowerButton;
			break;
		}
	}
	
	/// <summary>
	/// Switches to the other side and applies that side's band at the given slider ratio, then
	/// returns the new side.
	/// </summary>
	public ctrlSideEnum SwitchControlSide(float sliderRatio) {
		switch (_CurrentCtrlSide) {
		case ctrlSideEnum.Normal :
			_CurrentMinYPowersButton = invertedCtrl_DefaultMinY_PowerButton;
			_CurrentMaxYPowersButton = Mathf.Lerp(invertedCtrl_MinYForMaxY_PowerButton, invertedCtrl_MaxYForMaxY_PowerButton, sliderRatio) + invertedCtrl_YOffsetForMaxY_PowerButton;
			_CurrentCtrlSide = ctrlSideEnum.Inverted;
			break;
		case ctrlSideEnum.Inverted :
			_CurrentMinYPowersButton = Mathf.Lerp(normalCtrl_MinYForMinY_PowerButton, normalCtrl_MaxYForMinY_PowerButton, sliderRatio) + normalCtrl_YOffsetForMinY_PowerButton;
			_CurrentMaxYPowersButton = normalCtrl_DefaultMaxY_PowerButton;
			_CurrentCtrlSide = ctrlSideEnum.Normal;
			break;
		}
		
		return _CurrentCtrlSide;
	}
	
	public ctrlSideEnum GetControlsSide() {
		return _CurrentCtrlSide; 
	}
	
	/// <summary>
	/// Only stores the side; the band stays as it is until a slider or switch call.
	/// </summary>
	public void SetControlsSide(ctrlSideEnum side) {
		_CurrentCtrlSide = side;
	}
	
	/// <summary>
	/// Resets only the side to defaultCtrlSide; the band values are not changed.
	/// </summary>
	public void ResetAdjustableValueToDefault() {
		_CurrentCtrlSide = defaultCtrlSide;
	}
	
	/// <summary>
	/// Exact float equality, so any slider move away from the defaults makes this false.
	/// </summary>
	public bool YValueIsDefault() {
		return _CurrentMinYPowersButton == default_minYPowersButton 
			&& _CurrentMaxYPowersButton == default_maxYPowersButton;
	}
	
	public Vector2 GetCurrentYValuePowerButton() {
		return new Vector2 (_CurrentMinYPowersButton,_CurrentMaxYPowersButton);
	}
	
	public PositionForHudComponents GetPositionForHudComponents() {
		return posForHudComponents;
	}
	
	/// <summary>
	/// Copies the four HUD y positions from the preferences. Outside start-up it also returns both
	/// sticks to their default state.
	/// </summary>
	public void SetPositionForHudComponents(ControlsPref ctrlPref , bool onStart = false) {
		posForHudComponents.glyph_YPos_MainGrp = ctrlPref.glyph_YPos_HudMainGrp;
		posForHudComponents.glyph_YPos_IconGrp = ctrlPref.glyph_YPos_HudIconGrp;
		posForHudComponents.mobility_YPos_MainGrp = ctrlPref.mobility_YPos_HudMainGrp;
		posForHudComponents.mobility_YPos_IconGrp = ctrlPref.mobility_YPos_HudIconGrp;
		if (!onStart) {
			leftController.SetControllerToDefault();
			rightController.SetControllerToDefault();
		}
	}

	/// <summary>
	/// Default joystick map XML for player 0, captured once by SaveDefaultMap.
	/// </summary>
	string[] _defaultIngameJoystickMapXML;

    /// <summary>
    /// Captures the current joystick maps as XML on the first successful call only. When no maps
    /// exist it stays null, so a later call can try again.
    /// </summary>
    public void SaveDefaultMap() {
        if (_defaultIngameJoystickMapXML != null) {
            return;
        }

		Player player = ReInput.players.GetPlayer (0);

		PlayerSaveData playerSaveData = player.GetSaveData (true);

		if ((playerSaveData.joystickMapSaveData == null) || (playerSaveData.joystickMapSaveData.Length == 0)) {
			return;
        }

        _defaultIngameJoystickMapXML = new string[playerSaveData.joystickMapCount];

        for (int i = 0; i < playerSaveData.joystickMapCount; ++i) {
			JoystickMapSaveData sd = playerSaveData.joystickMapSaveData [i];
             
            _defaultIngameJoystickMapXML[i] = sd.map.ToXmlString();
        }
	}


	/// <summary>
	/// Re-adds the captured default maps to player 0's first joystick and enables all maps. It
	/// needs a captured default set and at least one assigned joystick.
	/// </summary>
	public void ResetToDefaultMap() {
		
		Player player = ReInput.players.GetPlayer (0);

		Controller c = player.controllers.Joysticks [0];

		for (int i = 0; i < _defaultIngameJoystickMapXML.Length; i++) {
			player.controllers.maps.AddMapFromXml (ControllerType.Joystick, c.id, _defaultIngameJoystickMapXML [i]);
		}

		player.controllers.maps.SetAllMapsEnabled (true);
	}

	/// <summary>
	/// Writes the map count and each joystick map's XML under indexed keys, then saves.
	/// LoadCustomControllerMap reads back the same keys.
	/// </summary>
	public void SaveCustomControllerMap() {
		Player player = ReInput.players.GetPlayer (0);


		PlayerSaveData playerSaveData = player.GetSaveData (true);
		
		int mapCount = playerSaveData.joystickMapCount;
		
		scr_SaveManager.instance.SetInt ("IngameJoystickMapCount", mapCount, true);

		for (int i = 0; i < mapCount; ++i) {
			JoystickMapSaveData sd = playerSaveData.joystickMapSaveData [i];
			
			string key = "IngameJoystickMapSaveData" + i;
			
			string data = sd.map.ToXmlString();
			
			scr_SaveManager.instance.SetString( key, data, true);

		}

		scr_SaveManager.instance.Save ();
	}

	bool _controllerMapLoaded;

	/// <summary>
	/// Loads saved joystick maps once per session. Defaults are captured before any change, saved
	/// maps replace the joystick maps, and defaults are restored when any needed action ends up
	/// without a binding.
	/// </summary>
	public void LoadCustomControllerMap() {
        if (_controllerMapLoaded) {
            return;
        }
		Player player = ReInput.players.GetPlayer (0);

        if (player.controllers.joystickCount == 0) {
            return;
        }

        // The defaults must be captured before ClearMaps, or ResetToDefaultMap would have nothing
        // to restore.
        if ((_defaultIngameJoystickMapXML == null) || (_defaultIngameJoystickMapXML.Length == 0)) {
            SaveDefaultMap();
        }

		Controller c = player.controllers.Joysticks[0];

		if (c != null) { 
            player.controllers.maps.ClearMaps(ControllerType.Joystick, true);

            int mapCount = scr_SaveManager.instance.GetInt ("IngameJoystickMapCount", 0, true);

			for (int i = 0; i < mapCount; ++i) {
				string key = "IngameJoystickMapSaveData" + i;

				string data = scr_SaveManager.instance.GetString (key, true);

                if (!string.IsNullOrEmpty(data)) {
                    player.controllers.maps.AddMapFromXml(ControllerType.Joystick, c.id, data);
                }
			}

			// The loaded flag is set only when saved maps existed, so later calls try again when
			// there were none.
			if (mapCount > 0) {
				player.controllers.maps.SetAllMapsEnabled (true);
                _controllerMapLoaded = true;
			}
			
		}

		if (CheckIfAnyActionUnassigned ()) {
			ResetToDefaultMap();
		}


	}

	/// <summary>
	/// True when any action, apart from those IsUselessControllerAction skips, has no element map
	/// in any of player 0's maps.
	/// </summary>
	bool CheckIfAnyActionUnassigned() {
		Player player = ReInput.players.GetPlayer (0);
		
		foreach (ActionType action in Enum.GetValues(typeof(ActionType))) {
			if (IsUselessControllerAction (action)) {
				continue;
			}
			
			var map = player.controllers.maps.GetFirstElementMapWithAction(GetActionNameFromType (action), true);
			if (map == null) {
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// A newly connected joystick replaces all of player 0's controllers and becomes the current
	/// joystick; saved maps load if they have not loaded yet.
	/// </summary>
	void OnControllerConnected (ControllerStatusChangedEventArgs args)
	{

		if (args.controllerType == ControllerType.Joystick) {
			Player player = ReInput.players.GetPlayer (0);
			player.controllers.ClearAllControllers ();
			player.controllers.AddController (args.controllerType, args.controllerId, true);
			CurrentJoystickID = args.controllerId;
			player.controllers.maps.SetAllMapsEnabled(true);
		
			if (!_controllerMapLoaded) {
				LoadCustomControllerMap();
			}
		}
	}

	void OnControllerDisconnected (ControllerStatusChangedEventArgs args)
	{

	}

	void OnControllerPreDisconnect (ControllerStatusChangedEventArgs args)
	{

	}
	
	/// <summary>
	/// Maps each action to its Rewired action name. These names must match the ones this class
	/// reads, such as BasicAttack and ControllerMobility. Unlisted types give an empty string.
	/// </summary>
	public string GetActionNameFromType(ActionType type) {
		switch (type) {
		case ActionType.MovementHorizontal:
			return "HorizontalMove";
		case ActionType.MovementVertical:
			return "VerticalMove";
		case ActionType.AimHorizontal:
			return "HorizontalAim";
		case ActionType.AimVertical:
			return "VerticalAim";
		case ActionType.ShopTop:
			return "ShopTop";
		case ActionType.ShopLeft:
			return "ShopLeft";
		case ActionType.ShopRight:
			return "ShopRight";
		case ActionType.ShopBottom:
			return "ShopBottom";
		case ActionType.ShopReroll:
			return "ShopReroll";
		case ActionType.BasicAttack:
			return "BasicAttack";
		case ActionType.Mobility:
			return "ControllerMobility";
		case ActionType.Glyph:
			return "ControllerGlyph";
		case ActionType.TeleportRightHand:
			return "Exit Button Right";
		case ActionType.MenuAccept:
			return "Accept";
		case ActionType.MenuCancel:
			return "Cancel";
		case ActionType.MenuPause:
			return "Pause";
		case ActionType.MenuTabLeft:
			return "TabLeft";
		case ActionType.MenuTabRight:
			return "TabRight";
		case ActionType.Select:
			return "Select";
		case ActionType.GlyphMenu:
			return "GlyphMenu";
		default:
			return String.Empty;
		}
	}

	public bool IsUselessControllerAction(ActionType value) {
		if (value == ActionType.None)
			return true;
		if (value == ActionType.USELESS_TeleportLeftHand)
			return true; // Left Hand Controller Teleportation

		return false;
	}
	
}
