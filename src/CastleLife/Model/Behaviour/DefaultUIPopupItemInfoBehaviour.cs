/*
 * Builds the event-handling tree for an item-info popup. A single top-level selector holds
 * branches, and each branch guards on one kind of incoming event, then routes it to actions
 * defined in the base class that drive the popup mediator. The branches cover opening the popup
 * when none is open, requesting and receiving offer lists, and executing upgrade, produce or
 * widget offers. They also cover prompting for missing charge, reacting to view-state changes, and
 * the shop-style Apply, Boost, Open-resource and Close view events. Branch order is the order
 * handed to the selector.
 */
using Common.Linq;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using static Life.Unity.Model.Behaviour.GeneralComposites;
using static Life.Unity.Model.Behaviour.TileObjectCompositeBaseView;
using Life.Unity.View;
using System;
using UnityEngine;
using Unity = UnityEngine;

namespace CastleLife.Model.Behaviour
{
	/**
	 * Default behaviour for popups.
	 */
	public class DefaultUIPopupItemInfoBehaviour : UIPopupItemInfoBehaviourBase
	{
		/// <summary>
		/// The getter constructs a brand-new tree on every read, and each node captures `this`, so
		/// handlers reach whatever DefaultItemMediator holds when they run, not when the tree was
		/// built.
		/// </summary>
		public override Composite<object> Behaviour
		{
			get
			{
				// In the OK-state branch the widget limit is 3, so an offer passes while fewer
				// than 3 items of the viewed definition exist (counts 0–2) and is blocked at 3 or
				// more. In the NoChargeBalance branch the deficiency checks run as gems, then
				// brains (three description keys), then resources. The combined prompt comes last
				// and has no guard of its own.
				return new PrioritySelector
				(
					new IsOpenPopupItemInfoNotificationDecorator
					( 
						new HasNoOpenPopupsDecorator
						( this,
							new Sequence
							( 
								new CloseAllAction( this ),
								new OpenAction( this )
							)
						)
					),

					new IsCreateOfferItemsEvent
					( new PrioritySelector
						( 
							new IsCreateOfferItemsEmptyDecorator( new CreateZeroOfferItemsAction( this ) ),
							new SendCreateEventOfferItems( this )
						)
					),

					new IsOfferCreatedNotificationDecorator
					( 
						new IsOfferCreatedOwnerDecorator( this,
							new HandleOfferCreatedAction( this )
						)
					),

					new IsOfferExecutedNotificationDecorator( new HandleOfferExecutedAction( this ) ),

					new IsExecuteOfferEvent
					( 
						new PrioritySelector
						(
							new IsExecuteOfferEventStateDecorator
							(
								OfferState.OK,
								new PrioritySelector
								(
									new IsExecuteOfferEventUpgradeOfferDecorator
									(
										new Sequence
										(
											new ExecuteUpgradeOfferAction( this ),
											new CloseAllAction( this )
										)
									),
									new IsExecuteOfferEventProduceOfferDecorator
									(
										new Sequence
										(
											new ExecuteProduceOfferAction( this ),
											new CloseAllAction( this )
										)
									),

									// Only include IsX decorator if it really is what you want. Otherwise you might not execute any offer.
									new IsExecuteOfferEventWidgetOfferChoice
									(
										new IsWidgetOfferValidDecorator( this, 3,
											new ExecuteWidgetOfferAction( this )
										),
										new ExecuteOfferAction( this )
									)
								)
							),

							// When order coin is insufficient
							new IsExecuteOfferEventStateDecorator
							(
								OfferState.NoChargeBalance,
								new PrioritySelector
								(
									new ExecuteOfferEventContainsDeficienciesDecorator( new String[]{ Asset.I18N_ASSET_OFFER_DEFICIENCY_DESCRIPTION_GEMS }, new OpenDeficienciesPromptAction( this, Asset.MODAL_OFFER_DEFICIENCY_GEMS, Asset.UI_ASSET_OFFER_DEFICIENCY_ICON ) ),
									new ExecuteOfferEventContainsDeficienciesDecorator( new String[]{ Asset.I18N_ASSET_OFFER_DEFICIENCY_DESCRIPTION_BRAIN, Asset.I18N_ASSET_OFFER_DEFICIENCY_DESCRIPTION_BRAIN_MUTATION, Asset.I18N_ASSET_OFFER_DEFICIENCY_DESCRIPTION_BRAIN_SEASON }, new OpenDeficienciesPromptAction( this, Asset.MODAL_OFFER_DEFICIENCY_BRAINS, Asset.UI_ASSET_OFFER_DEFICIENCY_ICON ) ),
									new ExecuteOfferEventContainsDeficienciesDecorator( new String[]{ Asset.I18N_ASSET_OFFER_DEFICIENCY_DESCRIPTION_RESOURCE }, new OpenDeficienciesPromptAction( this, Asset.MODAL_OFFER_DEFICIENCY_RESOURCES, Asset.UI_ASSET_OFFER_DEFICIENCY_RESOURCE_ICON ) ),
									new OpenDeficienciesPromptAction( this, Asset.MODAL_OFFER_DEFICIENCY_COMBINED, Asset.UI_ASSET_OFFER_DEFICIENCY_COMBINED_ICON )
								)
							)
						)
					),

					new Life.Unity.Model.Behaviour.GeneralComposites.IsViewStateChangedNotificationDecorator
					(
						new CloseDependingViewStateAction( this )
					),

					new UIShopBehaviourBase.IsShopEventDecorator
					( 
						ViewEventAction.Apply,

						new PrioritySelector
						(
							new UIShopBehaviourBase.IsShopEventParameterNameDecorator( Asset.PARAMETER_REMOVE, new RemoveWidgetAction( this ) ), new ApplyEventAction( this )
						)
					),

					new UIShopBehaviourBase.IsShopEventDecorator
					(
						ViewEventAction.Boost, new Sequence( new BoostEventAction( this ), new UpdateBoostEventOfferAction( this ) )
					),

					new IsUnityEventArgumentAction( ViewEventAction.Open, new IsViewEventStringParameterAction(Asset.PARAMETER_RESOURCE, new Sequence( new OpenResourceInfoAction( this, Asset.UI_ASSET_RESOURCE_COIN_ICON ) ))),

					new UIShopBehaviourBase.IsShopEventDecorator
					( 
						ViewEventAction.Close, new CloseActionLast( this )
					)
				);
			}
		}
	}
}
