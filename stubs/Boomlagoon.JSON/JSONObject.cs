// Stand-in for the Boomlagoon JSON package: JSONObject.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON {

	public class JSONObject {
		readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

		// A repeated key replaces the old value.
		public void Add(string key, JSONValue value) {
			values[key] = value ?? new JSONValue(null);
		}

		// Missing key or other type: null (GetNumber: NaN).
		public string GetString(string key) {
			return Get(key) as string;
		}

		public double GetNumber(string key) {
			object v = Get(key);
			return v is double d ? d : double.NaN;
		}

		public JSONArray GetArray(string key) {
			return Get(key) as JSONArray;
		}

		object Get(string key) {
			JSONValue v;
			return key != null && values.TryGetValue(key, out v) ? v.raw : null;
		}

		// Null unless text is one well-formed JSON object.
		public static JSONObject Parse(string text) {
			if (text == null)
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(text)) {
					return doc.RootElement.ValueKind == JsonValueKind.Object ? FromElement(doc.RootElement) : null;
				}
			} catch (JsonException) {
				return null;
			}
		}

		internal static JSONObject FromElement(JsonElement e) {
			JSONObject o = new JSONObject();
			foreach (JsonProperty p in e.EnumerateObject())
				o.values[p.Name] = JSONValue.FromElement(p.Value);
			return o;
		}

		internal void WriteTo(Utf8JsonWriter w) {
			w.WriteStartObject();
			foreach (KeyValuePair<string, JSONValue> p in values) {
				w.WritePropertyName(p.Key);
				p.Value.WriteTo(w);
			}
			w.WriteEndObject();
		}

		// Escapes only what JSON requires, so non-ASCII text stays readable.
		static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public override string ToString() {
			using (MemoryStream ms = new MemoryStream()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, options))
					WriteTo(w);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
	}
}
