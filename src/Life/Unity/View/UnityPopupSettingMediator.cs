/*
 * Mediates the settings popup. An open notification creates the view component through a supplied
 * delegate, and the view's events lead to navigation, saving, external links, a support code
 * request or other prompts. A support code request sets codeRequestRunning and calls
 * WindowManager.A; the RemoteSupportRequested reply clears the flag, calls WindowManager.a and
 * shows either a success alert or the error page. Initialize subscribes to setting changes so the
 * open view refreshes, and OnRemove unsubscribes and disposes the view. When the view starts and
 * showCloudStartPrompt is set, the progress register delegate may be invoked with true.
 */
using System;

namespace Life.Unity.View
{
    using global::Common.Mvc;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.Controller.Module;
    using Life.Model;
    using Life.Controller;

    /// <summary>
    /// The unity popup setting mediator.
    /// </summary>
    public sealed class UnityPopupSettingMediator : UnityMediator<UnityPopupSettingMediator>
    {
        #region Fields
        /// <summary>
        /// Factory for the view component; it is invoked only when an open notification arrives and
        /// no view exists.
        /// </summary>
        private readonly System.Func<UnityViewProxy, UnityPopupSettingViewComponent> viewComponentDelegate;

        /// <summary>
        /// When set, ViewStarted may open the progress register prompt.
        /// </summary>
        private readonly bool showCloudStartPrompt;

        /// <summary>
        /// Contact address; the Res.CjR substring in it is replaced with the stored contact id
        /// before the address is opened.
        /// </summary>
        private readonly string supportUrl;

        /// <summary>
        /// Optional gate: when present and returning false, OpenProgressRegisterPrompt does
        /// nothing.
        /// </summary>
        private readonly Func<UnityViewProxy, bool> progressPromptRequirementDelegate;
        /// <summary>
        /// Called with true from the start prompt and with false from three Open parameters; every
        /// call is skipped when it is null.
        /// </summary>
        private readonly Action<bool> progressRegisterBehaviourDelegate;

        private UnityPopupSettingViewComponent viewComponent;
        /// <summary>
        /// True from a support code request until its reply arrives; while it is set, view events
        /// and further requests are ignored.
        /// </summary>
        private bool codeRequestRunning;
        #endregion

        #region Constructors
        public UnityPopupSettingMediator(
                string supportUrl,
                bool showCloudStartPrompt, 
                Func<UnityViewProxy, UnityPopupSettingViewComponent> viewComponentDelegate,
                Func<UnityViewProxy, bool> progressPromptRequirementDelegate,
                Action<bool> progressRegisterBehaviourDelegate)
        {
            this.supportUrl = supportUrl;
            this.showCloudStartPrompt = showCloudStartPrompt;

            this.viewComponentDelegate = viewComponentDelegate;

            this.progressPromptRequirementDelegate = progressPromptRequirementDelegate;
            this.progressRegisterBehaviourDelegate = progressRegisterBehaviourDelegate;
        }
        #endregion

        #region Public Methods
        /// <inheritdoc cref="IViewMediator"/>
        public override void RegisterNotificationInterests()
        {
            // Each of these notification IDs must be handled in HandleNotification; an ID registered here
            // but not handled there is silently ignored.
            this.GetView().RegisterMediator(this, UnityOpenPopupSettingNotification.ID, RemoteSupportRequestedNotification.ID
                    , RemoteAccountConnectedNotification.ID, UnityDefaultCustomEventNotification.ID, ViewStartedNotification.ID);
        }

        /// <inheritdoc cref="IViewMediator"/>
        public override void HandleNotification(IViewNotification notification)
        {
            // Repeated open notifications keep the existing view; a new one is created only while
            // none exists.
            if (notification.GetID() == UnityOpenPopupSettingNotification.ID)
            {
                if (null == this.viewComponent)
                {
                    this.viewComponent = this.viewComponentDelegate.Invoke(this.Facade);
                    this.viewComponent.OnEvent += this.HandleViewEvent;
                }
            }
            else
            if (notification.GetID() == RemoteSupportRequestedNotification.ID)
            {
                var n = notification as RemoteSupportRequestedNotification;

                // A Success result goes to the success path, and any other result goes to the
                // failure path.
                if (n.Result == ResultCode.Success)
                {
                    this.HandleSupportRequestSucceeded(n.Code);
                }
                else
                {
                    this.HandleSupportRequestFailed(n.Code);
                }
            }
            else
            if (UnityDefaultCustomEventNotification.ID == notification.GetID())
            {
                var n = notification as UnityDefaultCustomEventNotification;

                // Events owned by other mediators are ignored, and of this mediator's own events
                // only Apply has an effect.
                if (this == n.Owner)
                {
                    switch (n.Event)
                    {
                        case ViewEventAction.Apply:
                        {
                            // OnRemove runs before the shutdown request, so the view is released
                            // and the setting listener is removed first.
                            this.OnRemove();

                            // Shutdown the view
                            this.GetController().SendNotification(new UnityViewShutdownInvokeNotification());
                            break;
                        }
                    }
                }
            }
            else
            if (RemoteAccountConnectedNotification.ID == notification.GetID())
            {
                // Refresh reaches only an open view; with no view, the notification has no effect.
                if (null != this.viewComponent)
                {
                    this.viewComponent.Refresh();
                }
            }
            else
            if (notification.GetID() == ViewStartedNotification.ID)
            {
                if (showCloudStartPrompt)
                {
                    this.OpenProgressRegisterPrompt();
                }
            }
        }

        /// <inheritdoc cref="IMediator"/>
        public override void Initialize()
        {
            // This subscription is removed in OnRemove. Both methods must stay paired, or the
            // setting manager keeps calling a stale mediator.
            this.Facade.SettingManager
                       .SettingsUpdated += this.HandleSettingUpdated;

            base.Initialize();
        }

        /// <inheritdoc cref="IMediator"/>
        public override void OnRemove()
        {
            this.Facade.SettingManager
                       .SettingsUpdated -= this.HandleSettingUpdated;

            this.ProcessClose();
        }
        #endregion

        #region Callback
        /// <summary>
        /// Any setting change refreshes the open view; the setting and its parameter are not
        /// inspected.
        /// </summary>
        private void HandleSettingUpdated(Life.Model.Setting setting, object parameter)
        {
            if (null != this.viewComponent)
            {
                this.viewComponent.Refresh();
            }
        }
        
        private void HandleViewEvent(object sender, ViewEventArguments e)
        {
            // This guards against a second request, or a close, while the code request and its
            // pending lock are still held.
            if (this.codeRequestRunning)
            {
                return;
            }

            switch (e.Action)
            {
                case ViewEventAction.Close:
                    this.ProcessClose();
                    break;

                // Back returns the dialogue to its overview page.
                case ViewEventAction.Back:
                    this.viewComponent.Back();
                    break;

                case ViewEventAction.Apply:
                    // Settings are saved before the view closes, so Apply keeps changes, while
                    // Close closes without calling Save.
                    this.Facade.SettingManager.Save();
                    this.ProcessClose();
                    break;

                case ViewEventAction.SelectItem:
                    // A non-string object parameter arrives here as null and is sent as an empty
                    // code.
                    this.HandleViewSelectItem(e.ObjectParameter as string);
                    break;

                case ViewEventAction.Open:
                {
                    // The Open parameter is compared with each resource string in turn, and a
                    // value matching none of them falls through to the custom event at the end.
                    if (e.Parameter == Res.CjQ)
                    {
                        this.viewComponent.OpenCloudSettings();
                    }
                    else
                    if (e.Parameter == Res.IuU)
                    {
                        // Without a stored contact id, or when the setting is not a string, the
                        // support URL opens unchanged.
                        var contactId = this.Facade.SettingManager.Get(Life.Model.Setting.ContactId) as string;
                        var contactAddress = this.supportUrl;
                        if (null != contactId)
                        {
                            contactAddress = contactAddress.Replace(Res.CjR, contactId);
                        }

                        UnityEngine.Application.OpenURL(contactAddress);
                        // After the external address opens, the dialogue returns to its overview.
                        this.viewComponent.Back();
                    }
                    else
                    if (e.Parameter == Res.Aiv)
                    {
                        this.viewComponent.OpenAppPermissions();
                    }
                    else
                    if (e.Parameter == Res.CjS)
                    {
                        this.viewComponent.OpenUserProfile();
                    }
                    else
                    if (e.Parameter == Res.Aiw)
                    {
                        // Each of these three parameters invokes the progress register delegate
                        // with false.
                        if (null != this.progressRegisterBehaviourDelegate)
                        {
                            this.progressRegisterBehaviourDelegate(false);
                        }
                    }
                    else
                    if (e.Parameter == Res.CjT)
                    {
                        if (null != this.progressRegisterBehaviourDelegate)
                        {
                            this.progressRegisterBehaviourDelegate(false);
                        }
                    }
                    else
                    if (e.Parameter == Res.Aix)
                    {
                        if (null != this.progressRegisterBehaviourDelegate)
                        {
                            this.progressRegisterBehaviourDelegate(false);
                        }
                    }
                    else
                    if (e.Parameter == Res.CjU)
                    {
                        // The pending lock taken here is released only by CloseUnityWebView, when the
                        // web view reports that it closed.
                        this.Facade.WindowManager.A(this);
                        this.GetView().NotifyObservers(new UnityWebViewOpenAddressNotification
                            {
                                    Sender = this, 
                                    ClosedEvent = this.CloseUnityWebView
                            });
                    }
                    else
                    if (e.Parameter == Res.Aiy)
                    {
                        this.viewComponent.OpenPlatformLinkSettings();
                    }
                    else
                    if (e.Parameter == Res.CjV)
                    {
                        // Shows a simple prompt owned by this mediator, with Close as its action
                        // argument.
                        this.GetView().NotifyObservers(new UnityOpenPromptNotification(
                                new UnityPromptSimpleViewComponent(this,this.Facade, Res.AiT, Res.Aiq), 
                                this, 
                                ViewEventAction.Close));
                    }
                    else
                    if (e.Parameter == Res.Aiz)
                    {
                        // Asks for a Facebook account connection;
                        // RemoteAccountConnectedNotification, which this mediator registers for,
                        // refreshes the view when it arrives.
                        this.GetController().SendNotification(new RemoteAccountConnectRequestNotification
                                {
                                        Action = Res.Ajz,
                                        Network = SocialNetwork.Facebook
                                });
                    }
                    else
                    {
                        // Unknown parameters are re-raised as a custom event owned by this
                        // mediator. An Apply coming back this way reaches the Owner check in
                        // HandleNotification.
                        this.GetView().NotifyObservers(new UnityDefaultCustomEventNotification
                            {
                                    Event = e.Action,
                                    Owner = this, 
                                    Parameter = e.Parameter, 
                                    ObjectParameters = new[] { e.ObjectParameter }
                            });
                    }

                    break;
                }
            }
        }

        private void HandleViewSelectItem(string parameter)
        {
            // Repeats the guard in HandleViewEvent, so a direct call also does nothing while a
            // request is pending.
            if (this.codeRequestRunning)
            {
                return;
            }

            if (null == parameter)
            {
                parameter = string.Empty;
            }

            // The flag is set and the pending lock taken before the request is raised, so a reply
            // that arrives at once still finds them set.
            this.codeRequestRunning = true;
            this.Facade.WindowManager.A(this);

            // The dialogue switches to its waiting page before the request is sent.
            this.viewComponent.OpenCodeRequested();

            this.GetController().SendNotification(new RemoteSupportCodeRequestNotification
                    {
                            Code = parameter
                    });
        }

        private void HandleSupportRequestSucceeded(string code)
        {
            // Both outcomes clear the flag and release the pending lock that HandleViewSelectItem
            // opened; each path must do both.
            this.codeRequestRunning = false; 
            this.Facade.WindowManager.a(this);
            // On success an alert is shown, the dialogue returns to its overview if the view still
            // exists, and a backup support notification is sent.
            this.GetView().NotifyObservers(new UnityOpenPromptNotification(
                    new UnityPromptGenericAlertViewComponent(
                            this,
                            this.Facade,
                            Res.Ai,
                            Res.Ajk, 
                            Res.Hog,
                            Res.Hoq, 
                            Res.Hov),
                    this, 
                    null));

            // The view may have been closed while the request ran, so it is checked for null.
            if (null != this.viewComponent)
            {
                this.viewComponent.Back();
            }

            this.GetController().SendNotification(
                    new ProgressBackupSupportNotification());
        }

        private void HandleSupportRequestFailed(string code)
        {
            this.codeRequestRunning = false; 
            this.Facade.WindowManager.a(this);
            // On failure the dialogue shows its error page, provided the view still exists.
            if (null != this.viewComponent)
            {
                this.viewComponent.OpenCodeErrored();
            }
        }
        #endregion

        #region Helpers
        private void ProcessClose()
        {
            // A second call finds the view null and does nothing; the handler is removed before
            // Dispose, so later view events do not reach this mediator.
            if (null != this.viewComponent)
            {
                this.viewComponent.OnEvent -= this.HandleViewEvent;
                this.viewComponent.Dispose();

                this.viewComponent = null;
            }
        }
        #endregion

        #region Register progress abstraction
        private void OpenProgressRegisterPrompt()
        {
            // The prompt opens only when the behaviour delegate exists and the requirement
            // delegate, if present, returns true.
            if (null != this.progressRegisterBehaviourDelegate)
            {
                if (null != this.progressPromptRequirementDelegate)
                {
                    if (!this.progressPromptRequirementDelegate(this.Facade))
                    {
                        return;
                    }
                }

                this.progressRegisterBehaviourDelegate(true);
            }
        }

        private void CloseUnityWebView()
        {
            // Matches the WindowManager.A call that was made when the web view opened.
            this.Facade.WindowManager.a(this);
        }
        #endregion
    }
}
