// Stand-in for the Unity engine (UnityEngine): WWW (real HTTP GET/POST and file:// reads) and WWWForm.
// UNITY_HOST_MAP = "host:port=127.0.0.1:port;host2=127.0.0.1:port2" sends a URL's host[:port] elsewhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static readonly ConditionalWeakTable<byte[], string> names = new ConditionalWeakTable<byte[], string>();
		readonly Task<KeyValuePair<byte[], string>> task;
		readonly string fileName;
		Texture2D tex;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			fileName = Path.GetFileNameWithoutExtension(url.Split('?')[0]);
			if (url.StartsWith("file://") || url.StartsWith("jar:file://"))
			{
				// jar:file://<apk>!/<entry>: the package is an unpacked folder here.
				string path = Path.GetFullPath(Uri.UnescapeDataString(url.Substring(url.IndexOf("file://") + 7).Replace("!/", "/")));
				task = Task.FromResult(File.Exists(path)
					? new KeyValuePair<byte[], string>(File.ReadAllBytes(path), null)
					: new KeyValuePair<byte[], string>(new byte[0], "Couldn't open file " + path));
			}
			else
				task = Fetch(MapHost(url), form);
		}

		static async Task<KeyValuePair<byte[], string>> Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null ? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				return new KeyValuePair<byte[], string>(body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
			}
			catch (Exception e)
			{
				return new KeyValuePair<byte[], string>(new byte[0], e.InnerException != null ? e.InnerException.Message : e.Message);
			}
		}

		static string MapHost(string url)
		{
			string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
			Uri u;
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
			foreach (string entry in map.Split(';'))
			{
				string[] kv = entry.Split('=');
				if (kv.Length != 2) continue;
				string from = kv[0].Trim();
				if (from != u.Host + ":" + u.Port && from != u.Host) continue;
				string[] to = kv[1].Trim().Split(':');
				var b = new UriBuilder(u) { Host = to[0] };
				if (to.Length > 1) b.Port = int.Parse(to[1]);
				return b.Uri.ToString();
			}
			return url;
		}

		internal static string NameOf(byte[] data)
		{
			string n;
			return data != null && names.TryGetValue(data, out n) ? n : "";
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? task.Result.Value : null; } }
		public byte[] bytes
		{
			get
			{
				if (!isDone) return new byte[0];
				byte[] b = task.Result.Key;
				names.AddOrUpdate(b, fileName);
				return b;
			}
		}
		public string text { get { return isDone ? Encoding.UTF8.GetString(task.Result.Key).TrimStart('\uFEFF') : ""; } }
		public Texture2D texture { get { return !isDone ? null : tex ?? (tex = Texture2D.FromBytes(bytes, fileName)); } }
		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where disposing a WWW aborts a download
		/// still in progress and releases it.
		/// </summary>
		public void Dispose() { }
	}
}
