using UnityEngine;
using System.Collections.Generic;
using LoF;

/// <summary>
/// Virtual touch stick, one per half of the screen: the left one moves the avatar, the right one
/// aims the basic attack. A touch on its half puts the stick under the finger, and the knob
/// follows the finger up to Radius.
/// </summary>
public class ControllerScript : MonoBehaviour
{
	public controllerType side;
	public UIWidget background;
	public UIWidget knob;
	public float blinkSpeed = 2f;
	public float fadeSpeed = 4f;

	public float Radius { get; set; }

	/// <summary>
	/// A hidden stick still works but is not drawn.
	/// </summary>
	public bool Hidden { get; set; }

	controllerState _State = controllerState.Default;
	Vector3 _DefaultPosition;
	Vector2 _Center;
	Vector2 _Offset;
	bool _Shown = true;
	bool _CanBlink;
	float _FadeSpeed;
	float _Alpha = 1f;

	void Awake()
	{
		_DefaultPosition = transform.localPosition;
	}

	void Update()
	{
		float target = Hidden || !_Shown ? 0f : _CanBlink ? Mathf.PingPong(Time.unscaledTime * blinkSpeed, 1f) : 1f;
		_Alpha = _FadeSpeed > 0f ? Mathf.MoveTowards(_Alpha, target, _FadeSpeed * Time.unscaledDeltaTime) : target;
		background.alpha = _Alpha;
		knob.alpha = _Alpha;
	}

	/// <summary>
	/// Follows the first touch on the stick's half. A touch starting outside the stick's zone is
	/// ignored, and no touch puts the stick back in its place.
	/// </summary>
	public void UpdateState()
	{
		if (_State == controllerState.InLimbo)
			return;

		scr_UserInput input = scr_UserInput.Instance;
		List<int> touches = side == controllerType.Left ? input.leftTouchIndexArray : input.rightTouchIndexArray;
		if (touches == null || touches.Count == 0)
		{
			SetControllerToDefault();
			return;
		}

		Vector2 point = input.TouchPointPosition(touches[0]);
		if (_State != controllerState.Active)
		{
			if (side == controllerType.Left ? !input.ValidLeftControllerPos(point) : !input.ValidRightControllerPos(point))
				return;

			_Center = side == controllerType.Left ? input.ForceValidInitialPointForLeftController(point) : input.ForceValidInitialPointForRightController(point);
			transform.localPosition = _Center;
			_State = controllerState.Active;
		}

		_Offset = Vector2.ClampMagnitude(point - _Center, Radius);
		knob.transform.localPosition = _Offset;
	}

	/// <summary>
	/// Movement on the ground: screen up is forward and right turned 45 degrees for the isometric
	/// view, with a length up to 1.
	/// </summary>
	public Vector3 GetDirection()
	{
		Vector2 value = GetValue();
		return Quaternion.Euler(0f, 45f, 0f) * new Vector3(value.x, 0f, value.y);
	}

	/// <summary>
	/// Aim on the screen (x right, y up), zero when the stick is not held.
	/// </summary>
	public Vector3 GetAttackDirection()
	{
		return GetValue();
	}

	Vector2 GetValue()
	{
		if (_State != controllerState.Active || Radius <= 0f)
			return Vector2.zero;

		Vector2 value = _Offset / Radius;
		return value.magnitude < scr_UserInput.Instance.controllerInnerDeadZone ? Vector2.zero : value;
	}

	/// <summary>
	/// Releases the stick and puts it back in its place.
	/// </summary>
	public void SetControllerToDefault()
	{
		if (_State == controllerState.Active)
			_State = controllerState.Default;
		_Offset = Vector2.zero;
		transform.localPosition = _DefaultPosition;
		knob.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// A suspended stick is released and ignores touches until resumed.
	/// </summary>
	public void SuspendController()
	{
		SetControllerToDefault();
		_State = controllerState.InLimbo;
	}

	public void ResumeController()
	{
		if (_State == controllerState.InLimbo)
			_State = controllerState.Default;
	}

	public void SetCanBlink(bool canBlink)
	{
		_CanBlink = canBlink;
	}

	public void Show(bool fade)
	{
		_Shown = true;
		_FadeSpeed = fade ? fadeSpeed : 0f;
	}

	public void Hide(bool fade = true)
	{
		_Shown = false;
		_FadeSpeed = fade ? fadeSpeed : 0f;
	}
}
