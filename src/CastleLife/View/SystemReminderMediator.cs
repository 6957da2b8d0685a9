/*
 * Keeps device reminders in step with production. On registration it resets the reminder slots,
 * then marks itself dirty when a tile object enters Producing or WaitForHarvestFull. When focus is
 * lost or the app shuts down, it schedules one harvest reminder for the qualifying building that
 * finishes last. Every Cancel call also re-adds the daily reminder, so rescheduling a harvest
 * renews it too. eventProduceTimeFull remembers the last scheduled target, so an equal or earlier
 * target causes no rescheduling.
 */
namespace CastleLife.View
{
	using System;
	using System.Linq;
	using Common.Mvc;
	using Life.Model;
	using Life.Unity;
	using Life.Unity.Common.Mvc;
	using Life.Unity.Controller;
	using Life.Unity.Model;
	using Life.Unity.View;

	/// <summary>
	/// The central point for the System Reminders.
	/// </summary>
	internal sealed class SystemReminderMediator : UnityMediator<SystemReminderMediator>
	{
		private const int DailyReminderId = 101;
		private const int HarvestReminderId = 102;
		private readonly UnityServiceReminder reminder;
		private long eventProduceTimeFull;
		private bool dirty;

		/// <summary>
		/// Initializes a new instance of the <see cref="SystemReminderMediator"/> class.
		/// </summary>
		/// <param name="reminder"></param>
		public SystemReminderMediator(UnityServiceReminder reminder)
		{
			this.reminder = reminder;
		}

		/// <summary>
		/// Called to start the instance.
		/// </summary>
		public override void OnRegister()
		{
			// Without a reminder service, no interests are registered here and the mediator only
			// reports itself loaded.
			if (this.reminder != null)
			{
				this.Cancel();
				this.GetView().RegisterMediator(this,
					CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID,
					CustomNotificationBase<UnityFocusLostOrShuttingDownNotification>.ID);
			}

			this.Loaded();
		}

		/// <summary>
		/// Called when the mediator handles a notification.
		/// </summary>
		/// <param name="notification"></param>
		public override void HandleNotification(IViewNotification notification)
		{
			if (CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID == notification.GetID())
			{
				var stateUpdateNotification = notification as PlayfieldTileObjectViewStateChangedNotification;
				if (null != stateUpdateNotification.TileObjectItem)
				{
					if (stateUpdateNotification.TileObjectItem.C() == TileObjectViewState.Producing ||
						stateUpdateNotification.TileObjectItem.C() == TileObjectViewState.WaitForHarvestFull)
					{
						this.dirty = true;
					}
				}
			}
			else if (CustomNotificationBase<UnityFocusLostOrShuttingDownNotification>.ID == notification.GetID() && this.dirty)
			{
				// Clearing the flag first means the next focus loss is ignored unless another
				// production change arrives in between.
				this.dirty = false;

				var harvestBuildingItems = this.Facade.D().k().Where(h => (h.State == TileObjectViewState.Producing || h.State == TileObjectViewState.WaitForHarvestHalf) && h.B().CN > 14 * 60f);
				long bestHarvestTime = 0;

				var currentTime = DateTime.UtcNow.Ticks;
				foreach (var item in harvestBuildingItems)
				{
					// Keeps the maximum, so the reminder targets the building that finishes last;
					// for example, ticks 500 and 900 give 900. With no matching items it stays 0,
					// and since the stored time is never below 0, the check below does nothing.
					bestHarvestTime = item.D() < bestHarvestTime ? bestHarvestTime : item.D();
				}

				if (this.eventProduceTimeFull < bestHarvestTime)
				{
					this.Cancel();

					var durationLeft = new TimeSpan(bestHarvestTime - currentTime);

					// Only targets more than 900 seconds away are scheduled. A nearer target
					// leaves the harvest reminder cancelled and resets the stored time to 0, so a
					// later, farther target can schedule again.
					if (durationLeft.TotalSeconds > 15 * 60)
					{
						this.eventProduceTimeFull = bestHarvestTime;
						this.reminder.AddNotification(this.Facade.d().GetValue(Lbl.UnityAppReminder_NextHarvest_Title),
							this.Facade.d().GetValueSimple(Lbl.UnityAppReminder_NextHarvest_Body),
							this.Facade.d().GetValueSimple(Lbl.UnityAppReminder_NextHarvest_Body), (int)new TimeSpan(eventProduceTimeFull - currentTime).TotalSeconds, HarvestReminderId);
					}
					else
					{
						this.eventProduceTimeFull = 0;
					}
				}
			}
		}

		/// <summary>
		/// Canceling the reminders.
		/// </summary>
		private void Cancel()
		{
			this.reminder.RecancelAlarm(new[] { HarvestReminderId }, new[] { DailyReminderId });
			this.reminder.AddNotification(
				this.Facade.d().GetValue(Lbl.UnityAppReminder_PlopPlop_Title),
				this.Facade.d().GetValueSimple(Lbl.UnityAppReminder_PlopPlop_Body),
				this.Facade.d().GetValueSimple(Lbl.UnityAppReminder_PlopPlop_Body),
				60 * 60 * 24,
				60 * 60 * 24,
				DailyReminderId,
				14);
		}
	}
}
