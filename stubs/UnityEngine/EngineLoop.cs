// Stand-in for the Unity engine (UnityEngine): the player loop (frames, lifecycle calls, coroutines, Invoke, destroys, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		internal static float time, unscaledTime, deltaTime, timeScale = 1f;
		internal static int frameCount;
		internal static string levelName = "Start", pendingLevel;
		internal static int levelIndex;
		internal static AsyncOperation pendingOp;
		static readonly List<string> levelNames = new List<string> { "Start" };
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		/// <summary>Exceptions thrown by scripts (the engine logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Called with the level name when a level loads, after the old objects are gone and before OnLevelWasLoaded: the place to build that scene's objects.</summary>
		public static Action<string> OnSceneLoad;

		// An exception thrown on another thread (a socket's callback) is logged as a script's, and the program goes on.
		static EngineLoop()
		{
			System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Report(e); return true; });
		}

		/// <summary>
		/// The editor's part: makes an object the host built (inactive, so nothing of it has run) into the prefab
		/// asset that Resources.Load(path) hands out, out of the scene and active, as a prefab is.
		/// </summary>
		public static void AddAsset(string path, GameObject prefab)
		{
			var all = new List<GameObject>();
			Gather(prefab, all);
			foreach (GameObject go in all)
			{
				go.inScene = false;
				objects.Remove(go);
				foreach (Component c in go.components)
					if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			}
			prefab.activeSelfFlag = true;
			Resources.cache[path + "|" + typeof(GameObject).FullName] = prefab;
			Resources.cache[path + "|" + typeof(Object).FullName] = prefab;
		}

		/// <summary>Runs one frame.</summary>
		public static void Step(float deltaTime = 1f / 30f)
		{
			// Time advances only by the deltaTime passed in (one thirtieth of a second by default)
			// times timeScale, never by a real clock. No FixedUpdate or physics step runs in this
			// loop, unlike Unity.
			frameCount++;
			unscaledTime += deltaTime;
			EngineLoop.deltaTime = deltaTime * timeScale;
			time += EngineLoop.deltaTime;

			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && !b.started) { b.started = true; CallLifecycle(b, "Start"); }
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && b.started) CallLifecycle(b, "Update");
			// What the Updates instantiated starts in this frame, before the Destroys they called take effect.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && !b.started) { b.started = true; CallLifecycle(b, "Start"); }
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > time || !invokes.Contains(i)) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat >= 0) i.due += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m != null) Call(i.owner, m, null); else Debug.LogError("Trying to Invoke method: " + i.method + " couldn't be called.");
			}
			ResumeCoroutines(false);
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b) && b.started) CallLifecycle(b, "LateUpdate");
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (Runs(b)) CallLifecycle(b, "OnGUI");
			ResumeCoroutines(true);
			foreach (var d in destroyQueue.ToArray())
				if (d.Key <= time) { destroyQueue.Remove(d); DestroyNow(d.Value); }
			if (pendingLevel != null) LoadPendingLevel();
			Input.EndFrame();
		}

		/// <summary>Steps frames (sleeping ~5 ms of real time each) until the condition holds or maxSeconds of simulated time pass.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = unscaledTime + maxSeconds;
			while (!condition())
			{
				if (unscaledTime >= end) return false;
				Step();
				Thread.Sleep(5);
			}
			return true;
		}

		/// <summary>Destroys every object and clears the scene state, time and input.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Exceptions.Clear();
			time = unscaledTime = deltaTime = 0;
			timeScale = 1f;
			frameCount = 0;
			levelName = "Start";
			levelIndex = 0;
			pendingLevel = null;
			pendingOp = null;
			Input.Clear();
			Resources.cache.Clear();
			PlayerPrefs.Forget();
		}

		internal static void Report(Exception e)
		{
			lock (Exceptions) Exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.awoken && b.go.activeInHierarchy; }

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (argCount >= 0 ? n == argCount : n <= 1)
					{
						if (found == null || n == 0) found = m;
						if (n == 0 || argCount >= 0) break;
					}
				}
			methodCache[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			object r = null;
			try { r = m.Invoke(b, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			if (r is IEnumerator && !b.destroyed) b.StartCoroutine((IEnumerator)r);
			return r;
		}

		internal static void CallLifecycle(Component c, string name, params object[] args)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m != null) Call(b, m, args.Length == 0 ? null : args);
		}

		// Scene registration and activity changes.
		internal static void AddToScene(GameObject root)
		{
			var all = new List<GameObject>();
			Gather(root, all);
			foreach (GameObject go in all)
			{
				go.inScene = true;
				objects.Add(go);
				foreach (Component c in go.components)
					if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			}
			foreach (GameObject go in all)
				if (go.activeInHierarchy && !go.destroyed)
					foreach (Component c in go.components.ToArray()) Activate(c);
		}

		static void Gather(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.transform.children) Gather(t.gameObject, all);
		}

		internal static List<GameObject> ActiveTree(GameObject root)
		{
			var all = new List<GameObject>();
			Gather(root, all);
			return all.FindAll(g => g.activeInHierarchy);
		}

		internal static void Activate(Component c)
		{
			if (!c.go.inScene || c.destroyed) return;
			var b = c as MonoBehaviour;
			if (b != null && !behaviours.Contains(b)) behaviours.Add(b);
			if (!c.awoken)
			{
				c.awoken = true;
				CallLifecycle(c, "Awake");
			}
			if (b != null && b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) CallLifecycle(b, "OnEnable");
		}

		internal static void ActivityChanged(GameObject root, List<GameObject> before)
		{
			if (!root.inScene) return;
			var all = new List<GameObject>();
			Gather(root, all);
			foreach (GameObject go in all)
			{
				bool was = before.Contains(go), now = go.activeInHierarchy;
				if (was == now) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (now) { Activate(c); continue; }
					var b = c as MonoBehaviour;
					if (b == null || !b.awoken) continue;
					if (b.enabledFlag) CallLifecycle(b, "OnDisable");
					StopCoroutines(b);
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == b) co.finished = true;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.finished || co.atEndOfFrame != endOfFrame || !co.Ready) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.finished = true; continue; }
				co.Advance();
			}
			coroutines.RemoveAll(co => co.finished);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				go.transform.Detach();
				go.transform.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform)
			{
				// A Transform destroyed on its own is ignored here without a message, where Unity
				// logs an error and keeps it.
				return;
			}
			else if (obj is Component)
			{
				var c = (Component)obj;
				var b = c as MonoBehaviour;
				if (b != null && c.go.inScene && c.awoken)
				{
					if (b.enabledFlag && c.go.activeInHierarchy) CallLifecycle(b, "OnDisable");
					CallLifecycle(b, "OnDestroy");
				}
				if (b != null)
				{
					StopCoroutines(b);
					invokes.RemoveAll(i => i.owner == b);
					behaviours.Remove(b);
				}
				if (c.go.components.Count > 0 && !(c is Transform)) c.go.components.Remove(c);
			}
			obj.destroyed = true;
		}

		// Level loading: every root not kept is destroyed; kept objects below a destroyed root become roots.
		internal static AsyncOperation RequestLevel(string name)
		{
			pendingLevel = name;
			pendingOp = new AsyncOperation();
			return pendingOp;
		}

		static void LoadPendingLevel()
		{
			string name = pendingLevel;
			AsyncOperation op = pendingOp;
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || go.transform.parent != null) continue;
				if (!go.keepOnLoad) Unload(go);
			}
			if (!levelNames.Contains(name)) levelNames.Add(name);
			levelName = name;
			// The index given to OnLevelWasLoaded counts names in the order they were first
			// loaded, with Start as 0, and is not Unity's build settings index. A name never seen
			// before is just added, where Unity cannot load a level that is not in the build.
			levelIndex = levelNames.IndexOf(name);
			if (OnSceneLoad != null)
			{
				try { OnSceneLoad(name); }
				catch (Exception e) { Report(e); }
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.go.activeInHierarchy) CallLifecycle(b, "OnLevelWasLoaded", levelIndex);
			op.done = true;
		}

		static void Unload(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.keepOnLoad) child.parent = null;
				else Unload(child.gameObject);
			DestroyNow(go);
		}

		internal static void Quit()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken) CallLifecycle(b, "OnApplicationQuit");
		}
	}
}
