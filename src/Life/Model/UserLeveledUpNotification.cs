/*
 * Carries the new level, which is the level resource's new stock amount.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class UserLeveledUpNotification : CustomViewNotification<UserLeveledUpNotification>
	{
		public long Level;
	}
}
