// Stand-in for the Boomlagoon JSON package: JSONValue.
using System.Text.Json;

namespace Boomlagoon.JSON {

	/// <summary>
	/// Unlike Boomlagoon's JSONValue, this stub has only Obj and string and double conversions,
	/// with no Type, Str, Number, Array or Boolean.
	/// </summary>
	public class JSONValue {
		// string, double, bool, JSONObject, JSONArray or null.
		internal readonly object raw;

		internal JSONValue(object raw) {
			this.raw = raw;
		}

		// Null unless the value is an object.
		public JSONObject Obj {
			get { return raw as JSONObject; }
		}

		public static implicit operator JSONValue(string s) {
			return new JSONValue(s);
		}

		public static implicit operator JSONValue(double d) {
			return new JSONValue(d);
		}

		internal static JSONValue FromElement(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object: return new JSONValue(JSONObject.FromElement(e));
			case JsonValueKind.Array: return new JSONValue(JSONArray.FromElement(e));
			case JsonValueKind.String: return new JSONValue(e.GetString());
			case JsonValueKind.Number: return new JSONValue(e.GetDouble());
			case JsonValueKind.True: return new JSONValue(true);
			case JsonValueKind.False: return new JSONValue(false);
			default: return new JSONValue(null);
			}
		}

		internal void WriteTo(Utf8JsonWriter w) {
			if (raw is string s)
				w.WriteStringValue(s);
			else if (raw is double d)
				w.WriteNumberValue(d);
			else if (raw is bool b)
				w.WriteBooleanValue(b);
			else if (raw is JSONObject o)
				o.WriteTo(w);
			else if (raw is JSONArray a)
				a.WriteTo(w);
			else
				w.WriteNullValue();
		}
	}
}
