/*
 * Computes a numeric amount for a requirement definition from a set of root items, chosen by the
 * definition's observed property id. Most ids use one of two patterns: summing a per-item counter,
 * or counting items whose recorded time is non-zero and at or after startTime. Every case casts
 * each item to one fixed item type, so the caller must pass only items of that type, or the cast
 * throws InvalidCastException. Ids with no case fall to TryGetQuestIsRunning, and any id that it
 * rejects too marks the definition's OptimalFit false and yields 0.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Collection;
using Common.Linq;

namespace Life.Model.Data
{
	internal class RequirementManager
	{
		/// <summary>
		/// Maps the raw uint in ObservePropertyId to the properties this class handles. Zero and
		/// QuestIsRunning have no case in GetAmount's switch, so they go to its default branch.
		/// </summary>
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
		/// Handles only the QuestIsRunning id. For any other id it returns false with result 0.
		/// Unlike GetAmount, it filters with OfType, so items that are not quests are skipped
		/// instead of causing a cast failure.
		/// </summary>
		public static bool TryGetQuestIsRunning(RequirementDefinition o, IEnumerable<RootItem> items, long startTime, out long result)
		{
			result = 0L;
			if ((PropertyID)o.ObservePropertyId != PropertyID.QuestIsRunning)
			{
				return false;
			}
			// A quest counts only if it is pending for start, has no finish time, has no remaining
			// destruction amount and no result, and meets its limit requirements against its own
			// manager. For example, if three pending quests are given and one already has
			// QuestTimeFinished set, the result is 2.
			result = items.OfType<QuestItem>().Count((QuestItem item) => item.IsPendingForStart() && item.QuestTimeFinished <= 0L && item.RemainingDestructionAmount <= 0L && !item.QuestResult.HasValue && item.HasRequirementsForLimits(item.Manager));
			return true;
		}

		/// <summary>
		/// The default startTime of long.MinValue lets every non-zero time pass the time filters,
		/// so those cases then count all items that have a time recorded.
		/// </summary>
		public static long GetAmount(RequirementDefinition o, IEnumerable<RootItem> items, long startTime = long.MinValue)
		{
			long result = 0L;
			// A uint that matches no named member still casts to the enum without error and then
			// takes the default branch.
			switch ((PropertyID)o.ObservePropertyId)
			{
			case PropertyID.StockPeakAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).StockPeakAmount);
				break;
			case PropertyID.ProduceRewardedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).cC);
				break;
			case PropertyID.RepairTimeFinishedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).Ci);
				break;
			case PropertyID.PlacedOnPlayfieldCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).CJ);
				break;
			case PropertyID.ProduceBoostedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).cD);
				break;
			case PropertyID.ConstructBoostedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).Ck);
				break;
			case PropertyID.DestructBoostedCount:
				result = items.Sum((RootItem item) => ((TileObjectItem)item).CL);
				break;
			case PropertyID.RepairBoostedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).cd);
				break;
			case PropertyID.ConstructInitialTimeFinished:
				// Zero means no time was recorded, so those items are excluded. For times {0, 100,
				// 250} with startTime 200, only 250 passes and the result is 1; with the default
				// startTime the result is 2.
				result = items.Select((RootItem item) => ((TileObjectItem)item).Cl).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructVanillaTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).CM).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.StockTotalIncreasedAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).StockTotalIncreasedAmount);
				break;
			case PropertyID.StockTotalDecreasedAmount:
				result = items.Sum((RootItem item) => ((ResourceItem)item).StockTotalDecreasedAmount);
				break;
			case PropertyID.DestructStartRewarded:
				result = items.Select((RootItem item) => ((TileObjectItem)item).CH).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.RepairStartRewarded:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).Cz).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).Ch).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.RepairTimeFinished:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).ca).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.QuestFinishedCount:
				result = items.Sum((RootItem item) => ((QuestItem)item).QuestFinishedCount);
				break;
			case PropertyID.QuestTimeStart:
				result = items.Select((RootItem item) => ((QuestItem)item).QuestTimeStart).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.DestructTimeFinished:
				result = items.Select((RootItem item) => ((TileObjectItem)item).Cj).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProducePartialRewardedCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).cc);
				break;
			case PropertyID.ProduceBoosted:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).cE).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.UnlockRewarded:
				result = items.Select((RootItem item) => ((PlayfieldZoneItem)item).UnlockRewarded).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProduceRewardedSinceRepairCount:
				result = items.Sum((RootItem item) => ((HarvestBuildingItem)item).ce);
				break;
			case PropertyID.QuestTimeFinished:
				result = items.Select((RootItem item) => ((QuestItem)item).QuestTimeFinished).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ProduceRewarded:
				result = items.Select((RootItem item) => ((HarvestBuildingItem)item).cb).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.ConstructStartRewarded:
				result = items.Select((RootItem item) => ((TileObjectItem)item).CG).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.QuestFirstStartRewarded:
				result = items.Select((RootItem item) => ((QuestItem)item).QuestFirstStartRewarded).Where((long time) => time != 0L && time >= startTime).Count();
				break;
			case PropertyID.DemandExecutedCount:
				result = items.Sum((RootItem item) => ((DemandItem)item).ExecutedCount);
				break;
			// QuestIsRunning reaches this branch because it has no case of its own.
			// TryGetQuestIsRunning sets result in both outcomes, so an unhandled id returns 0.
			default:
				if (!TryGetQuestIsRunning(o, items, startTime, out result))
				{
					// The unhandled id is recorded on the definition object that was passed in, so
					// callers can see the change after the call returns.
					o.OptimalFit = false;
				}
				break;
			}
			return result;
		}
	}
}
