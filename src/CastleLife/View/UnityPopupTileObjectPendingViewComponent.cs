/*
 * Shows a tile object's pending state using offers of the family passed to the constructor.
 * RequestOffers asks the base for that family's offers, and SetOffers stores the result and loads
 * the window asset. SetupViewElements hands the items to the boost processor and forwards its
 * update events to the mediator.
 */
namespace CastleLife.View
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using Life.Controller;
	using Life.Model;
	using Life.Unity.Model;
	using Life.Unity.View;
	using static LifeViewMonoBehaviour;
	using Common.Utility;

	public class UnityPopupTileObjectPendingViewComponent : UnityPopupTileObjectComponentBase
	{
		#region Fileds

		/// <summary>
		/// Offer family requested by RequestOffers; fixed at construction.
		/// </summary>
		private readonly Family offerFamily;
		#endregion

		private ICollection<OfferItem>	boostOfferItems;

		#region Constructors

		public UnityPopupTileObjectPendingViewComponent(UnityPopupTileObjectMediator parentMediator, Family offerFamily, string window, TileObjectItem tileObjectItem)
			: base(parentMediator, window, tileObjectItem)
		{
			this.offerFamily = offerFamily;
		}

		#endregion

		#region Methods

		protected override void RequestOffers()
		{
			IList<OfferDefinition> offers	= this.tileObjectItemComputed.Definition.GetOfferListByFamily(this.offerFamily);

			base.RequestOffers(offers);
		}

		public override void SetOffers(ICollection<OfferItem> offerItems)
		{
			// Keeps the collection as given and loads the asset without checking whether it is
			// empty.
			boostOfferItems = offerItems;
			this.LoadAsset(this.Asset);
		}

		protected override void SetupViewElements()
		{
			IUnityBoostOfferItemsProcessor offersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityBoostOfferItemsProcessor>(false) as IUnityBoostOfferItemsProcessor;

			offersViewElement.SetOfferItems(this.boostOfferItems);

			// Subscribes OnUpdateOfferItem so boost changes made in the window reach the mediator.
			offersViewElement.TriggerOfferUpdate += this.OnUpdateOfferItem;
		
			base.SetupViewElements();
		}

		private void OnUpdateOfferItem(OfferItem offer, float boost)
		{
			// Clamps the boost to at least 1E-07, so zero or negative values never reach
			// the mediator; for example, 0 becomes 1E-07.
			var kbostAsd = Math.Max(boost , 1E-07f);
			this.ParentMediator.OnRequestOfferShareUpdate(offer,kbostAsd);
		}

		#endregion
	}
}
