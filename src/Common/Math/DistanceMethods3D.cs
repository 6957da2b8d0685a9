/*
 * Distance between two Vector3F points, taken as the Magnitude of b - a.
 */
namespace Common.Math {
	public static class DistanceMethods3D {
		public static float Distance(Vector3F a, Vector3F b) {
			return (b - a).Magnitude;
		}
	}
}
