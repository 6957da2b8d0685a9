/*
 * Base for custom view notifications that carry an event action, parameters, extra objects, an
 * owner and a custom data set.
 */
using Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public abstract class UnityCustomEventNotification<T> : CustomViewNotification<T>
	{
		public ViewEventAction Event;
		public string Parameter;
		public object[] ObjectParameters;
		public object Owner;
		public ViewCustomDataSet Data;
	}
}
