namespace Common.Math {
	public static class MathFunctions {
		/// <summary>
		/// Equal within a float epsilon scaled by the sizes of both values plus 10, so values near
		/// zero still get an absolute margin.
		/// </summary>
		public static bool AreEqual(float f1, float f2) {
			if (f1 == f2) {
				return true;
			}
			float margin = (System.Math.Abs(f1) + System.Math.Abs(f2) + 10f) * 1.1920929E-07f;
			float difference = f1 - f2;
			return -margin < difference && margin > difference;
		}
		public static float Abs(float value) {
			return System.Math.Abs(value);
		}
		public static int Max(int a, int b) {
			return System.Math.Max(a, b);
		}
		/// <summary>
		/// The part after the point, with the sign of the value: 2.25 gives 0.25, -2.25 gives -0.25.
		/// </summary>
		public static float Fractional(float value) {
			return value - (float)System.Math.Truncate(value);
		}
		public static long RoundUp(float value) {
			return (long)System.Math.Ceiling(value);
		}
		/// <summary>
		/// Truncates toward zero and saturates at the ends of int: 3.7 gives 3, 1e10 gives int.MaxValue.
		/// </summary>
		public static int Clamp(float value) {
			if (value >= int.MaxValue) {
				return int.MaxValue;
			}
			if (value <= int.MinValue) {
				return int.MinValue;
			}
			return (int)value;
		}
		/// <summary>
		/// Where value lies between min and max as a fraction: 0 at min, 1 at max, not clamped.
		/// </summary>
		public static float FuncRange(float min, float max, float value) {
			return (value - min) / (max - min);
		}
	}
}
