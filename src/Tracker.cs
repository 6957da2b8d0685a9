/*
 * Loader brick that ties analytics, attribution and advertising plugins into the application
 * lifecycle. Init reads the config and routes Unity log output into the logger. OnAwake creates
 * each plugin enabled in config. OnLoad adds the tracking module, and OnLoaded registers mediators
 * for the initializer's group. Pause, resume and shutdown end or restart plugin sessions. Fields
 * for disabled plugins stay null, and later steps check for null before using them. Init must run
 * before OnAwake, because OnAwake reads both config and unityLoader.
 */
#define LOGGER

using System;
using System.Collections.Generic;
using System.Threading;
using Common.Maintain.Logger;
using CastleLife.View;
using Life;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Remote;
using Life.Unity.Application;
using Life.Unity.Common.Maintain;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;

public sealed class Tracker : UnityLoaderBrickBase
{
    /// <summary>
    /// Name of the mediator group the tracker initializes mediators in.
    /// </summary>
    public static readonly string MediatorGroupName = za.bhw.Tg();

    private UnityLoader unityLoader;
    private UnityTrackingGameAnalytics gameAnalytics;
    private UnityTrackinGoogleAnalytics googleAnalytics;
    private UnityTrackingFlurry flurry;
    private UnityTrackingAdjustIo adjustIo;
    private UnityTrackingMobileAppTracking mobileAppTracking;
    private UnityAdvertisementChartBoost chartBoost;
    private Config config;
    /// <summary>
    /// Holds the text of every exception already logged, so each distinct text is logged once for
    /// the tracker's lifetime; entries are never removed.
    /// </summary>
    private readonly HashSet<string> monobehaviourExceptions = new HashSet<string>();

    public override void Init(UnityLoader loaderReference)
    {
        // Must be set here because OnAwake and PushRemoteLogMessage dereference config.
        config = Config.GetInstance(loaderReference.ApplicationContext);

        // Unity raises this event for every log message; LogExceptions keeps only those of type
        // Exception.
        Application.logMessageReceived += LogExceptions;

        // register appender for all platforms
        Log.RegisterAppenders(
            new UnityNativeLogAppender(loaderReference.ApplicationContext),
            new UnityRemoteAppender(PushRemoteLogMessage),
            new UnitySendProgressAppender(loaderReference.Mvc)
        );

        this.unityLoader = loaderReference;
    }

    /// <summary>
    /// Deduplicates on the full ToString text, which includes the condition and stack trace
    /// formatted in by LogExceptions. The same exception raised twice from the same place gives
    /// identical text and is logged only the first time.
    /// </summary>
    private void OnMonobehaviourException(Exception e)
    {
        var description = e.ToString();
        if (this.monobehaviourExceptions.Contains(description))
        {
            return;
        }

        this.monobehaviourExceptions.Add(description);

        Log.Error(za.bhw.Tb(), description);
    }

    public override void OnAwake()
    {
        // game analytics
        if (this.config.Plugins.GameAnalytics.Enabled)
        {
            this.gameAnalytics = new UnityTrackingGameAnalytics(
                this.config.Plugins.GameAnalytics.GameKey, this.config.Plugins.GameAnalytics.SecretKey,
                this.config.Plugins.GameAnalytics.ApiKey,
                this.unityLoader.Version.Name
                );
        }

        if (this.config.Plugins.GoogleAnalytics.Enabled)
        {
            this.googleAnalytics = new UnityTrackinGoogleAnalytics(
                this.config.Plugins.GoogleAnalytics.TrackingId,
                this.unityLoader.ApplicationContext.GetApplicationLabel(),
                this.unityLoader.ApplicationContext.GetPackageName(),
                this.unityLoader.Version.Name
            );
        }

        // flurry
        if (this.config.Plugins.Flurry.Enabled)
        {
            this.flurry = new UnityTrackingFlurry(
                this.config.Plugins.Flurry.Key,
                this.config.Plugins.Flurry.TrackEvents,
                this.config.Plugins.Flurry.TrackErrors
            );
            // The configured resume time is cast to long for the session call; OnResume repeats
            // this same call.
            this.flurry.StartSession((long)this.config.Plugins.Flurry.SessionResumeTime);
        }

        // adjust.io
        if (this.config.Plugins.AdjustIo.Enabled)
        {
            this.adjustIo = new UnityTrackingAdjustIo(this.config.Plugins.AdjustIo.AppToken);
            this.adjustIo.Initialize();
        }

        // mobile app tracking
        if (this.config.Plugins.MobileAppTracking.Enabled)
        {
            this.mobileAppTracking = new UnityTrackingMobileAppTracking(
                this.config.Plugins.MobileAppTracking.AdvertiserId,
                this.config.Plugins.MobileAppTracking.AdvertiserKey,
                this.config.Plugins.MobileAppTracking.SiteId,
                this.config.Plugins.MobileAppTracking.VerifyPurchases
            );
            this.mobileAppTracking.TrackMeasureSession();
        }

        // chartboost
        if (this.config.Plugins.ChartBoost.Enabled)
        {
            this.chartBoost = new UnityAdvertisementChartBoost(
                this.config.Plugins.ChartBoost.AppId,
                this.config.Plugins.ChartBoost.AppSignature);
        }
    }

    public override void OnLoad()
    {
        // An entry in this array is null when MobileAppTracking or GameAnalytics was disabled in
        // OnAwake.
        var trackingModule = new TrackingModule(
            this.unityLoader.Mvc,
            new ITrackingPurchaseImplementor[] { this.mobileAppTracking, this.gameAnalytics }
        );

        this.unityLoader.AddModule(trackingModule);
    }

    public override void OnPause()
    {
        // flurry
        if (null != this.flurry)
        {
            this.flurry.EndSession();
        }

        if (null != this.adjustIo)
        {
            this.adjustIo.Pause();
        }

        // GC.GetTotalMemory(true) forces a collection before measuring, whereas OnResume and
        // OnShutdown pass false and read without collecting.
        Log.Notice(za.bhw.TC(), GC.GetTotalMemory(true));
    }

    public override void OnResume()
    {
        // flurry
        if (null != this.flurry)
        {
            this.flurry.StartSession((long)this.config.Plugins.Flurry.SessionResumeTime);
        }

        if (null != this.adjustIo)
        {
            this.adjustIo.Resume();
        }

        Log.Notice(za.bhw.Tc(), GC.GetTotalMemory(false));
    }

    public override void OnShutdown()
    {
        // flurry
        if (null != this.flurry)
        {
            this.flurry.EndSession();
        }

        if (null != this.adjustIo)
        {
            this.adjustIo.Pause();
        }

        Log.Notice(za.bhw.TD(), GC.GetTotalMemory(false));
    }

    public override bool OnLoaded(string mediatorGroup)
    {
        // Compares against Initializer.MediatorGroupName, not this class's own group name. Every
        // other group returns false with nothing registered.
        if (mediatorGroup != Initializer.MediatorGroupName)
        {
            return false;
        }

        // mobile app tracking
        if (null != this.mobileAppTracking)
        {
            // The second argument is true only when the configured package is AppleDorvora.
            this.unityLoader.RegisterMediator(
                    new MobileAppTrackingMediator(
                        this.mobileAppTracking,
                        Config.Packages.AppleDorvora == this.config.Package
                    ),
                    MediatorGroupName
                );
        }

        // GooglePeldador gets its own payment mediator fed by adjust.io and game analytics,
        // GalrotroPeldador gets none, and every other package uses the Unity mediator.
        if (Config.Packages.GooglePeldador == this.config.Package)
        {
            this.unityLoader.RegisterMediator(new PaymentTrackingPeldadorMediator(this.adjustIo, this.gameAnalytics), MediatorGroupName);
        }
        else if (Config.Packages.GalrotroPeldador != this.config.Package)
        {
            this.unityLoader.RegisterMediator(new UnityPaymentTrackingMediator(), MediatorGroupName);
        }

        this.unityLoader.RegisterMediator(
                new AnalyticEventsMediator(
                    this.unityLoader.SettingManager,
                    this.gameAnalytics,
                    this.googleAnalytics,
                    this.flurry,
                    this.adjustIo,
                    this.config.Online.Analytics.TrackEvents,
                    this.config.Online.Analytics.TrackDevice
               ),
                MediatorGroupName
        );

        if (null != this.chartBoost && this.config.Plugins.ChartBoost.Enabled)
        {
            this.unityLoader.RegisterMediator(
                    new ChartBoostMediator(this.chartBoost),
                    MediatorGroupName
            );
        }

        // The Google flag wins, so if both flags are set only the Google prompt is registered.
        // These mediators go straight to the view, not into MediatorGroupName.
        if (this.config.Google.PromptReview)
        {
            this.unityLoader.Mvc.GetView().RegisterMediator(
                new PromptReviewMediator(
                    new UnityNativeDialogPromptReviewGoogle(12),
                    za.bhw.Td(),
                    za.bhw.TE()
                )
            );
        }
        else if (this.config.Apple.PromptReview)
        {
            this.unityLoader.Mvc.GetView().RegisterMediator(
                new PromptReviewMediator(
                    new UnityNativeDialogPromptReviewApple(this.config.Apple.ITunesAppId, 168),
                    za.bhw.Te(),
                    za.bhw.TF()
                )
            );
        }

        // This is registered whatever the PromptReview flags say. Android gets the Google dialog,
        // and every other platform gets the Apple dialog with ITunesAppId passed as is.
        if (Application.platform == RuntimePlatform.Android)
        {
            this.unityLoader.Mvc.GetView().RegisterMediator(
                new PromptReviewTriggerableMediator(
                    new UnityNativeDialogPromptReviewGoogle(12),
                    za.bhw.Td(),
                    za.bhw.TE()
                )
            );
        }
        else
        {
            this.unityLoader.Mvc.GetView().RegisterMediator(
                new PromptReviewTriggerableMediator(
                    new UnityNativeDialogPromptReviewApple(this.config.Apple.ITunesAppId, 168),
                    za.bhw.Te(),
                    za.bhw.TF()
                )
            );
        }

        if (this.config.Online.Analytics.TrackPolls)
        {
            this.unityLoader.Mvc.GetView().RegisterMediator(new PollMediator());
        }

        if (this.config.Online.Analytics.TrackRatingPolls)
        {
            // A null iTunes app id is replaced with an empty string here, unlike the prompt-review
            // mediators above.
            this.unityLoader.Mvc.GetView().RegisterMediator(
                new RatingPollMediator(168, this.config.Apple.ITunesAppId ?? string.Empty)
            );
        }

        Log.Notice(za.bhw.Tf(), GC.GetTotalMemory(true));

        return true;
    }

    /// <summary>
    /// Callback for UnityRemoteAppender. When TrackDefects is on, each log entry is queued as a
    /// remote defect request through the controller.
    /// </summary>
    private void PushRemoteLogMessage(string section, string message, DateTime date)
    {
        if (this.config.Online.Analytics.TrackDefects)
        {
            var trackingInformation = string.Empty;
            // On thread-pool threads, Information stays empty instead of reading
            // SystemInfo.deviceModel.
            if (!Thread.CurrentThread.IsThreadPoolThread)
            {
                trackingInformation = SystemInfo.deviceModel;
            }

            this.unityLoader.Mvc.GetController().SendNotification(
                new RemoteEnqueueRequestNotification
                {
                    RequestData = new AnalyticsDefectData { Section = section, Message = message, Information = trackingInformation }
                }
            );
        }

        // Flurry error logging is likewise skipped on thread-pool threads, and also when Flurry is
        // disabled or not tracking errors.
        if (!Thread.CurrentThread.IsThreadPoolThread && null != this.flurry && this.flurry.TrackErrors)
        {
            this.flurry.LogError(String.Format(za.bhw.TG(), section), message, section);
        }
    }

    private void LogExceptions(string condition, string stackTrace, LogType type)
    {
        if (LogType.Exception == type)
        {
            // Wraps the log's condition and stack trace in one exception, so the deduplication in
            // OnMonobehaviourException compares both.
            var exception = new UnityException(String.Format(za.bhw.TH(), condition, stackTrace));
            this.OnMonobehaviourException(exception);
        }
    }
}
