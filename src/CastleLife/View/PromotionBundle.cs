/*
 * Runs a timed bundle offer whose phase (unknown, active, inactive) and phase deadline are kept in
 * PlayerPrefs, so the cycle continues across sessions. PresentPromotion drives HandleUpdateState,
 * which sends a PlayerBookNotification for runnginResourceId; its callback asks for the offer to
 * be created, and the offer callback decides from OfferItem.State whether to open the promo view
 * or debit runnginResourceId again. An active phase lasts 12 hours, and the following inactive
 * phase is drawn at random between 2 and 2.5 days. Selecting, closing or executing the offer
 * disposes the view and raises PromotionFinishedCallback.
 */
using System;
using Common.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using static LifeViewMonoBehaviour;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>
    /// Same load sequence as the starter pack component but without reparenting: after the asset
    /// loads the content is loaded again, every custom-event button raises OnSelected, and the
    /// stored visibility is reapplied once the second content load completes.
    /// </summary>
    internal sealed class PromoBundleViewComponent : UnityUIViewComponentBase
    {
        private readonly IUnityModuleMediator parentMediator;

        public event Action OnSelected;
        /// <summary>
        /// Visibility requested before the content finished loading; _OnLoadComplete reapplies it.
        /// </summary>
        private bool activeState = false;

        public PromoBundleViewComponent(IUnityModuleMediator mediator, String asset)
            : base(mediator.Facade)
        {
            this.parentMediator = mediator;

            LoadAsset(asset);
        }

        internal void Activate()
        {
            Activate(true);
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

            // The handler is attached before the second Load so the load-complete event
            // is not missed.
            this.DisplayElement.Content.OnLoadComplete += _OnLoadComplete;
            this.DisplayElement.Content.Load(Facade);
        }

        private void _OnLoadComplete(object sender, EventArgs e)
        {
            // The handler detaches itself so it acts for this one load only.
            this.DisplayElement.Content.OnLoadComplete -= _OnLoadComplete;

            Activate(this.activeState);
        }

        private void WidgetOnEvent(object sender, ViewEventArguments e)
        {
            if (null != this.OnSelected)
            {
                this.OnSelected();
            }
        }

        protected override bool OnBack()
        {
            return false;
        }
    }

    internal class PromotionBundle : IPromotion
    {
        public event Action<IPromotion> PromotionFinishedCallback;

        /// <summary>
        /// StateUnknown is also the PlayerPrefs default in _GetState, so a first run with nothing
        /// stored takes the unknown branch.
        /// </summary>
        private const int StateUnknown = -1;
        private const int StateInactive = 0;
        private const int StateActive = 1;

        private readonly IUnityModuleMediator parentMediator;
        private readonly Func<IUnityModuleMediator, PromoBundleViewComponent> viewComponentDelegate;
        private PromoBundleViewComponent viewComponent;
        private readonly OfferDefinition offerDefinition;
        private readonly ArtifactDefinition artifactDefinition;

        /// <summary>
        /// 43200 seconds, that is 12 hours.
        /// </summary>
        private readonly int durationActiveInSeconds = 12 * 60 * 60;
        /// <summary>
        /// 172800 seconds (2 days) to 216000 seconds (2.5 days); UnityEngine.Random.Range with int
        /// arguments excludes the maximum, so the drawn wait is 172800 to 215999 seconds.
        /// </summary>
        private readonly int durationInactiveInSecondsMin = 2 * 24 * 60 * 60;
        private readonly int durationInactiveInSecondsMax = 2 * 24 * 60 * 60 + 12 * 60 * 60;

        /// <summary>
        /// Both keys outlive this object, so a new instance resumes the phase and deadline left by
        /// an earlier one.
        /// </summary>
        private readonly String stateChangeTimeKey = "Promo1_StateChangeTime";
        private readonly String currentStateKey = "Promo1_CurrentState";

        private readonly uint runnginResourceId = 8016;
        private readonly uint offerId = 8018;
        private readonly uint artifactId = 8017;

        public PromotionBundle(IUnityModuleMediator parentMediator, Func<IUnityModuleMediator, PromoBundleViewComponent> viewComponentCreateDelegate)
        {
            this.parentMediator = parentMediator;
            this.viewComponentDelegate = viewComponentCreateDelegate;
            // Both definitions are looked up once here; offerDefinition is later compared with ==
            // against executed offers in HandleNotification.
            this.offerDefinition = this.parentMediator.Facade.c().Offers.Get(offerId);
            this.artifactDefinition = this.parentMediator.Facade.c().Artifacts.Get(artifactId);
        }

        public void PresentPromotion()
        {
            // An existing view means the promotion is already showing, so no further booking or
            // state change happens.
            if (null != viewComponent)
            {
                return;
            }

            HandleUpdateState();
        }

        public bool CanPresentPromotion()
        {
            // Ready only while the player owns fewer of the artifact than its limit.
            return !IsArtifactInUnitCountReady();
        }

        public void HandleNotification(IViewNotification notification)
        {
            // Without a view nothing is on screen, so executed offers are ignored.
            if (null == viewComponent)
            {
                return;
            }

            if (OfferExecutedNotification.ID == notification.GetID())
            {
                OfferExecutedNotification executedNotification = notification as OfferExecutedNotification;
                // Only the execution of this bundle's own offer closes the view and finishes the
                // promotion.
                if (offerDefinition == executedNotification.OfferItem.Definition)
                {
                    _RemovePointer();
                    if (null != PromotionFinishedCallback)
                    {
                        PromotionFinishedCallback(this);
                    }
                }
            }
        }

        /// <summary>
        /// Only the view is released; the PlayerPrefs phase stays so the cycle can resume later.
        /// </summary>
        public void Dispose()
        {
            _RemovePointer();
        }

        private void HandleUpdateState()
        {
            // With no stored deadline _GetStateChangeTime yields Int64.MinValue, so
            // shouldChangeState is true for any larger now.
            long now = this.parentMediator.Facade.D().a();

            int state = _GetState();
            bool shouldChangeState = (now > _GetStateChangeTime());
            switch (state)
            {
                case StateUnknown:
                    // The Callback method group binds to the RestoreNewStateUnknown overload whose
                    // signature matches this notification's callback type.
                    this.parentMediator.GetController().SendNotification(new PlayerBookNotification() { DefinitionId = this.runnginResourceId, Amount = 1, Silent = true, Callback = RestoreNewStateUnknown });
                    break;
                case StateInactive:
                    // Before the inactive deadline passes nothing is sent and no view appears.
                    if (shouldChangeState)
                    {
                        this.parentMediator.GetController().SendNotification(new PlayerBookNotification() { DefinitionId = this.runnginResourceId, Amount = 1, Silent = true, Callback = RestoreNewStateActive });
                    }
                    break;
                case StateActive:
                // default also takes any unexpected stored value, handling it like an active
                // phase.
                default:
                    if (shouldChangeState)
                    {
                        // Active phase expired: runnginResourceId is debited and the inactive
                        // phase starts. Example: a draw of 180000 seconds sets the deadline
                        // 1,800,000,000,000 ticks past the current value.
                        _RemoveRunningCount();
                        long changeTime = UnityEngine.Random.Range(this.durationInactiveInSecondsMin, this.durationInactiveInSecondsMax) * TimeSpan.TicksPerSecond;
                        _SetState(StateInactive, this.parentMediator.Facade.D().a() + changeTime);
                    }
                    else
                    {
                        // Active phase still running, as after a restart: the offer is booked and
                        // created again, and RestoreNewStateInactive only shows the view while
                        // keeping the existing deadline.
                        this.parentMediator.GetController().SendNotification(new PlayerBookNotification() { DefinitionId = this.runnginResourceId, Amount = 1, Silent = true, Callback = RestoreNewStateInactive });
                    }
                    break;
            }
        }

        private void _RemoveRunningCount()
        {
            // When the lookup returns null there is nothing to debit and no notification is sent.
            ResourceItem resourceItem = this.parentMediator.Facade.D().C().C(this.runnginResourceId);
            if (null != resourceItem)
            {
                this.parentMediator.GetController().SendNotification(new PlayerDebitSingleNotification() { ItemId = resourceItem.Id, Amount = 1, Silent = true });
            }
        }

        private void _CreateViewComponent()
        {
            // The component stays in viewComponent until _RemovePointer disposes it;
            // PresentPromotion checks that field to avoid a second view.
            viewComponent = viewComponentDelegate(this.parentMediator);

            // The Timer placeholder is fed from _WaitTimer, so the shown countdown follows the
            // stored phase deadline.
            viewComponent.SetPlaceholders(new I18nPlaceholders
                                          {
                                              { I18TextKey.Timer, this.ToI18nPlaceholder(_WaitTimer) }
                                          });
            viewComponent.OnEvent += OnSelectCallback;
            viewComponent.Activate();
        }

        private void OnSelectCallback(object sender, ViewEventArguments eventArguments)
        {
            // Any action other than Close opens the shop at SelectCategory with this offer;
            // ShopDefinition is null when the first entry of offerDefinition.c() is not an
            // InherenceDefinition.
            if (ViewEventAction.Close != eventArguments.Action)
            {
                this.parentMediator.GetView().NotifyObservers(
                    new UnityShopEventNotification 
                    { 
                        Event = ViewEventAction.SelectCategory, 
                        ShopDefinition = this.offerDefinition.c().FirstOrDefault() as InherenceDefinition, 
                        ObjectParameters = new object[] 
                        { 
                            this.offerDefinition.e().FirstOrDefault(), 
                            new OfferDefinition[] { offerDefinition } 
                        } 
                    });
            }

            // Close and selection both dispose the view and end the promotion.
            _RemovePointer();

            if (null != PromotionFinishedCallback)
            {
                PromotionFinishedCallback(this);
            }
        }

        private bool IsArtifactInUnitCountReady()
        {
            // Example: with a Limit of 1 and a count of 0 this returns false, so
            // CanPresentPromotion returns true; at a count of 1 it returns true.
            int currentCount = parentMediator.Facade.D().j().A(this.artifactDefinition).Count;
            return currentCount >= this.artifactDefinition.Limit;
        }

        private void _RemovePointer()
        {
            // Once viewComponent is null, further calls do nothing.
            if (null != viewComponent)
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }

        private int _GetState()
        {
            return PlayerPrefs.GetInt(currentStateKey, StateUnknown);
        }

        private Int64 _GetStateChangeTime()
        {
            Int64 result;
            // A missing key yields the string form of Int64.MinValue, and a value that fails to
            // parse also falls back to Int64.MinValue.
            if (Int64.TryParse(PlayerPrefs.GetString(stateChangeTimeKey, Int64.MinValue.ToString()), out result))
            {
                return result;
            }
            return Int64.MinValue;
        }

        private void _SetState(int state, Int64 stateChangeTimeTick)
        {
            PlayerPrefs.SetInt(currentStateKey, state);
            // The deadline goes in as a decimal string because PlayerPrefs stores integers only as
            // int, too small for tick values.
            PlayerPrefs.SetString(stateChangeTimeKey, stateChangeTimeTick.ToString());
        }

        private void RestoreNewStateUnknown(System.Collections.Generic.IList<RootItem> changedItems)
        {
            // Sends the offer-creation request; the method group binds to the same-named overload
            // matching OfferCreateSingleNotification's callback type.
            this.parentMediator.GetController().SendNotification(new OfferCreateSingleNotification() { Definition = offerDefinition, Count = 1, Callback = RestoreNewStateUnknown });
        }

        private void RestoreNewStateActive(System.Collections.Generic.IList<RootItem> changedItems)
        {
            this.parentMediator.GetController().SendNotification(new OfferCreateSingleNotification() { Definition = offerDefinition, Count = 1, Callback = RestoreNewStateActive });
        }

        private void RestoreNewStateInactive(System.Collections.Generic.IList<RootItem> changedItems)
        {
            this.parentMediator.GetController().SendNotification(new OfferCreateSingleNotification() { Definition = offerDefinition, Count = 1, Callback = RestoreNewStateInactive });
        }

        private object _WaitTimer(System.Object dummyUsedWhoCaresWhatThisIs)
        {
            long now = this.parentMediator.Facade.D().a();
            // Remaining seconds until the stored deadline, clamped at zero. Example: a deadline
            // 900,000,000 ticks ahead gives 90; a deadline already passed gives 0.
            return Math.Max(0,(int)TimeSpan.FromTicks(_GetStateChangeTime() - now).TotalSeconds);
        }

        private void RestoreNewStateUnknown(OfferItem changedItem)
        {
            // A RequiresPayment offer starts a fresh active phase of 432,000,000,000 ticks (12
            // hours) and shows the view; a null or other result debits the runnginResourceId
            // booked in HandleUpdateState.
            if (null != changedItem && changedItem.State == OfferState.RequiresPayment)
            {
                long stateCountTime = this.durationActiveInSeconds * TimeSpan.TicksPerSecond;
                _SetState(StateActive, this.parentMediator.Facade.D().a() + stateCountTime);
                _CreateViewComponent();
            }
            else
            {
                _RemoveRunningCount();
            }
        }

        private void RestoreNewStateActive(OfferItem changedItem)
        {
            if (null != changedItem && changedItem.State == OfferState.RequiresPayment)
            {
                long stateCountTime = this.durationActiveInSeconds * TimeSpan.TicksPerSecond;
                _SetState(StateActive, this.parentMediator.Facade.D().a() + stateCountTime);
                _CreateViewComponent();
            }
            else
            {
                _RemoveRunningCount();
            }
        }

        private void RestoreNewStateInactive(OfferItem changedItem)
        {
            // The stored deadline is left untouched here, so the timer keeps counting toward the
            // original end of the active phase.
            if (null != changedItem && changedItem.State == OfferState.RequiresPayment)
            {
                //We can't build this presentation, if we have no offer item.
                _CreateViewComponent();
            }
        }
    }
}
