// Stand-in for NGUI: EventDelegate, a callback kept in the event lists of buttons, toggles, tweens
// and the other controls, and the helpers that run and edit those lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	Callback mCallback;

	public EventDelegate(Callback call) { Set(call); }
	/// <summary>A handler named by method, as a scene or prefab wires one to a component.</summary>
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	bool isValid { get { return mCallback != null && (ReferenceEquals(mTarget, null) || mTarget != null); } }

	void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mCallback = null;
		if (ReferenceEquals(target, null) || string.IsNullOrEmpty(methodName)) return;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type t = target.GetType(); t != null && mCallback == null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void)) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), target, m);
		}
		if (mCallback == null) Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
	}

	/// <summary>Runs the callback; false when there is nothing valid to run.</summary>
	public bool Execute()
	{
		if (!isValid) return false;
		mCallback();
		return true;
	}

	bool Matches(Callback call) { return mCallback != null && mCallback.Equals(call); }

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
