/*
 * Builds a new, empty item from a runtime Type. It tests the Type against each supported item
 * class in turn and calls that class's internal parameterless constructor. Matching uses exact
 * Type equality, so a derived type matches only its own branch: StreetItem yields a StreetItem,
 * never a TileObjectItem. An unlisted type, or null, fails every test and yields null, so callers
 * must check the result before they cast it.
 */
using System;

namespace Life.Model.Data
{
	internal static class ItemFactory
	{
		/// <summary>
		/// A new item class needs its own branch here; without one, this method returns null for
		/// that class.
		/// </summary>
		public static object A(Type type)
		{
			if (type == typeof(ResourceItem))
			{
				return new ResourceItem();
			}
			if (type == typeof(IdleBuildingItem))
			{
				return new IdleBuildingItem();
			}
			if (type == typeof(RepositoryItem))
			{
				return new RepositoryItem();
			}
			if (type == typeof(RewardItem))
			{
				return new RewardItem();
			}
			if (type == typeof(ChargeItem))
			{
				return new ChargeItem();
			}
			if (type == typeof(BoosterItem))
			{
				return new BoosterItem();
			}
			if (type == typeof(StreetItem))
			{
				return new StreetItem();
			}
			if (type == typeof(OfferItem))
			{
				return new OfferItem();
			}
			if (type == typeof(TileObjectItem))
			{
				return new TileObjectItem();
			}
			if (type == typeof(PlayfieldItem))
			{
				return new PlayfieldItem();
			}
			if (type == typeof(UserItem))
			{
				return new UserItem();
			}
			if (type == typeof(PlayfieldZoneItem))
			{
				return new PlayfieldZoneItem();
			}
			if (type == typeof(TestItem))
			{
				return new TestItem();
			}
			if (type == typeof(TransactionHistoryItem))
			{
				return new TransactionHistoryItem();
			}
			if (type == typeof(QuestItem))
			{
				return new QuestItem();
			}
			if (type == typeof(ArtifactItem))
			{
				return new ArtifactItem();
			}
			if (type == typeof(CharacterItem))
			{
				return new CharacterItem();
			}
			if (type == typeof(HarvestBuildingItem))
			{
				return new HarvestBuildingItem();
			}
			if (type == typeof(CampaignItem))
			{
				return new CampaignItem();
			}
			if (type == typeof(CampaignFloatingItem))
			{
				return new CampaignFloatingItem();
			}
			if (type == typeof(ProbabilityItem))
			{
				return new ProbabilityItem();
			}
			if (type == typeof(DemandItem))
			{
				return new DemandItem();
			}
			if (type == typeof(DemandOfferItem))
			{
				return new DemandOfferItem();
			}
			if (type == typeof(WidgetItem))
			{
				return new WidgetItem();
			}
			// This line is reached for null and for any type not tested above.
			return null;
		}
	}
}
