// Stand-in for the Unity engine (UnityEngine): GameObject (components, activity, tags, layers, lookup, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, inScene, keepOnLoad;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool addToScene)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (addToScene) EngineLoop.AddToScene(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Unity rejects a layer outside 0 to 31 with an error, but any number is stored here.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and FindGameObjectsWithTag with an undefined tag
		/// just gives an empty array. Unity throws a UnityException for an undefined tag in both
		/// cases.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			List<GameObject> before = EngineLoop.ActiveTree(this);
			activeSelfFlag = value;
			EngineLoop.ActivityChanged(this, before);
		}

		/// <summary>
		/// Only an exact name is matched here, while Unity also accepts a path with slashes through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineLoop.objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in EngineLoop.objects)
				if (go.tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				// the engine's own components are named without their namespace
				Type t = a.GetType(className) ?? a.GetType("UnityEngine." + className);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return AddComponent(t);
			}
			Debug.LogError("AddComponent: class '" + className + "' not found");
			return null;
		}
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (inScene && activeInHierarchy) EngineLoop.Activate(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed) found.Add((T)(object)c);
			return found.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.tr.children) Collect(child.gameObject, includeInactive, found);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				MethodInfo m = EngineLoop.FindMethod(b.GetType(), methodName, -1);
				if (m == null) continue;
				received = true;
				EngineLoop.Call(b, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
