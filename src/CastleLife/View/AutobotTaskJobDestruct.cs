/*
 * Destroys playfield items that match the task's requirement tile objects by sending destruct
 * offers through TryDestruct, until progress reaches the task quantity. The destructedBuildings
 * list keeps every item reported as destroyed for the life of the job, and its size limits how
 * many more passes Run makes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.View;
using Life.Unity.Model;

namespace CastleLife.View
{
	public class AutobotTaskJobDestruct : AutobotTaskJobBase
	{
		private List<TileObjectItem> destructedBuildings = new List<TileObjectItem>();
		public AutobotTaskJobDestruct (TaskDefinition taskDefinition, QuestItem questItem, IUnityModuleMediator parentMediator) : base (taskDefinition, questItem, parentMediator)
		{
		}

		public override void Run ()
		{
			base.Run ();

			var currentCount = GetJobCount();
			var maxCount = GetJobQuantity();
			
			// Quantity 3 with progress 1 and one item already destroyed gives min(2, 2) = 2
			// passes.
			var maxLoopCount = Math.Min(maxCount - currentCount, maxCount - destructedBuildings.Count);
			
			for(long loop = 0 ; loop < maxLoopCount ; ++loop)
			{
				foreach (var requirementDefinition in taskDefinition.RequirementRule) 
				{
					var tileObjectDefinition = requirementDefinition as TileObjectDefinition;
					var destructedBuilding = this.TryDestruct(tileObjectDefinition);
					if(null != destructedBuilding)
					{
						this.destructedBuildings.Add(destructedBuilding);
						// Ends the pass at the first requirement that returns a destroyed item, so
						// at most one item is destroyed per pass.
						break;
					}
				}
			}
		}
	}
}
