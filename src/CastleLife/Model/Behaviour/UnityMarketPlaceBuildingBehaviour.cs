/*
 * Drives the market place building's view. After the asset step, a PrioritySelector reacts to two
 * things. A market place offer change event refreshes the offer balloons on the building's display
 * object. A Focused event in the Idle state sends a notification to open the market place. The
 * balloon refresh waits for the display object if it does not exist yet, using a one-shot callback
 * on the representation manager.
 */
using System;
using System.Collections.Generic;
using CastleLife.View;
using Common.Mvc;
using Common.Tree;
using Life;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static LifeViewMonoBehaviour;
using UnityEngine;

namespace CastleLife.Model.Behaviour
{
	public class UnityMarketPlaceBuildingBehaviour : TileObjectCompositeBaseView
	{
		public UnityMarketPlaceBuildingBehaviour ()
		{
		}

		override public Composite<object> tree
		{
			get {
				// The offer-change branch is listed before the Focused branch. The sprite action
				// is sized for six balloon slots.
				return new Sequence
					(
						new AssetDecoratorContinue(this),
						new PrioritySelector
						(
							new IsMarketPlaceOfferHolderChangedDecorator(
								new UpdatedMarketPlaceOfferSpritesAction(this, 6u)
							),
							new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
								new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new SendOpenMarketPlaceAction(this, ActionNames.Names.NameOpenMarketPlace))
							)
						)
					);
			}
		}

		/// <summary>
		/// Gates its child on the event being a UnityMarketPlaceOfferChangeBehaviour.
		/// </summary>
		public class IsMarketPlaceOfferHolderChangedDecorator : Decorator 
		{ 
			public IsMarketPlaceOfferHolderChangedDecorator(Composite<object> child)
				: base(IsUnityMarketPlaceOfferChangeBehaviour, child)
			{
			}

			private static bool IsUnityMarketPlaceOfferChangeBehaviour(object e) { return e is UnityMarketPlaceOfferChangeBehaviour; }
		}
		
		/// <summary>
		/// Shows or hides numbered offer balloons from the offer holders carried by the change
		/// event.
		/// </summary>
		public class UpdatedMarketPlaceOfferSpritesAction : TreeAction
		{
			public UpdatedMarketPlaceOfferSpritesAction(TileObjectCompositeBaseView behaviour, uint amountOffers)
				: base(e =>
				{
					// For slot i the balloon tag uses number i + 1. With six slots and four
					// holders, balloons 1 to 4 show only if their offer is OK at the model's
					// current timestamp, and balloons 5 and 6 are hidden.
					System.Action<IList<ViewMarketPlaceOfferHolder>> setupSprites = delegate(IList<ViewMarketPlaceOfferHolder> offerHolders)
					{
						TileObjectDisplayObjectBase tileObjectDisplayObjectBase = behaviour.ViewProxy.RepresentationManager.GetDisplayObject(behaviour.ActorItem) as TileObjectDisplayObjectBase;
						// Leaves the balloons untouched when there is no display object, or when
						// it is not a TileObjectDisplayObjectBase.
						if (null == tileObjectDisplayObjectBase)
						{
							return;
						}
						foreach (Transform balloon in tileObjectDisplayObjectBase.FindChildrenWithTag(ObjectNames.Names.BalloonObject))
						{
							// Every general balloon object is switched on whenever at least one
							// slot is configured.
							balloon.gameObject.SetActive(0u < amountOffers);
						}
						for (int i = 0; i < amountOffers; i++)
						{
							int objectName = i + 1;
							if (i >= offerHolders.Count)
							{
								foreach (Transform offerBalloon in tileObjectDisplayObjectBase.FindChildrenWithTag(string.Format(ObjectNames.Wildcards.BalloonNrMarketPlaceOffer, objectName)))
								{
									offerBalloon.gameObject.SetActive(false);
								}
							}
							else
							{
								ViewMarketPlaceOfferHolder viewMarketPlaceOfferHolder = offerHolders[i];
								// An offer counts as shown only in state OK; every other state
								// hides its balloon.
								bool isOfferOk = OfferState.OK == viewMarketPlaceOfferHolder.GetOfferState(behaviour.ViewProxy.ModelProxy.TimeStamp);
								foreach (Transform offerBalloon in tileObjectDisplayObjectBase.FindChildrenWithTag(string.Format(ObjectNames.Wildcards.BalloonNrMarketPlaceOffer, objectName)))
								{
									offerBalloon.gameObject.SetActive(isOfferOk);
								}
							}
						}
					};
					// Captures the holder list at event time, so a deferred setup uses this
					// event's data. The event is read as the type that
					// IsMarketPlaceOfferHolderChangedDecorator tests for.
					IList<ViewMarketPlaceOfferHolder> notificationOfferHolders = (e as UnityMarketPlaceOfferChangeBehaviour).Data;
					// Declared before assignment so the delegate can refer to itself when it
					// unregisters.
					System.Action<RootItem, IDisplayObject> representationAdded = null;
					representationAdded = delegate(RootItem asyncItem, IDisplayObject representation)
					{
						// Unregisters first, so the setup runs once for this event even if the
						// representation is added again later.
						behaviour.ViewProxy.RepresentationManager.RemoveCallbackOnRepresentationAdd(asyncItem, representationAdded);
						setupSprites(notificationOfferHolders);
					};
					// If the display object already exists, the balloons are set up at once.
					// Otherwise they are set up when it is added.
					if (behaviour.ViewProxy.RepresentationManager.HasDisplayObject((RootItem)behaviour.ActorItem))
					{
						setupSprites(notificationOfferHolders);
					}
					else
					{
						behaviour.ViewProxy.RepresentationManager.AddCallbackToRepresentationAdd((RootItem)behaviour.ActorItem, representationAdded);
					}
				})
			{
			}
		}

		/// <summary>
		/// Tells the view's observers to open the market place by sending a new
		/// UnityOpenMarketPlaceNotification. It requires the view to implement INotifier.
		/// </summary>
		public class SendOpenMarketPlaceAction : TreeAction
		{
			public SendOpenMarketPlaceAction(TileObjectCompositeBaseView behaviour, string actionName)
				: base(e =>
				{
					((INotifier)behaviour.View).NotifyObservers(new UnityOpenMarketPlaceNotification());
				})
			{
			}
		}
	}
}
