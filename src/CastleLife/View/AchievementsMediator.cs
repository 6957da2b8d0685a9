/*
 * Shows a popup built from one asset when a custom view event asks for it, and removes it when the
 * popup reports any event. HandleNotification reacts to an Open event whose parameter equals
 * openParameter by calling OnComponentClosed. That method creates, wires and activates the
 * component only if none exists. Every event the component raises goes to OnCustomEvent, which
 * disposes it through CloseComponent, and OnRemove disposes it the same way. The viewComponent
 * field is the only shared state, and null means no popup is shown.
 */
namespace CastleLife.View
{
    using System;
    using Common.Mvc;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.View;

    public sealed class AchievementsMediator : UnityMediator<AchievementsMediator>
    {
        private readonly string asset;
        private readonly string openParameter = "Achievements_Popup";

        private UnityUISimpleViewComponent viewComponent;

        public AchievementsMediator(string asset)
        {
            this.asset = asset;

            // A leading "---" is cut off before use, so "---Popup" is stored as "Popup"; any other
            // name is kept unchanged.
            if (asset.StartsWith("---"))
                this.asset = asset.Remove(0, 3);
        }

        public override void OnRegister()
        {
            GetView().RegisterMediator(this, new[] { UnityDefaultCustomEventNotification.ID });
        }

        public override void HandleNotification(IViewNotification notification)
        {
            if (UnityDefaultCustomEventNotification.ID == notification.GetID())
            {
                var viewNotification = notification as UnityDefaultCustomEventNotification;
                if (viewNotification.Event == ViewEventAction.Open && string.Compare(viewNotification.Parameter, openParameter) == 0)
                    OnComponentClosed();
            }
        }

        public override void OnRemove()
        {
            if (viewComponent != null)
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }

        private void OnCustomEvent(object sender, ViewEventArguments ee)
        {
            CloseComponent();
        }

        private void OnComponentClosed()
        {
            if (viewComponent == null)
            {
                viewComponent = new UnityUISimpleViewComponent(Facade, asset, new UnityUISimpleViewComponent.Settings());
                viewComponent.OnEvent += OnCustomEvent;
                viewComponent.InitializeResources();
                viewComponent.SetActive(true);
            }
        }

        private void CloseComponent()
        {
            if (viewComponent != null)
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }
    }
}
