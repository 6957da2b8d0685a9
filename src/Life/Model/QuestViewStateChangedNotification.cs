/*
 * Sent after a quest's view state changes; holds the prior state.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class QuestViewStateChangedNotification : CustomViewNotification<QuestViewStateChangedNotification>
	{
		public QuestItem QuestItem;

		public QuestViewState PreviousViewState;
	}
}
