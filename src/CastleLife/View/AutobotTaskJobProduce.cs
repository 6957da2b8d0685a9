/*
 * Produce job whose Run only calls the empty base Run, so running it sends no notifications and
 * changes nothing.
 */
using System.Collections.Generic;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;

namespace CastleLife.View
{
	public class AutobotTaskJobProduce : AutobotTaskJobBase
	{
		private List<TileObjectItem> collectedBuildings = new List<TileObjectItem>();
		public AutobotTaskJobProduce (TaskDefinition taskDefinition, QuestItem questItem, IUnityModuleMediator parentMediator) : base (taskDefinition, questItem, parentMediator)
		{
		}

		public override void Run ()
		{
			base.Run ();
		}
	}
}
