/*
 * Notification carrying a quest item and an asset name, with an empty public constructor.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Unity.View
{
	public class UnityOpenQuestItemNotification : CustomViewNotification<UnityOpenQuestItemNotification>
	{
		public QuestItem QuestItem;
		public string Asset;

		public UnityOpenQuestItemNotification()
		{
		}
	}
}
