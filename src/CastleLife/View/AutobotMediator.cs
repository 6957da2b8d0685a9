/*
 * Plays quests automatically. When enabled, it subscribes to quest, item-value, manager-entry and
 * tile-state notifications and handles each existing quest by its state. An unaccepted quest gets
 * an ApplyEvent. A running quest gets one job per unfinished observed task, with the job type
 * chosen by the task's ItemAction. A yielding quest gets an ApplyEvent and loses the jobs of its
 * finished tasks. Any other subscribed notification runs every job and removes those that report
 * completion. Disabling removes the four subscriptions but keeps the jobs.
 */
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CastleLife.View
{
	public sealed class AutobotMediator : UnityMediator<AutobotMediator>
	{
		/// <summary>
		/// Holds at most one job per task. An entry leaves when its job completes or when its task
		/// shows up as finished during Yield.
		/// </summary>
		private Dictionary<TaskDefinition, AutobotTaskJobBase> jobs = new Dictionary<TaskDefinition, AutobotTaskJobBase>();

		public AutobotMediator()
		{
		}

		public override void RegisterNotificationInterests()
		{
			((CustomMediator<AutobotMediator>)this).GetView().RegisterMediator((IViewMediator)this, new String[]
			{
				CustomNotificationBase<AutobotEnableNotification>.ID,
				CustomNotificationBase<AutobotDisableNotification>.ID
			});
		}

		public override void HandleNotification(IViewNotification notification)
		{
			// Adds four interests on top of the two registered at startup, so the mediator starts
			// reacting to quest and playfield changes.
			if (CustomNotificationBase<AutobotEnableNotification>.ID == ((INotification)notification).GetID())
			{
				((CustomMediator<AutobotMediator>)this).GetView().RegisterMediator((IViewMediator)this, new String[]
				{
					CustomNotificationBase<QuestViewStateChangedNotification>.ID,
					CustomNotificationBase<UserUpdateItemValueNotification>.ID,
					CustomNotificationBase<UserUpdateManagerEntryNotification>.ID,
					CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID
				});
				// Takes a copy of the current quests, then handles each one exactly as if its
				// state had just changed.
				QuestItem[] array = ((ViewProxy)this.Facade).ModelProxy.J().ToArray();
				foreach (QuestItem questItem in array)
				{
					HandleQuest(questItem);
				}
			}
			else if (CustomNotificationBase<AutobotDisableNotification>.ID == ((INotification)notification).GetID())
			{
				((CustomMediator<AutobotMediator>)this).GetView().RemoveNotification(CustomNotificationBase<QuestViewStateChangedNotification>.ID, (IViewMediator)this);
				((CustomMediator<AutobotMediator>)this).GetView().RemoveNotification(CustomNotificationBase<UserUpdateItemValueNotification>.ID, (IViewMediator)this);
				((CustomMediator<AutobotMediator>)this).GetView().RemoveNotification(CustomNotificationBase<UserUpdateManagerEntryNotification>.ID, (IViewMediator)this);
				((CustomMediator<AutobotMediator>)this).GetView().RemoveNotification(CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID, (IViewMediator)this);
			}
			else if (CustomNotificationBase<QuestViewStateChangedNotification>.ID == ((INotification)notification).GetID())
			{
				QuestViewStateChangedNotification questViewStateChangedNotification = (notification as QuestViewStateChangedNotification);
				HandleQuest(questViewStateChangedNotification.QuestItem);
			}
			else
			{
				// Item-value, manager-entry and tile-state notifications carry nothing used here;
				// they only cause every job to run again.
				RunJobs();
			}
		}

		private void HandleQuest(QuestItem questItem)
		{
			switch (questItem.State)
			{
			case QuestViewState.Unaccepted:
				AcceptQuest(questItem);
				break;
			case QuestViewState.Running:
				StartTaskJobs(questItem);
				break;
			// Sends the same ApplyEvent used for accepting, then discards the jobs of tasks the
			// quest lists as finished.
			case QuestViewState.Yield:
			{
				((CustomMediator<AutobotMediator>)this).GetController().SendNotification(new BehaviourFireEventRegisteredNotification()
				{
					BehaviourTreeEvent = new ApplyEvent(),
					BehaviourActor = questItem
				});
				foreach (UInt32 entry in questItem.FinishedTaskIdsList)
				{
					// Tasks are matched to jobs by definition Id, not by reference.
					TaskDefinition taskDefinition = jobs.Keys.FirstOrDefault((TaskDefinition x) => entry == ((EntityDefinitionBase)x).Id);
					if ((EntityDefinitionBase)null != (EntityDefinitionBase)taskDefinition)
					{
						jobs.Remove(taskDefinition);
					}
				}
				break;
			}
			}
		}

		private void AcceptQuest(QuestItem questItem)
		{
			((CustomMediator<AutobotMediator>)this).GetController().SendNotification(new BehaviourFireEventRegisteredNotification()
			{
				BehaviourTreeEvent = new ApplyEvent(),
				BehaviourActor = questItem
			});
		}

		private void StartTaskJobs(QuestItem questItem)
		{
			// Because Where is lazy, HasNoJob also sees jobs added earlier in this loop, so a task
			// listed twice gets only one job and Add does not throw.
			foreach (TaskDefinition item in GetOpenTasks(questItem).Where(new Func<TaskDefinition, Boolean>(HasNoJob)))
			{
				switch ((ItemAction)item.ObservePropertyId)
				{
				case ItemAction.Construct:
				case ItemAction.ConstructNew:
					jobs.Add(item, new AutobotTaskJobConstruct(item, questItem, this));
					break;
				// Craft tasks use the same job type as construction.
				case ItemAction.Craft:
					jobs.Add(item, new AutobotTaskJobConstruct(item, questItem, this));
					break;
				case ItemAction.Collect:
					jobs.Add(item, new AutobotTaskJobCollect(item, questItem, this));
					break;
				case ItemAction.Destruct:
					jobs.Add(item, new AutobotTaskJobDestruct(item, questItem, this));
					break;
				}
			}
			// New jobs run right away instead of waiting for the next update notification.
			RunJobs();
		}

		private void RunJobs()
		{
			// Every job runs once before any completion check.
			foreach (AutobotTaskJobBase value in jobs.Values)
			{
				value.Run();
			}
			// The completed pairs are copied into an array first, because removing from the
			// dictionary while enumerating it would throw.
			var array = jobs.Where((KeyValuePair<TaskDefinition, AutobotTaskJobBase> x) => x.Value.JobComplete()).ToArray();
			foreach (var keyValuePair in array)
			{
				jobs.Remove(keyValuePair.Key);
			}
		}

		private IEnumerable<TaskDefinition> GetOpenTasks(QuestItem questItem)
		{
			// A task is open while its Id is missing from the quest's FinishedTaskIdsList. The
			// filter runs when the sequence is enumerated, not when this method is called.
			return questItem.Definition.QuestObserveTasks.Where((TaskDefinition x) => !questItem.FinishedTaskIdsList.Contains(((EntityDefinitionBase)x).Id));
		}

		private Boolean HasNoJob(TaskDefinition taskDefinition)
		{
			return !jobs.ContainsKey(taskDefinition);
		}
	}
}
