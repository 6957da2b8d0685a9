/*
 * Counts certain offer purchases and boost events into named meters and sends them out in batches.
 * HandleNotification ignores every notification while the controller has no
 * RemoteEnqueueRequestNotification registered. Otherwise, executed offers and boost behaviour
 * events each add 1 to a meter through IncrementMeter. Meters are kept in dataQueue, keyed by
 * meter name. A focus-lost or shutdown notification calls FlushMeters, which sends each meter as a
 * RemoteEnqueueRequestNotification and empties the queue. Both IncrementMeter and FlushMeters lock
 * dataQueue.
 */
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Model.Remote;
using Life.Unity.Common.Mvc;
using Life.Unity.View;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CastleLife.View
{
	internal sealed class AnalyticsMetersMediator : UnityMediator<AnalyticsMetersMediator>
	{
		private const string HCBoostSubLevelCraftingProduction = "HCBoostSubLevelCraftingProduction";

		private const string HCBoostMarketOffers = "HCBoostMarketOffers";

		private const string HCBoostProduction = "HCBoostProduction";

		private const string HCBoostConstruction = "HCBoostConstruction";

		private const string HCBoughtExchangeOffers = "HCBoughtExchangeOffers";

		private const string HCBoughtPearlsOffers = "HCBoughtPearlsOffers";

		private const string HCBoughtFakeDeeds = "HCBoughtFakeDeeds";

		private const string SCBoughtRealDeeds = "SCBoughtRealDeeds";

		private const string HCBoughtPremiumBuildings = "HCBoughtPremiumBuildings";

		/// <summary>
		/// Definition ids that the offer checks below compare against charges, referenced items and
		/// the category lookup.
		/// </summary>
		private static readonly UInt32 hardcId = 13u;

		private static readonly UInt32 pearlsId = 6357u;

		private static readonly UInt32 certCatId = 3218u;

		/// <summary>
		/// Holds one entry per meter name, whose Amount keeps growing until the next flush clears
		/// the whole dictionary.
		/// </summary>
		private readonly Dictionary<String, AnalyticsMeterData> dataQueue = new Dictionary<String, AnalyticsMeterData>();

		public AnalyticsMetersMediator()
		{
		}

		public override void RegisterNotificationInterests()
		{
			((CustomMediator<AnalyticsMetersMediator>)this).GetView().RegisterMediator((IViewMediator)this, new String[]
			{
				CustomNotificationBase<BehaviourFiredEventNotification>.ID,
				CustomNotificationBase<OfferExecutedNotification>.ID,
				CustomNotificationBase<UnityFocusLostOrShuttingDownNotification>.ID
			});
		}

		public override void HandleNotification(IViewNotification notification)
		{
			// With no remote enqueue handler registered, events are dropped without being counted
			// at all.
			if (!((CustomMediator<AnalyticsMetersMediator>)this).GetController().IsRegistered(CustomNotificationBase<RemoteEnqueueRequestNotification>.ID))
			{
				return;
			}
			if (((INotification)notification).GetID() == CustomNotificationBase<BehaviourFiredEventNotification>.ID)
			{
				BehaviourFiredEventNotification behaviourFiredEventNotification = (notification as BehaviourFiredEventNotification);
				HandleBehaviourEvent(behaviourFiredEventNotification.BehaviourTreeEvent, behaviourFiredEventNotification.BehaviourActor);
			}
			else if (((INotification)notification).GetID() == CustomNotificationBase<OfferExecutedNotification>.ID)
			{
				OfferExecutedNotification offerExecutedNotification = (notification as OfferExecutedNotification);
				// Notifications with any other Index are ignored, so they never add to a meter.
				if (offerExecutedNotification.Index == 0)
				{
					HandleOfferExecuted(offerExecutedNotification.OfferItem, offerExecutedNotification.BookedItem);
				}
			}
			else if (((INotification)notification).GetID() == CustomNotificationBase<UnityFocusLostOrShuttingDownNotification>.ID)
			{
				FlushMeters();
			}
		}

		private void HandleOfferExecuted(OfferItem offerItem, RootItem bookedItem)
		{
			OfferDefinition offerDefinition = offerItem.Definition;
			// An offer with no definition adds to no meter. Otherwise the first matching branch
			// wins, so each offer adds 1 to at most one meter.
			if ((EntityDefinitionBase)null != (EntityDefinitionBase)offerDefinition)
			{
				// The id check comes before the family checks, so offer 7799 is counted here even
				// if its family would match a later branch.
				if (((EntityDefinitionBase)offerDefinition).Id == 7799u)
				{
					IncrementMeter(za.bhw.gX(), 1L);
				}
				else if (((EntityDefinitionBase)offerDefinition).Family == Family.OfferBoostProduce)
				{
					IncrementMeter(za.bhw.gx(), 1L);
				}
				else if (((EntityDefinitionBase)offerDefinition).Family == Family.OfferBoostConstruct)
				{
					IncrementMeter(za.bhw.gY(), 1L);
				}
				else if (((EntityDefinitionBase)offerDefinition).Family == Family.OfferShop && String.IsNullOrEmpty(offerDefinition.PaymentIdentifier))
				{
					// For currency bought through a shop offer, pearls get their own meter and
					// every other currency shares one. Shop offers paid with real money are skipped
					// entirely.
					if ((EntityItemBase)null != (EntityItemBase)bookedItem && ((EntityDefinitionBase)bookedItem.Definition).Family == Family.ResourceCurrencies)
					{
						// The pearls test looks at the offer's ReferencedItem, not at the booked
						// item that passed the currency check.
						if (((EntityDefinitionBase)offerDefinition.ReferencedItem).Id == pearlsId)
						{
							IncrementMeter(za.bhw.gy(), 1L);
						}
						else
						{
							IncrementMeter(za.bhw.gZ(), 1L);
						}
					}
					else if (offerDefinition.ReferencedItem is ArtifactDefinition)
					{
						// Artifact offers outside the certCatId category reach no meter.
						CategoryDefinition categoryDefinition = ((EntityDefinitionBase)offerDefinition).Manager.Categories.Get(certCatId);
						if (offerDefinition.e().Contains(categoryDefinition))
						{
							// A single charge matching hardcId is enough to pick the first meter;
							// all other offers in the category go to the second.
							if (offerDefinition.d().Any(new Func<ChargeDefinition, Boolean>(IsHardCurrencyCharge)))
							{
								IncrementMeter(za.bhw.gz(), 1L);
							}
							else
							{
								IncrementMeter(za.bhw.HA(), 1L);
							}
						}
					}
					else if (offerDefinition.ReferencedItem is TileObjectDefinition && offerDefinition.d().Any(new Func<ChargeDefinition, Boolean>(IsHardCurrencyBuildingCharge)))
					{
						// Tile object offers count only when one of their charges matches hardcId;
						// offers with no such charge add nothing.
						IncrementMeter(za.bhw.Ha(), 1L);
					}
				}
			}
		}

		/// <summary>
		/// Used with Any: true when the charge's definition Id equals hardcId.
		/// </summary>
		private static Boolean IsHardCurrencyCharge(ChargeDefinition charge)
		{
			return ((EntityDefinitionBase)charge.Definition).Id == hardcId;
		}

		private static Boolean IsHardCurrencyBuildingCharge(ChargeDefinition charge)
		{
			return ((EntityDefinitionBase)charge.Definition).Id == hardcId;
		}

		private void HandleBehaviourEvent(IBehaviourTreeEvent behaviourTreeEvent, IBehaviourActor behaviourActor)
		{
			if (behaviourTreeEvent is BoostEvent)
			{
				HarvestBuildingItem harvestBuildingItem = (behaviourActor as HarvestBuildingItem);
				// The as-cast yields null for any actor that is not a HarvestBuildingItem, so such
				// actors are skipped. The meter moves only if B() is in the crafting family, T()
				// is non-empty and B()'s Id differs from the item's own definition Id.
				if ((EntityItemBase)null != (EntityItemBase)harvestBuildingItem && ((EntityDefinitionBase)harvestBuildingItem.B()).Family == Family.HarvestBuildingCrafting && 0 < harvestBuildingItem.T().Count && ((EntityDefinitionBase)harvestBuildingItem.B()).Id != ((EntityDefinitionBase)harvestBuildingItem.Definition).Id)
				{
					IncrementMeter(za.bhw.HB(), 1L);
				}
			}
		}

		/// <summary>
		/// The meter is created on first use, and later calls add to it. For example, three calls
		/// of 1 for one name leave a single entry whose Amount has grown by 3.
		/// </summary>
		private void IncrementMeter(String meterName, Int64 amount)
		{
			// Takes the same lock as FlushMeters, so an increment cannot slip in between sending
			// the entries and clearing them.
			lock (dataQueue)
			{
				AnalyticsMeterData value;
				if (!dataQueue.TryGetValue(meterName, out value))
				{
					AnalyticsMeterData analyticsMeterData = new AnalyticsMeterData();
					analyticsMeterData.MeterName = meterName;
					value = analyticsMeterData;
					dataQueue.Add(meterName, value);
				}
				value.Amount += amount;
			}
		}

		private void FlushMeters()
		{
			try
			{
				lock (dataQueue)
				{
					// Sends one request per meter name, with the accumulated data object as its
					// payload.
					foreach (var pair in dataQueue)
					{
						((CustomMediator<AnalyticsMetersMediator>)this).GetController().SendNotification(new RemoteEnqueueRequestNotification()
						{
							RequestData = pair.Value
						});
					}
					// The queue is cleared only after every entry was sent, and this is skipped if
					// a send throws.
					dataQueue.Clear();
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and not rethrown, so the focus-lost or shutdown handling
				// that triggered the flush goes on.
				Log.Error(za.bhw.gt(), za.bhw.Hb(), new Object[1]
				{
					ex
				});
			}
		}
	}
}
