/*
 * Asks that the behaviour registered for the given tile object item be removed.
 */
using Common.Mvc;
using Common.Tree;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectUnregisterBehaviourNotification : CustomViewNotification<UnityTileObjectUnregisterBehaviourNotification>
	{
		public TileObjectItem TileObjectItem;
	}
}
