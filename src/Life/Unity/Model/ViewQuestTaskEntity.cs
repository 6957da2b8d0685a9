using Life.Model;

namespace Life.Unity.Model
{
	/// <summary>
	/// A task of a quest as the quest book shows it, with the offer that completes it, if any.
	/// </summary>
	public sealed class ViewQuestTaskEntity
	{
		public ViewQuestTaskEntity(QuestItem questItem, TaskDefinition questTask, OfferItem offer)
		{
			QuestItem = questItem;
			QuestTask = questTask;
			Offer = offer;
		}

		public QuestItem QuestItem { get; private set; }

		public TaskDefinition QuestTask { get; private set; }

		public OfferItem Offer { get; private set; }

		public bool HasOffer
		{
			get { return null != Offer; }
		}

		public QuestItem A() { return QuestItem; }

		public TaskDefinition a() { return QuestTask; }

		public OfferItem B() { return Offer; }

		public bool b() { return HasOffer; }
	}
}
