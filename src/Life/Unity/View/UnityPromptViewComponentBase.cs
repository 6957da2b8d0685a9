using System;
using Life.Model;
using Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
    /// <summary>
    /// Popup component that loads its asset bundle and activates itself once the representation
    /// loads.
    /// </summary>
    public abstract class UnityPromptViewComponentBase : UnityUIViewComponentBase
    {
		protected string asset;

        public UnityPromptViewComponentBase(Life.Unity.Model.UnityViewProxy facade, string asset)
            : base(facade)
        {
			this.asset = asset;
        }

        public void InitializeResources()
        {
			LoadAsset(Common.Values.ASSETBUNDLES_PREFIX + asset);
        }

		/// <summary>
		/// Stays hidden until loading completes; an activation state requested before then has
		/// been applied on load, otherwise the popup is shown.
		/// </summary>
        protected override void OnLoadComplete()
        {
			base.OnLoadComplete();

			if (active == null)
			{
				SetActive(true);
			}
        }
    }
}
