/*
 * Empty notification whose ID makes AutobotMediator subscribe to quest updates and process every
 * current quest.
 */
using Common.Mvc;

namespace CastleLife.View
{
	public sealed class AutobotEnableNotification : CustomViewNotification<AutobotEnableNotification>
	{
		public AutobotEnableNotification()
		{
		}
	}
}
