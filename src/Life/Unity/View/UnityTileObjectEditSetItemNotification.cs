/*
 * Sets the tile object item being edited, together with the view actions offered for it.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectEditSetItemNotification : CustomViewNotification<UnityTileObjectEditSetItemNotification>
	{
		public TileObjectItem Item;
		public ViewEventAction[] Options;
	}
}
