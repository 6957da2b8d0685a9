/*
 * Sets the behaviour container and view state of quest items and tells observers about view-state
 * changes and finished tasks.
 */
using System;
using Common.Mvc;
using Life.Model.Data;

namespace Life.Model
{
	public sealed class QuestProxy : CustomProxy<QuestProxy>
	{
		public void A(QuestItem questItem, IBehaviourContainer container)
		{
			if (null == questItem)
			{
				throw new ArgumentNullException(za.bhw.dQ());
			}
			questItem.BehaviourContainer = container;
		}

		public void A(QuestItem questItem, QuestViewState viewState)
		{
			if (null == questItem)
			{
				throw new ArgumentNullException(za.bhw.dQ());
			}
			// The old state is read before the assignment so observers get both states. The
			// notification is sent even when the new state equals the old one.
			QuestViewStateChangedNotification notification = new QuestViewStateChangedNotification
			{
				QuestItem = questItem,
				PreviousViewState = questItem.QuestViewState
			};
			questItem.QuestViewState = viewState;
			this.A().NotifyObservers(notification);
		}

		public void A(TaskDefinition taskDefinition, QuestItem parentQuestItem)
		{
			this.A().NotifyObservers(new QuestTaskFinishedNotification
			{
				TaskDefinition = taskDefinition,
				ParentQuestItem = parentQuestItem
			});
		}
	}
}
