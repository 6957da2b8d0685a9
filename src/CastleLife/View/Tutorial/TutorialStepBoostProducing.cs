/*
 * Guides one tutorial step over the buildings of one definition that are Producing. A() marks them
 * and passes the definition id and the producing boost section to TutorialConditionBase, and a()
 * ends the step. Each notification that such a building has moved to Producing rebuilds the marked
 * set, so newly producing buildings join it, until a() sets done.
 */
namespace CastleLife.View.Tutorial
{
	using Life.Model;
	
	using Common.Linq;
	
	/// <summary>
	/// Tutorial step that highlights producing buildings of the target definition and enables the
	/// producing boost button section.
	/// </summary>
	internal class TutorialStepBoostProducing : CastleLife.View.TutorialStepBase
	{
		protected readonly CastleLife.View.TutorialStepBase.TargetDefinitionId CurrentTileObjectDefinitionId;
		/// <summary>
		/// Never cleared; once a() has run, OnTileObjectViewStateChangeNotification stops
		/// rebuilding the marked set.
		/// </summary>
		bool done;
		
		internal TutorialStepBoostProducing(CastleLife.View.TutorialMediator mediator, CastleLife.View.TutorialStepBase.TargetDefinitionId currentTileObjectDefinitionId) : base(mediator)
		{
			this.CurrentTileObjectDefinitionId = currentTileObjectDefinitionId;
		}
		
		internal override void A()
		{
			this.TryToHighlightCurrentTileObject();
		}
		
		internal override void a()
		{
			this.done = true;
			// Every building of the definition is passed with false, covering any building marked
			// in an earlier pass even if it has since stopped producing.
			Life.Model.TileObjectItem[] tileObjects = Common.Linq.Enumerable.ToArray<Life.Model.TileObjectItem>(this.gameItemCollectionProxy.G().GetItemsFromDefinition(((uint)(this.CurrentTileObjectDefinitionId)), false));
			this.AddMarkerIcon(false, tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a();
		}
		
		internal void OnTileObjectViewStateChangeNotification(Life.Model.PlayfieldTileObjectViewStateChangedNotification notification)
		{
			if (((false == this.done) && (notification.TileObjectItem.Definition.Id == (uint)this.CurrentTileObjectDefinitionId)))
			{
				if ((notification.TileObjectItem.ViewState() == Life.Model.TileObjectViewState.Producing))
				{
					this.TryToHighlightCurrentTileObject();
				}
			}
		}
		
		void TryToHighlightCurrentTileObject()
		{
			// Example: one building Producing gives one here; when a second starts producing, the
			// rebuilt array holds both.
			Life.Model.TileObjectItem[] tileObjects = Common.Linq.Enumerable.ToArray<Life.Model.TileObjectItem>(Common.Linq.Enumerable.Where<Life.Model.TileObjectItem>(this.gameItemCollectionProxy.G().GetItemsFromDefinition(((uint)(this.CurrentTileObjectDefinitionId)), false), ((Life.Model.TileObjectItem item) => 
      (item.ViewState() == Life.Model.TileObjectViewState.Producing)
      )));
			this.AddMarkerIcon(true, tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a((uint)(this.CurrentTileObjectDefinitionId));
			ApplicationViewMonoBehaviour.TutorialConditionBase.A(ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupProducingBoostButton);
		}
	}
}
