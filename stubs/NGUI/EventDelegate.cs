// Stand-in for NGUI: EventDelegate, a callback kept in the event lists of buttons, toggles, tweens
// and the other controls, and the helpers that run and edit those lists. A handler wired as a scene
// or prefab wires it is kept as its target and method name (with the arguments set for it), so a
// copy of the object calls the copy's own target.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>An argument of a handler as the inspector sets it: an object, or a field or property of it.</summary>
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;

		public Parameter() { }
		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }

		public object value
		{
			get
			{
				if (obj == null) return null;
				if (string.IsNullOrEmpty(field)) return obj;
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = obj.GetType().GetField(field, flags);
				if (f != null) return f.GetValue(obj);
				PropertyInfo p = obj.GetType().GetProperty(field, flags);
				return p != null ? p.GetValue(obj, null) : null;
			}
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;
	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;

	public EventDelegate(Callback call) { Set(call); }
	/// <summary>A handler named by method, as a scene or prefab wires one to a component.</summary>
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }
	/// <summary>The handler's arguments, one per parameter of its method, to be set as the inspector sets them.</summary>
	public Parameter[] parameters { get { Resolve(); return mParameters; } }

	bool isValid { get { return mCallback != null ? ReferenceEquals(mTarget, null) || mTarget != null : mTarget != null && Resolve(); } }

	void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = ReferenceEquals(mTarget, null) ? null : call.Method.Name;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCallback = null;
		if (!ReferenceEquals(target, null) && !Resolve()) Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType());
	}

	bool Resolve()
	{
		if (mMethod != null) return true;
		if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName)) return false;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(flags))
				if (m.Name == mMethodName && m.ReturnType == typeof(void) && (mMethod == null || m.GetParameters().Length == 0)) mMethod = m;
		if (mMethod == null) return false;
		int count = mMethod.GetParameters().Length;
		if (mParameters == null || mParameters.Length != count)
		{
			mParameters = new Parameter[count];
			for (int i = 0; i < count; i++) mParameters[i] = new Parameter();
		}
		return true;
	}

	/// <summary>Runs the callback; false when there is nothing valid to run.</summary>
	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null) { mCallback(); return true; }
		object[] args = new object[mParameters.Length];
		for (int i = 0; i < args.Length; i++) args[i] = mParameters[i].value;
		try { mMethod.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	bool Matches(Callback call)
	{
		if (mCallback != null) return mCallback.Equals(call);
		return call != null && ReferenceEquals(call.Target, mTarget) && call.Method.Name == mMethodName;
	}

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
