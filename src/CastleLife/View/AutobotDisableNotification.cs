/*
 * Empty notification whose ID makes AutobotMediator drop its quest, item and tile subscriptions.
 */
using Common.Mvc;

namespace CastleLife.View
{
	public sealed class AutobotDisableNotification : CustomViewNotification<AutobotDisableNotification>
	{
		public AutobotDisableNotification()
		{
		}
	}
}
