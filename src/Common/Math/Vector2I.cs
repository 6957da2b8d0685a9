/*
 * A serializable pair of ints that only the constructor sets, read through X and Y.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector2I {
		public Vector2I(int x, int y) {
			_x = x;
			_y = y;
		}
		public int X {
			get { return _x; }
		}
		public int Y {
			get { return _y; }
		}
		private int _x;
		private int _y;
	}
}
