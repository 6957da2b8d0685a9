/*
 * Shows the repair offers of a tile object waiting for repair. RequestOffers asks the base for the
 * definition's repair-family offers, or loads the asset at once if there are none. SetOffers
 * stores the returned items and loads the asset, and SetupViewElements binds them to the custom
 * offer processor.
 */
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
	public sealed class UnityPopupTileObjectWaitForRepairViewComponent : UnityPopupTileObjectComponentBase
	{
		#region Fileds

		/// <summary>
		/// Assigned only by SetOffers and read in SetupViewElements, so it is null until SetOffers
		/// has run.
		/// </summary>
		private ICollection<OfferItem>	repairOfferItems;

		#endregion

		#region Constructors

		public UnityPopupTileObjectWaitForRepairViewComponent(UnityPopupTileObjectMediator parentMediator, string window, TileObjectItem tileObjectItem)
			: base(parentMediator, window, tileObjectItem)
		{
		}

		#endregion

		#region Methods

		protected override void RequestOffers()
		{
			IList<OfferDefinition> RepairOffers	= this.tileObjectItemComputed.Definition.GetOfferListByFamily(Family.OfferRepair);

			if (0 < RepairOffers.Count)
			{ 
				base.RequestOffers(RepairOffers);
			}
			else
			{
				this.LoadAsset(this.Asset);
			}
		}

		public override void SetOffers(ICollection<OfferItem> offerItems)
		{
			repairOfferItems = offerItems;

			this.LoadAsset(this.Asset);
		}

		protected override void SetupViewElements()
		{
			IUnityCustomOfferItemsProcessor offersViewElement = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomOfferItemsProcessor>(false) as IUnityCustomOfferItemsProcessor;

			offersViewElement.SetCustomOfferItemModels(this.repairOfferItems);

			base.SetupViewElements();
		}
		#endregion
	}
}
