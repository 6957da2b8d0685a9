/*
 * Loads a promo widget asset and, once it has loaded, wires every custom-event button inside it to
 * raise Selected. It moves the widget under the object found at NestedObjectPath.ParentOffer and
 * has that grid lay it out again. Visibility asked for through Activate is stored and reapplied
 * after the content's own load finishes, so an early request is not lost.
 */
using System;
using Common.Mvc;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using static LifeViewMonoBehaviour;
using UnityEngine;

namespace CastleLife.View
{
    internal sealed class PromoStarterPackViewComponent : UnityUIViewComponentBase
    {
        public event Action Selected;
        /// <summary>
        /// Becomes true only through the parameterless Activate; Activate(false) leaves it
        /// unchanged.
        /// </summary>
        public bool Activated { get; private set; }
        /// <summary>
        /// Last requested visibility, kept so _OnLoadComplete can apply it if DisplayElement was
        /// still null or its content was still loading.
        /// </summary>
        private bool activeState;
        private UIRepositionGrid parentView;

        public PromoStarterPackViewComponent(IUnityModuleMediator mediator, String asset)
            : base(mediator.Facade)
        {
            this.LoadAsset(asset);
        }

        public override void Dispose()
        {
            base.Dispose();

            // parentView stays null when no grid was found during loading, which skips this
            // repositioning.
            if (null != parentView)
            {
                parentView.Reposition();
            }
            parentView = null;
        }

        internal void Activate()
        {
            this.Activated = true;
            this.Activate(true);
        }

        internal void Activate(bool active)
        {
            this.activeState = active;

            if (null != this.DisplayElement)
            {
                this.DisplayElement.SetActiveInSelf(active);
            }
        }

        protected override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // HACK because setup of UI widgets only works (partially) after
            // the call to Load.
            this.DisplayElement.Content.Load(Facade);

            GameObject asWidget = this.DisplayElement.Collection.gameObject;
            ButtonCustomEventBase[] customButtonEvents = asWidget.FindComponentsRecursively<ButtonCustomEventBase>(true);
            foreach (ButtonCustomEventBase eventButton in customButtonEvents)
            {
                eventButton.OnTriggerEvent += WidgetOnEvent;
            }

            // When no object is found at that path, or it has no UIRepositionGrid, the widget
            // keeps its loaded parent and parentView stays null.
            GameObject parentGameObject = GameObject.Find(NestedObjectPath.ParentOffer);
            if (null != parentGameObject)
            {
                this.parentView = parentGameObject.FindComponent<UIRepositionGrid>(true);
                if (null != parentView)
                {
                    // The format always yields the fixed name Promo0.
                    this.DisplayElement.Collection.gameObject.name = String.Format("Promo{0}", 0);
                    this.DisplayElement.Collection.transform.parent = parentGameObject.transform;
                    parentView.Reposition();
                }
            }

            // Subscribing before this Load lets _OnLoadComplete apply the stored visibility; the
            // handler detaches itself so it runs once.
            this.DisplayElement.Content.OnLoadComplete += _OnLoadComplete;
            this.DisplayElement.Content.Load(Facade);
        }

        private void _OnLoadComplete(object sender, EventArgs e)
        {
            this.DisplayElement.Content.OnLoadComplete -= _OnLoadComplete;

            Activate(this.activeState);
        }

        private void WidgetOnEvent(object sender, ViewEventArguments e)
        {
            if (null != this.Selected)
            {
                this.Selected();
            }
        }

        protected override bool OnBack()
        {
            return false;
        }
    }
}
