/*
 * Harvests playfield buildings that match the task's tile object requirements until the task's
 * remaining count is covered. Run works out the remaining passes from the current progress and the
 * required quantity. Each pass walks every requirement, evaluates the playfield for matching
 * items, and tries a boosted harvest on items not yet harvested. The collectedBuildings list lives
 * as long as the job, so an item harvested in one pass or Run call is skipped afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;

namespace CastleLife.View
{
	public class AutobotTaskJobCollect : AutobotTaskJobBase
	{
		private List<TileObjectItem> collectedBuildings = new List<TileObjectItem>();
		public AutobotTaskJobCollect (TaskDefinition taskDefinition, QuestItem questItem, IUnityModuleMediator parentMediator) : base (taskDefinition, questItem, parentMediator)
		{
		}

		public override void Run ()
		{
			base.Run ();

			var currentCount = GetJobCount();
			var maxCount = GetJobQuantity();

			// Remaining passes are the required amount minus current progress: MinimumAmount 5
			// with progress 2 gives 3 passes, and progress at or above the quantity gives zero or
			// less, so nothing runs.
			long loopCount = maxCount - currentCount;
			for (long loop = 0; loop < loopCount; loop++) {
				foreach (var requirementDefinition in this.taskDefinition.RequirementRule) {
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;

					var buildingMachineItems = tileObjectDefinition.Evaluate (GetPlayfield (), true);

					if (buildingMachineItems == null) {
						continue;
					}

					var unCollectedBuildingMachineItems = buildingMachineItems.Where (a=>!collectedBuildings.Contains(a));
					foreach( var tileObjectItem in unCollectedBuildingMachineItems) {
						var success = this.TryHarvestOffer (tileObjectItem, true);
						if (success) {
							collectedBuildings.Add (tileObjectItem);
							// Stops after the first successful harvest, so each pass harvests at
							// most one item per requirement.
							break;
						}
					}
				}
			}
		}
	}
}
