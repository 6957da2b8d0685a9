/*
 * Notification carrying a root item together with a display object as its only payload.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityDisplayObjectChangedNotification : CustomViewNotification<UnityDisplayObjectChangedNotification>
	{
		public RootItem Item;
		public IDisplayObject DisplayObject;
	}
}
