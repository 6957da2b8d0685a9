/*
 * Tutorial tree for the main building. The harvest icon loop and asset decorators run first. Then,
 * only in the Idle view state and on a Focused event, it shows a catapult icon and runs offer 4125
 * automatically. The automatic offer is created through the controller, and its callback replaces
 * the building's own actor item with the new offer item on the playfield.
 */
using Common.Tree;
using Common.Math;

using Life.Model.Data;
using Life.Unity.Model;
using Life.Model;
using Life.Unity.View;
using Life.Controller;
using Life.Unity.Model.Behaviour;


namespace CastleLife.Model
{
	public class TutorialMainBuildingComposite : TileObjectCompositeBaseView
	{
		//---------------------------------------------------------------
		// IViewBehaviour
		//---------------------------------------------------------------
		public override Composite<object> tree
		{
			get
			{
				return new Sequence(
					new IconsLoopHarvestDecoratorContinue(this, "MainHall_Reward"),
					new AssetDecoratorContinue(this),
					new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle, new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused,
					new Sequence
					(
							new OneShotIngameIconAction(this, "MainBuilding_Icon_Catapult", new Vector3F(0, 4, 0), Life.Unity.View.IngameIconAlignment.CenteredTopFront),
																			 new AutoExecuteOfferAction(4125, this)
					))));
			}
		}
	}

	internal sealed class AutoExecuteOfferAction : TreeAction
	{
		public AutoExecuteOfferAction(uint offerId, TileObjectCompositeBaseView behaviour)
			: base(behaviourTreeEventArgs =>
			{
				// Looks up the definition by id each time the action runs.
				var offerDefinition = behaviour.ViewProxy.c().Offers.Get(offerId);
				behaviour.Controller.SendNotification(new OfferCreateSingleNotification()
				{
					Definition = offerDefinition,
					Callback = (offerItem) =>
					{
						// Sent only from the callback, so the replace waits until the offer item
						// has been created.
						behaviour.Controller.SendNotification(new PlayfieldTileObjectReplaceOfferNotification()
						{
							OfferItem = offerItem,
							PlayfieldItem = behaviour.Mediator.GetProxy<PlayfieldProxy>().c(),
							ReplaceTileObjectItem = behaviour.ActorItem
						});
					}
				});
			})
		{
		}
	}
}
