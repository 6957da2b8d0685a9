/*
 * A mutable float vector: Add, Subtract, Multiply and Divide each build a new vector component by
 * component, the operators call them, and Magnitude and Normalized give length and direction.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector3F {
		public Vector3F(float x, float y, float z) {
			_x = x;
			_y = y;
			_z = z;
		}
		public float X {
			get { return _x; }
			set { _x = value; }
		}
		public float Y {
			get { return _y; }
			set { _y = value; }
		}
		public float Z {
			get { return _z; }
			set { _z = value; }
		}
		/// <summary>
		/// Euclidean length, summed in float and rooted as a double: (3, 4, 0) gives 5.
		/// </summary>
		public float Magnitude {
			get { return (float)System.Math.Sqrt(_x * _x + _y * _y + _z * _z); }
		}
		/// <summary>
		/// The same direction at length 1; the zero vector has no direction and gives NaN components.
		/// </summary>
		public Vector3F Normalized {
			get { return Divide(this, Magnitude); }
		}
		public static Vector3F Add(Vector3F left, Vector3F right) {
			return new Vector3F(left._x + right._x, left._y + right._y, left._z + right._z);
		}
		public static Vector3F Subtract(Vector3F left, Vector3F right) {
			return new Vector3F(left._x - right._x, left._y - right._y, left._z - right._z);
		}
		public static Vector3F Multiply(Vector3F vector, float scalar) {
			return new Vector3F(vector._x * scalar, vector._y * scalar, vector._z * scalar);
		}
		/// <summary>
		/// Divides each component as floats, so a zero scalar gives infinities or NaN rather than
		/// an exception.
		/// </summary>
		public static Vector3F Divide(Vector3F vector, float scalar) {
			return new Vector3F(vector._x / scalar, vector._y / scalar, vector._z / scalar);
		}
		/// <summary>
		/// XOR of the component hashes, so the same components in another order, such as (1, 2, 0)
		/// and (2, 1, 0), hash alike.
		/// </summary>
		public override int GetHashCode() {
			return _x.GetHashCode() ^ _y.GetHashCode() ^ _z.GetHashCode();
		}
		/// <summary>
		/// Exact comparison with ==, not the margin of MathFunctions.AreEqual; a vector with a NaN
		/// component equals no vector, not even itself.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is Vector3F) {
				Vector3F other = (Vector3F)obj;
				return _x == other._x && _y == other._y && _z == other._z;
			}
			return false;
		}
		public static Vector3F operator +(Vector3F left, Vector3F right) {
			return Add(left, right);
		}
		public static Vector3F operator -(Vector3F left, Vector3F right) {
			return Subtract(left, right);
		}
		public static Vector3F operator *(Vector3F vector, float scalar) {
			return Multiply(vector, scalar);
		}
		private float _x;
		private float _y;
		private float _z;
		public static readonly Vector3F Zero = new Vector3F(0f, 0f, 0f);
		public static readonly Vector3F One = new Vector3F(1f, 1f, 1f);
	}
}
