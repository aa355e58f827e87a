// Stand-in for the engine (UnityEngine): GameObject, its components, activation and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal string sceneName;
		bool active = true;

		public Transform transform { get; private set; }
		public int layer { get; set; }
		public string tag { get; set; }
		public bool isStatic { get; set; }
		public GameObject gameObject { get { return this; } }
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(sceneName); } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { ActivateTree(); }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AttachSilently(t);
			ActivateTree();
		}
		internal GameObject(string name, bool silent)
		{
			this.name = name;
			tag = "Untagged";
			transform = new Transform();
			transform.Bind(this);
			components.Add(transform);
			sceneName = SceneManagement.SceneManager.activeSceneName;
			EngineLoop.Register(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			var before = new List<KeyValuePair<GameObject, bool>>();
			CollectStates(before);
			active = value;
			ApplyTransitions(before);
		}
		internal void SetActiveSilently(bool value) { active = value; }

		internal void CollectStates(List<KeyValuePair<GameObject, bool>> states)
		{
			states.Add(new KeyValuePair<GameObject, bool>(this, activeInHierarchy));
			foreach (Transform child in transform.children) child.gameObject.CollectStates(states);
		}

		internal static void ApplyTransitions(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (var pair in before)
			{
				GameObject go = pair.Key;
				if (go.destroyed) continue;
				bool now = go.activeInHierarchy;
				if (now == pair.Value) continue;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (now) b.OnActivated(); else b.OnDeactivated();
				}
			}
		}

		// Awake and OnEnable for a freshly built tree that is active.
		internal void ActivateTree()
		{
			var before = new List<KeyValuePair<GameObject, bool>>();
			CollectStates(before);
			for (int i = 0; i < before.Count; i++) before[i] = new KeyValuePair<GameObject, bool>(before[i].Key, false);
			ApplyTransitions(before);
		}

		internal Component AttachSilently(Type type)
		{
			if (type == typeof(Transform)) return transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null) AttachSilently(r);
			Component c = (Component)Activator.CreateInstance(type, true);
			if (c is MonoBehaviour) SerializedDefaults.Fill(c, 0);
			c.Bind(this);
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = AttachSilently(type);
			Behaviour b = c as Behaviour;
			if (b != null && activeInHierarchy) b.OnActivated();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { var l = new List<Component>(); Collect(type, l, false, true, false); return l.ToArray(); }
		public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(type, l, includeInactive, true, true);
			return l.Count > 0 ? l[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(type, l, includeInactive, true, true);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return Cast<T>(GetComponentsInChildren(typeof(T), false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var l = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.GetComponents(type));
			return l.ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Cast<T>(GetComponentsInParent(typeof(T), includeInactive)); }

		void Collect(Type type, List<Component> into, bool includeInactive, bool self, bool children)
		{
			if (!includeInactive && !activeInHierarchy && children) return;
			if (self)
				foreach (Component c in components)
					if (!c.destroyed && type.IsInstanceOfType(c)) into.Add(c);
			if (children)
				foreach (Transform child in transform.children)
					child.gameObject.Collect(type, into, includeInactive, true, true);
		}

		static T[] Cast<T>(Component[] cs)
		{
			T[] r = new T[cs.Length];
			for (int i = 0; i < cs.Length; i++) r[i] = (T)(object)cs[i];
			return r;
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && mb.SendMessageToSelf(methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in EngineLoop.AllGameObjects())
					if (go.activeInHierarchy && go.transform.parent == null && go.name == parts[0])
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.activeInHierarchy && go.tag == tag) l.Add(go);
			return l.ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			bool wasActive = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && wasActive) b.OnDeactivated();
			}
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) mb.CallMessage("OnDestroy");
				c.destroyed = true;
			}
			transform.SetParentSilently(null);
			destroyed = true;
			EngineLoop.Unregister(this);
		}

		internal void RemoveComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && activeInHierarchy) b.OnDeactivated();
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken) mb.CallMessage("OnDestroy");
			c.destroyed = true;
			components.Remove(c);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
