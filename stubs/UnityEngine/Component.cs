// Stand-in for the engine (UnityEngine): Component, Behaviour and MonoBehaviour with the engine's
// messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Component ties itself to its GameObject through Bind, which then calls OnBound, and forwards
	/// lookups and messages to that owner; Behaviour turns activation and enable changes into
	/// Awoken, Enabled, Disabled and Deactivated calls, which MonoBehaviour maps to Awake,
	/// OnEnable, OnDisable and stopping coroutines, finding messages by reflection and handing
	/// coroutines and Invoke to EngineLoop.
	/// </summary>
	public class Component : Object
	{
		GameObject owner;

		internal void Bind(GameObject go) { owner = go; OnBound(); }
		internal virtual void OnBound() { }
		internal virtual void CopyEngineState(Component source) { }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }
		public override string name { get { return owner == null ? base.name : owner.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return owner.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return owner.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t) { return owner.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return owner.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return owner.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
			// destroy a Transform and logs an error saying to destroy the GameObject instead.
			if (this is Transform) { owner.DestroyNow(); return; }
			owner.RemoveComponent(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (!awoken || gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Enabled(); else Disabled();
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }

		internal override void CopyEngineState(Component source) { isEnabled = ((Behaviour)source).isEnabled; }

		internal void OnActivated()
		{
			if (!awoken) { awoken = true; Awoken(); }
			if (isEnabled && !destroyed && gameObject.activeInHierarchy) Enabled();
		}
		internal void OnDeactivated()
		{
			if (awoken && isEnabled) Disabled();
			Deactivated();
		}
		internal virtual void Awoken() { }
		internal virtual void Enabled() { }
		internal virtual void Disabled() { }
		internal virtual void Deactivated() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		bool startQueued;

		/// <summary>
		/// A plain flag that starts false and affects nothing here, whereas Unity's useGUILayout
		/// starts true and controls whether the GUI layout pass runs.
		/// </summary>
		public bool useGUILayout { get; set; }

		internal override void OnBound() { EngineLoop.Register(this); }
		internal override void Awoken() { CallMessage("Awake"); }
		internal override void Enabled()
		{
			if (!startQueued) { startQueued = true; EngineLoop.QueueStart(this); }
			CallMessage("OnEnable");
		}
		internal override void Disabled() { CallMessage("OnDisable"); }
		internal override void Deactivated() { StopAllCoroutines(); }

		public static void print(object message) { Debug.Log(message); }

		// Messages: found by name through the class hierarchy, private ones included.
		static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo FindMessage(Type type, string name, int argCount)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (messageCache.TryGetValue(key, out found)) return found;
			MethodInfo exact = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && exact == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Methods))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == argCount) { exact = m; break; }
					if (n == 0 && found == null) found = m;
				}
			found = exact ?? found;
			messageCache[key] = found;
			return found;
		}
		internal bool HasMessage(string name) { return FindMessage(GetType(), name, 0) != null; }

		internal bool CallMessage(string name, params object[] args)
		{
			MethodInfo m = FindMessage(GetType(), name, args.Length);
			if (m == null) return false;
			Invoke(m, args);
			return true;
		}
		internal bool SendMessageToSelf(string name, object value)
		{
			MethodInfo m = FindMessage(GetType(), name, 1);
			if (m == null) return false;
			Invoke(m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
			return true;
		}
		void Invoke(MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(this, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !destroyed) StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
			catch (ArgumentException e) { Debug.LogException(e, this); }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMessage(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
			if (!gameObject.activeInHierarchy) return null;
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
	}
}
