/*
 * Builds the popup for a producing tile object from its boost-produce and construct offers.
 * RequestOffers counts the non-empty families into requestCount and asks the base for all of them,
 * or loads the asset at once if both are empty. SetOffers sorts returned items into
 * BoostOfferItems and UpgradeOfferItems. When the count reaches 0, it requests one shop offer per
 * underflowing invoice and loads the asset after the last callback, or immediately if none are
 * sent. SetupViewElements then binds read-only views of the lists to the window's processors.
 */
namespace CastleLife.View
{
	using System.Linq;
	using System.Collections.Generic;
	using Life.Controller;
	using Life.Model;
	using Life.Unity.Model;
	using Life.Unity.View;
	using static LifeViewMonoBehaviour;
	using Life.Model.Data;
	using Common.Utility;

	public class UnityPopupTileObjectProducingViewComponent : UnityPopupTileObjectComponentBase
	{
		/// <summary>
		/// When set and the computed item is a HarvestBuildingItem, offers are read from that
		/// type's Definition; otherwise from the computed item's Definition.
		/// </summary>
		private readonly bool useProduceBoostFix;
		protected readonly List<OfferItem>	BoostOfferItems		= new List<OfferItem>();
		protected readonly List<OfferItem>	UpgradeOfferItems	= new List<OfferItem>();
		private readonly List<OfferItem>	invoiceOfferItems		= new List<OfferItem>();
		private short						requestCount;

		public UnityPopupTileObjectProducingViewComponent(UnityPopupTileObjectMediator parentMediator, string window, TileObjectItem tileObjectItem, bool useProduceBoostFix)
			: base(parentMediator, window, tileObjectItem)
		{
			this.useProduceBoostFix = useProduceBoostFix;
		}
			
		protected override void RequestOffers()
		{
			List<OfferDefinition> offersBag = new List<OfferDefinition>();
			IList<OfferDefinition> offersBoosts;
			IList<OfferDefinition> offersUpgrade;

			if (this.useProduceBoostFix)
			{
				HarvestBuildingItem building = this.tileObjectItemComputed as HarvestBuildingItem;

				if (null != building)
				{
					offersBoosts = building.Definition.GetOfferListByFamily(Family.OfferBoostProduce);
					offersUpgrade = building.Definition.GetOfferListByFamily(Family.OfferConstruct);
				}
				else
				{
					offersBoosts = this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferBoostProduce);
					offersUpgrade = this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferConstruct);
				}

			}
			else
			{
				offersBoosts = this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferBoostProduce);
				offersUpgrade = this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferConstruct);
			}

			offersBag.AddRange(offersBoosts);
			offersBag.AddRange(offersUpgrade);

			// Boost and upgrade results from an earlier round are cleared before counting again.
			this.BoostOfferItems.Clear();
			this.UpgradeOfferItems.Clear();
			this.requestCount = 0;
			// requestCount ends at 0, 1 or 2; with boost offers only, it is 1, so the first
			// SetOffers call finishes the round.
			if (0 < offersBoosts.Count)
			{
				++this.requestCount;
			}

			if (0 < offersUpgrade.Count)
			{
				++this.requestCount;
			}

			if (0 < this.requestCount)
			{
				base.RequestOffers(offersBag);
			}
			else
			{
				this.LoadAsset(this.Asset);
			}
		}

		public override void SetOffers(ICollection<OfferItem> offerItems)
		{
			// Items accumulate across calls and are filtered by family, so items of any other
			// family are dropped.
			this.BoostOfferItems.AddRange(offerItems.Where(i => i.Definition.Family == Family.OfferBoostProduce));
			this.UpgradeOfferItems.AddRange(offerItems.Where(i => i.Definition.Family == Family.OfferConstruct));

			this.requestCount--;
			if (this.requestCount == 0)
			{
				//Find missing Items that should be shown in the custompopup.
				List<OfferItem> joinedOfferItems = new List<OfferItem>();
				joinedOfferItems.AddRange(this.BoostOfferItems);
				joinedOfferItems.AddRange(this.UpgradeOfferItems);

				List<OfferCreateSingleNotification> notifications = new List<OfferCreateSingleNotification>();
				foreach (OfferItem oi in joinedOfferItems)
				{
					// Only underflowing invoices whose fee definition has at least one shop offer
					// produce a notification.
					foreach (ChargeDefinition.ChargeInvoice invoice in oi.Invoices.Where(i => i.Underflow))
					{
						if (null != invoice.FeeDefinition && 0 < invoice.FeeDefinition.GetOffers(Family.OfferShop).Count) 
						{
							// The callback collects each created shop offer and loads the asset
							// once the collected count equals the notification count.
							notifications.Add (new OfferCreateSingleNotification ()
								{
									Definition=invoice.FeeDefinition.GetOffers(Family.OfferShop)[0],
									Count=(ushort)invoice.OriginalFeeAmount,
									Callback=(OfferItem item)=>
									{	
										this.invoiceOfferItems.Add(item);
										if(this.invoiceOfferItems.Count== notifications.Count)
										{
											base.LoadAsset(this.Asset);
										}
									}
								}
							);
						}
					}
				}
				if(notifications.Count!=0)
				{
					foreach(OfferCreateSingleNotification notification in notifications)
						this.ParentMediator.GetController().SendNotification (notification);
				}
				else
				{
					base.LoadAsset(this.Asset);
				}
			}
		}

		protected override void SetupViewElements()
		{
			var boostOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityBoostOfferItemsProcessor>(false) as IUnityBoostOfferItemsProcessor;
			boostOffersViewElement.SetOfferItems(this.BoostOfferItems.AsReadOnly());

			var upgradeOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomOfferItemsProcessor>(false) as IUnityCustomOfferItemsProcessor;
			upgradeOffersViewElement.SetCustomOfferItemModels(this.UpgradeOfferItems.AsReadOnly());

			// This lookup passes true, and its result is checked for null, so windows without this
			// processor still complete setup.
			var custInvOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityInvoiceOfferItemsProcessor>(true) as IUnityInvoiceOfferItemsProcessor;
			if (null != custInvOffersViewElement)
			{
				custInvOffersViewElement.SetInvoiceOfferItemModels(this.invoiceOfferItems.AsReadOnly());
			}

			base.SetupViewElements();
		}

	}
}
