// Stand-in for the Unity engine (UnityEngine): rendering, camera, physics, animation, audio, particle and GUI holders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Renderer : Component
	{
		Material shared = new Material((Shader)null);
		Material instance;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared; } set { shared = value; instance = null; } }
		// As in the engine, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (instance == null && shared != null) { instance = new Material(shared); instance.name = shared.name + " (Instance)"; shared = instance; }
				return instance;
			}
			set { shared = instance = value; }
		}
		/// <summary>
		/// Only one material is kept here, while Unity's renderer keeps every material set in the
		/// array.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
		/// <summary>
		/// The bounds are a box the size of the lossy scale at the position, as if every mesh were
		/// a unit cube, while Unity measures the mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class ScriptableObject : Object { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>
		/// Only BoxCollider overrides these, so any other collider is never hit by a raycast or
		/// found by OverlapSphere, unlike Unity.
		/// </summary>
		internal virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
		internal virtual bool Overlaps(Vector3 p, float radius) { return false; }
	}

	// An axis-aligned box in the object's local space (center/size), tested in that space.
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
				float a = (lo - oi) / di, b = (hi - oi) / di;
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || far < 0) return false;
			// A ray that starts inside the box hits at its own origin with distance 0, while
			// Unity's raycasts skip a collider that contains the origin.
			Vector3 p = t.TransformPoint(o + d * Math.Max(near, 0));
			float dist = Vector3.Distance(ray.origin, p);
			if (dist > maxDistance) return false;
			hit = new RaycastHit { point = p, distance = dist, collider = this };
			return true;
		}

		internal override bool Overlaps(Vector3 p, float radius)
		{
			Vector3 l = transform.InverseTransformPoint(p), min = center - size * 0.5f, max = center + size * 0.5f;
			Vector3 c = new Vector3(Mathf.Clamp(l.x, min.x, max.x), Mathf.Clamp(l.y, min.y, max.y), Mathf.Clamp(l.z, min.z, max.z));
			return Vector3.Distance(transform.TransformPoint(c), p) <= radius;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in EngineLoop.objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled) yield return c;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			}
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if (c.Overlaps(position, radius)) found.Add(c);
			return found.ToArray();
		}
	}

	// An orthographic camera: the view spans 2*orthographicSize world units vertically around its position.
	public class Camera : Behaviour
	{
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled) return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float PixelWidth { get { return rect.width * Screen.width; } }
		float PixelHeight { get { return rect.height * Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float aspect = PixelWidth / PixelHeight;
			var local = new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float aspect = PixelWidth / PixelHeight;
			return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3((position.x - rect.x * Screen.width) / PixelWidth, (position.y - rect.y * Screen.height) / PixelHeight, position.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(rect.x * Screen.width + v.x * PixelWidth, rect.y * Screen.height + v.y * PixelHeight, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			// The ray starts in the plane through the camera's position, not at the near clipping
			// plane as in Unity.
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
		}
	}

	// A clip as the host gives it (Animation.AddClip): no curves here, only its length in seconds.
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	// While a state plays, its time runs by speed x deltaTime (brought up to Time.time when read), and normalizedTime
	// is that time over the length of its clip (0 without one). Past its end a Once (Default) state stops and rewinds,
	// ClampForever holds the end, Loop and PingPong run on.
	public sealed class AnimationState
	{
		internal Animation animation;
		bool playing;
		float time, at, speedValue = 1f;
		public string name { get; internal set; }
		public float length { get; internal set; }
		public float speed { get { return speedValue; } set { Run(); speedValue = value; } }
		public float normalizedTime
		{
			get { Run(); return length > 0 ? time / length : 0; }
			set { Run(); time = value * length; }
		}
		public WrapMode wrapMode { get; set; }
		internal bool isPlaying { get { Run(); return playing; } }
		internal void Play() { Run(); playing = true; }
		internal void Stop() { playing = false; time = 0; }
		void Run()
		{
			if (playing)
			{
				time += speedValue * (Time.time - at);
				WrapMode m = wrapMode != WrapMode.Default ? wrapMode : animation.wrapMode;
				if (m == WrapMode.ClampForever) time = Mathf.Clamp(time, 0, length);
				else if (m != WrapMode.Loop && m != WrapMode.PingPong && (speedValue > 0 ? time >= length : speedValue < 0 && time <= 0)) Stop();
			}
			at = Time.time;
		}
	}

	// Holds the named states, each with the length of the clip the host added under its name.
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode { get; set; }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				// An unknown name makes a new empty state here, so Play never fails and always
				// returns true. In Unity the indexer gives null and Play returns false for such a
				// name.
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name, animation = this };
				return s;
			}
		}
		public void AddClip(AnimationClip clip, string newName) { this[newName].length = clip.length; }
		// a clone's states: its original's clips, none of them playing
		internal void CopyStates(Animation original)
		{
			foreach (AnimationState s in original.states.Values)
			{
				AnimationState copy = this[s.name];
				copy.length = s.length;
				copy.wrapMode = s.wrapMode;
				copy.speed = s.speed;
			}
		}
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.isPlaying) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.isPlaying; }
		/// <summary>
		/// Plays the first state added, or a state named after the game object when there is none,
		/// while Unity plays the component's default clip.
		/// </summary>
		public bool Play() { return Play(states.Count > 0 ? new List<string>(states.Keys)[0] : (gameObject.name)); }
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			foreach (AnimationState s in states.Values) if (s != st) s.Stop();
			st.Play();
			return true;
		}
		public void Stop() { foreach (AnimationState s in states.Values) s.Stop(); }
		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}

	public class AudioSource : Behaviour
	{
		float startTime;
		bool playing;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		/// <summary>
		/// This value is only stored: nothing plays on awake, and pitch does not change how long
		/// isPlaying lasts, unlike Unity.
		/// </summary>
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time < startTime + clip.length); } }
		public void Play() { playing = true; startTime = Time.time; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
	}

	public sealed class ParticleSystem : Component
	{
		public bool loop { get; set; }
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			isPlaying = true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.isPlaying = true;
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			isPlaying = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.isPlaying = false;
		}
		/// <summary>
		/// The count only grows here because no particles live or die, while Unity's count falls as
		/// particles die.
		/// </summary>
		public void Emit(int count) { particleCount += count; }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float lineSpacing { get; set; } = 1f;
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; } = new GUIStyleState();
		// No fonts here: each character is taken as 0.6 of the font size wide, a line as 1.2 high.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 12;
			return new Vector2((content.text ?? "").Length * size * 0.6f, size * 1.2f);
		}
	}

	public sealed class GUILayoutOption { }

	// Immediate-mode GUI without a screen: nothing is drawn; a button is clicked by a mouse release in its rectangle
	// (GUI's y runs down from the top of the screen).
	public class GUI
	{
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f));
		}
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		/// <summary>
		/// A click never changes the value here.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
	}
}
