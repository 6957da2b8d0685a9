/*
 * Connects progress save and restore notifications to a small progress view, which is loaded on
 * registration and shown only while the restore status is Pending. After a restore it opens a
 * prompt; closing it marks shutdown, shows the view and requests a view shutdown, after which
 * every notification is ignored. A failed save rethrows its error, a Conflicted save status hands
 * the compared meta to the delegate, and cloud connection changes start or stop a recheck whose
 * interval doubles after each check.
 */
using System;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
    public sealed partial class UnityProgressMediator : UnityMediator<UnityProgressMediator>
    {
        private readonly String asset;
        private readonly UpdateHandler updateHandler;
        private readonly Action<ProgressMeta> progressChangedRequestDelegate;

        private UnityUISimpleViewComponent viewComponent;

        /// <summary>
        /// Last restore status, kept so OnOpened can apply it once the view has finished loading.
        /// </summary>
        private ProgressStatus status;    

        /// <summary>
        /// Set by the prompt's close callback; HandleNotification returns early once it is true.
        /// </summary>
        private bool invokedShutdown;
        /// <summary>
        /// Every recheck request resets the interval to this 30-second start.
        /// </summary>
        private readonly double cloudRecheckStartIntervalInSeconds = 30.0;
        private long nextCloudCheckTick;
        private double cloudRecheckIntervalInSeconds;

        /// <summary>
        /// Set by ViewStartedNotification; _CloudUpdate sends nothing until then.
        /// </summary>
        private Boolean started;

        public UnityProgressMediator(String asset, UpdateHandler updateHandler, Action<ProgressMeta> progressChangedRequestDelegate)
        {
            this.asset = asset;
            this.updateHandler = updateHandler;
            this.progressChangedRequestDelegate = progressChangedRequestDelegate;
        }

        public override void RegisterNotificationInterests()
        {
            GetView().RegisterMediator(this,
                                       ProgressRestoreStatusChangedNotification.ID,
                                       ProgressRestoredNotification.ID,
                                       ProgressSavedNotification.ID,
                                       ProgressSaveStatusChangedNotification.ID,
                                       ProgressCloudConnectStatusChangedNotification.ID,
                                       ViewStartedNotification.ID);
        }

        public override void HandleNotification(IViewNotification notification)
        {
            if (invokedShutdown)
            {
                return;
            }

            if (ProgressRestoreStatusChangedNotification.ID == notification.GetID())
            {
                ProgressRestoreStatusChangedNotification statusNotification = notification as ProgressRestoreStatusChangedNotification;
                HandleStatusChange(statusNotification.RestoreStatus);
            }
            else if (ProgressRestoredNotification.ID == notification.GetID())
            {
                OpenPromptForSave();
            }
            else if (ProgressSavedNotification.ID == notification.GetID())
            {
                ProgressSavedNotification progressNotification = notification as ProgressSavedNotification;
                if (ProgressResult.ErrorStatus.Failure == progressNotification.Result.Status)
                {
                    // The stored error propagates out of HandleNotification to whoever dispatches
                    // the notification.
                    throw progressNotification.LastError;
                }
            }
            else if (ProgressSaveStatusChangedNotification.ID == notification.GetID())
            {
                if (null != progressChangedRequestDelegate)
                {
                    ProgressSaveStatusChangedNotification progressNotification = notification as ProgressSaveStatusChangedNotification;
                    // Only Conflicted stops the recheck and passes ComparedMeta on; other statuses
                    // are ignored.
                    if (ProgressStatus.Conflicted == progressNotification.SaveStatus)
                    {
                        CancelRecheckForCloudProgress();
                        progressChangedRequestDelegate(progressNotification.ComparedMeta);
                    }
                }
            }
            else if (ProgressCloudConnectStatusChangedNotification.ID == notification.GetID())
            {
                ProgressCloudConnectStatusChangedNotification connectNotification = notification as ProgressCloudConnectStatusChangedNotification;
                // A true status restarts the recheck from the 30-second interval; false stops it.
                if (true == connectNotification.Status)
                {
                    _RequestRecheckForCloudProgress();
                }
                else if (false == connectNotification.Status)
                {
                    CancelRecheckForCloudProgress();
                }
            }
            else if (ViewStartedNotification.ID == notification.GetID())
            {
                started = true;
            }
        }

        public override void OnRegister()
        {
            UnityUISimpleViewComponent.Settings settings = new UnityUISimpleViewComponent.Settings();
            viewComponent = new UnityUISimpleViewComponent(Facade, asset, settings);
            // OnOpened runs after the asset loads, applying the stored status and starting the
            // first recheck.
            viewComponent.OnLoadCompleteEvent += OnOpened;
            viewComponent.InitializeResources();
        }

        public override void OnRemove()
        {
            // Unregistering first stops _CloudUpdate from sending rechecks for a removed mediator.
            CancelRecheckForCloudProgress();
            base.OnRemove();
        }

        private void HandleStatusChange(ProgressStatus newStatus)
        {
            status = newStatus;

            _SetActiveState(ProgressStatus.Pending == newStatus);
        }

        private void OpenPromptForSave()
        {
            UnityUISimpleViewComponent.Settings settings = new UnityUISimpleViewComponent.Settings();
            settings.I18NPlaceholders = new I18nPlaceholders
                {
                    { I18TextKey.Text, Facade.I18n.GetValue(I18TextKey.Text) },
                    { I18TextKey.Caption, Facade.I18n.GetValue(I18TextKey.Caption) },
                    { I18TextKey.Close, Facade.I18n.GetValue(I18TextKey.Close) }
                };

            settings.Buttons = new UnityUISimpleViewComponent.Button[]
               {
                   new UnityUISimpleViewComponent.Button()
                   {
                       Sprite = SpriteKey.Close,
                   }
               };

            settings.Callback = OpenPromptForSaveOnClose;
            // This local component is the prompt, separate from the viewComponent field that holds
            // the progress view.
            UnityUISimpleViewComponent viewComponent = new UnityUISimpleViewComponent(Facade, AssetKey.PromptSimple, settings);

            GetView().NotifyObservers(new UnityOpenPromptNotification(viewComponent, null, null));
        }

        private void _SetActiveState(bool state)
        {
            if (null != viewComponent)
            {
                viewComponent.SetActive(state);
            }
        }

        private bool _RequestRecheckForCloudProgress()
        {
            // Conflicts found by a recheck reach only this delegate, so none is scheduled without
            // it.
            if (null == progressChangedRequestDelegate)
            {
                return false;
            }

            this.cloudRecheckIntervalInSeconds = this.cloudRecheckStartIntervalInSeconds;
            this.nextCloudCheckTick = Facade.D().a() + TimeSpan.FromSeconds(this.cloudRecheckIntervalInSeconds).Ticks;

            // _CloudUpdate itself decides when a check is due by comparing against
            // nextCloudCheckTick.
            updateHandler.Register(_CloudUpdate,(float)this.cloudRecheckStartIntervalInSeconds,(float)this.cloudRecheckStartIntervalInSeconds);

            return true;
        }

        private void CancelRecheckForCloudProgress()
        {
            updateHandler.Unregister(_CloudUpdate);
        }

        private void _CloudUpdate(float dummyUseless)
        {
            // Nothing is sent before the view has started or before the due tick.
            if (!this.started || (this.nextCloudCheckTick > this.Facade.D().a()))
            {
                return;
            }

            // Example: from 30 seconds, checks fall due about 30, 90 and 210 seconds after the
            // request as the interval doubles to 60, 120 and 240.
            this.cloudRecheckIntervalInSeconds *= 2.0;
            this.nextCloudCheckTick = Facade.D().a() + TimeSpan.FromSeconds(this.cloudRecheckIntervalInSeconds).Ticks;

            GetController().SendNotification(new ProgressRecheckCloudNotification());
        }

        private void OnOpened(UnityUIViewComponentBase component)
        {
            HandleStatusChange(status);

            _RequestRecheckForCloudProgress();
        }

        private void OpenPromptForSaveOnClose(object sender, ViewEventArguments eventArguments)
        {
            // Setting this first makes HandleNotification ignore everything that arrives during
            // shutdown; the progress view is shown while it runs.
            invokedShutdown = true;
            _SetActiveState(true);
            
            GetController().SendNotification(new UnityViewShutdownInvokeNotification());
        }
    }
}
