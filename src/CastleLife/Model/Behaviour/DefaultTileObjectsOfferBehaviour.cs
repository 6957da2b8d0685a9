/*
 * Builds the behaviour tree that drives offering a tile object for placement. A priority selector
 * reacts to offer events in turn: enable, set item, disable and owner updates. After an update it
 * creates the tile object, loads its representation, and then registers a per-item place behaviour
 * and starts editing the offered item. The two item behaviours respond to place requests according
 * to the offer item's state. On OK they place the offer and end the edit; the multi-place variant
 * then creates another offer, while the single-place variant ends the offer.
 */
using Common.Tree;

using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using Life.Unity.View;

namespace CastleLife.Model.Behaviour
{
	public class DefaultTileObjectsOfferBehaviour : TileObjectsOfferBehaviourBase
	{
		//---------------------------------------------------------------
		// IViewBehaviour
		//---------------------------------------------------------------
		public override Composite<object> AssetBehaviour
		{
			// A new tree is built on every get. The selector's children are tried in order, so an
			// event is handled by the first branch whose decorator matches it. After the
			// representation loads, a multi-place tile object gets single-place registration when
			// IsTileObjectLimitDecorator with 1 passes, and multi-place registration otherwise. A
			// tile object that is not multi-place type always gets single-place registration.
			get
			{
				// Apply, Cancel and Rotate are handed to StartEditOfferedItemAction at the end of
				// the tree as the view event actions of the started edit.
				var exitActions = new[]
                {
                	ViewEventAction.Apply,
					ViewEventAction.Cancel,
					ViewEventAction.Rotate,
                };

				// @formatter:off
				return new PrioritySelector(
					//is offer enable event -> set offer behaviour active, start edit
					new IsOfferEnableDecorator(new Sequence(
						new SetActiveAction(this, true),
						new TileObjectEditEnableAction(this))
					),
					//update offer item
					new IsOfferSetItemDecorator(new Sequence(
						new UnloadItemRepresentationAction(this),
						new UpdateOfferItemAction(this)
					)),
					//is offer disable event -> end the behaviour end of offering behaviour
					new IsOfferDisableDecorator(new Sequence(
						new TileObjectEditDisableAction(this),
						new UnloadItemRepresentationAction(this),
						new SetActiveAction(this, false))
					),
					//is offer update event (owner and non owner)
					new IsOfferUpdatedDecorator(
						new IsOfferUpdatedOwnerDecorator(this, new Sequence(
							//unload current representation
							new UnloadItemRepresentationAction(this),
							//update edited item
							new SetOfferItemAction(this),
							//create SiteObject
							new CreateTileObjectAction(this))
						)
					),
					//is site object created -> load representation
					new IsTileObjectCreatedDecorator(new LoadItemRepresentationAction(this)),
					//is site object created and representation loaded-> load behaviour and show edit mode for offer
					new IsRepresentationLoadedEventDecorator(new Sequence(
						new PrioritySelector
						(
							new IsTileObjectMultiPlaceTypeDecorator(new PrioritySelector(
								new IsTileObjectLimitDecorator(1, new RegisterSinglePlaceBehaviourAction(this)),
								new RegisterMultiPlaceBehaviourAction(this)
							)),
							new RegisterSinglePlaceBehaviourAction(this)
						),
						new StartEditOfferedItemAction(this, exitActions))));
                //@formatter:on
			}
		}
		
		/// <summary>
		/// Tree action that hands a multi-place item behaviour to the view's observers once the
		/// offered item's representation has loaded.
		/// </summary>
		public sealed class RegisterMultiPlaceBehaviourAction : TreeAction
		{
			/// <summary>
			/// The captured offer behaviour supplies the mediator and view for every run of this
			/// action.
			/// </summary>
			public RegisterMultiPlaceBehaviourAction(TileObjectsOfferBehaviourBase behaviour)
				: base(behaviourTreeEventArgs =>
				{
					// The cast yields null for any other event type, and the next line would then
					// throw. The action relies on being reached only under
					// IsRepresentationLoadedEventDecorator.
					var repEvent = behaviourTreeEventArgs as RepresentationLoadedEvent;
					// Item is null if the loaded item is not a TileObjectItem; it is passed on
					// unchecked.
					var item = repEvent.Item as TileObjectItem;

					// The item behaviour takes view proxy, controller, view and offer from this
					// offer behaviour's mediator, so both act on the same offer.
					var itemBehaviour = new TileObjectsOfferItemMultiPlaceBehaviour
					{
						ViewProxy = behaviour.Mediator.Facade,
						Controller = behaviour.Mediator.GetController(),
						View = behaviour.View,
						TileObjectItem = item,
						OfferItem = behaviour.Mediator.CurrentOfferItem,
					};

					// The notification pairs the item with the item behaviour's tree, so observers
					// can attach that tree to this tile object.
					var eventArgs = new UnityTileObjectRegisterBehaviourNotification
					{
						TileObjectItem = item,
						Composite = itemBehaviour.AssetBehaviour
					};
					
					// Registration happens through the view's observers rather than by returning
					// the tree to the caller.
					behaviour.View.NotifyObservers(eventArgs);
				})
			{
			}
		}
		/// <summary>
		/// Same registration as the multi-place action, but with the single-place item behaviour,
		/// whose tree ends the offer after one placement.
		/// </summary>
		public sealed class RegisterSinglePlaceBehaviourAction : TreeAction
		{
			/// <summary>
			/// Chosen both for non-multi-place tile objects and for multi-place ones that pass the
			/// limit check with 1.
			/// </summary>
			public RegisterSinglePlaceBehaviourAction(TileObjectsOfferBehaviourBase behaviour)
				: base(behaviourTreeEventArgs =>
				{
					// Same precondition as the multi-place action: only a
					// RepresentationLoadedEvent gives a non-null value here.
					var repEvent = behaviourTreeEventArgs as RepresentationLoadedEvent;
					var item = repEvent.Item as TileObjectItem;

					// Gets the same view proxy, controller, view and current offer item from the
					// mediator as the multi-place behaviour.
					var itemBehaviour = new TileObjectsOfferItemSinglePlaceBehaviour
					{
						ViewProxy = behaviour.Mediator.Facade,
						Controller = behaviour.Mediator.GetController(),
						View = behaviour.View,
						TileObjectItem = item,
						OfferItem = behaviour.Mediator.CurrentOfferItem,
					};

					// Observers receive the item together with the single-place tree.
					var eventArgs = new UnityTileObjectRegisterBehaviourNotification
					{
						TileObjectItem = item,
						Composite = itemBehaviour.AssetBehaviour
					};

					// Sends the notification through the same observer path as the multi-place
					// registration.
					behaviour.View.NotifyObservers(eventArgs);
				})
			{
			}
		}
		//---------------------------------------------------------------
	}

	/// <summary>
	/// Item behaviour for repeated placement: after a successful place it starts a new offer
	/// instead of ending the offering.
	/// </summary>
	class TileObjectsOfferItemMultiPlaceBehaviour : TileObjectsOfferItemBehaviourBase
	{
		//---------------------------------------------------------------
		// IViewBehaviour
		//---------------------------------------------------------------
		public override Composite<object> AssetBehaviour
		{
			// Place requests branch on offer state. With NoChargeBalance, a missing-charges prompt
			// opens when the deficiencies include "Charge", and a not-enough-money prompt opens
			// otherwise. Cancel ends the edit and then the offer. Any other event falls through to
			// CustomEventBehaviour.
			get
			{
				// @formatter:off
				return new PrioritySelector(
					//if there is a place request
					new IsTileObjectPlaceEvent(new PrioritySelector(
						new IsOfferItemStateDecorator(this,OfferState.OK, new Sequence(
							new PlaceOfferAction(this),
							new EndEditItemAction(this),
	                        new CreateAnotherOfferAction(this))),
						new IsOfferItemStateDecorator(this,OfferState.LimitExceeded, new OpenDeficienciesPromptAction(this, "LM_OPEN_PLACE_MORE_PROMPT_TITLE", "LM_OPEN_PLACE_MORE_PROMPT_TEXT")),
						new IsOfferItemStateDecorator(this,OfferState.NoChargeBalance, new PrioritySelector(
							new OfferContainsDeficienciesDecorator(this, new [] { "Charge" }, new OpenDeficienciesPromptAction(this, "LM_OPEN_MISSING_CHARGES_PROMPT_TITLE", "LM_OPEN_MISSING_CHARGES_PROMPT_TEXT")),
							new OpenDeficienciesPromptAction(this, "LM_OPEN_NOT_ENOUGH_MONEY_PROMPT_TITLE", "LM_OPEN_NOT_ENOUGH_MONEY_PROMPT_TEXT")
							)
						)
					)),
					new IsCancelEvent(new Sequence(
						new EndEditItemAction(this),
						new TileObjectsOfferBehaviourBase.EndOfferAction(this)
					)),
					new CustomEventBehaviour(this)
				);
				// @formatter:on
			}
		}
	}

	/// <summary>
	/// Item behaviour for a single placement: after a successful place it ends the edit and then
	/// the offer.
	/// </summary>
	class TileObjectsOfferItemSinglePlaceBehaviour : TileObjectsOfferItemBehaviourBase
	{
		//---------------------------------------------------------------
		// IViewBehaviour
		//---------------------------------------------------------------
		public override Composite<object> AssetBehaviour
		{
			// Tried in order: place requests by offer state, then cancel, then
			// CustomEventBehaviour.
			get
			{
				// @formatter:off
				return new PrioritySelector(
					//if there is a place request
					new IsTileObjectPlaceEvent(new PrioritySelector(
	                    new IsOfferItemStateDecorator(this,OfferState.OK, new Sequence(
		                    new PlaceOfferAction(this),
		                    new EndEditItemAction(this),
		                    new TileObjectsOfferBehaviourBase.EndOfferAction(this))),
		                new IsOfferItemStateDecorator(this,OfferState.LimitExceeded, new OpenDeficienciesPromptAction(this, "LM_OPEN_PLACE_MORE_PROMPT_TITLE", "LM_OPEN_PLACE_MORE_PROMPT_TEXT")),
	                    new IsOfferItemStateDecorator(this,OfferState.NoChargeBalance, new PrioritySelector(
		                    new OfferContainsDeficienciesDecorator(this, new [] { "Charge" }, new OpenDeficienciesPromptAction(this, "LM_OPEN_MISSING_CHARGES_PROMPT_TITLE", "LM_OPEN_MISSING_CHARGES_PROMPT_TEXT")),
		                    new OpenDeficienciesPromptAction(this, "LM_OPEN_MISSING_CHARGES_PROMPT_TITLE", "LM_OPEN_NOT_ENOUGH_MONEY_PROMPT_TEXT")
	                    )
	                    )
                    )),
                    new IsCancelEvent(new Sequence(
	                    new EndEditItemAction(this),
	                    new TileObjectsOfferBehaviourBase.EndOfferAction(this)
                    )),
                    new CustomEventBehaviour(this)
				);
				// @formatter:on
			}
		}
	}
}
