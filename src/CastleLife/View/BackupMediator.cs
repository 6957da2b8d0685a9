/*
 * Shows a backup screen, passes remote progress save status to it, and starts backups. A custom
 * Open or Ok event builds the view component once. The Backup button then starts a remote backup,
 * and each Remote save status is pushed into the open view. If the screen was opened with Open, a
 * Completed status triggers an account code request; its callback stores the code for the Share
 * mail and shows it. At view start, a silent remote backup is sent once the player value reaches
 * the level cap and the backup interval has passed since the last remote save.
 */
using System;
using UnityEngine;
using Life.Unity.Model;
using Life.Unity.Common;
using Life.Unity.Common.Mvc;
using Life.Model;
using Life.Controller;
using Life.Unity.View;
using Common.Mvc;

namespace CastleLife.View
{
    public sealed class BackupMediator : UnityMediator<BackupMediator>
    {
        /// <summary>
        /// Inclusive threshold: a value of exactly 10 already qualifies for the automatic backup.
        /// </summary>
        private const long AutoBackupLevelCap = 10;
        /// <summary>
        /// 2 days
        /// </summary>
        private const long BackupInterval = TimeSpan.TicksPerDay * 2;
        private readonly string asset;
        private UnityUISimpleViewComponent viewComponent;
        /// <summary>
        /// Set by Open and cleared by Ok; decides whether a Completed backup is followed by an
        /// account code request.
        /// </summary>
        private bool generateCode = false;
        private string code;
        /// <summary>
        /// Last status pushed to the view; while it is Pending, the Back action does not close the
        /// screen.
        /// </summary>
        private ProgressStatus progressStatus;

        public BackupMediator(string asset)
        {
            this.asset = asset;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this, UnityDefaultCustomEventNotification.ID
                , ProgressSaveStatusChangedNotification.ID
                , ViewStartedNotification.ID);
        }

        public override void HandleNotification(IViewNotification note)
        {
            if (UnityDefaultCustomEventNotification.ID == note.GetID())
            {
                var eventNote = note as UnityDefaultCustomEventNotification;
                // OpenView builds the component only when none exists, so a repeated event only
                // changes generateCode.
                if (string.Compare(Constants.ButtonOpen, eventNote.Parameter) == 0)
                {
                    generateCode = true;
                    OpenView();
                }
                else if (string.Compare(Constants.ButtonOk, eventNote.Parameter) == 0)
                {
                    generateCode = false;
                    OpenView();
                }
            }
            else if (ProgressSaveStatusChangedNotification.ID == note.GetID())
            {
                // Status updates that arrive while the screen is closed are dropped, and so is the
                // code request that would follow them.
                if (viewComponent != null)
                {
                    var cast = note as ProgressSaveStatusChangedNotification;
                    // only works with backup (Remote)
                    if (cast.Source == ProgressSource.Remote)
                    {
                        this.UpdateViewComponentStatus(cast.SaveStatus);
                        if (cast.SaveStatus == ProgressStatus.Completed && generateCode)
                        {
                            this.RequestAccountCode();
                        }
                    }
                }
            }
            else if (ViewStartedNotification.ID == note.GetID())
            {
                var lastTime = (long)this.Facade.SettingManager.Get(Setting.LastProgressSavedRemote);
                var playerLevel = GetProxy<PlayerProxy>().d();
                // BackupInterval is 2 × TimeSpan.TicksPerDay = 1,728,000,000,000 ticks, so the
                // check assumes the stored time and TimeStamp also count ticks; a save at tick T
                // qualifies again from T + 1,728,000,000,000.
                if (playerLevel >= AutoBackupLevelCap && lastTime + BackupInterval <= this.Facade.ModelProxy.TimeStamp)
                {
                    // start backup automaticly
                    this.GetController().SendNotification(new ProgressBackupRemoteNotification
                    {
                        Silent = true,
                    });
                }
            }
        }

        /// <summary>
        /// Close always shuts the screen, but Back is ignored while a backup is Pending.
        /// </summary>
        private void HandleOnTap(object sender, ViewEventArguments args)
        {
            if (string.Compare(Constants.ButtonBackup, args.Parameter) == 0)
            {
                this.GetController().SendNotification(new ProgressBackupRemoteNotification());
            }
            else if (string.Compare(Constants.ButtonShare, args.Parameter) == 0)
            {
                this.SendCodeToMail();
            }
            else if (args.Action == ViewEventAction.Close) this.CloseView();
            else if (args.Action == ViewEventAction.Back && progressStatus != ProgressStatus.Pending) this.CloseView();
        }

        private void OpenView()
        {
            if (viewComponent == null)
            {
                viewComponent = new UnityUISimpleViewComponent(this.Facade, asset, new UnityUISimpleViewComponent.Settings
                                 {
                                    Callback = HandleOnTap,
                                 });
                viewComponent.InitializeResources();
            }
        }

        private void CloseView()
        {
            // Resetting to Unknown keeps an old Pending from blocking Back the next time the
            // screen opens.
            this.progressStatus = ProgressStatus.Unknown;
            if (viewComponent != null)
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }

        private void SendCodeToMail()
        {
            var mail = new UnityNativeMailComposer();

            // The code is passed as a placeholder so the localized title and body can both embed
            // it; it is null until a code request has answered.
            var args = new I18nPlaceholders();
            args.Add(Constants.LCodeArgname, code);

            mail.A(string.Empty
                , Facade.I18n.Format(Constants.LTitle, args)
                , Facade.I18n.Format(Constants.LBody, args)
                , false);
        }

        private void UpdateViewComponentStatus(ProgressStatus status)
        {
            // Requires an open view component; the only caller checks viewComponent first.
            this.progressStatus = status;
            viewComponent.SetCustomData(new ViewCustomDataSet { { Constants.StatusKey, status } });
        }

        private void RequestAccountCode()
        {
            // Clearing the code first means Share sends no earlier code while the new request is
            // outstanding.
            code = null;
            this.GetController().SendNotification(new RemoteAccountCodeRequestNotification
            {
                Callback = HandleRequestCodeResult,
            });
        }

        private void HandleRequestCodeResult(RemoteResult result, string newCode)
        {
            // The code is kept for SendCodeToMail and is sent to the view together with the
            // request result under ErrorKey.
            code = newCode;

            viewComponent.SetCustomData(new ViewCustomDataSet{ { Constants.ErrorKey, result},
                { Constants.LCodeArgname, newCode} });
        }
    }
}
