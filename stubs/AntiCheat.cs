// Stand-in for the anti-cheat library: int and long kept XOR-encrypted with a plain check copy, and the detector of memory edits.
using System;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		static int cryptoKey = 444444;

		int currentCryptoKey;
		int hiddenValue;
		int fakeValue;

		ObscuredInt(int value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = value ^ cryptoKey;
			fakeValue = value;
		}

		public static void SetNewCryptoKey(int newKey)
		{
			cryptoKey = newKey;
		}

		/// <summary>
		/// Compares with the plain copy on every read, whether or not detection has started; in the
		/// library the copy is checked only while the detector runs, and here a mismatch before
		/// StartDetection is dropped.
		/// </summary>
		int Decrypt()
		{
			int value = hiddenValue ^ currentCryptoKey;
			if (value != fakeValue)
				ObscuredCheatingDetector.Detected();
			return value;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Decrypt(); }
		public static ObscuredInt operator ++(ObscuredInt input) { return input.Decrypt() + 1; }
		public static ObscuredInt operator --(ObscuredInt input) { return input.Decrypt() - 1; }
		public static bool operator ==(ObscuredInt a, ObscuredInt b) { return a.Decrypt() == b.Decrypt(); }
		public static bool operator !=(ObscuredInt a, ObscuredInt b) { return a.Decrypt() != b.Decrypt(); }
		public override bool Equals(object obj) { return obj is ObscuredInt && this == (ObscuredInt) obj; }
		public override int GetHashCode() { return Decrypt().GetHashCode(); }
		public override string ToString() { return Decrypt().ToString(); }
	}

	public struct ObscuredLong
	{
		static long cryptoKey = 444444;

		long currentCryptoKey;
		long hiddenValue;
		long fakeValue;

		ObscuredLong(long value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = value ^ cryptoKey;
			fakeValue = value;
		}

		public static void SetNewCryptoKey(long newKey)
		{
			cryptoKey = newKey;
		}

		long Decrypt()
		{
			long value = hiddenValue ^ currentCryptoKey;
			if (value != fakeValue)
				ObscuredCheatingDetector.Detected();
			return value;
		}

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Decrypt(); }
		public static ObscuredLong operator ++(ObscuredLong input) { return input.Decrypt() + 1; }
		public static ObscuredLong operator --(ObscuredLong input) { return input.Decrypt() - 1; }
		public static bool operator ==(ObscuredLong a, ObscuredLong b) { return a.Decrypt() == b.Decrypt(); }
		public static bool operator !=(ObscuredLong a, ObscuredLong b) { return a.Decrypt() != b.Decrypt(); }
		public override bool Equals(object obj) { return obj is ObscuredLong && this == (ObscuredLong) obj; }
		public override int GetHashCode() { return Decrypt().GetHashCode(); }
		public override string ToString() { return Decrypt().ToString(); }
	}
}

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		static Action onDetection;

		// Calls the action once, at the first protected value read back changed.
		public static void StartDetection(Action callback)
		{
			onDetection = callback;
		}

		internal static void Detected()
		{
			Action action = onDetection;
			onDetection = null;
			action?.Invoke();
		}
	}
}
