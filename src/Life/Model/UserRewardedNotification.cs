/*
 * Lists the rewards granted, together with the parent root item supplied by the caller.
 */
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;

namespace Life.Model
{
	public sealed class UserRewardedNotification : CustomViewNotification<UserRewardedNotification>
	{
		public IList<RewardDefinition.RewardStruct> Rewarded;

		public RootItem ParentItem;
	}
}
