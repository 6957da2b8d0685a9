/*
 * Reports an option opened for a tile object item, carrying the item and the chosen view action.
 */
using System;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectOptionOpenNotification : CustomViewNotification<UnityTileObjectOptionOpenNotification>
	{
		public TileObjectItem Item;
		public ViewEventAction Action;
	}
}
