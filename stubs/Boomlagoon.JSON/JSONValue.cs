// Stand-in for the Boomlagoon JSON asset (Boomlagoon.JSON), not the original: a value of a JSON
// object, made implicitly from strings and numbers, as JSONPlayerPrefs does with
// `obj[key] = value` and `obj.Add(key, value)`.
using System.Text.Json;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Null
	}

	public class JSONValue
	{
		public JSONValueType Type { get; private set; }
		public string Str { get; private set; }
		public double Number { get; private set; }
		public JSONObject Obj { get; private set; }

		public JSONValue(string value)
		{
			if (value == null)
			{
				Type = JSONValueType.Null;
			}
			else
			{
				Type = JSONValueType.String;
				Str = value;
			}
		}

		public JSONValue(double value)
		{
			Type = JSONValueType.Number;
			Number = value;
		}

		public JSONValue(JSONObject value)
		{
			if (value == null)
			{
				Type = JSONValueType.Null;
			}
			else
			{
				Type = JSONValueType.Object;
				Obj = value;
			}
		}

		JSONValue(JSONValueType type)
		{
			Type = type;
		}

		public static implicit operator JSONValue(string value)
		{
			return new JSONValue(value);
		}

		public static implicit operator JSONValue(double value)
		{
			return new JSONValue(value);
		}

		/// <summary>The value as JSON text.</summary>
		public override string ToString()
		{
			return JSONObject.Write(this);
		}

		internal static JSONValue FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.String:
					return new JSONValue(element.GetString());
				case JsonValueKind.Number:
					return new JSONValue(element.GetDouble());
				default:
					return new JSONValue(JSONValueType.Null);
			}
		}

		internal void WriteTo(Utf8JsonWriter writer)
		{
			switch (Type)
			{
				case JSONValueType.String:
					writer.WriteStringValue(Str);
					break;
				case JSONValueType.Number:
					// JSON has no NaN or infinities: NaN is written as 0 and an infinity as the
					// largest double, which reads back as an infinity when cast to float.
					double number = Number;
					if (double.IsNaN(number))
					{
						number = 0;
					}
					else if (double.IsPositiveInfinity(number))
					{
						number = double.MaxValue;
					}
					else if (double.IsNegativeInfinity(number))
					{
						number = double.MinValue;
					}
					writer.WriteNumberValue(number);
					break;
				case JSONValueType.Object:
					Obj.WriteTo(writer);
					break;
				default:
					writer.WriteNullValue();
					break;
			}
		}
	}
}
