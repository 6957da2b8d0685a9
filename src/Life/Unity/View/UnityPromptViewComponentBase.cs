/*
 * Base for prompt views built from an asset bundle. InitializeResources loads the asset with the
 * bundle prefix. On registration the display element is switched inactive, given its default
 * scale, and its content is loaded through the facade. When loading completes, the view is
 * activated with the pending active value if one was set, and otherwise simply activated.
 */
using System;
using Life.Model;
using Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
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

        protected override void OnViewRegistered()
        {
			base.OnViewRegistered();

			DisplayElement.SetActiveInSelf(false);
			DisplayElement.SetDefaultScale(true);
			DisplayElement.Content.OnLoadComplete += OnRepresentationLoaded;
			DisplayElement.Content.Load(Facade);
        }

		private void OnRepresentationLoaded(object s, EventArgs e)
		{
			// Unhooked first, so the handler runs only once for each load.
			DisplayElement.Content.OnLoadComplete -= OnRepresentationLoaded;

			if (active != null)
			{
				SetActiveInternal(active.Value);
			}
			else
			{
				SetActiveInternal(true);
			}
		}
    }
}
