// Stand-in for the Unity engine: Random.
namespace UnityEngine {
	public static class Random {
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		// Setting it restarts the sequence, so runs can be made repeatable.
		public static int seed {
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// In [0, 1], both ends included.
		public static float value { get { return s_Rng.Next(0x1000001) / 16777216f; } }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max is excluded; min if they are equal; (max, min] if min > max, as in Unity.
		public static int Range(int min, int max) {
			if (min < max) return min + (int)(s_Rng.NextInt64((long)max - min));
			if (min > max) return min - (int)(s_Rng.NextInt64((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere {
			get {
				Vector3 p;
				do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (p.sqrMagnitude > 1f);
				return p;
			}
		}

		public static Vector3 onUnitSphere {
			get {
				Vector3 p;
				do p = insideUnitSphere; while (p.sqrMagnitude < 1E-04f);
				return p.normalized;
			}
		}
	}
}
