// Stand-in for the Boomlagoon JSON asset (Boomlagoon.JSON), not the original: a JSON object with
// the members JSONPlayerPrefs uses. Parsing and writing hand on to System.Text.Json. Keys keep the
// order they were added in.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public class JSONObject
	{
		readonly OrderedDictionary<string, JSONValue> values = new OrderedDictionary<string, JSONValue>();

		public JSONObject()
		{
		}

		/// <summary>The value under key, or null when there is none. Setting adds or replaces.</summary>
		public JSONValue this[string key]
		{
			get
			{
				JSONValue value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set
			{
				values[key] = value;
			}
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		/// <summary>Adds the value under key (replacing one already there).</summary>
		public void Add(string key, JSONValue value)
		{
			values[key] = value;
		}

		public void Remove(string key)
		{
			values.Remove(key);
		}

		/// <summary>The string under key; null when the key is missing or its value is not a string.</summary>
		public string GetString(string key)
		{
			JSONValue value = this[key];
			return value != null && value.Type == JSONValueType.String ? value.Str : null;
		}

		/// <summary>The number under key; NaN when the key is missing or its value is not a number.</summary>
		public double GetNumber(string key)
		{
			JSONValue value = this[key];
			return value != null && value.Type == JSONValueType.Number ? value.Number : double.NaN;
		}

		/// <summary>
		/// The object the JSON text holds; null (with an error logged) when the text is not JSON or
		/// is not an object.
		/// </summary>
		public static JSONObject Parse(string text)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					if (document.RootElement.ValueKind == JsonValueKind.Object)
					{
						return FromElement(document.RootElement);
					}
				}
				UnityEngine.Debug.LogError("JSONObject.Parse: the text is not a JSON object");
			}
			catch (JsonException e)
			{
				UnityEngine.Debug.LogError("JSONObject.Parse: " + e.Message);
			}
			return null;
		}

		/// <summary>The object as JSON text (compact, UTF-8 characters unescaped).</summary>
		public override string ToString()
		{
			return Write(new JSONValue(this));
		}

		internal static JSONObject FromElement(JsonElement element)
		{
			JSONObject obj = new JSONObject();
			foreach (JsonProperty property in element.EnumerateObject())
			{
				obj.values[property.Name] = JSONValue.FromElement(property.Value);
			}
			return obj;
		}

		internal void WriteTo(Utf8JsonWriter writer)
		{
			writer.WriteStartObject();
			foreach (KeyValuePair<string, JSONValue> pair in values)
			{
				writer.WritePropertyName(pair.Key);
				if (pair.Value == null)
				{
					writer.WriteNullValue();
				}
				else
				{
					pair.Value.WriteTo(writer);
				}
			}
			writer.WriteEndObject();
		}

		internal static string Write(JSONValue value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions();
				options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				{
					value.WriteTo(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}
	}
}
