using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Life.Model;
using Life.Model.CustomData;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model.Behaviour;
using Life.Unity.Utility;
using Life.Unity.View;
using Life.Controller;
using Common.Collection;
using Common.Linq;
using Common.Logging;
using Common.Math;
using Common.Mvc;
using Common.Tools;
using Common.Tree;
using UnityEngine;

namespace Life.Unity.Model.Behaviour
{
	/// <summary>
	/// Base for tile object behaviours. It holds the mediator and the actor item, and exposes view,
	/// controller, model and view proxy through the mediator.
	/// </summary>
	public abstract class TileObjectCompositeBaseView : IFacadeBehaviour
	{

		#region fields

		private IUnityModuleMediator m_mediator;

		private TileObjectItem m_actorItem;
	
		#endregion


		#region properties


		/// <summary>
		/// Stellt die Basisstruktur des Verhaltens des Visitors dar.
		/// </summary>
		public Composite<object> Composite
		{
			get{ return tree; }
		}

		public virtual Composite<object> tree
		{
			get{ return CreateComposite(); }
		}

		public virtual Composite<object> CreateComposite()
		{
			return null;
		}

		/// <summary>
		/// Stellt den Mediator der das Eventing regelt.
		/// </summary>
		public IUnityModuleMediator Mediator
		{
			get{ return m_mediator; }
			set{ m_mediator = value; }
		}

		/// <summary>
		/// Stellt den Model-Anteil des Contex dar.
		/// </summary>
		public TileObjectItem ActorItem
		{
			get{ return m_actorItem; }
			set{ m_actorItem = value; }
		}

		/// <summary>
		/// Stellt die View-Instanz des Mediator dar.
		/// </summary>
		public IView View
		{
			// View, Controller, Model and ViewProxy all require Mediator to be set.
			get{ return Mediator.GetView(); }
		} 

		/// <summary>
		/// Stellt den Controller-Anteil des Context dar.
		/// </summary>
		public IController Controller
		{
			get{ return Mediator.GetController(); }
		} 

		/// <summary>
		/// Stellt den Model-Anteil des Context dar.
		/// </summary>
		public IModel Model
		{
			get{ return ((BaseMediator)Mediator).Mvc.ModelHandler; }
		} 

		/// <summary>
		/// Stellt den ViewProxy aus dem Model-Anteil des Context dar.
		/// </summary>
		public UnityViewProxy ViewProxy
		{
			get{ return Mediator.Facade; }
		}
		#endregion


		#region methods
	
		private void PopUpUtility()
		{
			// A display object for the actor must exist. Unlike the sprite actions, there is no
			// HasDisplayObject check here.
			IDisplayObject sprite		= ViewProxy.RepresentationManager.GetDisplayObject( ActorItem );

			Vector3 originScale = sprite.Transform.localScale;
			// The sprite shrinks to 95 % and tweens back to its original scale over 0.2 s. The
			// out-tangent of −5 at the end gives an overshoot-like finish.
			sprite.Transform.localScale *= 0.95f;

			TweenScale targs	= TweenScale.Begin( sprite.Transform.gameObject, 0.2f, originScale);
			targs.animationCurve = new AnimationCurve( new Keyframe( 0f, 0f, 0f, 1f ), new Keyframe(1f, 1f, -5f, 0f) );
		}
		#endregion


		#region NestedClass

		/// <summary>
		/// Gibt die möglichkeit anhand der Ressource eine passende Assetanimation zu wählen
		/// </summary>
		public sealed class AssetDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Chooses the graphics for a building. On representation load, the alignment sprites
			/// are shown only in Idle. On a view state change, the asset is picked by the current
			/// or previous state, and then alignment sprites are enabled.
			/// </summary>
			public AssetDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new PrioritySelector
				(
					new GeneralComposites.IsRepresentationLoadedEventDecorator
					(
						new PrioritySelector
						(
							new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Idle, new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)),
							new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false)
						)
					),
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new Sequence
						(
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Constructing, new UseConstructAssetAction(behaviour)),
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Destructed, new GeneralComposites.EmptyAction() ),
								new IsPreviousViewStateDecorator(TileObjectViewState.Constructing, new UseStandardAssetAction(behaviour)),
								new IsPreviousViewStateDecorator(TileObjectViewState.Undefined, new UseStandardAssetAction(behaviour) )					
							),								
							new PrioritySelector
							(
								new IsCurrentViewStatePassiveDecorator(behaviour, new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)),
								new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)
							)
						)
					)									
				)
			){ /* empty */ }
		}

		/// <summary>
		/// Gibt die möglichkeit anhand der Ressource eine passende Assetanimation zu wählen
		/// </summary>
		public sealed class AssetInterstageDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Same as AssetDecoratorContinue, but harvest-wait states use the standard asset.
			/// Producing and the return from Constructing or Undefined use the interstage asset.
			/// </summary>
			public AssetInterstageDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new PrioritySelector
				(
					new GeneralComposites.IsRepresentationLoadedEventDecorator
					(
						new PrioritySelector
						(
							new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Idle, new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)),
							new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false)
						)
					),
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new Sequence
						(
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.WaitForHarvestHalf, new UseStandardAssetAction(behaviour)),
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.WaitForHarvestFull, new UseStandardAssetAction(behaviour)),
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Producing, new UseInterstageAssetAction(behaviour)),
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Constructing, new UseConstructAssetAction(behaviour)),
								new IsCurrentViewStateDecorator(behaviour, TileObjectViewState.Destructed, new GeneralComposites.EmptyAction() ),
								new IsPreviousViewStateDecorator(TileObjectViewState.Constructing, new UseInterstageAssetAction(behaviour)),
								new IsPreviousViewStateDecorator(TileObjectViewState.Undefined, new UseInterstageAssetAction(behaviour) )						
							),								
							new PrioritySelector
							(
								new IsCurrentViewStatePassiveDecorator(behaviour, new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)),
								new EnableTaggedSpritesAction(behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true)
							)
						)
					)									
				)
			){ /* empty */ }
		}
	
		/// <summary>
		/// Gibt das Verlangen wieder, ob die repräsentierte Entität ein ConstructAsset benutzt oder nicht.
		/// </summary>
		public sealed class HasConstructAssetChoice : Choice
		{

			/// <summary>
			/// Runs first when the actor has a ConstructAsset, and second otherwise.
			/// </summary>
			public HasConstructAssetChoice
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			first,
				Composite<object>			second
			) : base
			(
				e =>
				{
					return ( null != behaviour.ActorItem.ConstructAsset );
				},
				first,
				second
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Spiegelt ein normales Asset auf die Instanz wieder.
		/// </summary>
		public class UseStandardAssetAction : TreeAction
		{
			public UseStandardAssetAction
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				e => 
				{
					var notification			= new UnityTileObjectUseAssetNotification();
					notification.TileObjectItem	= behaviour.ActorItem;
					notification.Asset			= behaviour.ActorItem.RootDefinition.Asset;
					notification.Level			= behaviour.ActorItem.RootDefinition.Level;
					behaviour.View.NotifyObservers(notification);
				}
			)
			{ /* empty */ }
		}
		

		/// <summary>
		/// Spiegelt ein Interstage Asset auf die Instanz wieder.
		/// </summary>
		public class UseInterstageAssetAction : TreeAction
		{
			public UseInterstageAssetAction
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				e => 
				{
					var notification			= new UnityTileObjectUseAssetNotification();
					notification.TileObjectItem	= behaviour.ActorItem;
					// The interstage asset is the root asset name with the harvest-ready tag
					// appended.
					notification.Asset			= behaviour.ActorItem.RootDefinition.Asset + TileObjectTagSettings.HARVEST_READY_TAG;
					notification.Level			= behaviour.ActorItem.RootDefinition.Level;
					behaviour.View.NotifyObservers(notification);
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Spiegelt ein Constuct Asset auf die Instanz wieder.
		/// </summary>
		public class UseConstructAssetAction : TreeAction
		{
			public UseConstructAssetAction
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				e => 
				{
					// Asset priority: ConstructAsset first, then the current Definition with its
					// own level, then the root definition.
					if ( null != behaviour.ActorItem.ConstructAsset )
					{
						var notification			= new UnityTileObjectUseAssetNotification();
						notification.TileObjectItem	= behaviour.ActorItem;
						notification.Asset			= behaviour.ActorItem.ConstructAsset;
						notification.Level			= behaviour.ActorItem.RootDefinition.Level;
						behaviour.View.NotifyObservers(notification);
					}
					else if ( null != behaviour.ActorItem.Definition )
					{
						var definition				= behaviour.ActorItem.Definition;
						var notification			= new UnityTileObjectUseAssetNotification();
						notification.TileObjectItem 	= behaviour.ActorItem;
						notification.Asset			= definition.Asset;
						notification.Level			= definition.Level;
						behaviour.View.NotifyObservers(notification);
					}
					else
					{
						var notification			= new UnityTileObjectUseAssetNotification();
						notification.TileObjectItem	= behaviour.ActorItem;
						notification.Asset			= behaviour.ActorItem.RootDefinition.Asset;
						notification.Level			= behaviour.ActorItem.RootDefinition.Level;
						behaviour.View.NotifyObservers(notification);
					}
				}
			)
			{ /* empty */ }

		}


		/// <summary>
		/// Öffnet bei Fokus im Constructing-Zustand das gegebene Popup.
		/// </summary>
		public sealed class ConstructLoopDecorator : Decorator
		{
			/// <summary>
			/// Opens the given popup only on a Focused event while the view state is Constructing.
			/// </summary>
			public ConstructLoopDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				string						id,
				string						asset
			) : base
			(
				new IsCurrentViewStateDecorator
				(
					behaviour,
					TileObjectViewState.Constructing,
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.Focused,
						new OpenPopupAction( behaviour, id, asset )
					)
				)
			){ /* empty */	}
		}

		/// <summary>
		/// Zeigt einen Baustellen Effect anhand der Viestands des Actors
		/// </summary>
		public sealed class ConstructEffectDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// On representation load, buildings from 2×2 up to 10×10 in Constructing get the scale
			/// bounce and a one-shot construct icon raised 1 unit.
			/// </summary>
			public ConstructEffectDecoratorContinue
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				new GeneralComposites.IsRepresentationLoadedEventDecorator
				(
					new IsCurrentViewStateDecorator
					(
						behaviour,
						TileObjectViewState.Constructing,
						new IsTileDimensionRangeDecorator
						(
							behaviour,
							2,10,
							2,10,
							new Sequence
							(
								new StartConstructEffectAction
								(
									behaviour
								),
								new OneShotIngameIconAction
								(
									behaviour,
									TileObjectIngameIconSettings.EFFECT_CONSTRUCT,
									new Vector3F( 0.0f, 1f, 0.0f ),
									IngameIconAlignment.CenteredBottomFront
								)
							)							
						)
					)
				)
			)
			{/* empty */	}
		}


		/// <summary>
		/// Zeigt einen Baustellen Effect anhand der Viestands des Actors
		/// </summary>
		public sealed class ConstructedEffectDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// When the view state leaves Constructing, sized buildings show a one-shot constructed
			/// icon without offset.
			/// </summary>
			public ConstructedEffectDecoratorContinue
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				new PrioritySelector
				(
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new IsPreviousViewStateDecorator
						(
							TileObjectViewState.Constructing,
							new IsTileDimensionRangeDecorator
							(
								behaviour,
								2,10,
								2,10,
								new OneShotIngameIconAction
								(
									behaviour,
									TileObjectIngameIconSettings.EFFECT_CONSTRUCTED,
									Vector3F.Zero,
									IngameIconAlignment.CenteredBottomFront
								)						
							)
						)
					)
				)
			)
			{/* empty */	}
		}

		/// <summary>
		/// Zeigt einen Baustellen Effect anhand der Viestands des Actors
		/// </summary>
		public sealed class ConstructingSpritesDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// The working cog is hidden while producing, shown while constructing, and hidden
			/// otherwise. This is evaluated both on state change and on representation load.
			/// </summary>
			public ConstructingSpritesDecoratorContinue
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				new PrioritySelector
				(
					new IsBehaviourTreeEventDecorator
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.ViewStateChanged,
							new PrioritySelector
							(
								new IsProducingDecorator
								(
									behaviour,
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false )
								),
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Constructing,
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true )
								),
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false )
							)
						)
					),
					new GeneralComposites.IsRepresentationLoadedEventDecorator
					(
						new PrioritySelector
						(
							new IsProducingDecorator
							(
								behaviour,
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false )
							),
							new IsCurrentViewStateDecorator
							(
								behaviour,
								TileObjectViewState.Constructing,
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true )
							),
							new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false )
						)
					)				
				)
			)
			{/* empty */	}
		}
		
		/// <summary>
		/// Öffnet im Idle-Zustand bei Fokus das passende Produktions-Popup.
		/// </summary>
		public sealed class CraftingIdleLoopDecorator : Decorator
		{
			/// <summary>
			/// Workbench and thread assets open the ASSET_PRODUCTXTS production popup; all others
			/// open the standard production popup.
			/// </summary>
			public CraftingIdleLoopDecorator
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				new IsCurrentViewStateDecorator
				(
					behaviour,
					TileObjectViewState.Idle,
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.Focused,
						new PrioritySelector
						(
							new IsAssetNameDecorator
							(
								behaviour,
								new string[]{ TileObjectAssetSettings.ASSET_WORKBENCH, TileObjectAssetSettings.ASSET_THREAD },
								new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCTION, TileObjectActionIdSettings.ASSET_PRODUCTXTS )
							),
							new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCTION, TileObjectActionIdSettings.ASSET_PRODUCTION )
						)
					)
				)
			)
			{ /* empty */	}
		}	

		/// <summary>
		/// Entfernt das Tile Object nach dem Enetity auf Destructed gesetzt wird.
		/// </summary>
		public sealed class DestructedLoopDecorator : Decorator
		{
			/// <summary>
			/// Requests removal only on the state change into Destructed, not on every event while
			/// destructed.
			/// </summary>
			public DestructedLoopDecorator
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				new IsCurrentViewStateDecorator
				(
					behaviour,
					TileObjectViewState.Destructed,
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new RequestRemoveItemAction( behaviour )
					)
				)
			){ /* empty*/ }
		}

		/// <summary>
		/// Gibt das Verlangen wieder, das dieses Tile Object aus dem Spiel für immer entfernt wird.
		/// </summary>
		public class RequestRemoveItemAction : TreeAction
		{
			public RequestRemoveItemAction
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				e => 
				{
					var notification		= new PlayfieldTileObjectRemoveNotification();
					notification.TileObjectItem	= behaviour.ActorItem;
					behaviour.Controller.SendNotification( notification );
				}
			)
			{ /* empty */ }			
		}

		/// <summary>
		/// Öffnet im Destructing-Zustand bei Fokus das Abriss-Popup.
		/// </summary>
		public sealed class DestructingLoopDecorator : Decorator
		{
			public DestructingLoopDecorator
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				new IsCurrentViewStateDecorator
				(
					behaviour,
					TileObjectViewState.Destructing,
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.Focused,
						new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_DECONSTRUCT, TileObjectActionIdSettings.ACTION_OPEN )
					)
				)
			)
			{ /* empty */	}
		}

		/// <summary>
		/// Gibt den Aufruf zum editieren wieder, schließt den editiermodus jedoch nicht in jedem Fall :)
		/// </summary>
		public sealed class EditLoopDecorator : Decorator
		{
			/// <summary>
			/// Active only while the action state is Editing. The action state change starts
			/// editing. A place event updates the position only if placement is valid, but ends
			/// editing either way. Cancel resets and ends. Destruct resets, destructs and then
			/// ends.
			/// </summary>
			public EditLoopDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				ViewEventAction[]			options
			) : base
			(
				new IsCurrentActionStateDecorator
				(
					behaviour,
					TileObjectActionState.Editing,
					new PrioritySelector
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.ActionStateChanged,
							new StartEditItemAction( behaviour, options )
						),
						new GeneralComposites.IsTileObjectPlaceEvent
						(
							new Sequence
							(
								new IsItemChangedDecoratorContinue
								(
									behaviour,
									new Sequence
									(
										new UpdateItemAction( behaviour )
									)
								),
								new	EndEditItemAction( behaviour )
							)
						),
						new GeneralComposites.IsCancelEvent
						(
							new Sequence
							(
								new ResetItemAction( behaviour ),
								new	EndEditItemAction( behaviour )
							)
						),
						new GeneralComposites.IsDestructEvent
						(
							new Sequence
							(
								new ResetItemAction( behaviour),
								new DestructItemAction( behaviour ),
								new	EndEditItemAction( behaviour )								
							)							
						)
					)
				)
			)
			{/* empty */	}
		}

		/// <summary>
		/// Prüft, ob der im Editiermodus maßgebliche <see cref="TileObjectItem"/> an der Position des
		/// gegebenen <see cref="TileObjectPlaceEvent"/> platziert werden kann.
		/// </summary>
		public class IsItemChangedDecoratorContinue : DecoratorContinue
		{
			public IsItemChangedDecoratorContinue
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			) : base
			(
				e =>
				{
					// This requires a TileObjectPlaceEvent. EditLoopDecorator only reaches this
					// through IsTileObjectPlaceEvent.
					var tileObjectEvent		= e as TileObjectPlaceEvent;				
					return behaviour.ActorItem.A( tileObjectEvent.PositionTileX, tileObjectEvent.PositionTileZ, tileObjectEvent.Rotation, tileObjectEvent.PlayfieldItem );
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlagen wieder den Editmodus auf dem gegebenen <see cref="TileObjectItem"/> zu starten.
		/// </summary>
		public sealed class StartEditItemAction : TreeAction
		{
			/// <summary>
			/// This predicate keeps every option except Destruct.
			/// </summary>
			private static Func<ViewEventAction, bool> ACTION_NOT_DESTRUCT = v => ViewEventAction.Destruct != v;
			public StartEditItemAction
			(
				TileObjectCompositeBaseView	behaviour,
				ViewEventAction[] 			options
			) : base
			(
				e =>
				{	
					// When the root definition offers nothing of family OfferDestruct, the
					// Destruct option is filtered out before the view sees the options. The
					// captured options array is reassigned, so later runs of this action reuse the
					// filtered array.
					if ( 0 == behaviour.ActorItem.RootDefinition.GetOffers( Family.OfferDestruct ).Count )
					{
						options = options.Where( ACTION_NOT_DESTRUCT ).ToArray();
					}
					var notification		= new UnityTileObjectEditSetItemNotification();
					notification.Item		= behaviour.ActorItem;
					notification.Options	= options;
					behaviour.View.NotifyObservers( notification );
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlagen wieder den Editmodus auf dem gegebenen <see cref="TileObjectItem"/> zu beenden.
		/// </summary>
		public sealed class EndEditItemAction : TreeAction
		{
			public EndEditItemAction
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				e => 
				{
					var notification	= new UnityTileObjectEditItemFinishedNotification();
					notification.Item	= behaviour.ActorItem;
					behaviour.View.NotifyObservers( notification );
				}
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Gibt das verlagen wieder den gegebenen <see cref="TileObjectItem"/> an die Position des Events zu setzen.
		/// </summary>
		public sealed class UpdateItemAction : TreeAction
		{
			public UpdateItemAction
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				e => 
				{
					// The event must be a TileObjectPlaceEvent, as in EditLoopDecorator. The
					// placement request goes to the controller, not the view.
					var tileObjectEvent		= e as TileObjectPlaceEvent;
					var notification		= new PlayfieldTileObjectPlaceNotification();
					notification.TileObjectItem	= behaviour.ActorItem;
					notification.PlayfieldItem	= tileObjectEvent.PlayfieldItem;
					notification.PositionTileX	= tileObjectEvent.PositionTileX;
					notification.PositionTileZ	= tileObjectEvent.PositionTileZ;
					notification.Rotation		= tileObjectEvent.Rotation;
					behaviour.Controller.SendNotification( notification );
				}
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Gibt das verlagen wieder den gegebenen <see cref="TileObjectItem"/> auf seine bisherige Position zurückzusetzen.
		/// </summary>
		public sealed class ResetItemAction : TreeAction
		{
			public ResetItemAction
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				e => 
				{   
					var notification			= new PlayfieldTileObjectPlaceNotification();
					notification.TileObjectItem	= behaviour.ActorItem;					
					// Resetting re-sends the item's current stored position and rotation, so a
					// preview moved during editing snaps back.
					notification.PlayfieldItem	= behaviour.Model.GetProxy<PlayfieldProxy>().Playfield;					
					notification.PositionTileX	= behaviour.ActorItem.PositionTileX;
					notification.PositionTileZ	= behaviour.ActorItem.PositionTileZ;
					notification.Rotation		= behaviour.ActorItem.Rotation;
					behaviour.Controller.SendNotification( notification );
				}
			)
			{
				/* empty */
			}
		}
		/// <summary>
		/// Gibt das verlagen wieder den gegebenen <see cref="TileObjectItem"/> abzureißen.
		/// </summary>
		public sealed class DestructItemAction : TreeAction
		{
			public DestructItemAction
			(
				TileObjectCompositeBaseView	behaviour
			) : base
			(
				e => 
				{
					// A ViewDestructEvent is required here. Any other event yields null, and
					// reading OfferDestructItem then throws.
					var viewDestructEvent 	= e as ViewDestructEvent;
					var notification 		= new OfferExecuteNotification();
					notification.OfferItem  = viewDestructEvent.OfferItem;
					// The RemoveEvent is raised from the offer callback whatever the success flag
					// says, so removal follows every completed destruct offer, successful or not.
					notification.Callback 	= ( success, results ) => 
					{
						var fireNotification 	= new BehaviourFireEventRegisteredNotification();
						fireNotification.BehaviourActor		= behaviour.ActorItem;
						fireNotification.BehaviourTreeEvent = new RemoveEvent();
						behaviour.Controller.SendNotification( fireNotification );
					};
					behaviour.Controller.SendNotification( notification );
				}
			)
			{
				/* empty*/
			}
		}

		/// <summary>
		/// Gibt an, ob es für das TileObject noch ein Upgrade gibt.
		/// </summary>
		public sealed class HasUpgradeOfferCondition : Condition
		{
			public HasUpgradeOfferCondition
			(
				TileObjectCompositeBaseView	behaviour,
				IEnumerable<OfferState>		includeOfferStates,
				Composite<object>			node
			) : base
			(
				e => 
				{
					bool result = false;
					var notification 			= new OfferCreateListNotification();
					notification.Definitions 	= behaviour.ActorItem.RootDefinition.GetOffers( Family.OfferConstruct );					
					notification.Callback 		= offerItems => 
					{
						// The included states are copied into a set on each callback, so passing
						// an empty sequence makes the condition false.
						var states = new EnhancedHashSet<OfferState>( includeOfferStates );
						result = offerItems.Any( offer => states.Contains( offer.OfferState ) );
					};
					behaviour.Controller.SendNotification( notification );
					// result is only true if the controller runs the callback before
					// FireNotification returns. If the callback runs later, this condition returns
					// false.
					return result;
				},
				node
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Gibt an, ob das gegebene Event sich auf ein <see cref="TileObjectBehaviourTreeEvent"/> bezieht.
		/// </summary>
		public sealed class IsBehaviourTreeEventDecorator : Decorator
		{
			private static Func<object, bool> EVENT_TIMER = o => o is TileObjectBehaviourTreeEvent;

			public IsBehaviourTreeEventDecorator( Composite<object> node )
				: base( EVENT_TIMER, node )
			{
			}
		}

		
		/// <summary>
		/// Gibt an, ob das gegebene Event vom gegebenen Typen ist.
		/// </summary>
		public sealed class IsEventOfTypeDecorator : Decorator
		{
			public IsEventOfTypeDecorator
			(
				TileObjectBehaviourTreeEventType	eventType,
				Composite<object>					node
			) : base
			(
				e => 
				{
					// Matches only TileObjectBehaviourTreeEvents of the given type. null and other
					// events fail.
					return ( null != e  && e is TileObjectBehaviourTreeEvent ) && eventType == ( e as TileObjectBehaviourTreeEvent ).Type;
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Checkt ab ob als Paramater das Model eines TileObjectItems anliegt.
		/// </summary>
		public sealed class IsDefinitionId : Decorator
		{
			public IsDefinitionId
			(
				TileObjectCompositeBaseView	behaviour,
				uint						id,
				Composite<object>			node
			) : base
			(
				e =>
				{
					return behaviour.ActorItem.RootDefinition.Id == id;
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das Verlangen wieder anzukünden, ob der Vergleich hinsichtlich der Asset Bezeichnung erfolgreich war.
		/// </summary>
		public sealed class IsAssetNameDecorator : Decorator
		{
			public IsAssetNameDecorator
			(
				TileObjectCompositeBaseView behaviour,
				string[]					asset,
				Composite<object>			node
			)
				: base( e => asset.Any( a => 0 == string.Compare( behaviour.ActorItem.RootDefinition.Asset , a ) ), node )
			{ /* empty*/}
		}

		/// <summary>
		/// Gibt das Verlangen an, dass die Ausmaße des TileObjectType abgefragt werden.
		/// </summary>
		public sealed class IsTileDimensionDecorator : Decorator
		{
			public IsTileDimensionDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				uint						width,
				uint						depth
			)
				: base( e => width == behaviour.ActorItem.RootDefinition.TileWidth && depth == behaviour.ActorItem.RootDefinition.TileLength )
			{
				/* empty */
			}
		}

		/// <summary>
		/// Gibt das Verlangen an, dass die Ausmaße des TileObjectType abgefragt werden.
		/// </summary>
		public sealed class IsTileDimensionRangeDecorator : Decorator
		{
			public IsTileDimensionRangeDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				uint						minWidth,
				uint						maxWidth,
				uint						minDepth,
				uint						maxDepth,
				Composite<object>			node
			)
				: base
				( 
					e => 
					{
						// The bounds are inclusive on both axes. For example, 2..10 accepts a 2×10
						// footprint but not 1×4 or 11×3.
						return minWidth <= behaviour.ActorItem.RootDefinition.TileWidth 
							&& maxWidth >= behaviour.ActorItem.RootDefinition.TileWidth 
							&& minDepth <= behaviour.ActorItem.RootDefinition.TileLength
							&& maxDepth >= behaviour.ActorItem.RootDefinition.TileLength;
					},
					node
				)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Gibt ein Verlangen abzufragen ob mindestens eine der gegebenen Belohnungen verfügbar ist.
		/// </summary>
		public sealed class HasProduceRewardDecorator : Decorator
		{
			public HasProduceRewardDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				string						asset,
				Composite<object>			node
			)
				: base
				(
					e => 
					{
						 // The rewards are those the item manager can grant now. The check
						 // matches when any harvested reward's asset equals the given name,
						 // compared ordinally and case-sensitively.
						 var results = ( behaviour.ActorItem as HarvestBuildingItem ).Definition.HarvestRewards.A( behaviour.ViewProxy.ModelProxy );
						 return results.Any( r => string.Equals( r.GainDefinition.Asset, asset ) );
					},
					node
				)
			{
				/* empty */
			}
		}


		/// <summary>
		/// Gibt ein Verlangen abzufragen, ob das gewünschte Gebäude im Upgrade Zustand ist oder nicht.
		/// </summary>
		public sealed class IsUpgradingDecorator : Decorator
		{
			public IsUpgradingDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			)
				: base
				(
					e => 
					{
						// Any entry in UpgradeList counts as upgrading.
						return 0 < behaviour.ActorItem.B().Count;
					},
					node
				)
			{
				/* empty */
			}
		}


		/// <summary>
		/// Gibt ein Verlangen abzufragen, ob das entsprechende TileObject minimale von anderen TileObjects
		/// für ein Upgrade benötigt.
		/// </summary>
		public sealed class HasUpgradeFromItemsMinDecorator : Decorator
		{
			public HasUpgradeFromItemsMinDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				int							amountMin,
				Composite<object>			node
			)
				: base
				(
					e => 
					{
						return amountMin <= behaviour.ActorItem.B().Count;
					},
					node
				)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Gibt an ob noch weitere Offers vorhanden sind, was in jedem Fall aber die BuildingSites ausschließt.
		/// </summary>
		public sealed class HasNoneBuildingSiteOffersDecorator : Decorator
		{
			public HasNoneBuildingSiteOffersDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			)
				: base
				(
					e =>
					{
						// This returns false when there are no construct offers. It returns true
						// if at least one offered family is neither kind of building site.
						var offerDefinitions = behaviour.ActorItem.RootDefinition.GetOffers( Family.OfferConstruct );
						
						if ( 0 == offerDefinitions.Count )
						{
							return false;
						}
						return offerDefinitions.Any
						(
							o => 
							{
								return o.Offered.Family != Family.TileObjectBuildingSites && o.Offered.Family != Family.TileObjectBuildingSiteStatic;
							}
						);
					},
					node
				)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Checkt ab ob für das gegebene Gebäude das Offer gibt, welches gerade ausgeführt wird.
		/// </summary>
		protected sealed class IsOfferStateChoice : Choice
		{
			public IsOfferStateChoice
			(
				TileObjectCompositeBaseView	behaviour,
				uint						offerId,
				OfferState					offerState
			) : base ( e => 
				{
					// The offer definition is looked up by id in the root definition's group
					// collection, not in the current definition.
					var		definition 	= behaviour.ActorItem.RootDefinition.Manager.Offers.GetDefinition( offerId );
					OfferItem 			offerItem = null;
					var 	notification			= new OfferCreateSingleNotification();
					notification.Definition 		= definition;					
					notification.Callback			= o=> offerItem = o;
					behaviour.Controller.SendNotification( notification );
					// offerItem stays null unless the controller answers synchronously through the
					// callback. An unanswered or null result counts as "not in the state".
					if ( null == offerItem )
					{
						return false;
					}
					return offerState == offerItem.OfferState;
				}
			)
			{
				/* empty */
			}
		}


		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class HasViewStateDecorator : Decorator
		{
			public HasViewStateDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				TileObjectViewState 		viewState
			) : base
			(
				e =>
				{
					return viewState == behaviour.ActorItem.ViewState();
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class HasNotViewStateDecorator : Decorator
		{
			public HasNotViewStateDecorator
			(
				TileObjectCompositeBaseView behaviour,
				TileObjectViewState[]		viewStates,
				Composite<object>			node
			) : base
			(
				e =>
				{
					return !viewStates.Contains( behaviour.ActorItem.ViewState() );
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class HasEventViewStateDecorator : Decorator
		{
			public HasEventViewStateDecorator
			(
				TileObjectViewState 		viewState
			) : base
			(
				e =>
				{
					var evt		= e as TileObjectBehaviourTreeEvent;
					// Data is cast to TileObjectViewState, so a ViewStateChanged event must carry
					// a view state there.
					return null != evt && TileObjectBehaviourTreeEventType.ViewStateChanged == evt.Type && viewState == (TileObjectViewState)evt.Data;
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsCurrentViewStateDecorator : Decorator
		{
			public IsCurrentViewStateDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				TileObjectViewState			state,
				Composite<object>			node
			) : base
			(
				e =>
				{
					return state == behaviour.ActorItem.ViewState();
				},
				node
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Gibt das verlangen wieder anhand des aktuellen <see cref="TileObjectViewState"/> zu ermitteln sich nicht im Zustand des Constructing befindet.
		/// </summary>
		public sealed class IsCurrentViewStatePassiveDecorator : Decorator
		{
			public IsCurrentViewStatePassiveDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			) : base
			(
				e =>
				{
					// Constructing, Repairing, Destructing and Producing are the active states;
					// every other state counts as passive.
					switch ( behaviour.ActorItem.ViewState() )
					{
						case TileObjectViewState.Constructing:
						case TileObjectViewState.Repairing:
						case TileObjectViewState.Destructing:
						case TileObjectViewState.Producing:
						return false;
						default:
						return true;
					}
				},
				node
			)
			{ /* empty */ }
		}


		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsCurrentActionStateDecorator : Decorator
		{
			public IsCurrentActionStateDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				TileObjectActionState			state,
				Composite<object>				node
			) : base
			(
				e =>
				{
					return state == behaviour.ActorItem.ActionState;
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsCurrentViewStateDecoratorContinue : DecoratorContinue
		{
			public IsCurrentViewStateDecoratorContinue
			(
				TileObjectCompositeBaseView behaviour,
				TileObjectViewState			state, 
				Composite<object> 			node
			) : base
			(
				e =>
				{
					return state == behaviour.ActorItem.ViewState();
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsPreviousViewStateDecorator : Decorator
		{
			public IsPreviousViewStateDecorator
			(
				TileObjectViewState			state,
				Composite<object>			node
			) : base
			(
				e =>
				{
					// The previous view state is read from the event's Data. Events without data,
					// or of another type, never match.
					return ( e is TileObjectBehaviourTreeEvent ) &&
						 null != ( e as TileObjectBehaviourTreeEvent ).Data &&
						  state == (TileObjectViewState)( e as TileObjectBehaviourTreeEvent ).Data;
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsPreviousViewStateDecoratorContinue : DecoratorContinue
		{
			public IsPreviousViewStateDecoratorContinue
			(
				TileObjectViewState	state,
				Composite<object> 	node
			) : base
			(
				e =>
				{
					return ( e is TileObjectBehaviourTreeEvent ) &&
						null != ( e as TileObjectBehaviourTreeEvent ).Data &&
						 state == (TileObjectViewState)( e as TileObjectBehaviourTreeEvent ).Data;
				},
				node
			)
			{ /* empty */ }
		}


		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsPreviousViewStateNotDecorator : Decorator
		{
			public IsPreviousViewStateNotDecorator
			(
				TileObjectViewState			state
			) : base
			(
				e =>
				{
					return ( e is TileObjectBehaviourTreeEvent ) &&
						 null != ( e as TileObjectBehaviourTreeEvent ).Data &&
						  state != (TileObjectViewState)( e as TileObjectBehaviourTreeEvent ).Data;
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsPreviousViewStateNotDecoratorContinue : DecoratorContinue
		{
			public IsPreviousViewStateNotDecoratorContinue
			(
				TileObjectViewState	state,
				Composite<object> 	node
			) : base
			(
				e =>
				{
					return ( e is TileObjectBehaviourTreeEvent ) &&
						null != ( e as TileObjectBehaviourTreeEvent ).Data &&
						 state != (TileObjectViewState)( e as TileObjectBehaviourTreeEvent ).Data;
				},
				node
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class IsViewStateChangedNotificationDecorator : Decorator
		{
			public IsViewStateChangedNotificationDecorator( Composite<object> node )
				: base( EVENT_TIMER, node )
			{
			}

			private static Func<object, bool> EVENT_TIMER = o => 
				null != o && o is NotificationEvent && ( o as NotificationEvent ).Notification is PlayfieldTileObjectViewStateChangedNotification;
		}

		/// <summary>
		/// Das zu erhaltene Event gibt an ob ein Offer erfolgreich erstellt wurde und der Besitzer die aktuellen TileObjectItem ist.
		/// </summary>
		public sealed class IsCreatedOfferItemsParentDecorator : Decorator
		{
			public IsCreatedOfferItemsParentDecorator( TileObjectCompositeBaseView behaviour, Composite<object> node ) : base
			(
				e =>
				{
					// The event must be a NotificationEvent carrying an OfferCreatedNotification.
					// The check compares the owner with ActorItem by reference.
					var	notification 	= ( e as NotificationEvent ).Notification as OfferCreatedNotification;
					return ( notification.Owner as TileObjectItem ) == behaviour.ActorItem;
				},
				node
			)
			{ /* empty */ }			
		}


		/// <summary>
		/// Checkt ob das TileObjectItem im selbigen Playfieldzone-Format liegt, wie der Besitzer Playfield.
		/// </summary>
		public sealed class IsInsideOwningPlayfieldZonesDecorator : Decorator
		{
			public IsInsideOwningPlayfieldZonesDecorator( TileObjectCompositeBaseView behaviour, Composite<object> node ) : base
			(
				e =>
				{
					// The playfield is taken from the PlayfieldProxy and cast to PlayfieldItem.
					var playfieldItem	=  behaviour.Mediator.GetProxy<PlayfieldProxy>().Playfield;
					return behaviour.ActorItem.A( (PlayfieldItem)playfieldItem );
				},
				node
			)
			{ /* empty */ }			
		}

		/// <summary>
		/// Gibt das Verlangen basierend auf <see cref="HarvestBuildingItemDefinition"/> Wert wieder,
		/// ob seit Produktionsbeginn mindestens ein Zehntel der Produktionszeit vergangen ist.
		/// </summary>
		public sealed class HasProducedMinimumRewardDecorator : Decorator
		{
			public HasProducedMinimumRewardDecorator( TileObjectCompositeBaseView behaviour, Composite<object> node ) : base
			(
				e =>
				{
					// The cast with "as" yields null for an actor that is not a
					// HarvestBuildingItem, so the next member access throws. Use this only on
					// harvest buildings.
					var produceTime												= ( behaviour.ActorItem as HarvestBuildingItem ).Definition.HarvestDuration;
					var lastProcuceTime											= new DateTime( ( behaviour.ActorItem as HarvestBuildingItem ).I() );
					// The threshold is LastProduceTick minus 0.9 × HarvestTime seconds (−1.0 +
					// 0.1). For example, HarvestTime 100 gives 90 s before LastProduceTick. The
					// check passes once server time is strictly past that point.
					Int64 minProductionTime										= lastProcuceTime.AddSeconds( produceTime * -1f ).AddSeconds( produceTime * 0.1f ).Ticks;
					return behaviour.ViewProxy.ModelProxy.a() > minProductionTime;
				},
				node
			)
			{/* empty */}
		}

		/// <summary>
		/// Gibt ein Verlangen abzufragen, ob Sprites mit dem gegebenen Tag vorhanden sind.
		/// </summary>
		public sealed class HasTaggedSpritesAction : Decorator
		{
			public HasTaggedSpritesAction
			(
				TileObjectCompositeBaseView	behaviour,
				string						tag
			)
				: base
				(
					e =>
					{
						var displayManager	= behaviour.ViewProxy.RepresentationManager;
						if ( displayManager.HasDisplayObject( behaviour.ActorItem ) )
						{
							var display		= displayManager.GetDisplayObject( behaviour.ActorItem ) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
							// This returns false when no representation is loaded yet. The cast
							// assumes the display object is a TileObjectDisplayObjectBase.
							return display.FindChildrenWithTag( tag ).Count() > 0;
						}
						return false;
					}
				)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Gibt das Verlangen den View über die Auswahl des TileObjects zu benachrichtigen.
		/// </summary>
		public sealed class NotifySelectedAction : TreeAction
		{
			public NotifySelectedAction( TileObjectCompositeBaseView behaviour ) : base
			(
				e =>
				{
					var notification	= new UnityTileObjectSelectedNotification();
					notification.Item		= behaviour.ActorItem;
					behaviour.View.NotifyObservers( notification );
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das Verlangen ein Event an den übergebenden Controller zu senden.
		/// </summary>
		public sealed class SendEventAction : TreeAction
		{
			public SendEventAction( TileObjectCompositeBaseView behaviour, IBehaviourTreeEvent evt ) : base
			(
				e =>
				{
					// The event is routed through the controller so that it reaches this actor's
					// registered behaviour.
					var controller				= behaviour.Mediator.GetController();
					var notification				= new BehaviourFireEventRegisteredNotification();
					notification.BehaviourTreeEvent	= evt;
					notification.BehaviourActor		= behaviour.ActorItem;
					controller.SendNotification( notification );
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das Verlangen ein Event an den View zu senden damit dieser das Popup TileObject öffnet.
		/// </summary>
		public sealed class OpenPopupAction : TreeAction
		{
			public OpenPopupAction( TileObjectCompositeBaseView behaviour, string id, string asset ) : base
			(
				e =>
				{
					behaviour.PopUpUtility();

					// The scale bounce plays before the popup request is sent.
					var notification				= new UnityOpenPopupTileObjectNotification();
					notification.Identifier			= id;
					notification.Item				= behaviour.ActorItem;
					notification.Asset				= asset;

					behaviour.View.NotifyObservers( notification );
				}
			)
			{ /* empty */ }
		}

		public sealed class StartSelectEffectAction : TreeAction
		{
			public StartSelectEffectAction( TileObjectCompositeBaseView behaviour ) : base
			(
				e =>
				{
					behaviour.PopUpUtility();
				}
			)
			{ /* empty */ }
		}
		
		public sealed class StartConstructEffectAction : TreeAction
		{
			public StartConstructEffectAction( TileObjectCompositeBaseView behaviour ) : base
			(
				e =>
				{
					IDisplayObject sprite		= behaviour.ViewProxy.RepresentationManager.GetDisplayObject( behaviour.ActorItem );
					Vector3 originScale = sprite.Transform.localScale;
					// Like PopUpUtility but stronger: 90 % start scale and an end tangent of −15
					// for a sharper bounce over 0.2 s.
					sprite.Transform.localScale *= 0.9f;

					TweenScale targs	= TweenScale.Begin( sprite.Transform.gameObject, 0.2f, originScale);
					targs.animationCurve = new AnimationCurve( new Keyframe( 0f, 0f, 0f, 1f ), new Keyframe(1f, 1f, -15f, 0f) );
				}
			)
			{ /* empty */ }
		}
		

		/// <summary>
		/// Gibt das Verlangen ein Event an den View zu senden damit dieser das Popup TileObject öffnet.
		/// </summary>
		public sealed class OpenPopupAdvancedAction : TreeAction
		{
			public OpenPopupAdvancedAction
			(
				TileObjectCompositeBaseView behaviour,
				string i18nTitle,
				string i18nMessage,
				string id,
				string asset
			) : base
			(
				e =>
				{
					var i18nPlaceholders	= new I18nPlaceholders();
					// Title and message keys are localised here and passed as placeholders.
					i18nPlaceholders.Set( TileObjectActionIdSettings.I18N_TITLE, behaviour.ViewProxy.I18n.GetValue( i18nTitle ) );
					i18nPlaceholders.Set( TileObjectActionIdSettings.I18N_MESSAGE, behaviour.ViewProxy.I18n.GetValue( i18nMessage ) );

					var notification				= new UnityOpenPopupTileObjectNotification();
					notification.Identifier			= id;
					notification.Item				= behaviour.ActorItem;
					notification.Asset				= asset;
					notification.I18nPlaceholders	= i18nPlaceholders;				

					behaviour.View.NotifyObservers( notification );
				}
			)
			{ /* empty */ }
		}


		/// <summary>
		/// Gibt das Verlangen ein Event an den View zu senden damit dieser die gegebene Option öffnet.
		/// </summary>
		public sealed class OpenOptionAction : TreeAction
		{
			public OpenOptionAction( TileObjectCompositeBaseView behaviour, ViewEventAction action ) : base
			(
				e =>
				{
					var notification				= new UnityTileObjectOptionOpenNotification();
					notification.Item				= behaviour.ActorItem;
					notification.Action				= action;
					behaviour.ViewProxy.View.NotifyObservers( notification );
				}
			)
			{
				/* empty */
			}
		}

		
		/// <summary>
		/// Gibt das Verlangen ein Ingege Icon mit dem gegebenen Asset zu setzen.
		/// </summary>
		public sealed class SetIngameIconAction : TreeAction
		{
			public SetIngameIconAction
			(
				TileObjectCompositeBaseView 	behaviour,
				string							asset,
				Vector3F						offset
			) : base
			(
				e =>
				{
					var notification				= new UnityIngameIconSetNotification();
					notification.Item				= behaviour.ActorItem;
					notification.Asset				= asset;
					notification.Offset				= offset;
					var data						= new ViewCustomDataSet();
					// The actor and view proxy are attached for material targeting of the icon.
					data.Add( CustomData.MC_KEY_MATERIAL_TARGET_ITEM, behaviour.ActorItem );
					data.Add( CustomData.MC_KEY_MATERIAL_TARGET_VIEW, behaviour.ViewProxy );
					notification.Data				= data;
					behaviour.View.NotifyObservers( notification );
				}
			)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Gibt das Verlangen ein Ingege Icon mit dem gegebenen Asset zu setzen.
		/// </summary>
		public sealed class SetIngameRewardIconAction : TreeAction
		{
			public SetIngameRewardIconAction
			(
				TileObjectCompositeBaseView 	behaviour,
				Vector3F						offset
			) : base
			(
				e =>
				{
					var harvests													= ( behaviour.ActorItem as HarvestBuildingItem ).Definition.HarvestRewards.A( behaviour.ViewProxy.ModelProxy );
					// Only the first harvest reward with a non-empty asset name gets an icon.
					// Without one, nothing is sent and any existing icon stays.
					RewardDefinition harvest 												= harvests.FirstOrDefault( r => !string.IsNullOrEmpty( r.GainDefinition.Asset ) );

					if ( null != harvest )
					{
						var notification = new UnityIngameIconSetNotification();
						notification.Item				= behaviour.ActorItem;
						notification.Asset				= string.Format( TileObjectIngameIconSettings.REWARD_FORMAT, harvest.GainDefinition.Asset );
						notification.Offset				= offset;
						behaviour.View.NotifyObservers( notification );
					}				
				}
			)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Entfernt das Ingage Icon
		/// </summary>
		public sealed class RemoveIngameIconAction : TreeAction
		{
			public RemoveIngameIconAction( TileObjectCompositeBaseView behaviour ) : base
			(
				e => 
				{
					var notification				= new UnityIngameIconRemoveNotification();
					notification.Item				= behaviour.ActorItem;
					behaviour.View.NotifyObservers( notification );					
				}
			)
			{ /* empty */ }
		}

		
		/// <summary>
		/// Zeigt ein einmaliges Ingame Icon
		/// </summary>
		public sealed class OneShotIngameIconAction : TreeAction
		{
			public OneShotIngameIconAction( TileObjectCompositeBaseView behaviour, string asset, Vector3F offset, Vector3F alignment ) : base
			(
				e => 
				{
					var notification				= new UnityIngameIconOneShotItemNotification();
					notification.Item				= behaviour.ActorItem;
					notification.Asset				= asset;
					notification.Offset				= offset;
					notification.Alignment			= alignment;
					behaviour.View.NotifyObservers( notification );					
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Startet einen Effect
		/// </summary>
		public sealed class OneShotFreePositionIngameIconAction : TreeAction
		{
			public OneShotFreePositionIngameIconAction( TileObjectCompositeBaseView behaviour, string asset ) : base
			(
				e => 
				{
					var treeEvent					= e as TileObjectBehaviourTreeEvent;
					// The event's Data must be a Vector3F. It becomes the icon offset, so the icon
					// appears where the event places it.
					Vector3F position				= (Vector3F)treeEvent.Data;
					var notification				= new UnityIngameIconOneShotItemNotification();
					notification.Item				= behaviour.ActorItem;
					notification.Asset				= asset;
					notification.Offset				= position;
					notification.Alignment			= IngameIconAlignment.CenteredBottomFront;
					behaviour.View.NotifyObservers( notification );					
				}
			)
			{ /* empty */ }
		}


		/// <summary>
		/// Entfernt alle Icons, die mit dem Gebäude verknüpft sind.
		/// </summary>
		public sealed class RemoveAllIngameIconsAction : TreeAction
		{
			public RemoveAllIngameIconsAction( TileObjectCompositeBaseView behaviour ) : base
			( 
				e => 
				{
					var notification				= new UnityIngameIconRemoveAllFromItemNotification();
					notification.Item				= behaviour.ActorItem;
					behaviour.View.NotifyObservers( notification );					
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Steuert den InGame-Effekt eines TileObjects auf dem Spielfeld
		/// </summary>
		public sealed class EnableLayerObjectsAction : TreeAction
		{
			public EnableLayerObjectsAction( TileObjectCompositeBaseView behaviour, string layer, bool enable ) : base
			( 
				e => 
				{
					var displayManager	= behaviour.ViewProxy.RepresentationManager;
					// Without a loaded representation this does nothing, so callers re-run it on
					// the representation-loaded event.
					if ( displayManager.HasDisplayObject( behaviour.ActorItem ) )
					{
						var display		= displayManager.GetDisplayObject( behaviour.ActorItem );
						display.Transform.gameObject.SetLayerActiveRecursively( LayerMask.NameToLayer( layer ), enable );
					}
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Steuert den InGame-Effekt eines TileObjects auf dem Spielfeld
		/// </summary>
		public sealed class EnableTaggedSpritesAction : TreeAction
		{
			public EnableTaggedSpritesAction( TileObjectCompositeBaseView behaviour, string tag, bool enable ) : base
			( 
				e => 
				{
					var displayManager	= behaviour.ViewProxy.RepresentationManager;
					// Without a loaded representation this does nothing. The trees therefore
					// repeat sprite toggles on the representation-loaded event.
					if ( displayManager.HasDisplayObject( behaviour.ActorItem ) )
					{
						var display		= displayManager.GetDisplayObject( behaviour.ActorItem ) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
						foreach ( var s in display.FindChildrenWithTag( tag ) )
						{
							s.gameObject.SetActive( enable );
						}
					}
				}
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Steuert den InGame-Effekt eines TileObjects auf dem Spielfeld
		/// </summary>
		public sealed class EnableAllSpritesAction : TreeAction
		{
			public EnableAllSpritesAction( TileObjectCompositeBaseView behaviour, bool enable ) : base
			( 
				e => 
				{
					var displayManager	= behaviour.ViewProxy.RepresentationManager;
					if ( displayManager.HasDisplayObject( behaviour.ActorItem ) )
					{
						var display		= displayManager.GetDisplayObject( behaviour.ActorItem ) as LifeViewMonoBehaviour.TileObjectDisplayObjectBase;
						// This toggles only the direct children of the display transform, not
						// deeper descendants.
						for ( int i = 0; i < display.transform.childCount; i++ )
						{
							display.transform.GetChild( i ).gameObject.SetActive( enable );
						}
					}
				}
			)
			{ /* empty */ }
		}

		
		/// <summary>
		/// Generiert die OfferItems begrenzt auf den übergegebenen OfferFamily. 
		/// </summary>
		public sealed class CreateOfferItemsWithFamilyAction : TreeAction
		{
			public CreateOfferItemsWithFamilyAction( TileObjectCompositeBaseView behaviour, Family offersFamily ) : base
			( 
				e =>
				{
					// Nothing is sent when the root definition has no offers of this family.
					// Otherwise the actor is both owner and trade-in of the created offers.
					var definitions		= behaviour.ActorItem.RootDefinition.GetOffers( offersFamily );
					if ( 0 == definitions.Count )
					{
						return;
					}
					var notification 	= new OfferCreateListNotification();
					notification.Definitions = definitions;					
					notification.Owner 	= behaviour.ActorItem;					
					notification.TradeIns	= new[]{ behaviour.ActorItem };					
					behaviour.Controller.SendNotification( notification );
				}
			)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Führt das erste gültige erstellte Offer als Ersatz des TileObjects auf dem Spielfeld aus.
		/// </summary>
		public sealed class ExecuteCreatedOfferItemAction : TreeAction
		{
			public ExecuteCreatedOfferItemAction( TileObjectCompositeBaseView behaviour ) : base
			( 
				e =>
				{
					// The event must wrap an OfferCreatedNotification, otherwise the casts produce
					// null and the access throws.
					var	notification		= ( e as NotificationEvent ).Notification as OfferCreatedNotification;
					// Only the first offer in state OK is considered. If that offer's offered
					// family is not OfferConstruct, nothing is executed, even when a later offer
					// would qualify.
					var definition 			= notification.OfferItems.FirstOrDefault( o => OfferState.OK == o.OfferState );
					if ( null != definition )
					{
						Family offeredFamily		= definition.Definition.Family;
						if ( offeredFamily != Family.OfferConstruct )
						{
							return;
						}
						var replaceNotification 	= new PlayfieldTileObjectReplaceOfferNotification();
						replaceNotification.OfferItem 				= definition;							
						replaceNotification.PlayfieldItem			= behaviour.Model.GetProxy<PlayfieldProxy>().Playfield;
						replaceNotification.ReplaceTileObjectItem 	= behaviour.ActorItem;
						behaviour.Controller.SendNotification( replaceNotification );
					}
				}
			)
			{
				/* empty */
			}
		}

		/// <summary>
		/// Öffnet den Prompt zu den fehlenden Voraussetzungen der erstellten Offers.
		/// </summary>
		public sealed class OpenDeficienciesPromptAction : TreeAction
		{
			public OpenDeficienciesPromptAction
			( 
				TileObjectCompositeBaseView	behaviour,
				string 						asset,
				string						icon
			) : base
			( 
				e =>
				{
					// The event must wrap an OfferCreatedNotification. The view component shows the
					// first offer item; all of them go as an array into the prompt arguments.
					var	notification		= ( e as NotificationEvent ).Notification as OfferCreatedNotification;
					behaviour.View.NotifyObservers
					( new UnityOpenPromptNotification
						(
							new UnityPromptChargeDeficienciesViewComponent
							(
								behaviour.ActorItem,
								behaviour.ViewProxy,
								asset,
								icon,
								notification.OfferItems.First(),
								null
							),
							behaviour.ActorItem,
							new object[]{ notification.OfferItems.ToArray() }
						)
					);
				}
			)
			{
				/* empty */
			}			
		}

		#region Ingame Icons

		/// <summary>
		/// Gibt das Veralgen wieder, dass bei hervorgehobener Auswahl die Ingame Icons,
		/// sich in einer Schleife drehen.
		/// </summary>
		public sealed class IconsLoopCraftingDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Runs on representation load or state change. The first matching state sets its icon,
			/// and any other state removes the icon.
			/// </summary>
			public IconsLoopCraftingDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new GeneralComposites.IsRepresentationLoadedOrViewStateChangedEventDecorator
				(
					new PrioritySelector
					(
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.WaitForHarvestFull, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_READY, new Vector3F(0.0f,-1.4f,0.0f) ) ),
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Idle, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_REFRESH, new Vector3F(0.0f,-1.4f,0.0f) ) ),
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Constructing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.STARTER_REPAIR, new Vector3F(0.0f,-1.2f,0.0f)) ),
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.WaitForRepair, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_REPAIR_START, new Vector3F(0.0f,-1.4f,0.0f) ) ),
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Repairing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_REPAIR_PROGRESS, new Vector3F(0.0f,-1.2f,0.0f) ) ),
						new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Destructing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_DESTRUCT_PROGRESS, new Vector3F(0.0f,-1.2f,0.0f) ) ),
						new RemoveIngameIconAction( behaviour )
					)
				)
			)
			{ /* empty */ }			
		}
		

		/// <summary>
		/// Gibt das Veralgen wieder, dass bei hervorgehobener Auswahl die Ingame Icons,
		/// sich in einer Schleife drehen.
		/// </summary>
		public sealed class IconsLoopHarvestDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Icons update only on view state changes. The construct icon asset can be overridden.
			/// </summary>
			public IconsLoopHarvestDecoratorContinue( TileObjectCompositeBaseView behaviour, string constructAsset = "Sprites/icon_constructing01" ) : base
			(
				new PrioritySelector
				(
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new IconsSelector( behaviour, constructAsset, null )
					)
				)
			)
			{ /* empty */ }
			
			private class IconsSelector : PrioritySelector
			{
				public IconsSelector( TileObjectCompositeBaseView behaviour, string constructAsset, object[] rewards ) : base
				(
					new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Constructing, new SetIngameIconAction( behaviour, constructAsset, new Vector3F(0.0f,-1.2f,0.0f)) ),
					new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.WaitForRepair, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_REPAIR_START, new Vector3F(0.0f,-1.4f,0.0f) ) ),
					new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Repairing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_REPAIR_PROGRESS, new Vector3F(0.0f,-1.2f,0.0f) ) ),
					new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Destructing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_DESTRUCT_PROGRESS, new Vector3F(0.0f,-1.2f,0.0f) ) ),
					new IsCurrentViewStateDecorator
					(
						behaviour, 
						TileObjectViewState.WaitForHarvestHalf,
						new PrioritySelector
						(
							new HasProduceRewardDecorator( behaviour, RewardConstants.PRODUCE_CANDY, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.HARVEST_HALF_PROGRESS_25, new Vector3F(0.0f,-1.4f,0.0f) ) )
						)
					),
					new IsCurrentViewStateDecorator
					(
						behaviour, 
						TileObjectViewState.WaitForHarvestFull,
						new PrioritySelector
						(
							new HasProduceRewardDecorator( behaviour, RewardConstants.PRODUCE_CARD, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.HARVEST_PROGRESS_50, new Vector3F(0.0f,-1.4f,0.0f) ) ),
							new HasProduceRewardDecorator( behaviour, RewardConstants.PRODUCE_CANDY, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.HARVEST_PROGRESS_25, new Vector3F(0.0f,-1.4f,0.0f) ) ),
							new HasProduceRewardDecorator( behaviour, RewardConstants.PRODUCE_RARITY, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.HARVEST_PROGRESS_75, new Vector3F(0.0f,-1.4f,0.0f) ) ),
							new SetIngameRewardIconAction( behaviour, new Vector3F(0.0f,-1.2f,0.0f) )
						)
					),
					new RemoveIngameIconAction( behaviour )
				){ /* empty */ }
			}	
		}


		/// <summary>
		/// Gibt das Veralgen wieder, dass bei hervorgehobener Auswahl die Ingame Icons,
		/// sich in einer Schleife drehen.
		/// </summary>
		public sealed class IconsLoopPatchDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Runs on both state change and representation load, so the icon is restored when the
			/// graphics reload.
			/// </summary>
			public IconsLoopPatchDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new PrioritySelector
				(
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.ViewStateChanged,
						new IconsSelector(behaviour, null)
					),
					new GeneralComposites.IsRepresentationLoadedEventDecorator
					(
						new IconsSelector(behaviour, null ) 
					)
				)
			)
			{ /* empty */ }
		}
			
		private class IconsSelector : PrioritySelector
		{
			public IconsSelector( TileObjectCompositeBaseView behaviour, object[] rewards) : base
			(
				new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Idle, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.STARTER_SELECT, new Vector3F(0.0f,-1.4f,0.0f) ) ),					
				new IsCurrentViewStateDecorator( behaviour, TileObjectViewState.Destructing, new SetIngameIconAction( behaviour, TileObjectIngameIconSettings.WORKBENCH_DESTRUCT_PROGRESS, new Vector3F(0.0f,-1.2f,0.0f) ) ),
				new RemoveIngameIconAction( behaviour )
			){ /* empty */ }
		}	

		#endregion	Ingame Icon
		

		/// <summary>
		/// Gibt das Verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class ProducingLoopDecorator : Decorator
		{
			/// <summary>
			/// Focus while Producing opens the info popup. Focus while half-ready harvests and
			/// plays the action sound.
			/// </summary>
			public ProducingLoopDecorator( string action, TileObjectCompositeBaseView behaviour, string asset = "popup_info_production" ) : base
			(
				new IsProducingDecorator
				(
					behaviour,
					new PrioritySelector
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.Focused,
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Producing,
									new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCING, asset )
								),
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.WaitForHarvestHalf,
									new Sequence
									(
										new HarvestAction( behaviour ),
										new GeneralComposites.AudioPlayGroupAction( action, behaviour )
									)
								)
							)
						)
					)
				)
			)
			{ /* empty */	}
		}
		
		/// <summary>
		/// Gibt das Verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class ProducingLoopIgnoreHarvestHalfDecorator : Decorator
		{
			/// <summary>
			/// Like ProducingLoopDecorator, but half-ready focus opens the popup instead of
			/// harvesting.
			/// </summary>
			public ProducingLoopIgnoreHarvestHalfDecorator( string action, TileObjectCompositeBaseView behaviour, string asset = "popup_info_production" ) : base
			(
				new IsProducingDecorator
				(
					behaviour,
					new PrioritySelector
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.Focused,
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Producing,
									new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCING, asset )
								),
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.WaitForHarvestHalf,
									new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCING, asset )									
								)
							)
						)
					)
				)
			)
			{ /* empty */	}
		}
		
		
		/// <summary>
		/// Gibt das Verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class ProducingImmediateHarvestLoopDecorator : Decorator
		{
			/// <summary>
			/// Focus while Producing harvests early once the minimum time has passed, and otherwise
			/// opens the popup.
			/// </summary>
			public ProducingImmediateHarvestLoopDecorator( string action, TileObjectCompositeBaseView behaviour, string asset = "popup_info_production" ) : base
			(
				new IsProducingDecorator
				(
					behaviour,
					new PrioritySelector
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.Focused,
							new PrioritySelector
							(
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Producing,
									new PrioritySelector
									(
										new HasProducedMinimumRewardDecorator
										(
											behaviour,
											new Sequence
											(
												new HarvestAction( behaviour ),
												new GeneralComposites.AudioPlayGroupAction( action, behaviour )
											)
										),
										new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_PRODUCING, asset )								
									)
								)
							)
						)
					)
				)
			)
			{ /* empty */	}
		}


		/// <summary>
		/// Gibt das Verlangen wieder anhand des gegebenen View-States, das passene Item zu finden um es passend upzudaten. 
		/// </summary>
		public sealed class ProducingFinishedLoopDecorator : Decorator
		{
			/// <summary>
			/// Focus in WaitForHarvestFull harvests and plays the sound.
			/// </summary>
			public ProducingFinishedLoopDecorator( string action, TileObjectCompositeBaseView behaviour ) : base
			(
				new IsProducingFinishedCondition
				(
					behaviour,
					new PrioritySelector
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.Focused,
							new Sequence
							(
								new HarvestAction( behaviour ),
								new GeneralComposites.AudioPlayGroupAction( action, behaviour )
							)
						)
					)
				)
			)
			{ /* empty */	}
		}

		/// <summary>
		/// Gibt das Verlangen wieder, anhand des aktuellen <see cref="TileObjectViewState"/> da sich in diesem
		/// forwas Herstellen lässt oder nicht.
		/// </summary>
		public sealed class IsProducingDecorator : Decorator
		{
			public IsProducingDecorator
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			)
				: base
				(
					e =>
					{
						// WaitForHarvestHalf counts as producing here, so decorators built on this
						// also fire in the half-ready state.
						return TileObjectViewState.Producing == behaviour.ActorItem.ViewState() || TileObjectViewState.WaitForHarvestHalf == behaviour.ActorItem.ViewState();
					},
					node
				)
			{ /* empty */ }
		}


		/// <summary>
		/// Gibt das Verlangen wieder, anhand des aktuellen <see cref="TileObjectViewState"/> da sich in diesem
		/// forwas Herstellen lässt oder nicht.
		/// </summary>
		public sealed class IsProducingFinishedCondition : Condition
		{
			public IsProducingFinishedCondition
			(
				TileObjectCompositeBaseView	behaviour,
				Composite<object>			node
			)
				: base
				(
					e =>
					{
						return TileObjectViewState.WaitForHarvestFull == behaviour.ActorItem.ViewState();
					},
					node
				)
			{ /* empty */ }
		}


		/// <summary>
		/// Gibt ein Veralgen zur Harvestanforderung ans Backend wieder. 
		/// </summary>
		public sealed class HarvestAction : TreeAction
		{
			public HarvestAction( TileObjectCompositeBaseView behaviour ) : base
			(
				e =>
				{					
					var controller				= behaviour.Controller;
					var notification				= new BehaviourFireEventRegisteredNotification();
					notification.BehaviourActor		= behaviour.ActorItem;
					// Harvest is requested as an ApplyEvent through the controller, the same event
					// RepairAction sends. The receiving behaviour decides by its state.
					notification.BehaviourTreeEvent	= new ApplyEvent();
					controller.SendNotification( notification );
				}
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Gibt das Verlangen wieder die Rauch/Feuer und den eigentlichen Sprite zu maskieren der für den
		/// konservierten Zustand nicht sichtbar ist.
		/// </summary>
		public sealed class ProduceSpritesDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Switches the producing effect layer and the alignment, cog, producing and conserved
			/// sprites per state. The outcome differs for constructing with and without a
			/// ConstructAsset. The same table is applied on state change and on representation
			/// load.
			/// </summary>
			public ProduceSpritesDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new PrioritySelector
				(
					new IsBehaviourTreeEventDecorator
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.ViewStateChanged,
							new PrioritySelector
							(
								new IsProducingDecorator
								(
									behaviour,
									new Sequence 
									(
										new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, false )
									)
								),
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Constructing,
									new Sequence 
									(
										new HasConstructAssetChoice
										(
											behaviour,
											new Sequence 
											(
												new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, false )
											),
											new Sequence 
											(
												new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
												new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, true )
											)
										),
										new PrioritySelector
										(
											new IsUpgradingDecorator
											(
												behaviour, 
												new GeneralComposites.AudioPlayGroupAction( AudioCollectionSettings.AUDIO_UPGRADING, behaviour )
											),
											new GeneralComposites.AudioPlayGroupAction( AudioCollectionSettings.AUDIO_WORK_IN_PROGRESS, behaviour )
										)
									)
								),
								new Sequence 
								(
									new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, true )
								)
							)
						)
					),
					new GeneralComposites.IsRepresentationLoadedEventDecorator(
						new PrioritySelector
						(
							new IsProducingDecorator
							(
								behaviour,
								new Sequence 
								(
									new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
									new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, false )
								)
							),
							new IsCurrentViewStateDecorator
							(
								behaviour,
								TileObjectViewState.Constructing,
								new HasConstructAssetChoice
								(
									behaviour,
									new Sequence 
									(
										new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, false ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, false )
									),
									new Sequence 
									(
										new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
										new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, true )
									)
								)
							),
							new Sequence 
							(
								new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false ),
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_ALIGMENT, true ),
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_WORKINGCOG, false ),
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_PRODUCING, true ),
								new EnableTaggedSpritesAction( behaviour, TileObjectTagSettings.SPRITE_CONSERVED, true )
							)
						)
					)
				)
			)
			{ /* empty */	}
		}

		
		/// <summary>
		/// Gibt  einen Event wieder, welcher ein Removeevent definiert.
		/// </summary>
		public sealed class RemoveEventDecorator : Decorator
		{
			public RemoveEventDecorator( TileObjectCompositeBaseView behaviour ) : base
			(
				new IsRemoveEventDecorator
				(
					new RemoveAllIngameIconsAction( behaviour )
				)
			){ /* empty */ }
		}

		/// <summary>
		/// Gibt das Verlangen wieder das gegeben Event ein RemoveEvent darstellt.
		/// </summary>
		public sealed class IsRemoveEventDecorator : Decorator
		{
			private static Func<object, bool> EVENT_TIMER = o => o != null && o is TileObjectRemoveEvent;

			public IsRemoveEventDecorator( Composite<object> node )
				: base( EVENT_TIMER, node )
			{
			}
		}

		public sealed class RepairLoopDecorator : Decorator
		{
			/// <summary>
			/// The popup opens in WaitForRepair; in the Repairing state the repair request is sent.
			/// </summary>
			public RepairLoopDecorator
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				new PrioritySelector
				(
					new GeneralComposites.IfElseDecorator
					(
						new IsWaitForRepairCondition( behaviour, new OpenPopupAction( behaviour, TileObjectActionIdSettings.ID_REPAIR, TileObjectActionIdSettings.ACTION_OPEN ) ),
						new RepairAction( behaviour ),
						e =>
						{
							return TileObjectViewState.WaitForRepair == behaviour.ActorItem.ViewState();
						},
						e =>
						{
							return TileObjectViewState.Repairing == behaviour.ActorItem.ViewState();
						}
					)
				)
			)
			{ /* empty */ }
		}

		/// <summary>
		/// Medit das Verlangen anhand des CollectorStat ob überprüft werden soll
		/// ob dieses Gebäude repariert werden muss.
		/// </summary>
		public sealed class IsWaitForRepairCondition : Condition
		{
			public IsWaitForRepairCondition
			(
				TileObjectCompositeBaseView  behaviour,
				Composite<object>			node
			)
				: base
				(
					e =>
					{
						return TileObjectViewState.WaitForRepair == behaviour.ActorItem.ViewState();
					},
					node
				)
			{ /*empty */ }
		} 

		/// <summary>
		/// Medit das Verlangen einen Rpearaturprozess beim Backend zu starten.
		/// </summary>
		public sealed class RepairAction : TreeAction
		{
			public RepairAction
			(
				TileObjectCompositeBaseView behaviour
			) : base
			(
				e => 
				{
					var controller = behaviour.Controller;
					var notification = new BehaviourFireEventRegisteredNotification();
					notification.BehaviourActor = behaviour.ActorItem;
					// Repair uses the same ApplyEvent as harvesting. Its meaning depends on the
					// actor's state when it is handled.
					notification.BehaviourTreeEvent = new ApplyEvent();
					controller.SendNotification( notification );
				}
			)
			{/*empty*/}
		}

		public sealed class SelectedEffectDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// On Selected, states other than the two harvest-wait states are consumed by an empty
			/// action.
			/// </summary>
			public SelectedEffectDecoratorContinue
			(
				TileObjectCompositeBaseView	behaviour,
				string						asset
			) : base
			(
				new PrioritySelector
				(
					new IsEventOfTypeDecorator
					(
						TileObjectBehaviourTreeEventType.Selected,
						new PrioritySelector
						(
							new HasNotViewStateDecorator
							(
								behaviour,
								new[]{ TileObjectViewState.WaitForHarvestFull, TileObjectViewState.WaitForHarvestHalf },
								new GeneralComposites.EmptyAction()
							)
						)
					)
				)
			)
			{ /* empty */ }
		}
		
		/// <summary>
		/// Gibt das Verlangen wieder die Rauch/Feuer und den eigentlichen Sprite zu maskieren der für den
		/// konservierten Zustand nicht sichtbar ist.
		/// </summary>
		public sealed class SpritesDecoratorContinue : DecoratorContinue
		{
			/// <summary>
			/// Same state split as ProduceSpritesDecoratorContinue, but only the producing effect
			/// layer is switched.
			/// </summary>
			public SpritesDecoratorContinue( TileObjectCompositeBaseView behaviour ) : base
			(
				new PrioritySelector
				(
					new IsBehaviourTreeEventDecorator
					(
						new IsEventOfTypeDecorator
						(
							TileObjectBehaviourTreeEventType.ViewStateChanged,
							new PrioritySelector
							(
								new IsProducingDecorator
								(
									behaviour,
									new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true )
								),
								new IsCurrentViewStateDecorator
								(
									behaviour,
									TileObjectViewState.Constructing,
									new Sequence
									(
										new HasConstructAssetChoice
										(
											behaviour,
											new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
											new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false )
										),
										new PrioritySelector
										(
											new IsUpgradingDecorator
											(
												behaviour, 
												new GeneralComposites.AudioPlayGroupAction( AudioCollectionSettings.AUDIO_UPGRADING, behaviour )
											),
											new GeneralComposites.AudioPlayGroupAction( AudioCollectionSettings.AUDIO_WORK_IN_PROGRESS, behaviour )
										)
									)
								),
								new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false )
							)
						)
					),
					new GeneralComposites.IsRepresentationLoadedEventDecorator(
						new PrioritySelector
						(
							new IsProducingDecorator
							(
								behaviour,
								new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true )
							),
							new IsCurrentViewStateDecorator
							(
								behaviour,
								TileObjectViewState.Constructing,
								new HasConstructAssetChoice
								(
									behaviour,
									new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, true ),
									new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false )
								)
							),
							new EnableLayerObjectsAction( behaviour, TileObjectLayerSettings.TILEOBJECT_PRODUCING_EFFECT, false )
						)
					)
				)
			)
			{ /* empty */	}
		}		
		#endregion
	}
}
