/*
 * Serializable pair of doubles, set only by the constructor and read back through Real and
 * Imaginary; default(ComplexD) has both parts zero.
 */
namespace Common.Math {
	[System.Serializable]
	public struct ComplexD {
		public ComplexD(double real, double imaginary) {
			_real = real;
			_imaginary = imaginary;
		}
		public double Real {
			get { return _real; }
		}
		public double Imaginary {
			get { return _imaginary; }
		}
		private double _real;
		private double _imaginary;
	}
}
