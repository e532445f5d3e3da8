// Stand-in for the CodeStage Anti-Cheat Toolkit: ObscuredInt.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes {

	// An int kept in memory only as value XOR key; default(ObscuredInt) is 0.
	[Serializable]
	public struct ObscuredInt {
		int key;
		int hidden;

		ObscuredInt(int value) {
			key = Random.Shared.Next(int.MinValue, int.MaxValue);
			hidden = value ^ key;
		}

		int Value {
			get { return hidden ^ key; }
		}

		public static implicit operator ObscuredInt(int value) {
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt o) {
			return o.Value;
		}

		public static ObscuredInt operator ++(ObscuredInt o) {
			return new ObscuredInt(o.Value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt o) {
			return new ObscuredInt(o.Value - 1);
		}

		// Keys differ per instance, so compare the plain values.
		public override bool Equals(object obj) {
			return obj is ObscuredInt o ? Value == o.Value : obj is int i && Value == i;
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}
	}
}
