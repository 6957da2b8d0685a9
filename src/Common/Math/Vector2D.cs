/*
 * A serializable pair of doubles that only the constructor sets, read through X and Y.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector2D {
		public Vector2D(double x, double y) {
			_x = x;
			_y = y;
		}
		public double X {
			get { return _x; }
		}
		public double Y {
			get { return _y; }
		}
		private double _x;
		private double _y;
	}
}
