/*
 * Shows a migration overlay once a remote session arrives with the expected code version, and
 * turns its button presses into controller notifications. Registration subscribes to session
 * results and to progress save status changes. A successful session whose CodeVersion equals
 * triggerVersionCode creates the overlay, and later remote save status changes are shown in it.
 * OnGeneralClick routes button parameters, and the code delivered to OnSetupCode is kept in
 * ixdeRixCode so the help mail can include it. While isBusy is set, OnGetCode and OnActivateCode
 * send nothing.
 */
using Common.Mvc;
using Life;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

namespace CastleLife.View
{
    ///<summary>
    /// Mediator for single view interaction
    ///</summary>
    public sealed class MigrationMediator : UnityMediator<MigrationMediator>
    {
        /// <summary>
        /// Passed to OpenMarket when the store button is pressed.
        /// </summary>
        private readonly string referrer;

        /// <summary>
        /// Session code version that opens the overlay; sessions reporting any other version leave
        /// it closed.
        /// </summary>
        private readonly int triggerVersionCode;

        private UnityUISimpleViewComponent viewComponent;
        private bool isBusy;

        /// <summary>
        /// Last code delivered to OnSetupCode. It is cleared each time the overlay is created, and
        /// it is null until a code arrives, in which case the help mail carries null for it.
        /// </summary>
        private string ixdeRixCode;

        public MigrationMediator(string referrer, int triggerVersionCode)
        {
            this.referrer = referrer;
            this.triggerVersionCode = triggerVersionCode;
        }

        // Register for notifications with facade
        public override void OnRegister()
        {
            // Only these two notification IDs reach HandleNotification.
            this.GetView().RegisterMediator
                (
                    this,
                    Life.Model.RemoteSessionRequestedNotification.ID,
                    ProgressSaveStatusChangedNotification.ID
                );
        }

        // Pass view notifications to the mediator
        public override void HandleNotification(IViewNotification notification)
        {
            if (notification.GetID() == Life.Model.RemoteSessionRequestedNotification.ID)
            {
                RemoteSessionRequestedNotification remoteSessionRequestedNotification =
                    notification as RemoteSessionRequestedNotification;

                if (remoteSessionRequestedNotification.Result == RemoteResult.OK)
                {
                    // For example, with triggerVersionCode 3, a session reporting CodeVersion 3
                    // opens the overlay and one reporting 4 does nothing; non-OK results are
                    // ignored whatever their version.
                    if (triggerVersionCode == remoteSessionRequestedNotification.Session.CodeVersion)
                    {
                        this.Open();
                    }
                }
            }
            else if (ProgressSaveStatusChangedNotification.ID == notification.GetID())
            {
                // Status changes that arrive before the overlay exists are dropped, since
                // SetStatus writes to viewComponent.
                if (this.viewComponent != null)
                {
                    ProgressSaveStatusChangedNotification statusChangedNotification =
                        notification as ProgressSaveStatusChangedNotification;

                    // Only remote progress changes are shown; changes from any other source are
                    // ignored.
                    if (statusChangedNotification.Source == ProgressSource.Remote)
                    {
                        this.SetStatus(statusChangedNotification.SaveStatus);
                    }
                }
            }
        }

        private void OnGeneralClick(object sender, ViewEventArguments e)
        {
            string actionParameter = e.Parameter;

            // A parameter that matches no button constant falls through with no action.
            if (PackageProvider.ButtonGetCode == actionParameter)
            {
                this.OnGetCode();
            }
            else if (PackageProvider.ButtonActivateCode == actionParameter)
            {
                this.OnActivateCode();
            }
            else if (PackageProvider.ButtonBackup == actionParameter)
            {
                this.OnBackup();
            }
            else if (PackageProvider.ButtonVisitStore == actionParameter)
            {
                this.OnVisitStore();
            }
            else if (PackageProvider.ButtonCancel == actionParameter)
            {
                this.OnCancel();
            }
            else if (PackageProvider.ButtonHelp == actionParameter)
            {
                this.OnHelp();
            }
        }

        private void Open()
        {
            // A second Open while the overlay exists logs an error and keeps the existing
            // component rather than creating another.
            if (null == this.viewComponent)
            {
                this.ixdeRixCode = null;

                this.viewComponent =
                    new UnityUISimpleViewComponent
                        (
                            this.Facade,
                            PackageProvider.OverlayName,
                            new UnityUISimpleViewComponent.Settings {Callback = this.OnGeneralClick}
                        );

                this.viewComponent.InitializeResources();
            }
            else
            {
                Debug.LogError("CURRENT OVERLAY in MIGRATION IS ALREADY RUNNING!!!");
            }
        }

        private void OnGetCode()
        {
            if (!this.isBusy)
            {
                // Set before the request goes out, so repeated presses send nothing while the flag
                // is on; OnActivateCode checks the same flag, so a pending login also blocks a
                // code request.
                this.isBusy = true;

                this.GetController()
                    .SendNotification(
                        new SocialLoginNotification()
                        {
                            Network = SocialNetwork.Facebook
                        }
                    );
            }
        }

        private void OnActivateCode()
        {
            if (!this.isBusy)
            {
                this.isBusy = true;
                // The reply comes back through OnSetupCode with the result and the code string.
                this.GetController()
                    .SendNotification(
                        new RemoteAccountCodeRequestNotification()
                        {
                            Callback = this.OnSetupCode
                        });
            }
        }

        private void SetStatus(ProgressStatus status)
        {
            // Pushes the status under the Status key for the overlay to display; callers check
            // that viewComponent exists first.
            this.viewComponent.SetCustomData(new ViewCustomDataSet
            {
                {PackageProvider.Status, status}
            });
        }

        private void OnBackup()
        {
            // Skipped while isBusy is set; the flag is only read here, not changed.
            if (!this.isBusy)
            {
                this.GetController()
                    .SendNotification(
                        new ProgressBackupRemoteNotification()
                    );
            }
        }

        private void OnVisitStore()
        {
            this.Facade.E().OpenMarket(this.referrer);
        }

        private void OnCancel()
        {
            // The overlay is closed through the controller's shutdown notification; viewComponent
            // is not touched here.
            this.GetController()
                .SendNotification(
                    new UnityViewShutdownInvokeNotification()
                );
        }

        private void OnHelp()
        {
            // Both mail templates are formatted with the same placeholders: the last received code
            // and the unknown platform marker.
            I18nPlaceholders frameData = new I18nPlaceholders
            {
                {PackageProvider.Code, this.ixdeRixCode},
                {PackageProvider.Platform, PackageProvider.Unknown}
            };

            new UnityNativeMailComposer().A
                (
                    string.Empty,
                    this.Facade.I18n.Format(PackageProvider.HelpMailTitle, frameData),
                    this.Facade.I18n.Format(PackageProvider.HelpMailMessage, frameData),
                    false
                );
        }

        private void OnSetupCode(RemoteResult result, string blob)
        {
            // Stored so OnHelp can put the code in the help mail; the result is pushed to the
            // overlay together with the code, whatever the result is.
            this.ixdeRixCode = blob;

            this.viewComponent.SetCustomData(new ViewCustomDataSet
            {
                {PackageProvider.Result, result},
                {PackageProvider.Code, blob},
                {PackageProvider.Platform, PackageProvider.Unknown}
            });
        }
    }
}
