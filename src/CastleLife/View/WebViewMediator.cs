/*
 * Opens addresses from open-address notifications in a native web view, one at a time. Requests
 * are queued under syncRoot, and a request that arrives while the queue is empty opens at once.
 * Each close of the view, and each regained focus (handled as a close), dequeues the head, runs
 * its ClosedEvent, notifies observers with its sender and opens the next queued address. While the
 * SMS payment mediator is registered, a request is queued and its ClosedEvent runs at once without
 * opening a view. Requests sent by the main HUD mediator also send a one-unit
 * PlayerBookNotification for NewsRewardDefinitionId while the model lookup for that id returns
 * null.
 */
namespace CastleLife.View
{
    using Common.Mvc;
    using Life.Controller;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.View;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using za;
    using Common.Utility;


    internal sealed class WebViewMediator : UnityMediator<WebViewMediator>
    {
        #region fields

        /// <summary>
        /// Created in the constructor with the close handler attached; disposed and set to null in
        /// OnRemove.
        /// </summary>
        private UnityNativeDialogWebView webView;
        private readonly object syncRoot = new object();
        /// <summary>
        /// The head is the request whose page is showing; the rest wait for OnWebViewClose.
        /// </summary>
        private readonly Queue<UnityWebViewOpenAddressNotification> pendingWebViewJobs = new Queue<UnityWebViewOpenAddressNotification>();
        /// <summary>
        /// Used by OpenWebView when a request carries a null or empty URL.
        /// </summary>
        private readonly string defaultUrl;
        private const uint NewsRewardDefinitionId = 7954;
        #endregion

        #region ctor
        public WebViewMediator(string url)
            : base()
        {
            this.webView = new UnityNativeDialogWebView(false);
            this.webView.WebViewClosedEvent += this.OnWebViewClose;
            this.defaultUrl = url;
        }
        #endregion

        #region override

        public override void RegisterNotificationInterests()
        {
            // Only these two notification ids reach HandleNotification.
            this.GetView().RegisterMediator(this, new string[] { UnityFocusRegainedNotification.ID, UnityWebViewOpenAddressNotification.ID });
        }

        public override void HandleNotification(IViewNotification notification)
        {
            // With an empty queue this does nothing; otherwise it finishes the head request and
            // opens the next one.
            if (UnityFocusRegainedNotification.ID == notification.GetID())
            {
                // handle the focus gain event by again showing the web view
                this.OnWebViewClose();
            }
            else if (UnityWebViewOpenAddressNotification.ID == notification.GetID())
            {
                UnityWebViewOpenAddressNotification json = notification as UnityWebViewOpenAddressNotification;

                // In this branch the view is not opened; the request is queued only, and the web
                // view type is set before ClosedEvent runs.
                if (this.GetView().HasMediator<PixtelSmsPaymentMediator>())
                {
                    lock (this.syncRoot)
                    {
                        this.pendingWebViewJobs.Enqueue(json);
                    }
                    PixtelSmsPaymentMediator.SetPixtelWebViewType(UnityPixtelSmsPayment.WebViewType.Game);

                    if (json.Sender is UnityHudMainMediator)
                    {
                        // The reward is sent only while this lookup returns null for the
                        // definition id.
                        if (null == this.Facade.ModelProxy.C().C(WebViewMediator.NewsRewardDefinitionId))
                            this.GetController().SendNotification(new PlayerBookNotification() { DefinitionId = WebViewMediator.NewsRewardDefinitionId, Amount = +1 });
                    }

                    if (null != json.ClosedEvent)
                        json.ClosedEvent();
                }
                else
                {
                    Log.Notice(bhw.jJ() + json.Url);

                    // reward if user opened the fb page in apps main view area
                    if (json.Sender is UnityHudMainMediator)
                    {
                        if (null == this.Facade.ModelProxy.C().C(WebViewMediator.NewsRewardDefinitionId))
                            this.GetController().SendNotification(new PlayerBookNotification() { DefinitionId = WebViewMediator.NewsRewardDefinitionId, Amount = +1 });
                    }

                    lock (this.syncRoot)
                    {
                        // add component in case it is avaialbe by default
                        this.pendingWebViewJobs.Enqueue(json);

                        // A count of 1 means nothing was showing. Example: three requests arrive;
                        // the first opens now, and the second and third open in turn as each
                        // earlier one closes.
                        if (1 == this.pendingWebViewJobs.Count)
                        {
                            this.OpenWebView(json.Url, json.Cache);
                        }
                    }
                }
            }
        }

        public override void OnRemove()
        {
            // Cleared after disposal so a repeated OnRemove does not dispose the view twice.
            if (null != this.webView)
            {
                this.webView.Dispose();
                this.webView = null;
            }

            base.OnRemove();
        }

		#endregion

		#region event handling

		/// <summary>
		/// A null or empty URL falls back to defaultUrl; when cache is false, a random integer is
		/// appended so each request uses a different address.
		/// </summary>
		private void OpenWebView(string url, bool cache)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = this.defaultUrl;
            }
            if (!cache && !string.IsNullOrEmpty(url))
            {
                // The separator depends on whether the URL already contains the first marker
                // string.
                if (url.Contains(bhw.jj()))
                {
                    url += bhw.jK() + RandomHelper.NextInteger();
                }
                else
                {
                    url += bhw.jj() + RandomHelper.NextInteger();
                }
            }
            this.webView.A(url);
        }

        /// <summary>
        /// called once the native based controll window gets closed
        /// </summary>
        private void OnWebViewClose()
        {
            lock (this.syncRoot)
            {
                // A close with an empty queue does nothing.
                if (0 < this.pendingWebViewJobs.Count)
                {
                    // The dequeued job is the request whose page was just closed.
                    UnityWebViewOpenAddressNotification job = this.pendingWebViewJobs.Dequeue();

                    if (null != job.ClosedEvent)
                        job.ClosedEvent();

                    // die dialog war test stage bsw scoreboard konnten erst weitermachen wan das WebVIew geschossen wurde
                    this.GetView().NotifyObservers(new UnityWebViewClosedNotification() { Sender = job.Sender });

                    if (0 < this.pendingWebViewJobs.Count)
                    {
                        // Peek leaves the next job at the head, so its own close dequeues it
                        // later; this runs while the lock is still held.
                        this.OpenWebView(this.pendingWebViewJobs.Peek().Url, this.pendingWebViewJobs.Peek().Cache);
                    }
                }
            }
        }
        #endregion
    }
}
