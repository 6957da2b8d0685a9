/*
 * Wraps the settings dialogue behaviour found in the loaded asset and offers page switches to the
 * mediator. The constructor stores the setup and starts the asset load. OnLoadComplete activates
 * the element, finds the dialogue, passes it the setup and opens its overview page. Each page
 * method does nothing until the dialogue has been found, and nothing again after Dispose clears
 * it.
 */
using System;

namespace Life.Unity.View
{
    using UnityEngine;
    using global::Common.Mvc;
    using Life.Model;
    using Life.Unity.Model;

    using SettingManager = Life.Model.SettingManager;

    /// <summary>
    /// The unity popup setting view component.
    /// </summary>
    public sealed class UnityPopupSettingViewComponent : UnityUIViewComponentBase
    {
        #region Fields
        /// <summary>
        /// Null before loading completes and after Dispose; every page method checks it.
        /// </summary>
        private ApplicationViewMonoBehaviour.DialogueSettingBase dialogue;

        private Setup setup;
        #endregion

        #region Constructors
        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        public UnityPopupSettingViewComponent(Life.Unity.Model.UnityViewProxy facade, Setup setup, string viewAssetPath)
            : base(facade)
        {
            // The setup must be stored before the load starts, because OnLoadComplete passes it to
            // the dialogue.
            this.setup = setup;
            this.LoadAsset(viewAssetPath);
        }
        #endregion

        #region IDisposable

        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        public override void Dispose()
        {
            // Clearing the reference makes page calls made after disposal do nothing.
            this.dialogue = null;

            base.Dispose();
        }

        #endregion

        #region Initialization

        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        protected override void OnLoadComplete()
        {
            // The window is shown as soon as it is loaded, and the dialogue starts on the options
            // page.
            this.DisplayElement.Content.Load(this.Facade);
            this.SetActive(true);
            this.SettingLifecycle = true;
            // The dialogue is used at once, so the loaded asset must contain one or the next call
            // fails.
            this.dialogue = Life.Unity.Utility.UnityComponentHelper.FindComponentRecursively<ApplicationViewMonoBehaviour.DialogueSettingBase>(this.DisplayElement.Collection, true);
            this.dialogue.Show(this.setup);
            this.dialogue.ShowWindowOverview();
            base.OnLoadComplete();
        }

        #endregion

        #region Public
        internal void Back()
        {
            if (null != this.dialogue)
            {
                // Returns to the overview page whatever page is currently shown.
                this.dialogue.ShowWindowOverview();
            }
        }

        internal void OpenCloudSettings()
        {
            if (null != this.dialogue)
            {
                this.dialogue.ShowWindowBackupOptions();
            }
        }

        internal void OpenAppPermissions()
        {
            if (null != this.dialogue)
            {
                // OpenAppPermissions shows the imprint window.
                this.dialogue.ShowWindowImprint();
            }
        }

        internal void OpenPlatformLinkSettings()
        {
            if (null != this.dialogue)
            {
                // OpenPlatformLinkSettings shows the code input window.
                this.dialogue.ShowWindowCodeInput();
            }
        }

        internal void OpenCodeRequested()
        {
            if (null != this.dialogue)
            {
                this.dialogue.ShowWindowCodeInputWaiting();
            }
        }

        internal void OpenCodeErrored()
        {
            if (null != this.dialogue)
            {
                this.dialogue.ShowWindowCodeInputFailed();
            }
        }

        internal void OpenUserProfile()
        {
            if (null != this.dialogue)
            {
                // OpenUserProfile shows the support options window.
                this.dialogue.ShowWindowSupportOptions();
            }
        }
        #endregion

        #region Structures
        /// <summary>
        /// Setup structure.
        /// </summary>
        public struct Setup
        {
            #region Fields

            /// <summary>
            /// The use imprint.
            /// </summary>
            public bool UseImprint;

            #endregion
        }

        #endregion
    }
}
