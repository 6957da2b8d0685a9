/*
 * A marker with no data, posted when a view proxy's A() runs.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class ViewStartedNotification : CustomViewNotification<ViewStartedNotification>
	{
	}
}
