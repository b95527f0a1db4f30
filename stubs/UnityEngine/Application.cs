// Stand-in for the Unity engine (UnityEngine): Application, Time, PlayerPrefs, Debug, Screen, Input, Handheld, Social.
// The game runs as a player (Application.isEditor is false) on the editor's platform (OSXEditor), so the native SDK's
// calls and the store are skipped as they are off the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Chinese = 6, English = 10 }
	public enum KeyCode { Escape = 27 }
	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFit = 1 }

	public sealed class Application
	{
		static string Setting(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}
		internal static string resourcesPath { get { return Setting("UNITY_RESOURCES_PATH", Path.Combine(AppContext.BaseDirectory, "Resources")); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.OSXEditor; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// This stub always reports a local network, unlike Unity, which reports the device's
		/// actual connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string dataPath { get { return resourcesPath + "/Data"; } }
		public static string persistentDataPath
		{
			get
			{
				string p = Setting("UNITY_PERSISTENT_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "PersistentData"));
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string loadedLevelName { get { return EngineLoop.levelName; } }
		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.RequestLevel(name); }
		/// <summary>
		/// Only logs the address in this stub; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.Quit();
		}
	}

	public sealed class Time
	{
		public static float time { get { return EngineLoop.time; } }
		public static float deltaTime { get { return EngineLoop.deltaTime; } }
		public static float realtimeSinceStartup { get { return EngineLoop.unscaledTime; } }
		public static int frameCount { get { return EngineLoop.frameCount; } }
		public static float timeScale { get { return EngineLoop.timeScale; } set { EngineLoop.timeScale = value; } }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	// Kept in <persistentDataPath>/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line per key (escaped).
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				string path = FilePath;
				if (prefs != null && loadedFrom == path) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] f = line.Split('\t');
						if (f.Length != 3) continue;
						string key = Uri.UnescapeDataString(f[1]), val = Uri.UnescapeDataString(f[2]);
						if (f[0] == "i") prefs[key] = int.Parse(val);
						else if (f[0] == "f") prefs[key] = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
						else prefs[key] = val;
					}
				return prefs;
			}
		}

		internal static void Forget() { prefs = null; }
		/// <summary>
		/// Every set writes the file at once in this stub, while Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T fallback) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : fallback; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static string GetString(string key) { return Get(key, ""); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var p in Prefs)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string val = p.Value is float ? ((float)p.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : p.Value.ToString();
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(p.Key)).Append('\t').Append(Uri.EscapeDataString(val)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public sealed class Screen
	{
		/// <summary>
		/// The size is fixed at 640 by 960 until SetResolution in this stub, whereas Unity reports
		/// the real window or display size.
		/// </summary>
		static int w = 640, h = 960;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	// Input state that a host or test sets; the Down/Up edges last until the end of the next frame.
	public sealed class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (held[button] == pressed) return;
			held[button] = pressed;
			if (pressed) down[button] = true; else up[button] = true;
		}
		public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }

		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }
		// "Fire1" is the engine's default binding of the left mouse button.
		public static bool GetButton(string buttonName) { return buttonName == "Fire1" && held[0]; }
		public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && down[0]; }
		public static bool GetButtonUp(string buttonName) { return buttonName == "Fire1" && up[0]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void EndFrame()
		{
			Array.Clear(down, 0, 3);
			Array.Clear(up, 0, 3);
			keysDown.Clear();
		}
		internal static void Clear()
		{
			EndFrame();
			Array.Clear(held, 0, 3);
			mousePosition = Vector3.zero;
		}
	}

	public sealed class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}
	}

	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser { public string id { get { return "0"; } } }
		static readonly LocalUser user = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return user; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string id { get; } }
	public interface ILocalUser : IUserProfile { }
}
