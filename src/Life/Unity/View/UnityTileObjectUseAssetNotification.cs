/*
 * Carries a tile object item, an asset name and an unsigned 16-bit level for listeners of this
 * notification.
 */
using System;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectUseAssetNotification : CustomViewNotification<UnityTileObjectUseAssetNotification>
	{
		public TileObjectItem TileObjectItem;
		public String Asset;
		public UInt16 Level;
	}
}
