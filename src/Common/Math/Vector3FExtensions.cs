/*
 * Linearly interpolates between two vectors: t of 0 gives a, 1 gives b.
 */
namespace Common.Math
{
	public class Vector3FExtensions
	{
		public static Vector3F Lerp( Vector3F a, Vector3F b, float t )
		{
			return a + ( b - a ) * t;
		}
	}
}
