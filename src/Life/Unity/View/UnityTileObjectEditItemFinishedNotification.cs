/*
 * Carries the tile object item whose editing has finished, for listeners of this notification.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectEditItemFinishedNotification : CustomViewNotification<UnityTileObjectEditItemFinishedNotification>
	{
		public TileObjectItem Item;
	}
}
