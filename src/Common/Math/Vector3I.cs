/*
 * Vector3I is a serializable struct of three integer coordinates with vector arithmetic on them.
 * The static methods come in two forms: one returns a new vector, the other writes into a
 * caller-supplied ref result. The operators delegate to the value-returning forms. All division,
 * including Normalize and the integer Length, truncates toward zero, so the results are lattice
 * approximations of real vector math.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector3I {
		public Vector3I(int x, int y, int z) {
			_x = x;
			_y = y;
			_z = z;
		}
		/// <summary>
		/// The get/set pairs carry SpecialName and are the only way the static helpers and Equals
		/// read or write the private fields.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int GetX() {
			return _x;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetX(int value) {
			_x = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetY() {
			return _y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetY(int value) {
			_y = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetZ() {
			return _z;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetZ(int value) {
			_z = value;
		}
		/// <summary>
		/// A vector is non-zero exactly when the sum of squared components is positive.
		/// </summary>
		public bool IsNonZero() {
			return LengthSquared() > 0;
		}
		/// <summary>
		/// The square root is cast to int, which truncates it: (1,1,0) has a true length of about
		/// 1.41 and yields 1.
		/// </summary>
		public int Length() {
			return (int)System.Math.Sqrt((double)(_x * _x + _y * _y + _z * _z));
		}
		public int LengthSquared() {
			return _x * _x + _y * _y + _z * _z;
		}
		/// <summary>
		/// Normalize rescales in place by the truncated Length using integer division. (5,0,0)
		/// becomes (1,0,0), (1,1,0) stays (1,1,0) because its length is 1, and (3,4,0) becomes
		/// (0,0,0) because each component is smaller than the length 5.
		/// </summary>
		public void Normalize() {
			int length = Length();
			// A length of zero occurs only for the zero vector, so it is reported as
			// DivideByZeroException before any component changes.
			if (length == 0) {
				throw new System.DivideByZeroException(za.bhw.es());
			}
			_x /= length;
			_y /= length;
			_z /= length;
		}
		public static Vector3I Add(Vector3I left, Vector3I right) {
			return new Vector3I(left.GetX() + right.GetX(), left.GetY() + right.GetY(), left.GetZ() + right.GetZ());
		}
		public static Vector3I Add(Vector3I vector, int scalar) {
			return new Vector3I(vector.GetX() + scalar, vector.GetY() + scalar, vector.GetZ() + scalar);
		}
		/// <summary>
		/// left and right are by-value copies, so result may be the same variable as an input, as
		/// in Add(a, b, ref a), without corrupting the sums.
		/// </summary>
		public static void Add(Vector3I left, Vector3I right, ref Vector3I result) {
			result.SetX(left.GetX() + right.GetX());
			result.SetY(left.GetY() + right.GetY());
			result.SetZ(left.GetZ() + right.GetZ());
		}
		public static void Add(Vector3I vector, int scalar, ref Vector3I result) {
			result.SetX(vector.GetX() + scalar);
			result.SetY(vector.GetY() + scalar);
			result.SetZ(vector.GetZ() + scalar);
		}
		public static Vector3I Subtract(Vector3I left, Vector3I right) {
			return new Vector3I(left.GetX() - right.GetX(), left.GetY() - right.GetY(), left.GetZ() - right.GetZ());
		}
		public static Vector3I Subtract(Vector3I vector, int scalar) {
			return new Vector3I(vector.GetX() - scalar, vector.GetY() - scalar, vector.GetZ() - scalar);
		}
		public static Vector3I Subtract(int scalar, Vector3I vector) {
			return new Vector3I(scalar - vector.GetX(), scalar - vector.GetY(), scalar - vector.GetZ());
		}
		public static void Subtract(Vector3I left, Vector3I right, ref Vector3I result) {
			result.SetX(left.GetX() - right.GetX());
			result.SetY(left.GetY() - right.GetY());
			result.SetZ(left.GetZ() - right.GetZ());
		}
		public static void Subtract(Vector3I vector, int scalar, ref Vector3I result) {
			result.SetX(vector.GetX() - scalar);
			result.SetY(vector.GetY() - scalar);
			result.SetZ(vector.GetZ() - scalar);
		}
		public static void Subtract(int scalar, Vector3I vector, ref Vector3I result) {
			result.SetX(scalar - vector.GetX());
			result.SetY(scalar - vector.GetY());
			result.SetZ(scalar - vector.GetZ());
		}
		/// <summary>
		/// Each component divides separately with truncation toward zero, so (7,-7,1) divided by 2
		/// gives (3,-3,0). A zero divisor component throws DivideByZeroException.
		/// </summary>
		public static Vector3I Divide(Vector3I left, Vector3I right) {
			return new Vector3I(left.GetX() / right.GetX(), left.GetY() / right.GetY(), left.GetZ() / right.GetZ());
		}
		public static Vector3I Divide(Vector3I vector, int scalar) {
			return new Vector3I(vector.GetX() / scalar, vector.GetY() / scalar, vector.GetZ() / scalar);
		}
		public static Vector3I Divide(int scalar, Vector3I vector) {
			return new Vector3I(scalar / vector.GetX(), scalar / vector.GetY(), scalar / vector.GetZ());
		}
		public static void Divide(Vector3I left, Vector3I right, ref Vector3I result) {
			result.SetX(left.GetX() / right.GetX());
			result.SetY(left.GetY() / right.GetY());
			result.SetZ(left.GetZ() / right.GetZ());
		}
		public static void Divide(Vector3I vector, int scalar, ref Vector3I result) {
			result.SetX(vector.GetX() / scalar);
			result.SetY(vector.GetY() / scalar);
			result.SetZ(vector.GetZ() / scalar);
		}
		public static void Divide(int scalar, Vector3I vector, ref Vector3I result) {
			result.SetX(scalar / vector.GetX());
			result.SetY(scalar / vector.GetY());
			result.SetZ(scalar / vector.GetZ());
		}
		public static Vector3I Multiply(Vector3I vector, int scalar) {
			return new Vector3I(vector.GetX() * scalar, vector.GetY() * scalar, vector.GetZ() * scalar);
		}
		public static void Multiply(Vector3I vector, int scalar, ref Vector3I result) {
			result.SetX(vector.GetX() * scalar);
			result.SetY(vector.GetY() * scalar);
			result.SetZ(vector.GetZ() * scalar);
		}
		public static int Dot(Vector3I left, Vector3I right) {
			return left.GetX() * right.GetX() + left.GetY() * right.GetY() + left.GetZ() * right.GetZ();
		}
		/// <summary>
		/// Uses the right-handed component formula. XAxis crossed with YAxis gives (0*0-0*1,
		/// 0*0-1*0, 1*1-0*0) = (0,0,1), which is ZAxis.
		/// </summary>
		public static Vector3I Cross(Vector3I left, Vector3I right) {
			return new Vector3I(left.GetY() * right.GetZ() - left.GetZ() * right.GetY(), left.GetZ() * right.GetX() - left.GetX() * right.GetZ(), left.GetX() * right.GetY() - left.GetY() * right.GetX());
		}
		public static void Cross(Vector3I left, Vector3I right, ref Vector3I result) {
			result.SetX(left.GetY() * right.GetZ() - left.GetZ() * right.GetY());
			result.SetY(left.GetZ() * right.GetX() - left.GetX() * right.GetZ());
			result.SetZ(left.GetX() * right.GetY() - left.GetY() * right.GetX());
		}
		public static Vector3I Negate(Vector3I vector) {
			return new Vector3I(-vector.GetX(), -vector.GetY(), -vector.GetZ());
		}
		/// <summary>
		/// XOR of the three components ignores their order, so (1,2,3) and (3,2,1) share a hash,
		/// and (1,1,0) hashes the same as Zero.
		/// </summary>
		public override int GetHashCode() {
			return _x.GetHashCode() ^ _y.GetHashCode() ^ _z.GetHashCode();
		}
		/// <summary>
		/// Only a boxed Vector3I can match, and then all three components must be equal. No ==
		/// operator is declared, so value comparison goes through this method.
		/// </summary>
		public override bool Equals(object obj) {
			bool result;
			if (obj is Vector3I) {
				Vector3I other = (Vector3I)obj;
				result = (_x == other.GetX() && _y == other.GetY() && _z == other.GetZ());
			} else {
				result = false;
			}
			return result;
		}
		public override string ToString() {
			return string.Format(za.bhw.eU(), _x, _y, _z);
		}
		public static Vector3I operator -(Vector3I vector) {
			return Negate(vector);
		}
		public static Vector3I operator +(Vector3I left, Vector3I right) {
			return Add(left, right);
		}
		public static Vector3I operator +(Vector3I vector, int scalar) {
			return Add(vector, scalar);
		}
		/// <summary>
		/// Addition and multiplication commute, so the scalar-first operators reuse the
		/// vector-first helpers with the arguments swapped.
		/// </summary>
		public static Vector3I operator +(int scalar, Vector3I vector) {
			return Add(vector, scalar);
		}
		public static Vector3I operator -(Vector3I left, Vector3I right) {
			return Subtract(left, right);
		}
		public static Vector3I operator -(Vector3I vector, int scalar) {
			return Subtract(vector, scalar);
		}
		/// <summary>
		/// Subtraction does not commute, so this uses the scalar-first overload: 10 - (1,2,3) gives
		/// (9,8,7).
		/// </summary>
		public static Vector3I operator -(int scalar, Vector3I vector) {
			return Subtract(scalar, vector);
		}
		public static Vector3I operator *(Vector3I vector, int scalar) {
			return Multiply(vector, scalar);
		}
		public static Vector3I operator *(int scalar, Vector3I vector) {
			return Multiply(vector, scalar);
		}
		public static Vector3I operator /(Vector3I vector, int scalar) {
			return Divide(vector, scalar);
		}
		public static Vector3I operator /(int scalar, Vector3I vector) {
			return Divide(scalar, vector);
		}
		/// <summary>
		/// These three fields are the whole state of the struct and are what serialization stores.
		/// </summary>
		private int _x;
		private int _y;
		private int _z;
		/// <summary>
		/// These are the zero vector and the three unit axes, held as static readonly copies.
		/// </summary>
		public static readonly Vector3I Zero = new Vector3I(0, 0, 0);
		public static readonly Vector3I XAxis = new Vector3I(1, 0, 0);
		public static readonly Vector3I YAxis = new Vector3I(0, 1, 0);
		public static readonly Vector3I ZAxis = new Vector3I(0, 0, 1);
	}
}
