/*
 * Keeps references to the Unity-side managers (resources, representation, camera, settings, audio,
 * window), which are assigned from outside through properties. Its main work is writing values
 * into the camera manager's Attributes dictionary: one entry per resource holding its stock
 * amount, and one holding the user's contact id. OnRegister seeds these entries and subscribes to
 * settings updates, and OnRemove unsubscribes. UpdateData and stock-change notifications refresh
 * the same keys, so SettingManager and CameraManager must be set before registration.
 */
using Common.Mvc;
using Life.Model;
using System;
using System.Diagnostics;

namespace Life.Unity.Model
{
    public sealed class UnityViewProxy : ViewProxy
    {
        public static readonly string ID = CustomProxy<ViewProxy>.NameOf(typeof(UnityViewProxy));

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnityResourceManager resourceManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnityRepresentationManager representationManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnityCameraManager cameraManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SettingManager settingManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IUnityAudioManager audioManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnityWindowManager windowManager;

        public UnityResourceManager ResourceManager
        {
            get { return resourceManager; }
            set { resourceManager = value; }
        }

        public UnityRepresentationManager RepresentationManager
        {
            get { return representationManager; }
            set { representationManager = value; }
        }

        public UnityCameraManager CameraManager
        {
            get { return cameraManager; }
            set { cameraManager = value; }
        }

        /// <summary>
        /// Delegates straight to cameraManager, so this throws if CameraManager has not been set.
        /// </summary>
        public UnityCamera GetCamera()
        {
            return cameraManager.GetCamera();
        }

        public SettingManager SettingManager
        {
            get { return settingManager; }
            set { settingManager = value; }
        }

        public IUnityAudioManager AudioManager
        {
            get { return audioManager; }
            set { audioManager = value; }
        }

        public UnityWindowManager WindowManager
        {
            get { return windowManager; }
            set { windowManager = value; }
        }

        public override void OnRegister()
        {
            base.OnRegister();

            // Load resources
            foreach (var resourceDefinition in this.Definitions.Resources.GetAll())
            {
                this.ResourceDefinition_PropertyChanged(resourceDefinition);
            }

            // Subscribes first, then calls the handler once by hand so the alias is written right
            // away instead of waiting for the next settings change.
            SettingManager.SettingsUpdated += this.HandleSettingsUpdateCallback;
            this.HandleSettingsUpdateCallback(Setting.ContactId, null);
        }

        public override void OnRemove()
        {
            // Unsubscribing here stops the settings manager from calling this proxy after it has
            // been removed.
            SettingManager.SettingsUpdated -= this.HandleSettingsUpdateCallback;
            base.OnRemove();
        }

        public override void UpdateData()
        {
            // Load resources
            foreach (var resourceDefinition in this.Definitions.Resources.GetAll())
            {
                ResourceDefinition_PropertyChanged(resourceDefinition);
            }

            base.UpdateData();
        }

        internal void HandleTimeUpdate(float time)
        {
        }

        protected override void A(ItemManager.NotifyEventArgs args)
        {
            // Only ResourceItem stock-amount changes pass this check. The new value is passed on,
            // so no lookup is needed, and the cast requires args.Value to hold a boxed long.
            if (args.Type == typeof(ResourceItem) && args.Property == Property.ResourceStockAmount)
                ResourceDefinition_PropertyChanged(args.SourceItem.Definition as ResourceDefinition, (long)args.Value);
        }

        protected override void a(ItemManager.NotifyEventArgs args)
        {
        }

        protected override void B(ItemManager.NotifyEventArgs args)
        {
        }

        void HandleSettingsUpdateCallback(Setting setting, object data)
        {
            // Settings other than ContactId are ignored.
            if (setting != Setting.ContactId)
                return;

            // The null checks cover calls made before the managers are assigned. The value written
            // is null if the stored setting is not a string.
            if (this.CameraManager != null && SettingManager != null)
                this.CameraManager.Attributes[Unity3dAttribute.UserAlias.GetKeyName()] = SettingManager.Get(Setting.ContactId) as string;
        }

        void ResourceDefinition_PropertyChanged(ResourceDefinition definition, long? amount = null)
        {
            // Resources with no GUI key name get no attribute entry.
            if (string.IsNullOrEmpty(definition.GuiResourceKeyName))
                return;

            // When no amount is given, the count is looked up through ModelProxy; otherwise the
            // notified value is used.
            long count = amount == null ? this.ModelProxy.C().GetItemAmount(definition) : amount.Value;
            // The fixed prefix plus the GUI key name gives each resource its own key, and a later
            // write replaces the earlier count.
            string targetKey = Unity3dMaterial.MATERIAL_DICTIONARY_KEY + definition.GuiResourceKeyName;

            this.CameraManager.Attributes[targetKey] = count;
        }
    }
}
