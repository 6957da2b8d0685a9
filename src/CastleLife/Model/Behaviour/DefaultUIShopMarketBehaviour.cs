/*
 * Builds the behaviour tree that drives the market shop screen, turning shop view events and
 * server notifications into UI and offer actions. The two lookup arrays below are only read by
 * decorators inside the tree built by CreateBehaviour. Each top-level branch is gated by a
 * decorator that checks one event or notification type. Branches are listed in the order they are
 * tried. Most actions receive this instance so they can act on the shared shop state held by the
 * base class.
 */
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using static Life.Unity.Model.Behaviour.GeneralComposites;

using Common.Tree;

using CastleLife.View;

namespace CastleLife.Model.Behaviour {
	/// <summary>
	/// Adds no runtime state beyond the two readonly arrays, so one instance's tree behaves the
	/// same on every run and all per-event data comes from the event being processed.
	/// </summary>
	public class DefaultUIShopMarketBehaviour : UIShopBehaviourBase {
		
		/// <summary>
		/// Holds pairs of a resource type key followed by its localized key. The NoChargeBalance
		/// Buy branch tests the offer's deficiencies against this list. A match on any entry opens
		/// the deficiency prompt with the cash keys, so a missing plank or wheat is answered with a
		/// cash prompt rather than a resource-specific one.
		/// </summary>
		private readonly string[] deficiencyDefaultResources = new string[] {
			
			SmartFoxKeys.ResourceTypeWoodTrunk, SmartFoxKeys.ResourceTypeLocalizedWoodTrunk,
			SmartFoxKeys.ResourceTypeWoodPlank, SmartFoxKeys.ResourceTypeLocalizedWoodPlank,
			SmartFoxKeys.ResourceTypeStoneBlock, SmartFoxKeys.ResourceTypeLocalizedStoneBlock,
			SmartFoxKeys.ResourceTypeStoneGravel, SmartFoxKeys.ResourceTypeLocalizedStoneGravel,
			SmartFoxKeys.ResourceTypeIronBlock, SmartFoxKeys.ResourceTypeLocalizedIronBlock,
			SmartFoxKeys.ResourceTypeIronPlate, SmartFoxKeys.ResourceTypeLocalizedIronPlate,
			SmartFoxKeys.ResourceTypeWheat, SmartFoxKeys.ResourceTypeLocalizedWheat,
			SmartFoxKeys.ResourceTypeGrind, SmartFoxKeys.ResourceTypeLocalizedGrind,
			SmartFoxKeys.ResourceTypeFlour, SmartFoxKeys.ResourceTypeLocalizedFlour,
			SmartFoxKeys.ResourceTypeDough, SmartFoxKeys.ResourceTypeLocalizedDough,
			SmartFoxKeys.ResourceTypeWater, SmartFoxKeys.ResourceTypeLocalizedWater,
			SmartFoxKeys.ResourceTypeClearWater, SmartFoxKeys.ResourceTypeLocalizedClearWater,
			SmartFoxKeys.ResourceTypeStone, SmartFoxKeys.ResourceTypeLocalizedStone
		};
				
		/// <summary>
		/// Offer definition ids that count as a resource purchase after a Buy with state OK. When
		/// the executed offer's definition id is in this set, the success screen opens and the view
		/// goes back instead of closing. Adding an id here changes that outcome only for offers
		/// that are not tile objects.
		/// </summary>
		private readonly uint[] resourceBoughtSuccessIds = new uint[] {
			
			8283u, 8286u, 8287u, 8298u, 8299u, 8300u,
			8301u, 8302u, 8440u, 8441u, 8442u, 8443u,
			8444u, 8445u, 8446u, 8447u, 8645u, 8646u,
			8647u, 8648u, 8792u, 8793u, 8794u, 8795u,
			8796u, 9827u, 9847u,
			9852u, 9853u, 9854u
			
		};
		
		/// <summary>
		/// Takes no arguments and sets nothing; both arrays come from their field initializers.
		/// </summary>
		public DefaultUIShopMarketBehaviour() {
			
		}
		
		/// <summary>
		/// Returns a newly built tree on each call, with the arrays passed by reference into the
		/// decorators. Within each PrioritySelector the first child that succeeds decides the
		/// result, so the order of children is significant.
		/// </summary>
		public override Composite<object> CreateBehaviour() {
			// Notifications and events are checked top to bottom, so reordering branches changes
			// which handler wins. Example: a Buy event whose offer state is OK and whose offer is
			// not a tile object runs ExecuteViewEventOfferAction. With definition id 8440, which
			// is in resourceBoughtSuccessIds, it opens the success screen and goes back. With an
			// id not in the list and no 9181 owner it falls through to CloseAction. Under
			// SelectItem, the fixed ids and asset names are tested in sequence, and a plain
			// resource only reaches the last branch if nothing earlier matched. A NoChargeBalance
			// offer with no listed deficiency ends at the license prompt.
			return new PrioritySelector(new Composite<object>[] {
				
				new IsShopEventDecorator(ViewEventAction.SelectOverview,
					new OpenOverviewAction(this, SmartFoxKeys.OfferCategoryMarket)),
				
				new IsOfferCreatedNotificationDecorator(
					new IsOfferCreatedOwnerDecorator(this, new Sequence(new Composite<object>[] {
						new HasMultipleCategoriesChoice(this,
							new OpenCategoryAction(this, SmartFoxKeys.OfferCategoryHomeResources),
							new OpenCategoryAction(this, SmartFoxKeys.OfferCategoryCash)),
						new HasPaymentOffersDecorator(new RetrievePaymentAction(this))
					}))),
				
				new IsPaymentRetrievedNotificationDecorator(
					new IsPaymentRetrievedOwnerDecorator(this, new PrioritySelector(new Composite<object>[] {
						new IsPaymentRetrievedResultDecorator(PaymentResult.Success, new UpdateRetrievedPaymentOffersAction(this)),
						new BackAction(this)
					}))),
				
				new IsPaymentPurchasedNotificationDecorator(new PrioritySelector(new Composite<object>[] {
					new IsPaymentPurchasedResultDecorator(PaymentResult.Success, new CloseAction(this))
				})),
				
				new IsOfferUpdatedNotificationDecorator(
					new IsOfferUpdatedOwnerDecorator(this, new PrioritySelector(new Composite<object>[] {
						new IsUpdatedOfferStateDecorator(OfferState.OK, new CheckUpdatedOfferAction(this)),
						new IsUpdatedOfferStateDecorator(OfferState.NoChargeBalance, new CheckUpdatedOfferAction(this)),
						new IsUpdatedOfferStateDecorator(OfferState.LimitExceeded,
							new OpenUpdatedOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeCash, SmartFoxKeys.ResourceTypeLocalizedCash))
					}))),
				
				new IsShopEventDecorator(ViewEventAction.Buy, new PrioritySelector(new Composite<object>[] {
					new IsViewEventOfferStateDecorator(OfferState.OK, new PrioritySelector(new Composite<object>[] {
						new IsViewEventOfferTileObjectDecorator(new Sequence(new Composite<object>[] {
							new CloseAction(this),
							new PlaceOfferStartAction(this),
							new PlaceOfferSetItemAction(this)
						})),
						new Sequence(new Composite<object>[] {
							new ExecuteViewEventOfferAction(this),
							new PrioritySelector(new Composite<object>[] {
								new IsViewEventOfferDefinitionIdDecorator(this.resourceBoughtSuccessIds, new Sequence(new Composite<object>[] {
									new OpenResourceBoughtSuccessAction(this),
									new BackAction(this)
								})),
								new HasViewEventOfferOwnerDefinitionIdDecorator(9181u, new Sequence(new Composite<object>[] {
									new OpenResourceBoughtSuccessAction(this),
									new BackAction(this)
								})),
								new CloseAction(this)
							})
						})
					})),
					new IsViewEventOfferStateDecorator(OfferState.NoChargeBalance, new PrioritySelector(new Composite<object>[] {
						new ViewEventOfferContainsDeficienciesDecorator(this.deficiencyDefaultResources,
							new OpenViewEventOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeCash, SmartFoxKeys.ResourceTypeLocalizedCash)),
						new ViewEventOfferContainsDeficienciesDecorator(new string[] {
							SmartFoxKeys.ResourceTypeLifetime
						}, new OpenViewEventOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeLocalizedLifetime, SmartFoxKeys.ResourceTypeLifetimeUnit)),
						new ViewEventOfferContainsDeficienciesDecorator(new string[] {
							SmartFoxKeys.ResourceTypeCustom01
						}, new OpenViewEventOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeLocalizedCustom01, SmartFoxKeys.ResourceTypeCustom01Unit)),
						new ViewEventOfferContainsDeficienciesDecorator(new string[] {
							SmartFoxKeys.ResourceTypeTime
						}, new OpenViewEventOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeLocalizedTime, SmartFoxKeys.ResourceTypeTimeUnit)),
						new OpenViewEventOfferDeficienciesPromptAction(this, SmartFoxKeys.ResourceTypeLicense, SmartFoxKeys.ResourceTypeLocalizedLicense)
					}))
				})),
				
				new IsShopEventDecorator(ViewEventAction.SelectCategory, new Sequence(new Composite<object>[] {
					new SetActiveCategoryAction(this),
					new PrioritySelector(new Composite<object>[] {
						new HasSubCategoryCondition(this, new CreateOfferListAction(this)),
						new IsSubCategoryCondition(this, new CreateParentOfferListAction(this)),
						new CreateOfferListAction(this)
					})
				})),
				
				new IsShopEventDecorator(ViewEventAction.SelectItem, new PrioritySelector(new Composite<object>[] {
					new IsSelectedItemPaymentProductChoice(
						new PrioritySelector(new Composite<object>[] {
							new PurchaseSelectedItemAction(this)
						}),
						new PrioritySelector(new Composite<object>[] {
							new IsSelectedOfferItemStateDecorator(OfferState.NoOfferedRequirements, new PrioritySelector(new Composite<object>[] {
								new IsSelectedOfferNpcRequirementDecorator(new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeNpcUpgrade)),
								new IsSelectedItemDefinitionIdDecorator(5622u, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeLandPackage)),
								new IsSelectedItemDefinitionIdDecorator(8155u, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeNpcUpgradePackage))
							})),
							new IsSelectedOfferedItemFamilyDecorator(Family.IdleBuildingPatch, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeIdlePatch)),
							new IsSelectedOfferedItemTileObjectDecorator(new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeTileObject)),
							new IsSelectedOfferedIdDecorator(9274u, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeTreasure)),
							new IsSelectedOfferAssetNameDecorator(SmartFoxKeys.ItemAssetNameOrnamentTree, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeRecipe)),
							new IsSelectedOfferAssetNameDecorator(SmartFoxKeys.ItemAssetNameOrnamentFlower, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeOrnamentFlower)),
							new IsSelectedOfferAssetNameDecorator(SmartFoxKeys.ItemAssetNameOrnamentPath, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeOrnamentPath)),
							new IsSelectedItemDefinitionIdDecorator(5310u, new SendSelectedPaymentProductAction(this)),
							new IsSelectedItemDefinitionIdDecorator(8052u, new SendSelectedPaymentProductAction(this)),
							new HasSelectedItemOwnerDefinitionIdDecorator(9181u, new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeAccessoryPack)),
							new IsSelectedOfferedItemResourceDecorator(new OpenItemAction(this, SmartFoxKeys.OfferedItemVariantTypeResource))
						}))
				})),
				
				new IsShopEventDecorator(ViewEventAction.Apply, new UpdateOfferItemAction(this)),
				new IsShopEventDecorator(ViewEventAction.Back, new BackAction(this)),
				new IsShopEventDecorator(ViewEventAction.Close, new CloseAction(this))
			});
		}
	}
}
