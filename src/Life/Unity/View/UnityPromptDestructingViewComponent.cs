/*
 * Prompt built from a destruct-family offer and a tile object. The constructor rejects any offer
 * whose e() family is not OfferDestruct. Once the window has loaded, the offer and tile object are
 * bound to the window's offer processor, the icon goes to the prompt processor, and then
 * UnityPromptSimpleViewComponent runs its load step.
 */
using System;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptDestructingViewComponent : UnityPromptSimpleViewComponent
	{
		private readonly TileObjectItem tileObjectItem;
		private readonly OfferItem destructOfferItem;
		private readonly string iconAsset;

		/// <summary>
		/// The base receives the icon and the callback but no placeholders, so view events and back
		/// presses still reach the callback through UnityPromptSimpleViewComponent.
		/// </summary>
		public UnityPromptDestructingViewComponent(object ownerRef, UnityViewProxy facade, string asset, string iconAsset, TileObjectItem tileObjectItem, OfferItem destructOfferItem, Action<object, ViewEventArguments> callback) : base(ownerRef, facade, asset, iconAsset, null, callback)
		{
			// The check runs after the base constructor; any family other than OfferDestruct
			// throws ArgumentException.
			if(destructOfferItem.e().Family != Family.OfferDestruct)
			{
				throw new ArgumentException("UnityPromptDestructingViewComponent needs OfferDestruct as its source.");
			}
			this.tileObjectItem = tileObjectItem;
			this.destructOfferItem = destructOfferItem;
			// Stored separately from the base's IconAsset, which receives the same value.
			this.iconAsset = iconAsset;
		}

		protected override void OnLoadComplete()
		{
			IUnityPromptOfferProcessor offerProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptOfferProcessor>(false) as IUnityPromptOfferProcessor;
			offerProcessor.Bind(this.destructOfferItem, this.tileObjectItem);
			IUnityPromptProcessor promptProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptProcessor>(false) as IUnityPromptProcessor;
			// The base load step that follows also passes a non-empty IconAsset to the prompt
			// processor, so the processor receives the icon twice.
			promptProcessor.A(this.iconAsset);
			base.OnLoadComplete();
		}
	}
}
