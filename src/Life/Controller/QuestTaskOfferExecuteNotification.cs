/*
 * Names the offer to run, the task it must belong to and the quest that receives the finish event.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class QuestTaskOfferExecuteNotification : CustomControllerNotification<QuestTaskOfferExecuteNotification>
	{
		public TaskDefinition TaskDefinition;
	    public QuestItem ParentQuestItem;
		public OfferItem OfferItem;
	}
}
