using Common.Math;
using Common.Mvc;
using Life.Model;

namespace Life.Unity.View
{
	/// <summary>
	/// Asks the camera to glide onto a tile object, shifted by Offset, within Duration seconds.
	/// </summary>
	public sealed class UnityCameraFocusTileObjectNotification : CustomViewNotification<UnityCameraFocusTileObjectNotification>
	{
		public TileObjectItem TileObjectItem;
		public Vector3F Offset;
		public float Duration;
	}
}
