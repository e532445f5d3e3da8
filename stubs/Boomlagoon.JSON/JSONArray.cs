// Stand-in for the Boomlagoon JSON package: JSONArray.
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON {

	/// <summary>
	/// Unlike Boomlagoon's JSONArray, this stub has no Add, setter or enumeration.
	/// </summary>
	public class JSONArray {
		readonly List<JSONValue> items = new List<JSONValue>();

		public int Length {
			get { return items.Count; }
		}

		public JSONValue this[int index] {
			get { return items[index]; }
		}

		internal static JSONArray FromElement(JsonElement e) {
			JSONArray a = new JSONArray();
			foreach (JsonElement item in e.EnumerateArray())
				a.items.Add(JSONValue.FromElement(item));
			return a;
		}

		internal void WriteTo(Utf8JsonWriter w) {
			w.WriteStartArray();
			foreach (JSONValue v in items)
				v.WriteTo(w);
			w.WriteEndArray();
		}
	}
}
