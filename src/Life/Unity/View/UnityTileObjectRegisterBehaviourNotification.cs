/*
 * Registers a behaviour composite, typed over object, for the given tile object item.
 */
using Common.Mvc;
using Common.Tree;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectRegisterBehaviourNotification : CustomViewNotification<UnityTileObjectRegisterBehaviourNotification>
	{
		public TileObjectItem TileObjectItem;
		public Composite<object> Composite;
	}
}
