// Stand-in for the Unity engine (UnityEngine): the base Object (identity, destroyed-equals-null, Destroy, Instantiate by cloning) and attributes.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal int id = Interlocked.Increment(ref lastId);
		internal bool destroyed;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return this == (other as Object); }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) EngineLoop.destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			var typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static Object Instantiate(Object original) { return Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				// Objects that are neither a GameObject nor a Component get only a shallow
				// MemberwiseClone here, so their reference fields are shared with the original (a
				// cloned Material keeps the same property dictionary, and SetColor on one changes
				// both), while Unity gives an independent copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.id = Interlocked.Increment(ref lastId);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			foreach (var pair in map)
				if (pair.Key is Animation) ((Animation)pair.Value).CopyStates((Animation)pair.Key);
			root.name = src.name + "(Clone)";
			if (place)
			{
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			EngineLoop.AddToScene(root);
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeSelfFlag = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			if (parent != null) t.AttachTo(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				// a disabled component stays disabled in the clone, as the engine copies it
				if (c is Behaviour) ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in s.children) CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly object Keep = new object();

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field, private and [NonSerialized] ones included, is carried
					// over here, while Unity copies only serialized fields and leaves the rest at
					// the values a new instance gets.
					object v = CopyValue(f.GetValue(src), map);
					if (v != Keep) f.SetValue(dst, v);
				}
		}

		// Copies a field value the way the engine's serializer does: object references inside the clone are
		// re-pointed, arrays, lists and [Serializable] game classes are copied, other references are not carried over.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			Type t = v.GetType();
			if (v is Array)
			{
				var a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), map);
					copy.SetValue(e == Keep ? null : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				map[v] = list;
				foreach (object e in (IList)v)
				{
					object c = CopyValue(e, map);
					list.Add(c == Keep ? null : c);
				}
				return list;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				// Because of the map, references shared between plain serializable objects, cyclic
				// ones included, stay shared in the clone, and a null field stays null; Unity's
				// serializer gives each field its own copy and fills a null one with a new
				// instance.
				map[v] = copy;
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object e = CopyValue(f.GetValue(v), map);
						f.SetValue(copy, e == Keep ? null : e);
					}
				return copy;
			}
			return Keep;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
