/*
 * Carries no data; its ID alone triggers QuestSetupBehavioursCommand.
 */
using Common.Mvc;

namespace Life.Controller
{
	public sealed class QuestSetupBehavioursNotification : CustomControllerNotification<QuestSetupBehavioursNotification>
	{
	}
}
