// Stand-in for iTween: the tween calls the scripts make. MoveTo adds an iTween component that
// moves the object over time with its ease and then sends its onComplete message; Stop ends the
// tweens on an object; FloatUpdate eases a value toward a target by a speed per second.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutBack }

	Vector3 from, to;
	float duration, elapsed;
	EaseType ease;
	string onComplete;
	GameObject onCompleteTarget;
	bool stopped;

	/// <summary>Moves a fraction speed * deltaTime of the remaining distance, so the value settles on the target.</summary>
	public static float FloatUpdate(float currentValue, float targetValue, float speed)
	{
		return currentValue + (targetValue - currentValue) * Mathf.Clamp01(speed * Time.deltaTime);
	}

	/// <summary>
	/// Moves the object to "position" (a Vector3 or a Transform) in world space over "time" seconds
	/// of scaled time, with "ease" (an EaseType or its name, linear by default), then sends
	/// "onComplete" to "onCompleteTarget" (the moved object by default). Keys are case-insensitive.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Hashtable a = new Hashtable(StringComparer.OrdinalIgnoreCase);
		foreach (DictionaryEntry e in args) a[e.Key.ToString()] = e.Value;

		iTween tween = target.AddComponent<iTween>();
		tween.from = target.transform.position;
		object position = a["position"];
		tween.to = position is Transform ? ((Transform)position).position : position is Vector3 ? (Vector3)position : tween.from;
		tween.duration = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		object ease = a["ease"];
		tween.ease = ease is EaseType ? (EaseType)ease : ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : EaseType.linear;
		tween.onComplete = a["oncomplete"] as string;
		tween.onCompleteTarget = a["oncompletetarget"] as GameObject;
		if (tween.onCompleteTarget == null) tween.onCompleteTarget = target;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.stopped = true;
			Destroy(tween);
		}
	}

	void Update()
	{
		if (stopped) return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		transform.position = Vector3.LerpUnclamped(from, to, Ease(ease, t));
		if (t < 1f) return;
		stopped = true;
		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
			onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeOutBack:
				// Overshoots the end a little and comes back to it.
				const float s = 1.70158f;
				float u = t - 1f;
				return u * u * ((s + 1f) * u + s) + 1f;
			default:
				return t;
		}
	}
}
