/*
 * Names a finished task definition and the quest item that owns it.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class QuestTaskFinishedNotification : CustomViewNotification<QuestTaskFinishedNotification>
	{
		public TaskDefinition TaskDefinition;

		public QuestItem ParentQuestItem;
	}
}
