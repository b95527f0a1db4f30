// Stand-in for the Unity engine (UnityEngine): Resources, AssetBundle and the asset types (TextAsset, Texture2D, AudioClip, Material, Shader, Font).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] png;
		public Texture2D(int width, int height) { w = width; h = height; }

		// Reads the size from a PNG header; other data gives the engine's 8x8 placeholder.
		internal static Texture2D FromBytes(byte[] data, string name)
		{
			// Only a PNG header gives a size; a .jpg that AssetFromFile sends here becomes an 8x8
			// texture with no pixel data, where Unity imports it at its real size.
			bool isPng = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P';
			var t = new Texture2D(isPng ? BigEndian(data, 16) : 8, isPng ? BigEndian(data, 20) : 8) { png = isPng ? data : null };
			t.name = name;
			return t;
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		public byte[] EncodeToPNG()
		{
			if (png != null) return png;
			var raw = new MemoryStream();
			for (int y = 0; y < h; y++) { raw.WriteByte(0); raw.Write(new byte[w * 4], 0, w * 4); }
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png2 = new MemoryStream();
			png2.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png2, "IHDR", ihdr);
			Chunk(png2, "IDAT", z.ToArray());
			Chunk(png2, "IEND", new byte[0]);
			return png2.ToArray();
		}
		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			Put(head, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			byte[] c = new byte[4];
			Put(c, 0, (int)~crc);
			s.Write(c, 0, 4);
		}
	}

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Nothing here sets this, so clips made by Resources or bundles report a length of 0,
		/// unlike Unity, which gives the clip's duration.
		/// </summary>
		public float length { get; internal set; }
	}

	public sealed class Shader : Object
	{
	}

	public sealed class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			props = new Dictionary<string, object>(source.props);
			renderQueue = source.renderQueue;
			name = source.name;
		}
		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (Color)v : Color.white; }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
		public float GetFloat(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (float)v : 0f; }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public Texture GetTexture(string propertyName) { object v; return props.TryGetValue(propertyName, out v) ? (Texture)v : null; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
	}

	public sealed class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		// Reads <resources path>/<path> with any extension; a folder or a missing file gives null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object found;
			if (cache.TryGetValue(key, out found) && found) return found;
			string full = Path.Combine(Application.resourcesPath, path);
			string dir = Path.GetDirectoryName(full), file = null;
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
					if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta")) { file = f; break; }
			if (file == null && File.Exists(full)) file = full;
			if (file == null) return null;
			found = AssetFromFile(file, systemTypeInstance);
			if (found != null) cache[key] = found;
			return found;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			string p = assetPath.Replace('\\', '/');
			int i = p.IndexOf("Resources/");
			if (i >= 0) p = p.Substring(i + "Resources/".Length);
			if (Path.HasExtension(p)) p = p.Substring(0, p.Length - Path.GetExtension(p).Length);
			return Load(p, type);
		}

		/// <summary>
		/// Empty in this stub: the asset stays in the cache and later loads return it, unlike
		/// Unity, which frees it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static Object AssetFromFile(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(Object))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				type = ext == ".prefab" ? typeof(GameObject) : ext == ".png" || ext == ".jpg" ? typeof(Texture2D)
					: ext == ".mp3" || ext == ".wav" || ext == ".ogg" ? typeof(AudioClip) : ext == ".mat" ? typeof(Material) : typeof(TextAsset);
			}
			// Any file is made into whatever type is asked for (a .png asked for as TextAsset
			// gives its raw bytes as text), where Unity returns null when the asset at the path is
			// of another type.
			return MakeAsset(type, name, File.ReadAllBytes(file));
		}

		// A fresh asset of the asked type standing for a file or a bundle entry (assets are not in the scene).
		internal static Object MakeAsset(Type type, string name, byte[] data)
		{
			Object o;
			// A prefab file gives an empty GameObject named after the file, without the components
			// and children Unity would load.
			if (type == typeof(GameObject)) o = new GameObject(name, false);
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = Texture2D.FromBytes(data, name);
			else if (type == typeof(TextAsset)) o = new TextAsset { data = data ?? new byte[0] };
			else if (type == typeof(AudioClip)) o = new AudioClip();
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else if (type == typeof(Font)) o = new Font();
			else if (type == typeof(Shader)) o = new Shader();
			else return null;
			o.name = name;
			return o;
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	// A bundle file here is a placeholder: loading an asset from it gives a fresh blank asset of the asked type.
	// The main asset's type is the first asset type named in the file's text (GameObject when none is named);
	// a GameObject main asset, or a GameObject loaded by name, is the prefab the host gave under that name (EngineLoop.AddAsset), if any.
	public sealed class AssetBundle : Object
	{
		byte[] data;
		Object main;

		internal static AssetBundle FromBytes(byte[] data, string name) { return new AssetBundle { data = data ?? new byte[0], name = name ?? "" }; }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			// The request is done at once here, while in Unity it completes over later frames.
			return new AssetBundleCreateRequest { assetBundle = FromBytes(binary, WWW.NameOf(binary)), done = true };
		}

		public Object mainAsset
		{
			get
			{
				if (main) return main;
				string text = Encoding.UTF8.GetString(data);
				Type type = typeof(GameObject);
				int best = int.MaxValue;
				foreach (Type t in new[] { typeof(GameObject), typeof(Texture2D), typeof(TextAsset), typeof(AudioClip), typeof(Material) })
				{
					int i = text.IndexOf(t.Name, StringComparison.Ordinal);
					if (i >= 0 && i < best) { best = i; type = t; }
				}
				Object prefab = type == typeof(GameObject) ? Prefab(name) : null;
				if (prefab) return prefab;
				main = Resources.MakeAsset(type, name, data);
				return main;
			}
		}
		/// <summary>
		/// True for any name until the bundle is unloaded; Unity checks the bundle's contents.
		/// </summary>
		public bool Contains(string name) { return !destroyed; }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			if (type == typeof(Object)) return mainAsset;
			Object prefab = type == typeof(GameObject) ? Prefab(name) : null;
			return prefab ? prefab : Resources.MakeAsset(type, name, data);
		}
		static Object Prefab(string name)
		{
			Object prefab;
			return Resources.cache.TryGetValue(name + "|" + typeof(GameObject).FullName, out prefab) ? prefab : null;
		}
		public Object[] LoadAll() { return new[] { mainAsset }; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && main) main.destroyed = true;
			destroyed = true;
		}
	}
}
