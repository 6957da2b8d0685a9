/*
 * Reports that the given tile object item has been selected.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectSelectedNotification : CustomViewNotification<UnityTileObjectSelectedNotification>
	{
		public TileObjectItem Item;
	}
}
