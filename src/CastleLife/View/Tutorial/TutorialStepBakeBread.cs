/*
 * Guides one tutorial step over the buildings of one definition. A() marks the ones that are Idle
 * and passes the definition id and the crafting produce button section to TutorialConditionBase,
 * and a() ends the step. Each notification that such a building has moved to Producing rebuilds
 * the marked set from the ones still Idle, until a() sets done.
 */
namespace CastleLife.View.Tutorial
{
	using Life.Model;
	
	using Common.Linq;
	/// <summary>
	/// Tutorial step that highlights idle buildings of the target definition and enables the
	/// crafting produce button section.
	/// </summary>
	internal class TutorialStepBakeBread : CastleLife.View.TutorialStepBase
	{
		readonly CastleLife.View.TutorialStepBase.TargetDefinitionId currentTileObjectDefinitionId;
		/// <summary>
		/// Never cleared, so view-state notifications that arrive after a() are ignored.
		/// </summary>
		bool done;
		
		internal TutorialStepBakeBread(CastleLife.View.TutorialMediator mediator, CastleLife.View.TutorialStepBase.TargetDefinitionId currentTileObjectDefinitionId) : base(mediator)
		{
			this.currentTileObjectDefinitionId = currentTileObjectDefinitionId;
		}
		
		internal override void A()
		{
			this.TryToHighlightCurrentTileObject();
		}
		
		internal override void a()
		{
			this.done = true;
			// Every building of the definition is passed, not only the Idle ones, so any building
			// marked in an earlier pass is included whatever its state is now.
			Life.Model.TileObjectItem[] tileObjects = Common.Linq.Enumerable.ToArray<Life.Model.TileObjectItem>(this.gameItemCollectionProxy.G().GetItemsFromDefinition(((uint)(this.currentTileObjectDefinitionId)), false));
			this.AddMarkerIcon(false, tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a();
		}
		
		internal void OnTileObjectViewStateChangeNotification(Life.Model.PlayfieldTileObjectViewStateChangedNotification notification)
		{
			if (((false == this.done) && (notification.TileObjectItem.Definition.Id == (uint)this.currentTileObjectDefinitionId)))
			{
				if ((notification.TileObjectItem.ViewState() == Life.Model.TileObjectViewState.Producing))
				{
					this.TryToHighlightCurrentTileObject();
				}
			}
		}
		
		void TryToHighlightCurrentTileObject()
		{
			// Example: two Idle buildings and one Producing give two here; once one of them starts
			// producing, the next pass gives one.
			Life.Model.TileObjectItem[] tileObjects = Common.Linq.Enumerable.ToArray<Life.Model.TileObjectItem>(Common.Linq.Enumerable.Where<Life.Model.TileObjectItem>(this.gameItemCollectionProxy.G().GetItemsFromDefinition(((uint)(this.currentTileObjectDefinitionId)), false), ((Life.Model.TileObjectItem item) => 
      (item.ViewState() == Life.Model.TileObjectViewState.Idle)
      )));
			this.AddMarkerIcon(true, tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a((uint)(this.currentTileObjectDefinitionId));
			ApplicationViewMonoBehaviour.TutorialConditionBase.A(ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.CraftingPopupProduceButton);
		}
	}
}
