/*
 * Purchase prompt derived directly from UnityPromptViewComponentBase, so it takes no callback.
 * Once loaded, it binds the offer item without a tile object and passes the icon to the prompt
 * processor, then base load handling runs.
 */
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public sealed class UnityPromptPurchaseViewComponent : UnityPromptViewComponentBase
	{
		private readonly OfferItem offerItem;
		private readonly string iconAsset;

		public UnityPromptPurchaseViewComponent(object ownerRef, UnityViewProxy facade, string asset, string iconAsset, OfferItem offerItem) : base(facade, asset)
		{
			this.offerItem = offerItem;
			this.iconAsset = iconAsset;
		}

		protected override void OnLoadComplete()
		{
			IUnityPromptOfferProcessor offerProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptOfferProcessor>(false) as IUnityPromptOfferProcessor;
			// Binding and the icon are both set before base load handling runs.
			offerProcessor.Bind(this.offerItem, null);
			IUnityPromptProcessor promptProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptProcessor>(false) as IUnityPromptProcessor;
			promptProcessor.A(this.iconAsset);
			base.OnLoadComplete();
		}
	}
}
