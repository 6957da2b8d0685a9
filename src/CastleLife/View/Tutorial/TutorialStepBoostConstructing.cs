/*
 * Marks the buildings of one definition that are in the Constructing state and passes the
 * definition id and the construction boost button section to TutorialConditionBase; a() hands the
 * same marked array back with false.
 */
namespace CastleLife.View.Tutorial
{
	using Life.Model;
	
	using Common.Linq;
	internal class TutorialStepBoostConstructing : CastleLife.View.TutorialStepBase
	{
		protected readonly CastleLife.View.TutorialStepBase.TargetDefinitionId CurrentTileObjectDefinitionId;
		/// <summary>
		/// Filled only by A(), so a() works on the set captured then and expects A() to have run
		/// first; a building that starts constructing later is never part of it.
		/// </summary>
		Life.Model.TileObjectItem[] tileObjects;
		
		internal TutorialStepBoostConstructing(CastleLife.View.TutorialMediator mediator, CastleLife.View.TutorialStepBase.TargetDefinitionId currentTileObjectDefinitionId) : base(mediator)
		{
			this.CurrentTileObjectDefinitionId = currentTileObjectDefinitionId;
		}
		
		internal override void A()
		{
			this.tileObjects = Common.Linq.Enumerable.ToArray<Life.Model.TileObjectItem>(Common.Linq.Enumerable.Where<Life.Model.TileObjectItem>(this.gameItemCollectionProxy.G().GetItemsFromDefinition(((uint)(this.CurrentTileObjectDefinitionId)), false), ((Life.Model.TileObjectItem item) => 
      (item.ViewState() == Life.Model.TileObjectViewState.Constructing)
      )));
			this.AddMarkerIcon(true, this.tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a((uint)(this.CurrentTileObjectDefinitionId));
			ApplicationViewMonoBehaviour.TutorialConditionBase.A(ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupConstructionBoostButton);
		}
		
		internal override void a()
		{
			this.AddMarkerIcon(false, this.tileObjects);
			ApplicationViewMonoBehaviour.TutorialConditionBase.a();
		}
	}
}
