// Stand-in for the Prime31 plugins' Utils (logObject), a plain stand-in that logs the object as JSON.
using System.Text.Json;
using UnityEngine;

namespace Prime31 {
	public static class Utils {
		public static void logObject(object _obj) {
			Debug.Log(_obj == null ? "null" : JsonSerializer.Serialize(_obj));
		}
	}
}
