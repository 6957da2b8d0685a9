/*
 * Drives construction and upgrade tasks for the requirement tile objects, picking a handler from
 * the task's observed property. Each handler first records the matching playfield items in
 * constructingItems, and then sends offers for new objects. HandleUpgradeTask places shop offers
 * through TryPlaceOffer. HandleConstructTask uses TryUpgradeOffer, which replaces an existing
 * object when one is in a usable state and otherwise places a new one. The list is shared by both
 * handlers and by every Run call on this job.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Controller;

namespace CastleLife.View
{
	public class AutobotTaskJobConstruct : AutobotTaskJobBase
	{
		/// <summary>
		/// Items already seen on the playfield; entries are only added, and in HandleConstructTask
		/// the list's size lowers the number of placement passes.
		/// </summary>
		private List<TileObjectItem> constructingItems = new List<TileObjectItem>();
		public AutobotTaskJobConstruct (TaskDefinition taskDefinition, QuestItem questItem, IUnityModuleMediator parentMediator) : base (taskDefinition, questItem, parentMediator)
		{
		}

		public override void Run ()
		{
			base.Run ();

			// Tasks observing property 55 or 174 go through the upgrade path and 75 through the
			// construct path; every other property does nothing.
			switch (this.taskDefinition.ObservePropertyId) {
			case 55:
			case 174:
				HandleUpgradeTask (this.taskDefinition, this.questItem);
				break;

			case 75:
				HandleConstructTask (this.taskDefinition, this.questItem);
				break;

			default:
				break;
			}
		}

		void HandleUpgradeTask (TaskDefinition taskDefinition, QuestItem questItem)
		{
			var currentCount = GetJobCount();
			var maxCount = GetJobQuantity();

			// Both loops below run once per missing unit; because items already in the list are
			// filtered out, later recording passes add only items that have appeared since the
			// first.
			long loopCount = maxCount - currentCount;
			for(long loop = 0 ; loop < loopCount ; ++ loop)
			{
				// find if has upgraded
				foreach (var requirementDefinition in taskDefinition.RequirementRule) 
				{
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;
					
					var tileObjects = tileObjectDefinition.Evaluate (GetPlayfield (), false).Where(a=>!constructingItems.Contains(a));
					
					foreach(var tileObjectItem in tileObjects)
					{
						this.constructingItems.Add(tileObjectItem);
					}
				}
			}

			// upgrade
			for(long loop = 0 ; loop < loopCount ; ++ loop)
			{
				// find if has upgrade
				foreach (var requirementDefinition in taskDefinition.RequirementRule) 
				{
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;
					// The first requirement whose placement succeeds ends the pass, so each pass
					// places at most one object.
					if(this.TryPlaceOffer (tileObjectDefinition))
					{
						break;
					}
				}
			}
		}

		void HandleConstructTask (TaskDefinition taskDefinition, QuestItem questItem)
		{
			var currentCount = GetJobCount();
			var maxCount = GetJobQuantity();

			// Caps passes by both unfinished progress and unrecorded items: MinimumAmount 4,
			// progress 1 and 2 recorded items give min(3, 2) = 2.
			var maxLoopCount = Math.Min(maxCount - currentCount, maxCount - constructingItems.Count);

			for(long loop = 0 ; loop < maxLoopCount ; ++ loop)
			{
				// find if has constructing
				foreach (var requirementDefinition in taskDefinition.RequirementRule) 
				{
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;
					
					var totalConstructings = tileObjectDefinition.Evaluate(GetPlayfield (), false).Where(a => !constructingItems.Contains(a));
					
					foreach(var tileObjectItem in totalConstructings)
					{
						this.constructingItems.Add(tileObjectItem);
					}
				}
			}
			
			// Recomputed after recording: if the list has grown to 3 with MinimumAmount 4, min(2,
			// 1) = 1 placement pass; a list at or above the quantity leaves no passes.
			maxLoopCount = Math.Min(maxLoopCount, maxCount - constructingItems.Count);
			// place
			for(long loop = 0 ; loop < maxLoopCount ; ++ loop)
			{
				// find if has constructing
				foreach (var requirementDefinition in taskDefinition.RequirementRule) 
				{
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;

					// Items are recorded before the offer is tried, so objects found now are never
					// counted again in later passes.
					var buidlings = tileObjectDefinition.Evaluate(GetPlayfield (), false).Where(a=>!constructingItems.Contains(a));
					foreach(var tileObjectItem in buidlings)
					{
						this.constructingItems.Add(tileObjectItem);
					}

					// The first requirement that gets a replace or place offer through ends the
					// pass.
					if(this.TryUpgradeOffer (tileObjectDefinition))
					{
						break;
					}
				}
			}
		}
	}
}
