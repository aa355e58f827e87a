// Stand-in for NGUI: UITweener and the tweens. An enabled tween advances each frame (on unscaled
// time when ignoreTimeScale is set) after its delay, over its duration, from its from value to its
// to value (linearly), and sets the real property; a Once tween then disables itself and runs its
// onFinished list, a Loop tween starts over and a PingPong tween turns back.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	/// <summary>The group that a UIPlayTween plays.</summary>
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	// +1 plays forward, -1 in reverse.
	float mDirection = 1f;

	float amountPerDelta { get { return mDirection * (duration > 0f ? 1f / duration : 1000f); } }

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor >= 1f || mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	void OnDisable() { mStarted = false; }

	/// <summary>Sets the property to its value at factor (0 is from, 1 is to).</summary>
	void Sample(float factor, bool isFinished) { OnUpdate(Mathf.Clamp01(factor), isFinished); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Plays from the current factor toward to (forward) or from (reverse).</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Rewinds to the start of the current direction (from when forward, to when reversed) and samples it.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = Vector3.LerpUnclamped(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = Vector3.LerpUnclamped(from, to, factor); }
}

/// <summary>Rotates through the Euler angles between from and to.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor)); }
}

/// <summary>Fades the widget or panel on this object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect == null) rect = GetComponentInChildren<UIRect>();
		if (rect != null) rect.alpha = Mathf.LerpUnclamped(from, to, factor);
	}
}

/// <summary>Moves, turns and scales between two transforms; without from, between where it was when it started and to.</summary>
public class TweenTransform : UITweener
{
	public Transform from, to;

	Vector3 mPos, mScale;
	Quaternion mRot;
	bool mCaptured;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (from == null && !mCaptured)
		{
			mCaptured = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		Vector3 p0 = from != null ? from.position : mPos;
		Quaternion r0 = from != null ? from.rotation : mRot;
		Vector3 s0 = from != null ? from.localScale : mScale;
		transform.position = Vector3.LerpUnclamped(p0, to.position, factor);
		transform.rotation = Quaternion.Slerp(r0, to.rotation, factor);
		transform.localScale = Vector3.LerpUnclamped(s0, to.localScale, factor);
	}
}
