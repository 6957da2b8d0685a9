/*
 * Builds the idle crafting popup for a tile object from its construct offers and produce offers,
 * requesting them through the base class and loading the window asset only after every pending
 * answer is in. SetOffers sorts the returned items into upgrade and produce lists and counts
 * requestCount down. When the count reaches 0, it asks the controller for one shop offer per
 * underflowing invoice, and the asset loads after the last of those callbacks, or at once if none
 * are sent. SetupViewElements binds the three lists and the tile's definition to the window's
 * processors. DelayedReload, reached from UpdateOffer and from window input events, re-creates
 * booked invoice offers and refreshes all offers.
 */
namespace CastleLife.View
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Life.Controller;
	using Life.Model;
	using Life.Unity.Model;
	using Life.Unity.View;
	using static LifeViewMonoBehaviour;
	using Common.Utility;
	using Life.Unity.Utility;


	public class UnityPopupTileObjectIdleCraftingViewComponent : UnityPopupTileObjectComponentBase
	{
		private readonly List<OfferItem>	upgradeOfferItems		= new List<OfferItem>();
		private readonly List<OfferItem>	produceOfferItems		= new List<OfferItem>();
		private readonly List<OfferItem>	invoiceOfferItems		= new List<OfferItem>();
		/// <summary>
		/// Number of offer families still awaited: RequestOffers sets it to 0, 1 or 2, and each
		/// SetOffers call takes one off, so the follow-up step runs only on the call that brings it
		/// to 0.
		/// </summary>
		private short						requestCount;

		public UnityPopupTileObjectIdleCraftingViewComponent(UnityPopupTileObjectMediator parentMediator, string window, TileObjectItem tileObjectItem)
			: base(parentMediator, window, tileObjectItem)
		{
		}

		public override void Dispose()
		{
			// Empties all three lists and resets the counter before the base disposes.
			this.upgradeOfferItems.Clear();
			this.produceOfferItems.Clear();
			this.invoiceOfferItems.Clear();
			this.requestCount = 0;
			base.Dispose();
		}

		protected override void RequestOffers()
		{
			List<OfferDefinition> offersBag	= new List<OfferDefinition>();
			IList<OfferDefinition> offersConstruct	= this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferConstruct);
			IDictionary<HarvestBuildingItem, IList<OfferDefinition>> producedOffersMap	= (this.tileObjectItemComputed as HarvestBuildingItem).A(Family.OfferProduce);
			List<OfferDefinition> offersProduce = new List<OfferDefinition>();
			// Flattens the per-building offer lists into one produce list, in the dictionary's
			// enumeration order.
			foreach (KeyValuePair<HarvestBuildingItem, IList<OfferDefinition>> offerRow in producedOffersMap) 
			{
				offersProduce.AddRange(offerRow.Value);
			}

			// Produce offers go first and construct offers after, but SetOffers splits items again
			// by family, so this order does not decide which list an item lands in.
			offersBag.AddRange(offersProduce);
			offersBag.AddRange(offersConstruct);

			// Results of an earlier round, including invoice items, are cleared so a repeated
			// RequestOffers starts from empty lists.
			this.upgradeOfferItems.Clear();
			this.produceOfferItems.Clear();
			this.invoiceOfferItems.Clear();
			this.requestCount = 0;

			// One count per non-empty family: with both present requestCount is 2, and SetOffers
			// must be called twice before it builds notifications.
			if (0 < offersConstruct.Count)
			{
				++this.requestCount;
			}

			if (0 < offersProduce.Count)
			{
				++this.requestCount;
			}

			if (0 < this.requestCount)
			{
				base.RequestOffers(offersBag);
			}
			else
			{
				// With nothing to request, the window loads directly and all lists stay empty.
				this.LoadAsset(this.Asset);
			}
		}

		public override void SetOffers(ICollection<OfferItem> offerItems)
		{
			// Items are appended rather than replaced, so results from separate calls accumulate
			// until the count reaches 0; items of any other family are dropped.
			this.upgradeOfferItems.AddRange(offerItems.Where(i => i.Definition.Family == Family.OfferConstruct));
			this.produceOfferItems.AddRange(offerItems.Where(i => i.Definition.Family == Family.OfferProduce));
			// Combined copy of both lists, used only to scan invoices for missing materials.
			List<OfferItem> offerItemsJoin = this.upgradeOfferItems.ToList();
			offerItemsJoin.AddRange(this.produceOfferItems);

			this.requestCount--;
			if (this.requestCount == 0)
			{
				//Find missing Items that should be shown in the custompopup.
				List<OfferCreateSingleNotification> notifications = new List<OfferCreateSingleNotification>();
				foreach (OfferItem oi in offerItemsJoin)
				{
					// Only absent charges need an offer for the missing material; invoices whose
					// id has no definition or no shop offer are skipped.
					foreach (ChargeDefinition.ChargeInvoice invoice in oi.Invoices.Where(i => i.Underflow))
					{
						if (null != invoice.FeeDefinition && 0 < invoice.FeeDefinition.GetOffers(Family.OfferShop).Count) 
						{
							// Each notification asks for the first shop offer of the missing fee,
							// with OriginalFeeAmount cast to ushort as the count; the callback
							// collects the created item and loads the asset when the collected
							// count equals the notification count, so with 3 notifications the
							// third callback loads it.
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
				// When notifications are sent, loading is left to their callbacks; otherwise it
				// happens here.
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

		public override void UpdateOffer(OfferItem offerItem, RootItem upgradeItem, object data)
		{
			// Starts the re-creation and refresh notifications before the base processes the
			// update.
			this.DelayedReload();

			base.UpdateOffer(offerItem, upgradeItem, data);
		}

		protected override void SetupViewElements()
		{
			// Wires each list to its processor in the window and shows the tile's own definition
			// as the initial selection.
			var upgradeOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityUpgradeOfferItemsProcessor>(false) as IUnityUpgradeOfferItemsProcessor;
			upgradeOffersViewElement.SetUpgradeOfferItemsModel(this.upgradeOfferItems);

			var produceOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityProduceOfferItemsProcessor>(false) as IUnityProduceOfferItemsProcessor;
			produceOffersViewElement.SetProduceOfferItemsModel(this.produceOfferItems);

			var invoiceOffersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomOfferItemsProcessor>(false) as IUnityCustomOfferItemsProcessor;
			invoiceOffersViewElement.SetCustomOfferItemModels(this.invoiceOfferItems);

			var selectionViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnitySelectedObjectsProcessor>(false) as IUnitySelectedObjectsProcessor;
			selectionViewElement.SetSelectedObjectModels(new TileObjectDefinition[]{this.tileObjectItemComputed.Definition});

			base.SetupViewElements();

			// Registered after base setup, so window input events can trigger DelayedReload while
			// the window is active.
			this.DisplayElement.AddInputEventListener(this.OnEditRecallTimer);
		}

		protected override void OnViewEvent(object sender, ViewEventArguments args)
		{
			switch (args.Action)
			{
				case ViewEventAction.Open:
					// A new popup window for the parameter opens only when this component is the
					// mediator's last view and the parameter is not the unit screen; otherwise the
					// base handles the open.
					if (this.ParentMediator.viewComponentsComputed.LastOrDefault() == this && "UnityPopupTileObjectWindow.#UnitScreen" != args.Parameter)
					{
						this.ParentMediator.CreateNewView("UnityPopupTileObjectWindow", args.Parameter, this.tileObjectItemComputed, null);
					}
					else
					{
						base.OnViewEvent(this, args);
					}
					break;

				case ViewEventAction.SelectItem:
					this.OnItemSelected(sender, args);
					break;

				default:
					base.OnViewEvent(this, args);
					break;
			}

		}

		private void OnItemSelected(object sender, ViewEventArguments args)
		{
			var selectionViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnitySelectedObjectsProcessor>(false) as IUnitySelectedObjectsProcessor;
			// Replaces the selection with the single object carried by the event, then refreshes
			// the view.
			selectionViewElement.SetSelectedObjectModels(new object[]{args.ObjectParameter});

			this.Refresh();
		}

		private void DelayedReload()
		{
			// Booked invoice offers are re-created in one list notification, whose callback swaps
			// the booked items for the newly created ones.
			List<OfferItem> bookedItems = new List<OfferItem>(this.invoiceOfferItems.Where(i => i.State == OfferState.Booked));

			if (0 < bookedItems.Count)
			{
				var controller = this.ParentMediator.GetController();

				var creationCmd = new OfferCreateListNotification();
				creationCmd.Definitions = bookedItems.Select(i => i.Definition).ToList();
				creationCmd.Callback = (b) =>
				{
					foreach (var bookedItem in bookedItems)
					{
						this.invoiceOfferItems.Remove(bookedItem);
					}
					this.invoiceOfferItems.AddRange(b);
				};

				controller.SendNotification(creationCmd);
			}

			var controller2 = this.ParentMediator.GetController();

			var updateCommand		= new OfferUpdateListNotification();
			// The update list is built when the notification is made, from the current contents of
			// all three lists.
			updateCommand.OfferItems	= this.produceOfferItems.Concat(this.upgradeOfferItems).Concat(this.invoiceOfferItems).ToList();
			updateCommand.Callback	= (b) =>
			{
				// Refreshes only while a display element still exists.
				if (null != this.DisplayElement)
				{
					this.Refresh();
				}
			};
				
			controller2.SendNotification(updateCommand);
		}

		private void OnEditRecallTimer(object sender, EventArgs args)
		{
			// Reloads only when the display element is active both in itself and in the hierarchy.
			if (this.DisplayElement.IsActiveInHierarchy && this.DisplayElement.IsActiveInSelf)
			{
				this.DelayedReload();
			}
		}

	}
}
