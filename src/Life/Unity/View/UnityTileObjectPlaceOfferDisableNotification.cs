/*
 * A notification with no payload that switches offer placement off. The offer mediator subscribes
 * to it.
 */
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectPlaceOfferDisableNotification : CustomViewNotification<UnityTileObjectPlaceOfferDisableNotification>
	{
	}
}
