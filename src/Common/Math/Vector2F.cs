/*
 * A serializable pair of floats that only the constructor sets.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector2F {
		public Vector2F(float x, float y) {
			_x = x;
			_y = y;
		}
		public float X {
			get { return _x; }
		}
		public float Y {
			get { return _y; }
		}
		/// <summary>
		/// Gives a new array {X, Y}; writing to it leaves the vector unchanged.
		/// </summary>
		public static explicit operator float[](Vector2F vector) {
			return new float[] { vector._x, vector._y };
		}
		private float _x;
		private float _y;
	}
}
