/*
 * Prompt for an offer item with no icon: once the window has loaded, the offer is bound to the
 * window's offer processor without a tile object, then the base load step runs. The callback is
 * passed to the base for view events and back presses.
 */
using System;
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptOfferItemViewComponent : UnityPromptSimpleViewComponent
	{
		private readonly OfferItem offerItem;

		public UnityPromptOfferItemViewComponent(object ownerRef, UnityViewProxy facade, string asset, OfferItem offerItem, Action<object, ViewEventArguments> callback) : base(ownerRef, facade, asset, null, null, callback)
		{
			this.offerItem = offerItem;
		}

		protected override void OnLoadComplete()
		{
			IUnityPromptOfferProcessor offerProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptOfferProcessor>(false) as IUnityPromptOfferProcessor;
			// A null second argument means no tile object, unlike the destruct prompt.
			offerProcessor.Bind(this.offerItem, null);
			base.OnLoadComplete();
		}
	}
}
