/*
 * A serializable four-double value that ToString writes and Parse reads back in the invariant
 * culture, with constants for zero and the four unit axes.
 */
namespace Common.Math {
	[System.Serializable]
	public struct Vector4D {
		public Vector4D(double x, double y, double z, double w) {
			_x = x;
			_y = y;
			_z = z;
			_w = w;
		}
		/// <summary>
		/// Reads what ToString writes: four numbers in brackets, separated by commas.
		/// </summary>
		public static Vector4D Parse(string value) {
			// Trims whitespace, then any leading '(' and trailing ')', so the brackets are
			// optional: "1, 2, 3, 4" also parses.
			string[] parts = value.Trim().TrimStart('(').TrimEnd(')').Split(',');
			// Three numbers, or five, throw FormatException carrying the input.
			if (parts.Length != 4) {
				throw new System.FormatException(value);
			}
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
			return new Vector4D(double.Parse(parts[0], culture), double.Parse(parts[1], culture), double.Parse(parts[2], culture), double.Parse(parts[3], culture));
		}
		public override string ToString() {
			// R asks for a round-trippable form of each double.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:R}, {1:R}, {2:R}, {3:R})", _x, _y, _z, _w);
		}
		private double _x;
		private double _y;
		private double _z;
		private double _w;
		public static readonly Vector4D Zero = new Vector4D(0, 0, 0, 0);
		public static readonly Vector4D XAxis = new Vector4D(1, 0, 0, 0);
		public static readonly Vector4D YAxis = new Vector4D(0, 1, 0, 0);
		public static readonly Vector4D ZAxis = new Vector4D(0, 0, 1, 0);
		public static readonly Vector4D WAxis = new Vector4D(0, 0, 0, 1);
	}
}
