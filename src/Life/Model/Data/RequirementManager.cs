using System;
using System.Collections.Generic;
using Common;
using Common.Collection;
using Common.Linq;

namespace Life.Model.Data
{
	/// <summary>
	/// Maps a requirement's property id to a total or a count over the given items, optionally
	/// limited to events at or after a start time.
	/// </summary>
	internal class RequirementManager
	{
		[Serializable]
		private enum PropertyID : uint
		{
			Zero = 0u,
			ConstructStartRewarded = 55u,
			DestructStartRewarded = 66u,
			RepairStartRewarded = 69u,
			ConstructTimeFinished = 75u,
			RepairTimeFinished = 76u,
			ProduceRewarded = 82u,
			StockPeakAmount = 97u,
			ProduceRewardedCount = 98u,
			RepairTimeFinishedCount = 99u,
			PlacedOnPlayfieldCount = 100u,
			QuestTimeFinished = 110u,
			QuestFinishedCount = 122u,
			QuestTimeStart = 124u,
			DestructTimeFinished = 132u,
			ProducePartialRewardedCount = 133u,
			ProduceBoostedCount = 139u,
			ConstructBoostedCount = 140u,
			DestructBoostedCount = 141u,
			RepairBoostedCount = 142u,
			UnlockRewarded = 160u,
			ProduceBoosted = 167u,
			ProduceRewardedSinceRepairCount = 169u,
			ConstructInitialTimeFinished = 174u,
			ConstructVanillaTimeFinished = 175u,
			StockTotalIncreasedAmount = 178u,
			StockTotalDecreasedAmount = 179u,
			QuestIsRunning = 194u,
			QuestFirstStartRewarded = 199u,
			DemandExecutedCount = 226u
		}

		/// <summary>
		/// Returns false without counting when the property is not QuestIsRunning, and result is
		/// then 0.
		/// </summary>
		public static bool TryGetQuestIsRunning(RequirementDefinition o, IEnumerable<RootItem> items, long startTime, out long result)
		{
			result = 0L;
			if ((PropertyID)o.PropertyID != PropertyID.QuestIsRunning)
			{
				return false;
			}
			// A quest counts only while running, never finished, with nothing left to destroy, not
			// yet rewarded, and meeting its limit requirements; startTime plays no part here.
			result = items.OfType<QuestItem>().Count((QuestItem item) => item.IsRunning && item.LastFinishedTime <= 0L && item.RemainingDestructionAmount <= 0L && item.IsRewarded == false && item.HasRequirementsForLimits(item.OwnerItem));
			return true;
		}

		/// <summary>
		/// Each case casts every item to one concrete type, so items must hold only that type or an
		/// InvalidCastException is thrown.
		/// </summary>
		public static long GetValue(RequirementDefinition o, IEnumerable<RootItem> items, long startTime = long.MinValue)
		{
			long result = 0L;
			// Sum cases add up stored counters and ignore startTime; the time cases count items
			// whose timestamp is set and not older than startTime.
			switch ((PropertyID)o.PropertyID)
			{
			case PropertyID.StockPeakAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).PeakValue);
				break;
			case PropertyID.ProduceRewardedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).RewardedProducingCount);
				break;
			case PropertyID.RepairTimeFinishedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).RepairTimeFinishedCount);
				break;
			case PropertyID.PlacedOnPlayfieldCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).PlacedOnPlayfieldCount);
				break;
			case PropertyID.ProduceBoostedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).ProducingBoostedCount);
				break;
			case PropertyID.ConstructBoostedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).ConstructingBoostedCount);
				break;
			case PropertyID.DestructBoostedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).DestructingBoostedCount);
				break;
			case PropertyID.RepairBoostedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).RepairingBoostedCount);
				break;
			case PropertyID.ConstructInitialTimeFinished:
				// A zero time means the event never happened, so it is skipped even when startTime
				// is long.MinValue. Example: times 0, 50, 120 with startTime 100 give 1.
				result = items.Select((RootItem item) => ((TileObjectItem)item).InitialParentedLastConstructingFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructVanillaTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).VanillaConstructingFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.StockTotalIncreasedAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).TotalIncreased);
				break;
			case PropertyID.StockTotalDecreasedAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).TotalDecreased);
				break;
			case PropertyID.DestructStartRewarded:
				result = items.Select((RootItem item) => ((TileObjectItem)item).DestructingStartedRewardTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.RepairStartRewarded:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).RepairingStartedRewardTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).ConstructingFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.RepairTimeFinished:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).RepairingFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.QuestFinishedCount:
				result = items.Sum((RootItem item) => ((QuestItem)item).FinishedCount);
				break;
			case PropertyID.QuestTimeStart:
				result = items.Select((RootItem item) => ((QuestItem)item).StartedLastTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.DestructTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).DestructingFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProducePartialRewardedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).RewardedPartialProducingCount);
				break;
			case PropertyID.ProduceBoosted:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).ProducingBoostedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.UnlockRewarded:
				result = items.Select((RootItem item) => ((PlayfieldZoneItem)item).FirstTimeEntered).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProduceRewardedSinceRepairCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).RewardedProducingSinceRepairingCount);
				break;
			case PropertyID.QuestTimeFinished:
				result = items.Select((RootItem item) => ((QuestItem)item).LastFinishedTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProduceRewarded:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).ProducingRewardedUnload1Time).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructStartRewarded:
				result = items.Select((RootItem item) => ((TileObjectItem)item).ConstructingStartedRewardTime).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.QuestFirstStartRewarded:
				result = items.Select((RootItem item) => ((QuestItem)item).FirstTimeStarted).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.DemandExecutedCount:
				result = items.Sum((RootItem item) => ((DemandItem)item).TotalCount);
				break;
			// Any id without a case here, including Zero, falls through to the running-quest
			// check.
			default:
				if (!TryGetQuestIsRunning(o, items, startTime, out result))
				{
					// An id with no evaluation marks the requirement as not fulfilled and returns
					// 0.
					o.IsFulfilled = false;
				}
				break;
			}
			return result;
		}
	}
}
