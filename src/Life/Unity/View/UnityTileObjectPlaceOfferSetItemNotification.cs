/*
 * Carries the offer item to place. The offer mediator subscribes to this notification.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectPlaceOfferSetItemNotification : CustomViewNotification<UnityTileObjectPlaceOfferSetItemNotification>
	{
		public OfferItem OfferItem;
	}
}
