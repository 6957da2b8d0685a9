/*
 * A custom view notification that carries the offer item selected in the shop.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
namespace CastleLife.View
    {
	public sealed class UnityShopOfferItemSelectedNotification
		: CustomViewNotification<UnityShopOfferItemSelectedNotification>
	{
		public OfferItem OfferItem;
	}
}
