/*
 * Sealed notification carrying a view event action, a string parameter, extra object parameters
 * and an owner object.
 */
using Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityDefaultCustomEventNotification : CustomViewNotification<UnityDefaultCustomEventNotification>
	{
		public ViewEventAction Event;
		public string Parameter;
		public object[] ObjectParameters;
		public object Owner;
	}
}
