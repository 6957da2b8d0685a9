/*
 * Asks that a tile object item be placed on the given target playfield item.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectPlaceOnPlayfieldNotification : CustomViewNotification<UnityTileObjectPlaceOnPlayfieldNotification>
	{
		public TileObjectItem TileObjectItem;
		public PlayfieldItem TargetPlayfieldItem;
	}
}
