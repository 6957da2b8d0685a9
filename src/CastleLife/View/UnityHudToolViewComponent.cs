/*
 * Wraps a HUD tool window: it loads the Controllers.Start asset, attaches and detaches its window
 * element under a named parent, and turns button clicks into CustomEventArgs events. SetActive may
 * run before loading ends. OnLoadComplete reads the stored state through IsActive so the display
 * matches it, then reports to the parent mediator.
 */
namespace CastleLife.View
{
    using System;
    using System.Runtime.CompilerServices;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Utility;
    using Life.Unity.View;
    using static LifeViewMonoBehaviour;
    using Life.Unity.Model;

    public sealed class UnityHudToolViewComponent : UnityUIViewComponentBase
    {
        /// <summary>
        /// Immutable after construction: holds the action and parameter of one button event.
        /// </summary>
        public class CustomEventArgs : EventArgs
        {
            public ViewEventAction Event { get; private set; }
            public string Parameter { get; private set; }

            public CustomEventArgs(ViewEventAction eventAction, string parameter)
            {
                Event = eventAction;
                Parameter = parameter;
            }
        };

        public event EventHandler<CustomEventArgs> OnCustomEvent;

        private readonly IUnityModuleMediator parentMediator;
        private readonly UnityWindowElement windowElement;
        private readonly string parentWindowElement;

        public UnityHudToolViewComponent(IUnityModuleMediator mediator, UnityWindowElement windowElement, string parentWindowElement) :
            base(mediator.Facade)
        {
            this.parentMediator = mediator;
            this.windowElement = windowElement;
            this.parentWindowElement = parentWindowElement;

            LoadAsset(Controllers.Start);
        }

        public bool IsActive()
        {
            // active is a nullable bool; an unset value, before any SetActive call, counts as
            // inactive.
            return active.HasValue && active.Value;
        }

        public void SetActive(bool active)
        {
            // Showing prepends the window element under parentWindowElement in the window manager;
            // hiding detaches it.
            if (active)
                Facade.WindowManager.PriorAppend(windowElement, parentWindowElement);
            else
                Facade.WindowManager.Detach(windowElement);
            this.active = active;

            this.DisplayElement.SetActiveInSelf(active);
            this.DisplayElement.SelectCompatibleManager(active);
        }

        protected override void OnLoadComplete()
        {
            var root = this.DisplayElement.Collection.gameObject;
            // The root is deactivated before buttons are wired and content loads; the display is
            // then set from IsActive.
            UnityUIHelper.SetActive(root, false);

            var toolButtons = UnityGameObjectHelper.FindComponentsRecursively<ButtonCustomEventBase>(root,true);
            // Every ButtonCustomEventBase found under the root is routed to HANDLE_EVENT.
            foreach (var toolButton in toolButtons)
                toolButton.OnTriggerEvent += HANDLE_EVENT;

            this.DisplayElement.Content.Load(Facade);
            this.DisplayElement.SetActiveInSelf(IsActive());

            parentMediator.OnComponentLoaded(this);
        }

        private void HANDLE_EVENT(object sender, ViewEventArguments args)
        {
            OnCustomEvent.Invoke(this, new CustomEventArgs(args.Action, args.Parameter));
        }
    }
}
