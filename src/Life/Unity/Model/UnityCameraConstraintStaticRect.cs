/*
 * Keeps a camera position's x and y inside a fixed rectangle and leaves z as given.
 */
using UnityEngine;

namespace Life.Unity.Model
{
	/// <summary>
	/// Keeps the camera inside a fixed rectangle given by two opposite corners.
	/// </summary>
	public sealed class UnityCameraConstraintStaticRect : IUnityCameraConstraint
	{
		private readonly Vector2 min;
		private readonly Vector2 max;

		public UnityCameraConstraintStaticRect(Vector2 corner, Vector2 oppositeCorner)
		{
			// Corners may come in any order: (10,0) and (0,5) give min (0,0) and max (10,5).
			this.min = new Vector2(Mathf.Min(corner.x, oppositeCorner.x), Mathf.Min(corner.y, oppositeCorner.y));
			this.max = new Vector2(Mathf.Max(corner.x, oppositeCorner.x), Mathf.Max(corner.y, oppositeCorner.y));
		}

		public Vector3 Constrain(Camera camera, Vector3 position)
		{
			// With that rectangle, position (12,-1,3) becomes (10,0,3).
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), position.z);
		}
	}
}
