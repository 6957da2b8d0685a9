/*
 * Keeps a list of display objects and gives each one a draw depth based on the midpoint of a fixed
 * range. The depth is shifted by the object's size and centre, except for tile objects holding a
 * StreetItem, which get the range maximum.
 */
using System.Collections.Generic;
using Common.Math;
using Life.Model;
using static LifeViewMonoBehaviour;

namespace Life.Unity.Model
{
	public sealed class UnitySceneDefault : IUnityScene
	{
		private readonly FloatRange depthRange;

		private readonly float depthCenter;

		private readonly float depthGap;

		private readonly List<IDisplayObject> displayObjects = new List<IDisplayObject>();

		public UnitySceneDefault(FloatRange depthRange, float depthGap)
		{
			this.depthRange = depthRange;
			depthCenter = depthRange.Min + (depthRange.Max - depthRange.Min) * 0.5f;
			this.depthGap = depthGap;
		}

		public void AppendDisplayObject(IDisplayObject displayObject)
		{
			displayObjects.Add(displayObject);
		}

		public void DetachDisplayObject(IDisplayObject displayObject)
		{
			displayObjects.Remove(displayObject);
		}

		/// <summary>
		/// With range 0..100 the centre is 50; with Size.Y 3, Size.Z 1, Center.Z 0.5 and gap 2, the
		/// depth is 50 - (3 - 1 - 0.5) * 2 = 47. The result is not clamped to the range.
		/// </summary>
		public float CalculateDepth(IDisplayObject displayObject)
		{
			if (displayObject is TileObjectDisplayObjectBase && (displayObject as TileObjectDisplayObjectBase).Item is StreetItem)
			{
				return depthRange.Max;
			}
			return depthCenter - (displayObject.Size.Y - displayObject.Size.Z - displayObject.Center.Z) * depthGap;
		}
	}
}
