// Stand-in for the engine (UnityEngine): the base of every engine object, with the engine's
// null rule (a destroyed object equals null), Instantiate, Destroy and the Find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return this == (other as Object) && (other is Object || other == null); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Clones: a GameObject with its children, components and field values; references inside
		// the cloned hierarchy point at the clones.
		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = (Object)original.MemberwiseCloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneHierarchy(source, null, map);
			clone.name = source.name + "(Clone)";
			Cloner.CopyFields(map);
			clone.ActivateTree();
			return go != null ? (Object)clone : map[comp];
		}

		object MemberwiseCloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++nextId);
			return copy;
		}

		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			Object o = Instantiate(original);
			Transform t = TransformOf(o);
			if (t != null && parent != null) t.SetParent(parent, instantiateInWorldSpace);
			return o;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = TransformOf(o);
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object o = Instantiate(original);
			Transform t = TransformOf(o);
			if (t != null) { if (parent != null) t.SetParent(parent, false); t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object { return (T)Instantiate((Object)original, parent, worldSpace); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

		static Transform TransformOf(Object o)
		{
			if (o is GameObject) return ((GameObject)o).transform;
			if (o is Component) return ((Component)o).transform;
			return null;
		}

		// Destroyed at the end of the frame (or after t seconds).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = TransformOf(target);
			if (t != null) t.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindAll(type)) return o;
			return null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(FindAll(type)).ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Object o in FindAll(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	// What the engine's serializer gives a script's fields: a serialized field is never null; a
	// string is empty, an array or list empty, an object of a serializable class made with its own
	// defaults (to the serializer's depth limit). Object references stay null.
	static class SerializedDefaults
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Fill(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (f.GetValue(target) != null) continue;
					object value = Default(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
		}

		static object Default(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 && Serialized(type.GetElementType()) ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(type.GetGenericArguments()[0]) ? Activator.CreateInstance(type) : null;
			if (depth >= 7 || !type.IsClass || !PlainSerializable(type) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object value = Activator.CreateInstance(type);
			Fill(value, depth + 1);
			return value;
		}

		internal static bool PlainSerializable(Type type)
		{
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType
				&& !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
		}

		static bool Serialized(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) || PlainSerializable(type);
		}
	}

	// Copies a hierarchy for Instantiate: objects first, then field values with references remapped.
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name, true);
			clone.SetActiveSilently(source.activeSelf);
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			Transform ct = clone.transform;
			ct.SetParentSilently(parent);
			ct.localPosition = source.transform.localPosition;
			ct.localRotation = source.transform.localRotation;
			ct.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = clone.AttachSilently(c.GetType());
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray())
				CloneHierarchy(child.gameObject, ct, map);
			return clone;
		}

		internal static void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (var pair in map)
			{
				Component src = pair.Key as Component;
				if (src == null || src is Transform) continue;
				for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Fields))
					{
						if (f.IsInitOnly || f.IsLiteral || f.DeclaringType.Assembly == typeof(Object).Assembly && f.DeclaringType.Namespace == "UnityEngine" && IsEngineInternal(f)) continue;
						f.SetValue(pair.Value, Remap(f.GetValue(src), map, Serialized(f) ? 0 : MaxDepth));
					}
				}
				((Component)pair.Value).CopyEngineState(src);
			}
		}

		const int MaxDepth = 7;

		static bool Serialized(FieldInfo f) { return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized; }

		static readonly MethodInfo MemberwiseCopy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static bool IsEngineInternal(FieldInfo f) { return f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour); }

		static object Remap(object value, Dictionary<Object, Object> map, int depth = 0)
		{
			if (value == null) return null;
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null))
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map, depth));
				return list;
			}
			// An object of a serializable class in a serialized field is serialized data: the clone
			// gets its own copy, its references remapped too (to the serializer's depth limit).
			if (depth < MaxDepth && type.IsClass && SerializedDefaults.PlainSerializable(type))
			{
				object copy = MemberwiseCopy.Invoke(value, null);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
						if (!f.IsLiteral) f.SetValue(copy, Remap(f.GetValue(value), map, Serialized(f) ? depth + 1 : MaxDepth));
				return copy;
			}
			return value;
		}
	}
}
