/*
 * Carries a quest item and its new view state to QuestSetViewStateCommand.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class QuestSetViewStateNotification : CustomControllerNotification<QuestSetViewStateNotification>
	{
		public QuestItem QuestItem;
		public QuestViewState ViewState;
	}
}
