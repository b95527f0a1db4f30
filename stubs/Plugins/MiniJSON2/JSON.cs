// Stands in for the MiniJSON2 plug-in: a JSON object wrapper (parsing and writing through System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace MiniJSON2
{
	public class JSON
	{
		// Objects are kept as JSON, arrays as List<object>, integers as long, other numbers as double.
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		// Text that is not a JSON object leaves the fields empty.
		public string serialized
		{
			get
			{
				return Text(this);
			}
			set
			{
				fields = new Dictionary<string, object>();
				JSON parsed;
				try
				{
					using (JsonDocument doc = JsonDocument.Parse(value))
						parsed = Read(doc.RootElement) as JSON;
				}
				catch (Exception e) when (e is JsonException || e is ArgumentNullException)
				{
					return;
				}
				if (parsed != null)
					fields = parsed.fields;
			}
		}

		public object this[string fieldName]
		{
			get
			{
				object v;
				return fields.TryGetValue(fieldName, out v) ? v : null;
			}
			set
			{
				fields[fieldName] = value;
			}
		}

		public int ToInt(string fieldName)
		{
			return IntOf(this[fieldName]);
		}

		public float ToFloat(string fieldName)
		{
			return FloatOf(this[fieldName]);
		}

		public bool ToBoolean(string fieldName)
		{
			return BoolOf(this[fieldName]);
		}

		public string ToString(string fieldName)
		{
			return StringOf(this[fieldName]);
		}

		public JSON ToJSON(string fieldName)
		{
			return JsonOf(this[fieldName]);
		}

		// A missing field gives an empty array.
		public T[] ToArray<T>(string fieldName)
		{
			IEnumerable list = this[fieldName] as IEnumerable;
			if (list == null || list is string)
				return new T[0];
			List<T> ret = new List<T>();
			foreach (object v in list)
				ret.Add((T)Convert(v, typeof(T)));
			return ret.ToArray();
		}

		public static implicit operator Vector3(JSON json)
		{
			return new Vector3(json.ToFloat("x"), json.ToFloat("y"), json.ToFloat("z"));
		}

		public static explicit operator JSON(Vector3 v)
		{
			JSON json = new JSON();
			json["x"] = v.x;
			json["y"] = v.y;
			json["z"] = v.z;
			return json;
		}

		static object Convert(object v, Type t)
		{
			if (t == typeof(int)) return IntOf(v);
			if (t == typeof(float)) return FloatOf(v);
			if (t == typeof(bool)) return BoolOf(v);
			if (t == typeof(string)) return StringOf(v);
			if (t == typeof(JSON)) return JsonOf(v);
			if (t == typeof(Vector3)) return (Vector3)JsonOf(v);
			return System.Convert.ChangeType(v, t, inv);
		}

		static int IntOf(object v)
		{
			if (v == null) return 0;
			if (v is bool) return (bool)v ? 1 : 0;
			if (v is string) return (int)double.Parse((string)v, inv);
			if (v is double || v is float) return (int)System.Convert.ToDouble(v, inv);
			return System.Convert.ToInt32(v, inv);
		}

		static float FloatOf(object v)
		{
			if (v == null) return 0f;
			if (v is bool) return (bool)v ? 1f : 0f;
			return System.Convert.ToSingle(v, inv);
		}

		static bool BoolOf(object v)
		{
			if (v == null) return false;
			if (v is bool) return (bool)v;
			if (v is string) return (string)v == "true" || (string)v == "True" || (string)v == "1";
			return System.Convert.ToDouble(v, inv) != 0;
		}

		// Objects and arrays give their JSON text; a missing field gives "".
		static string StringOf(object v)
		{
			if (v == null) return "";
			if (v is string) return (string)v;
			if (v is JSON) return Text(v);
			if (v is IEnumerable) return Text(v);
			if (v is bool) return (bool)v ? "true" : "false";
			return System.Convert.ToString(v, inv);
		}

		static JSON JsonOf(object v)
		{
			IDictionary dict = v as IDictionary;
			if (dict == null) return v as JSON;
			JSON json = new JSON();
			foreach (DictionaryEntry e in dict)
				json[e.Key.ToString()] = e.Value;
			return json;
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				JSON json = new JSON();
				foreach (JsonProperty p in e.EnumerateObject())
					json.fields[p.Name] = Read(p.Value);
				return json;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Read(item));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.TryGetInt64(out l)) return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			}
			return null;
		}

		static string Text(object v)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, v);
				}
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is JSON) Write(w, ((JSON)v).fields);
			else if (v is Vector3) Write(w, (JSON)(Vector3)v);
			else if (v is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry e in (IDictionary)v)
				{
					w.WritePropertyName(e.Key.ToString());
					Write(w, e.Value);
				}
				w.WriteEndObject();
			}
			else if (v is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)v)
					Write(w, item);
				w.WriteEndArray();
			}
			else if (v is float) w.WriteNumberValue((float)v);
			else if (v is double) w.WriteNumberValue((double)v);
			else if (v is decimal) w.WriteNumberValue((decimal)v);
			else w.WriteNumberValue(System.Convert.ToInt64(v, inv));
		}
	}
}
