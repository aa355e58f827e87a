/*
 * Replaces NGUI's key navigation so moves and clicks work only while the parent menu page has
 * focus. Candidates on unfocused pages and disabled buttons are skipped. Whenever controller mode
 * turns on, or after re-enabling, the object that starts selected takes selection once. With
 * clickOnSelect set, moving onto a target sends it OnClick at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Key Navigation Override")]
public class scr_UIKeyNavigationOverride : UIKeyNavigation
{
	public bool selectPreviousOnClick;
	public bool clickOnSelect;

	bool _hasBeenSelectedOnStart;
	bool _wasUsingController;

	static Coroutine message = null;
	protected override void OnEnable()
	{
		// Registers this object in the shared list that GetFocused scans for candidates.
		list.Add(this);
		if (selectPreviousOnClick && scr_PanelManager.Instance.buttonFromLastPage != null)
		{
			onClick = scr_PanelManager.Instance.buttonFromLastPage;
		}
	}
	protected override void OnDisable()
	{
		base.OnDisable();

		// Lets Update redo the initial selection the next time this object is enabled.
		_hasBeenSelectedOnStart = false;
	}

	void Update ()
	{
		// On the frame controller mode switches on, the flag clears so the initial selection runs
		// again.
		if (!_wasUsingController && UICamera.list[0].useController)
		{
			_hasBeenSelectedOnStart = false;
		}

		if (UICamera.list[0].useController && !_hasBeenSelectedOnStart)
		{
			if (startsSelected || UICamera.selectedObject == gameObject)
			{				
				UICamera.currentScheme = UICamera.ControlScheme.Controller;
				// The old selection loses its hover before this object gains it.
				UICamera.Notify(UICamera.selectedObject, "OnHover", false);
				UICamera.Notify(gameObject, "OnHover", false);
				
				UICamera.selectedObject = gameObject;
				UICamera.Notify(gameObject, "OnHover", true);
			}
			else
            {
                UICamera.Notify(gameObject, "OnHover", false);
            }
            
            _hasBeenSelectedOnStart = true;
		}

		_wasUsingController = UICamera.list[0].useController;
	}

	protected override void OnKey (KeyCode key)
	{
		var menu = GetComponentInParent<scr_Panel_MenuWrapper>();
		if (!scr_PanelManager.Instance.PageHaveFocus(menu))
			return;

		if (!NGUITools.GetActive(this)) return;

		GameObject go = null;
		switch (key)
		{
		case KeyCode.LeftArrow:		go = GetLeftFocused();	break;
		case KeyCode.RightArrow:	go = GetRightFocused(); break;
		case KeyCode.UpArrow:		go = GetUpFocused();	break;
		case KeyCode.DownArrow:		go = GetDownFocused();	break;
		case KeyCode.Tab:
		{
			// Shift+Tab tries left, up, down, then right, while plain Tab tries right, down, up,
			// then left; the first direction that returns an object wins.
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				go = GetLeftFocused();
				if (go == null) go = GetUpFocused();
				if (go == null) go = GetDownFocused();
				if (go == null) go = GetRightFocused();
			}
			else
			{
				go = GetRightFocused();
				if (go == null) go = GetDownFocused();
				if (go == null) go = GetUpFocused();
				if (go == null) go = GetLeftFocused();
			}
			break;
		}
		}

		if (go != null)
			UICamera.selectedObject = go;

		// The handle is static, so a new key press cancels a pending delayed click before possibly
		// starting another.
		if (message != null)
		{
			StopCoroutine(message);
			message = null;
		}

		if (clickOnSelect && go != null)
		{
			message = StartCoroutine(DelayedMessage());
		}

	}

	protected GameObject GetLeftFocused ()
	{
		if (NGUITools.GetActive(onLeft)) return onLeft;

		// An active explicit neighbour always wins; otherwise Vertical and Explicit constraints
		// forbid a sideways search.
		if (constraint == Constraint.Vertical ||
			constraint == Constraint.Explicit) return null;

		return GetFocused(Vector3.left, true);
	}

	protected GameObject GetRightFocused ()
	{
		if (NGUITools.GetActive(onRight)) return onRight;

		if (constraint == Constraint.Vertical ||
			constraint == Constraint.Explicit) return null;

		return GetFocused(Vector3.right, true);
	}

	protected GameObject GetUpFocused ()
	{
		if (NGUITools.GetActive(onUp)) return onUp;

		if (constraint == Constraint.Horizontal ||
			constraint == Constraint.Explicit) return null;

		return GetFocused(Vector3.up, false);
	}

	protected GameObject GetDownFocused ()
	{
		if (NGUITools.GetActive(onDown)) return onDown;

		if (constraint == Constraint.Horizontal ||
			constraint == Constraint.Explicit) return null;

		return GetFocused(Vector3.down, false);
	}

	protected GameObject GetFocused (Vector3 myDir, bool horizontal)
	{
		Transform ts = transform;
		myDir = ts.TransformDirection(myDir);

		Vector3 myCenter = GetCenter(gameObject);

		float closestSqrMag = float.MaxValue;
		GameObject closest = null;

		for (int i = 0; i < list.size; ++i)
		{
			UIKeyNavigation kn = list[i];

			if (kn == this) continue;

			UIButton btn = kn.GetComponent<UIButton>();
			if (btn != null && !btn.isEnabled) continue;

			var opc = kn.GetComponentInParent<scr_Panel_MenuWrapper>();
			if (!scr_PanelManager.Instance.PageHaveFocus(opc)) continue;

			Vector3 otherCenter = GetCenter(kn.gameObject);
			Vector3 offset = (otherCenter - myCenter);

			float dot = Vector3.Dot(myDir, offset.normalized);
			// 0.707 is about cos 45°, so only candidates within 45° of the move direction count.
			if (dot < 0.707f) continue;

			// In local space the off-axis distance is doubled, which favours aligned objects.
			// Moving right, an offset of (100,30) scores 100²+60²=13600 and (80,50) scores
			// 80²+100²=16400, so the farther but better aligned object wins.
			offset = ts.InverseTransformDirection(offset);

			if (horizontal)
			{
				offset.y *= 2f;
			}
			else
			{
				offset.x *= 2f;
			}

			float sqrMag = offset.sqrMagnitude;
			// A tie is not skipped, so a later candidate in the list replaces an equal earlier
			// one.
			if (sqrMag > closestSqrMag) continue;

			closest = kn.gameObject;
			closestSqrMag = sqrMag;
		}

		if (NGUITools.GetActive(closest)) return closest;
		return null;
	}
	
	IEnumerator DelayedMessage()
	{
		// Waiting until the end of the frame lets the new selection settle; OnClick then goes to
		// whatever object is selected at that point.
		yield return new WaitForEndOfFrame();
		if (!UICamera.selectedObject) yield break;
		UICamera.selectedObject.SendMessage("OnClick");
	}

	protected override void OnClick ()
	{
		var menu = GetComponentInParent<scr_Panel_MenuWrapper>();
		if (!scr_PanelManager.Instance.PageHaveFocus(menu))
			return;
		base.OnClick();
	}
}
