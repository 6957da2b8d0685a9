/*
 * A serializable triple of doubles that only the constructor sets, read through X, Y and Z.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector3D {
		public Vector3D(double x, double y, double z) {
			_x = x;
			_y = y;
			_z = z;
		}
		public double X {
			get { return _x; }
		}
		public double Y {
			get { return _y; }
		}
		public double Z {
			get { return _z; }
		}
		private double _x;
		private double _y;
		private double _z;
	}
}
