/*
 * Shows or hides a HUD view whose asset loads asynchronously, and keeps open and close requests
 * that arrive before loading has finished. The constructor starts the asset load. OnLoadComplete
 * deactivates the element and starts the content load. HandleAssetSetup then marks the component
 * loaded and applies the last requested visibility, so until that point Open and Close only record
 * the request in isOpen.
 */
#region Usings.

using Life.Unity.Model;
using Life.Unity.View ;
using System;
using UnityEngine;
using Life.Model;

#endregion

namespace CastleLife.View
{
    /// <inheritdoc />
    public sealed class VideoAdHudViewComponent : UnityUIViewComponentBase
    {
        #region Fields.

        /// <summary>
        /// Becomes true only when the inner content reports load complete; until then Open and
        /// Close never call SetActive.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Indicator if the component did receive a 'open' request.
        /// </summary>
        private bool isOpen;

        #endregion

        #region Constructors & destructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAdHudViewComponent"/> class.
        /// </summary>
        public VideoAdHudViewComponent(Life.Unity.Model.UnityViewProxy facade, string viewAssetPath)
            : base(facade)
        {
            this.LoadAsset(viewAssetPath);
        }

        #endregion
        #region Public methods.

        /// <summary>
        /// Requests the view opening.
        /// </summary>
        public void Open()
        {
            isOpen = true;

            if (isLoaded)
            {
                SetActive(true);
            }
        }

        /// <summary>
        /// Requests the view closing.
        /// </summary>
        public void Close()
        {
            isOpen = false;

            if (isLoaded)
            {
                SetActive(false);
            }
        }

        #endregion
        #region Inherited methods.

        protected override void OnLoadComplete()
        {
            SetActive(false);
            SettingLifecycle = true;

            // Subscribing before Load means that a content load finishing during the Load call
            // still reaches HandleAssetSetup.
            DisplayElement.Content.OnLoadComplete += HandleAssetSetup;
            DisplayElement.Content.Load(Facade);

            base.OnLoadComplete();
        }

        #endregion
        #region Callback.

        private void HandleAssetSetup(object sender, EventArgs e)
        {
            // The handler removes itself, so a later content load does not run it again.
            DisplayElement.Content.OnLoadComplete -= HandleAssetSetup;
            isLoaded = true;
            SetActive(isOpen);
        }

        #endregion
    }
}
