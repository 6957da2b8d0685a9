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
        private ApplicationViewMonoBehaviour.DialogueSettingBase dialogue;

        private Setup setup;
        #endregion

        #region Constructors
        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        public UnityPopupSettingViewComponent(Life.Unity.Model.UnityViewProxy facade, Setup setup, string viewAssetPath)
            : base(facade)
        {
            // The setup must be stored before Initialize, because OnInitializeView passes it to
            // the dialogue.
            this.setup = setup;
            this.Initialize(viewAssetPath);
        }
        #endregion

        #region IDisposable

        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        public override void Dispose()
        {
            // Dropping the dialogue makes every Open method below do nothing after disposal.
            this.dialogue = null;

            base.Dispose();
        }

        #endregion

        #region Initialization

        /// <inheritdoc cref="UnityUIViewComponentBase"/>
        protected override void OnInitializeView()
        {
            // The asset is shown as soon as it is created, and the dialogue starts on the options
            // page.
            this.AssetComponent.GetAssetSetup().SetFacadeObject(this.Facade);
            this.AssetComponent.IsShowingViewOnCreation = true;
            this.AssetComponent.SettingLifecycle = true;
            this.dialogue = this.AssetComponent.GetNguiComponent<ApplicationViewMonoBehaviour.DialogueSettingBase>(false) as ApplicationViewMonoBehaviour.DialogueSettingBase;
            this.dialogue.Initialize(this.setup);
            this.dialogue.OpenOptions();
        }

        #endregion

        #region Public
        /// <summary>
        /// Back always returns to the options page, not to a previous page.
        /// </summary>
        internal void Back()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenOptions();
            }
        }

        internal void OpenCloudSettings()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenCloudSettings();
            }
        }

        internal void OpenAppPermissions()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenAppPermissions();
            }
        }

        internal void OpenPlatformLinkSettings()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenPlatformLinking();
            }
        }

        internal void OpenCodeRequested()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenCodeRequested();
            }
        }

        internal void OpenCodeErrored()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenCodeErrored();
            }
        }

        internal void OpenUserProfile()
        {
            if (null != this.dialogue)
            {
                this.dialogue.OpenProfile();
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
