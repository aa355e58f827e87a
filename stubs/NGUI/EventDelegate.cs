// Stand-in for NGUI: EventDelegate, a callback kept in the event lists of buttons, toggles, tweens
// and the other controls, and the helpers that run and edit those lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// A handler on a component is kept as target and method name, as NGUI serializes it, so that a
	// clone of a prefab calls its own copy of the component; the callback is found again from them.
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate(Callback call) { Set(call); }
	/// <summary>A handler named by method, as a scene or prefab wires one to a component.</summary>
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	bool isValid
	{
		get
		{
			if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName)) mCallback = Find(mTarget, mMethodName);
			return mCallback != null && (ReferenceEquals(mTarget, null) || mTarget != null);
		}
	}

	void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = mTarget == null ? null : call.Method.Name;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCallback = null;
		if (ReferenceEquals(target, null) || string.IsNullOrEmpty(methodName)) return;
		mCallback = Find(target, methodName);
		if (mCallback == null) Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
	}

	static Callback Find(MonoBehaviour target, string methodName)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void)) return (Callback)Delegate.CreateDelegate(typeof(Callback), target, m);
		}
		return null;
	}

	/// <summary>Runs the callback; false when there is nothing valid to run.</summary>
	public bool Execute()
	{
		if (!isValid) return false;
		mCallback();
		return true;
	}

	bool Matches(Callback call) { return isValid && mCallback.Equals(call); }

	/// <summary>Runs every delegate of the list, in order, over a copy so handlers may edit the list.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate del in list) if (del != null && del.Matches(callback)) return del;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d.Matches(callback)) > 0;
	}
}
