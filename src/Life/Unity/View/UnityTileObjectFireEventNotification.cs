/*
 * Asks that a behaviour tree event be fired for the given root item.
 */
using Common.Mvc;
using Common.Tree;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectFireEventNotification : CustomViewNotification<UnityTileObjectFireEventNotification>
	{
		public RootItem Item;
		public IBehaviourTreeEvent BehaviourTreeEvent;
	}
}
