// Stand-in for Boomlagoon JSON (namespace Boomlagoon.JSON): a JSON object model that parses and
// writes real JSON, handing the text work on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; private set; }
		public double Number { get; private set; }
		public JSONObject Obj { get; private set; }
		public JSONArray Array { get; private set; }
		public bool Boolean { get; private set; }

		JSONValue(JSONValueType type) { Type = type; }

		public static implicit operator JSONValue(string value) { return value == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.String) { Str = value }; }
		public static implicit operator JSONValue(double value) { return new JSONValue(JSONValueType.Number) { Number = value }; }
		public static implicit operator JSONValue(bool value) { return new JSONValue(JSONValueType.Boolean) { Boolean = value }; }
		public static implicit operator JSONValue(JSONObject value) { return value == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.Object) { Obj = value }; }
		public static implicit operator JSONValue(JSONArray value) { return value == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.Array) { Array = value }; }

		public override string ToString() { return Json.Write(this); }

		internal static JSONValue FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return JSONObject.FromToken((JObject)token);
				case JTokenType.Array: return JSONArray.FromToken((JArray)token);
				case JTokenType.Integer:
				case JTokenType.Float: return token.Value<double>();
				case JTokenType.Boolean: return token.Value<bool>();
				case JTokenType.Null:
				case JTokenType.Undefined: return new JSONValue(JSONValueType.Null);
				case JTokenType.String: return token.Value<string>();
				default: return token.ToString();
			}
		}

		internal void WriteTo(JsonWriter writer)
		{
			switch (Type)
			{
				case JSONValueType.String: writer.WriteValue(Str); break;
				case JSONValueType.Number:
					// Whole numbers are written without a fraction.
					if (Number == global::System.Math.Floor(Number) && global::System.Math.Abs(Number) < 1e15) writer.WriteValue((long)Number);
					else writer.WriteValue(Number);
					break;
				case JSONValueType.Boolean: writer.WriteValue(Boolean); break;
				case JSONValueType.Object: Obj.WriteTo(writer); break;
				case JSONValueType.Array: Array.WriteTo(writer); break;
				default: writer.WriteNull(); break;
			}
		}
	}

	/// <summary>Keys keep the order they were added in; adding an existing key replaces its value.</summary>
	public class JSONObject
	{
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		public void Add(string key, JSONValue value)
		{
			if (!values.ContainsKey(key)) keys.Add(key);
			values[key] = value;
		}

		public bool ContainsKey(string key) { return values.ContainsKey(key); }

		JSONValue Find(string key)
		{
			JSONValue value;
			return key != null && values.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>The getters answer the type's empty value (null, 0, false) for a missing key or one of another type.</summary>
		public string GetString(string key) { JSONValue v = Find(key); return v != null && v.Type == JSONValueType.String ? v.Str : null; }
		/// <summary>
		/// A missing key gives 0 here, unlike Boomlagoon, whose GetNumber logs an error and gives
		/// NaN.
		/// </summary>
		public double GetNumber(string key) { JSONValue v = Find(key); return v != null && v.Type == JSONValueType.Number ? v.Number : 0d; }
		public bool GetBoolean(string key) { JSONValue v = Find(key); return v != null && v.Type == JSONValueType.Boolean && v.Boolean; }
		public JSONArray GetArray(string key) { JSONValue v = Find(key); return v != null && v.Type == JSONValueType.Array ? v.Array : null; }

		/// <summary>Null when the text is not valid JSON or is not an object.</summary>
		public static JSONObject Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) return null;
			try
			{
				// Dates are left as the strings they were written as.
				using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
				{
					JObject obj = JToken.ReadFrom(reader) as JObject;
					while (reader.Read())
						if (reader.TokenType != JsonToken.Comment) return null;
					return obj == null ? null : FromToken(obj);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public override string ToString() { return Json.Write(this); }

		internal static JSONObject FromToken(JObject token)
		{
			JSONObject result = new JSONObject();
			foreach (JProperty property in token.Properties()) result.Add(property.Name, JSONValue.FromToken(property.Value));
			return result;
		}

		internal void WriteTo(JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (string key in keys)
			{
				writer.WritePropertyName(key);
				values[key].WriteTo(writer);
			}
			writer.WriteEndObject();
		}
	}

	public class JSONArray : IEnumerable<JSONValue>
	{
		readonly List<JSONValue> items = new List<JSONValue>();

		public void Add(JSONValue value) { items.Add(value); }

		public IEnumerator<JSONValue> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

		public override string ToString() { return Json.Write(this); }

		internal static JSONArray FromToken(JArray token)
		{
			JSONArray result = new JSONArray();
			foreach (JToken item in token) result.Add(JSONValue.FromToken(item));
			return result;
		}

		internal void WriteTo(JsonWriter writer)
		{
			writer.WriteStartArray();
			foreach (JSONValue item in items) item.WriteTo(writer);
			writer.WriteEndArray();
		}
	}

	static class Json
	{
		internal static string Write(object value)
		{
			StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
			using (JsonTextWriter writer = new JsonTextWriter(text))
			{
				JSONObject obj = value as JSONObject;
				JSONArray arr = value as JSONArray;
				if (obj != null) obj.WriteTo(writer);
				else if (arr != null) arr.WriteTo(writer);
				else ((JSONValue)value).WriteTo(writer);
			}
			return text.ToString();
		}
	}
}
