/*
 * Forwards a few game events to a mobile app tracking service. It always listens for quest view
 * state changes and, only when trackLevels is set, for level-ups. Quest id 5205 reaching Yield or
 * Completed measures a session, and levels below 6 are reported as named actions.
 */
using System;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;

namespace CastleLife.View
{
	public sealed class MobileAppTrackingMediator : UnityMediator<MobileAppTrackingMediator>
	{
		private const uint QuestIdQuestbook02 = 5205u;

		private const string LevelFormat = "Level {0}";

		private readonly UnityTrackingMobileAppTracking mobileAppTracking;

		private readonly bool trackLevels;

		public MobileAppTrackingMediator(UnityTrackingMobileAppTracking trackingProvider, bool trackLevels = false)
		{
			if (trackingProvider == null)
			{
				throw new ArgumentNullException("mobileAppTracking");
			}
			mobileAppTracking = trackingProvider;
			this.trackLevels = trackLevels;
		}

		public override void RegisterNotificationInterests()
		{
			base.GetView().RegisterMediator(this, new string[] { QuestViewStateChangedNotification.ID });
			// Level-ups are subscribed only when trackLevels was set at construction, so otherwise
			// HandleNotification never receives them.
			if (trackLevels)
			{
				base.GetView().RegisterMediator(this, new string[] { UserLeveledUpNotification.ID });
			}
		}

		public override void HandleNotification(IViewNotification notification)
		{
			if (notification.GetID() == QuestViewStateChangedNotification.ID)
			{
				QuestViewStateChangedNotification questViewStateChangedNotification = notification as QuestViewStateChangedNotification;
				// Both Yield and Completed qualify, so a quest that passes through both states
				// triggers two session measurements.
				if (questViewStateChangedNotification.QuestItem.QuestViewState == QuestViewState.Yield || questViewStateChangedNotification.QuestItem.QuestViewState == QuestViewState.Completed)
				{
					if (questViewStateChangedNotification.QuestItem.Id == QuestIdQuestbook02)
					{
						mobileAppTracking.TrackMeasureSession();
					}
				}
			}
			else if (notification.GetID() == UserLeveledUpNotification.ID)
			{
				UserLeveledUpNotification userLeveledUpNotification = notification as UserLeveledUpNotification;
				// Levels 6 and above send nothing; for example, level 3 is sent as the action name
				// "Level 3" with a null second argument.
				if (userLeveledUpNotification.Level < 6)
				{
					mobileAppTracking.TrackMeasureAction(string.Format(LevelFormat, userLeveledUpNotification.Level), null);
				}
			}
		}
	}
}
