/*
 * Holds the shared half of the item-info popup behaviour: the mediator property, the abstract
 * tree, and the small condition and action node classes the tree is built from. Each node class
 * puts its arguments into a nested Condition or Handler object and passes that object's method to
 * the Decorator, Choice or TreeAction base constructor. Conditions inspect the incoming event
 * object (NotificationEvent, ExecuteOfferEvent or ViewEventArguments), sometimes together with
 * mediator state. Actions forward the event's payload to a mediator method or send a notification
 * through the mediator's controller. Handlers read DefaultItemMediator only when they run, so it
 * must be assigned before mediator-reading nodes run.
 */
using CastleLife.View;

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
	public abstract partial class UIPopupItemInfoBehaviourBase
	{
		/// <summary>
		/// Shared by every nested Condition and Handler through their stored behaviour reference;
		/// they read it at evaluation time, not at construction.
		/// </summary>
		public UnityPopupTileObjectMediator DefaultItemMediator { get; set; }

		/// <summary>
		/// Subclasses supply the complete tree; the default subclass builds a new one on each read.
		/// </summary>
		public abstract Composite<object> Behaviour { get; }
		
		internal partial class IsOpenPopupItemInfoNotificationDecorator : Decorator
		{
			public IsOpenPopupItemInfoNotificationDecorator( Composite<object> child )
				: base( condition, child )
			{
			}

			/// <summary>
			/// Static, so one delegate serves every instance; it needs no behaviour because it
			/// looks only at the event.
			/// </summary>
			private static Func< object, Boolean > condition = delegate( object obj )
			{
				// The type checks make this false for null, for non-notification events and for
				// other notification types, so it can sit first in the tree against any event.
				return null != obj && obj is NotificationEvent && ( obj as NotificationEvent ).Notification is UnityOpenPopupTileObjectNotification;
			};
		}
		
		internal partial class HasNoOpenPopupsDecorator : Decorator
		{
			public HasNoOpenPopupsDecorator( UIPopupItemInfoBehaviourBase behaviour, Composite<object> child )
				: base( new Condition { behaviour = behaviour }.evaluate, child )
			{
			}

			internal sealed class Condition
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
                internal Boolean evaluate( object evt )
				{
					// True only while the mediator's viewComponentsComputed collection is empty;
					// with one open component Count is 1 and the guarded open sequence does not
					// run.
					return 0 == behaviour.DefaultItemMediator.viewComponentsComputed.Count;
				}
			}
		}
		
		internal sealed partial class IsOfferCreatedOwnerDecorator : Decorator
		{
			public IsOfferCreatedOwnerDecorator( UIPopupItemInfoBehaviourBase behaviour, Composite<object> child )
				: base( new Condition { behaviour = behaviour }.evaluate, child )
			{
			}

			internal sealed class Condition
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
                internal Boolean evaluate( object obj )
				{
					// Reference comparison with the notification's Owner, the same field
					// SendCreateEventOfferItems fills with this mediator on its requests;
					// notifications carrying another owner do not match.
					return behaviour.DefaultItemMediator == ( ( obj as NotificationEvent ).Notification as OfferCreatedNotification).Owner;
				}
			}
		}
		

		/**
		 * isExecuteOfferEvent ( w/ upgrade )
		 * ==================================
		 **/
		 
		internal sealed partial class IsExecuteOfferEventUpgradeOfferDecorator : Decorator
		{
			public IsExecuteOfferEventUpgradeOfferDecorator( Composite<object> child )
				: base( condition, child )
			{
			}

            private static Func<object, bool> condition = delegate( object evt )
			{
				OfferItem offerItem = ( evt as ExecuteOfferEvent ).OfferItem;
				// A null OfferItem yields false. The OfferConstruct family is the same one
				// SendCreateEventOfferItems routes into the upgrade request list.
				return null != offerItem && offerItem.Definition.Family == Family.OfferConstruct;
			};
		}
		
		internal sealed partial class IsExecuteOfferEventProduceOfferDecorator : Decorator
		{
			public IsExecuteOfferEventProduceOfferDecorator( Composite<object> child )
				: base( condition, child )
			{
			}

            private static Func<object, bool> condition = delegate( object evt )
			{
				OfferItem offerItem = ( evt as ExecuteOfferEvent ).OfferItem;
				// Same shape as the upgrade check, matching the OfferProduce family instead.
				return null != offerItem && offerItem.Definition.Family == Family.OfferProduce;
			};
		}
		
		internal sealed partial class IsExecuteOfferEventWidgetOfferChoice : Choice
		{
			public IsExecuteOfferEventWidgetOfferChoice( Composite<object> first, Composite<object> second )
				: base( condition, first, second )
			{
			}

            private static Func<object, bool> condition = delegate( object evt )
            {
                var offerItem = (evt as ExecuteOfferEvent).OfferItem;
                // False when there is no offer item or when the definition's B() result is not a
                // WidgetDefinition; the condition selects between the two children given to the
                // Choice.
                return null != offerItem && null != offerItem.Definition.B() && offerItem.Definition.B() is WidgetDefinition;
            };
		}
		
		internal sealed partial class IsWidgetOfferValidDecorator : Decorator
		{
			public IsWidgetOfferValidDecorator( UIPopupItemInfoBehaviourBase behaviour, int maxWidgets, Composite<object> child )
				: base( new Condition { maxWidgets = maxWidgets, behaviour = behaviour }.evaluate, child )
			{
			}

			internal sealed class Condition
			{
				internal int maxWidgets;
				internal UIPopupItemInfoBehaviourBase behaviour;
			
				internal Boolean evaluate( object obj )
				{
					// Casts the viewed item to EntityItemBase, takes its Manager's n(), counts
					// entries sharing the viewed item's Definition, and passes while that count is
					// below maxWidgets. With maxWidgets 3 and two matching entries, 3 > 2 passes;
					// with three, it fails.
					return maxWidgets > ((EntityItemBase)behaviour.DefaultItemMediator.viewComputed).Manager.n().Where(b => b.Definition == behaviour.DefaultItemMediator.viewComputed.Definition).Count();
				}
			}
		}

		internal sealed partial class IsCustomEventOwnerDecorator : Decorator
		{
			public IsCustomEventOwnerDecorator( UIPopupItemInfoBehaviourBase behaviour, Composite<object> child )
				: base( new Condition { behaviour = behaviour }.evaluate, child )
			{
			}

			internal sealed class Condition
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
                internal Boolean evaluate( object obj )
				{
					// Owner match against this mediator, like the offer-created check but for
					// custom event notifications.
					return ( ( obj as NotificationEvent ).Notification as UnityDefaultCustomEventNotification).Owner == behaviour.DefaultItemMediator;
				}
			}
		}

		internal sealed partial class IsCurrentItemFamilyDecorator : Decorator
		{
			public IsCurrentItemFamilyDecorator( UIPopupItemInfoBehaviourBase behaviour, Family family, Composite<object> child )
				: base( new Condition { behaviour = behaviour, family = family }.evaluate, child )
			{
			}

			internal sealed class Condition
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				internal Family family;
				
                internal Boolean evaluate( object obj )
				{
					// False when nothing is being viewed; otherwise compares the viewed item's
					// definition family with the configured family.
					return null != behaviour.DefaultItemMediator.viewComputed && family == behaviour.DefaultItemMediator.viewComputed.Definition.Family;
				}
			}
		}
		
		internal sealed partial class OpenAction : TreeAction
		{
			public OpenAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
                internal void execute( object obj )
				{
					var n = (obj as NotificationEvent).Notification as UnityOpenPopupTileObjectNotification;
                    // Passes the notification's identifier, asset, item and i18n placeholders
                    // unchanged to CreateNewView; in the default tree this follows CloseAllAction
                    // in one sequence.
                    behaviour.DefaultItemMediator.CreateNewView(n.Identifier, n.Asset, n.Item, n.I18nPlaceholders);
				}
			}
		}
		
		internal sealed partial class OpenResourceInfoAction : TreeAction
		{
			public OpenResourceInfoAction( UIPopupItemInfoBehaviourBase behaviour, String asset )
				: base( new Handler { behaviour = behaviour, asset = asset }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				internal String asset;
				
				internal void execute( object obj )
				{
					// A parameter that is not a RootDefinition becomes null through `as` and is
					// passed on as such. The prompt opens by notifying the view's observers, with
					// the configured asset and an empty string as its fifth argument.
					ViewEventArguments vea = obj as ViewEventArguments;
					
					((INotifier)behaviour.DefaultItemMediator.GetView()).NotifyObservers( new UnityOpenPromptNotification( new UnityPromptCurrencyInfoViewComponent( behaviour.DefaultItemMediator, behaviour.DefaultItemMediator.Facade, behaviour.DefaultItemMediator.GetController(), asset, string.Empty, vea.ObjectParameter as RootDefinition ), behaviour.DefaultItemMediator, null ) );
				}
			}
		}
		
		internal sealed partial class CloseActionLast : TreeAction
		{
			public CloseActionLast( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object evt )
				{
					// Calls DestroyTool, a different mediator call from CloseAllAction's
					// OnRequestDestroyView; the default tree uses this one for the Close view
					// event.
					behaviour.DefaultItemMediator.DestroyTool();
				}
			}
		}
		
		internal sealed partial class CloseAllAction : TreeAction
		{
			public CloseAllAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object evt )
				{
					// The default tree runs this before opening a new popup and after an upgrade
					// or produce offer has been executed.
					behaviour.DefaultItemMediator.OnRequestDestroyView();
				}
			}
		}
		
		internal sealed partial class CreateZeroOfferItemsAction : TreeAction
		{
			public CreateZeroOfferItemsAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// Passes an empty array rather than null, so the list is emptied when the
					// create event carries no offer definitions.
					behaviour.DefaultItemMediator.UpdateList( new OfferItem[]{} );
				}
			}
		}
		
		internal sealed partial class HandleOfferCreatedAction : TreeAction
		{
			public HandleOfferCreatedAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					OfferCreatedNotification n = (obj as NotificationEvent).Notification as OfferCreatedNotification;
					// Replaces the mediator's list with the items the creation notification
					// carries.
					behaviour.DefaultItemMediator.UpdateList( n.OfferItems );
				}
			}
		}
		
		internal sealed partial class HandleOfferExecutedAction : TreeAction
		{
			public HandleOfferExecutedAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				/// <summary>
				/// The default tree applies no owner check to this notification, unlike offer
				/// creation.
				/// </summary>
				internal void execute( object obj )
				{
					OfferExecutedNotification n = (obj as NotificationEvent).Notification as OfferExecutedNotification;
					// Hands the executed offer and its booked item to the newest popup component.
					behaviour.DefaultItemMediator.OnUpdateOffer( n.OfferItem, n.BookedItem, n.ParentOwner );
				}
			}
		}
		
		internal sealed partial class CloseDependingViewStateAction : TreeAction
		{
			public CloseDependingViewStateAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					PlayfieldTileObjectViewStateChangedNotification notification = (obj as NotificationEvent).Notification as PlayfieldTileObjectViewStateChangedNotification;
					
					// Gives the mediator the changed tile object together with the view state it
					// left.
					behaviour.DefaultItemMediator.OnUpdateView( notification.TileObjectItem, notification.PreviousViewState );
				}
			}
		}
		 
		internal sealed partial class SendCreateEventOfferItems : TreeAction
		{
			public SendCreateEventOfferItems( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
                
				internal void execute( object evt )
				{
                    // Splits the requested definitions into two requests. For example, {U1
                    // construct, P1 produce, P2 produce} sends U1 with TradeIns set from
                    // RootItems, then sends P1 and P2 without trade-ins. An empty group sends
                    // nothing, so an all-produce list sends one notification.
                    CreateOfferItemsEvent coie =evt as CreateOfferItemsEvent;
				
					// Create Offers #242184
					var upgradeOfferDefinitions = coie.OfferDefinitions.Where(b => b.Family == Family.OfferConstruct).ToList();
					
					if( 0 < upgradeOfferDefinitions.Count ){
						behaviour.DefaultItemMediator.GetController().SendNotification( new OfferCreateListNotification(){ Definitions = upgradeOfferDefinitions, Owner = behaviour.DefaultItemMediator, TradeIns = coie.RootItems } ) ;
                    }
                    
					// Create Produce #242217
					var produceOfferDefinitions = coie.OfferDefinitions.Where(b => !upgradeOfferDefinitions.Contains( b ) ).ToList();
					
					if( 0 < produceOfferDefinitions.Count ){
						behaviour.DefaultItemMediator.GetController().SendNotification( new OfferCreateListNotification(){ Definitions = produceOfferDefinitions, Owner = behaviour.DefaultItemMediator } ) ;
                    }
				}
			}
		}
		
		internal sealed partial class ExecuteOfferAction : TreeAction
		{
			public ExecuteOfferAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
                    ExecuteOfferEvent eoe = obj as ExecuteOfferEvent;
                    
					// Forwards the inner event along with the offer, unlike the upgrade, produce
					// and widget actions.
					behaviour.DefaultItemMediator.OnExecuteOffer( eoe.OfferItem, eoe.InnerEvent );
				}
			}
		}
		
		internal sealed partial class ExecuteUpgradeOfferAction : TreeAction
		{
			public ExecuteUpgradeOfferAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// Upgrade offers go to the construct-plot request.
					behaviour.DefaultItemMediator.OnRequestOfferConstructPlot( ( obj as ExecuteOfferEvent ).OfferItem );
				}
			}
		}
		
		internal sealed partial class ExecuteProduceOfferAction : TreeAction
		{
			public ExecuteProduceOfferAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// Produce offers go to the produce request.
					behaviour.DefaultItemMediator.OnRequestOfferProduce( ( obj as ExecuteOfferEvent).OfferItem );
				}
			}
		}
		
		internal sealed partial class ExecuteWidgetOfferAction : TreeAction
		{
			public ExecuteWidgetOfferAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// Widget offers go to the gamble request once the widget limit check has
					// passed.
					behaviour.DefaultItemMediator.OnRequestOfferGamble( (obj as ExecuteOfferEvent).OfferItem );
				}
			}
		}

		internal sealed partial class RemoveWidgetAction : TreeAction
		{
			public RemoveWidgetAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
                internal void execute(object obj)
                {
                    // Reached for an Apply event carrying the remove parameter; a parameter that
                    // is not a WidgetItem is passed on as null.
                    behaviour.DefaultItemMediator.OnRequestDestruct((obj as ViewEventArguments).ObjectParameter as WidgetItem);
				}
			}
		}
		
		internal sealed partial class ApplyEventAction : TreeAction
		{
			public ApplyEventAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// The fallback for Apply events that are not removals.
					behaviour.DefaultItemMediator.OnRequestOfferUpdate( (obj as ViewEventArguments).ObjectParameter as OfferItem );
				}
			}
		}
		
		internal sealed partial class BoostEventAction : TreeAction
		{
			public BoostEventAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					// First half of the Boost sequence; the follow-up action then asks for the
					// same offer to be refreshed.
					behaviour.DefaultItemMediator.OnInvokeFastForwardHarvest( (obj as ViewEventArguments).ObjectParameter as OfferItem );
				}
			}
		}

		internal sealed partial class UpdateBoostEventOfferAction : TreeAction
		{
			public UpdateBoostEventOfferAction( UIPopupItemInfoBehaviourBase behaviour )
				: base( new Handler { behaviour = behaviour }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				
				internal void execute( object obj )
				{
					OfferItem offerItem = (obj as ViewEventArguments).ObjectParameter as OfferItem;
					// Sets Owner to this mediator, as the offer-list requests do, so the mediator
					// is named as the requester of the single-offer update.
					behaviour.DefaultItemMediator.GetController().SendNotification( new OfferUpdateSingleNotification() { OfferItem = offerItem, Owner = behaviour.DefaultItemMediator } );
				}
			}
		}
		
		internal sealed partial class OpenDeficienciesPromptAction : TreeAction
		{
			public OpenDeficienciesPromptAction( UIPopupItemInfoBehaviourBase behaviour, String asset, String icon )
				: base( new Handler { behaviour = behaviour, asset = asset, icon = icon }.execute )
			{
			}

			internal sealed class Handler
			{
				internal UIPopupItemInfoBehaviourBase behaviour;
				internal String asset, icon;
				
				internal void execute( object obj )
				{
					// The deficiency branch chooses which modal asset and icon are used. The offer
					// item is given both to the prompt component and, wrapped in a one-element
					// object array, to the open notification.
					OfferItem offerItem = (obj as ExecuteOfferEvent).OfferItem;
					((INotifier)behaviour.DefaultItemMediator.GetView()).NotifyObservers( new UnityOpenPromptNotification( new UnityPromptChargeDeficienciesViewComponent( behaviour.DefaultItemMediator, behaviour.DefaultItemMediator.Facade, asset, icon, offerItem, null ), behaviour.DefaultItemMediator, new object[]{ offerItem } ) );
				}
			}
		}
	}
}
