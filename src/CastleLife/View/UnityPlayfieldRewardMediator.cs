/*
 * Turns reward notifications for playfield zones into floating one-shot icons. It subscribes only
 * to UserRewardedNotification. Rewards whose parent item is not a PlayfieldZoneItem are ignored.
 * For zone rewards, the SVG view component computes one position per reward, and each position is
 * broadcast as its own icon notification.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common;
using Life.Unity.Common.Mvc;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
	public sealed class UnityPlayfieldRewardMediator : UnityMediator<UnityPlayfieldRewardMediator>
	{
		private readonly UnityPlayfieldRewardSvgViewComponent playfieldRewardViewComponent;
		
		
		public UnityPlayfieldRewardMediator(UnityPlayfieldRewardSvgViewComponent playfieldRewardViewComponent)
		{
			this.playfieldRewardViewComponent = playfieldRewardViewComponent;
		}
		
		
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new[] { UserRewardedNotification.ID });
		}

		public override void HandleNotification(IViewNotification forThe)
		{
			if (forThe is UserRewardedNotification) {
				var userRewarded = forThe as UserRewardedNotification;
				if (userRewarded.ParentItem is PlayfieldZoneItem) {
					var playfieldReward = playfieldRewardViewComponent.DeterminePlayfieldZoneRewardPosition(
						userRewarded.ParentItem as PlayfieldZoneItem, userRewarded.Rewarded);
					// One notification is sent per reward entry; an empty reward list sends none.
					foreach (var reward in playfieldReward)
					{
						((INotifier)this.GetView()).NotifyObservers( new UnityIngameIconOneShotNotification
								   {
							   Position = reward.Position, 
							   Asset =  string.Format( UnityIngameIconOneShotNotification.ConfigurationAssetName,  reward.Asset ),
							   Content = reward.Content,
						   }
						);
					}
					
				}
			}
		}
	}
}
