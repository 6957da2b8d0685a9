/*
 * Runs a friends list popup and the two remote calls it needs: a Facebook connect and a friend
 * list request. Opening creates FriendsListViewComponent and asks for friends. Replies arrive as
 * RemoteAccountConnectedNotification and RemoteFriendListRequestedNotification and are passed on
 * to the component if it is still open. currentJob allows one outstanding call at a time:
 * UpdateViewState records it and mirrors it in the component's loading indicator, and every reply
 * resets it to NONE. The connected setting decides which call is allowed, so connecting and
 * requesting friends never both start from the same state.
 */
namespace CastleLife.View
{
    using System.Collections.Generic;
    using Common.Mvc;
    using Life.Controller;
    using Life.Model;
    using Life.Model.Remote;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.View;
    using Life.View;

    public sealed class FriendsListMediator : UnityMediator<FriendsListMediator>
    {
        /// <summary>
        /// NONE means no remote call is pending; the other values name the call whose reply is
        /// awaited.
        /// </summary>
        private enum Job
        {
            NONE,
            CONNECTING,
            REQUESTING_FRIENDS,
        }

        private const string OpenParameter = "FriendsList";
        private const string ConnectParameter = "FacebookConnect";
        private const string InviteParameter = "FacebookInvite";
        private const int FriendsLimit = 20;

        private readonly string asset;

        private FriendsListViewComponent viewComponent;
        /// <summary>
        /// Survives closing the component, so a popup reopened while a call is pending starts with
        /// its loading indicator on.
        /// </summary>
        private Job currentJob;

        public FriendsListMediator(string asset)
        {
            this.asset = asset;

            InitializeUserProfileConfigurations();
        }

        #region Overridden Methods

        public override void OnRegister()
        {
            GetView().RegisterMediator(this, UnityDefaultCustomEventNotification.ID, RemoteAccountConnectedNotification.ID, RemoteFriendListRequestedNotification.ID);
        }

        public override void HandleNotification(IViewNotification notification)
        {
            if (UnityDefaultCustomEventNotification.ID == notification.GetID())
            {
                var viewNotification = notification as UnityDefaultCustomEventNotification;
                // The open check makes a repeated Open do nothing while the popup is shown. The
                // component starts empty and is filled later by SetupFacebookProfile when a friend
                // list reply arrives.
                if (viewNotification.Event == ViewEventAction.Open && !IsComponentOpen() && string.Compare(viewNotification.Parameter, OpenParameter) == 0)
                {
                    InitializeFriendsListComponent(null, null);
                    RequestFriends();
                }
            }
            else if (RemoteAccountConnectedNotification.ID == notification.GetID())
            {
                var viewNotification = notification as RemoteAccountConnectedNotification;
                // Both a first connection and a reconnection count as connected; any other result
                // ends the connect job without requesting friends.
                OnFacebookAccountConnected(viewNotification.Result == RemoteResult.AccountConnected || viewNotification.Result == RemoteResult.AccountReconnected);
            }
            else if (RemoteFriendListRequestedNotification.ID == notification.GetID())
            {
                var viewNotification = notification as RemoteFriendListRequestedNotification;
                OnFriendsReceived(viewNotification.Result == RemoteResult.OK, viewNotification.Friends);
            }
        }

        public override void OnRemove()
        {
            CloseFriendsListComponent();
        }

        #endregion

        #region Internal Methods

        private void OnCustomEvent(object sender, ViewEventArguments ee)
        {
            var action = ee.Action;
            if (action == ViewEventAction.Back)
            {
                CloseFriendsListComponent();
            }
            else if (action == ViewEventAction.Close)
            {

                CloseFriendsListComponent();
            }
            else
            {
                // string.Compare returns 0 only for equal strings and treats a null parameter as
                // smaller, so events with any other parameter are ignored.
                if (string.Compare(ee.Parameter, ConnectParameter) == 0)
                {
                    ConnectFacebook();
                }
                else if (string.Compare(ee.Parameter, InviteParameter) == 0)
                {
                    RequestInvite();
                }
            }
        }

        private void InitializeFriendsListComponent(UnitySocialProfile user, ICollection<FriendAsset> friends)
        {
            if (!IsComponentOpen())
            {
                viewComponent = new FriendsListViewComponent(this, asset, user, friends);
                viewComponent.OnEvent += OnCustomEvent;
                viewComponent.EnableLoadingController(currentJob != Job.NONE);
            }
        }

        private void CloseFriendsListComponent()
        {
            if (IsComponentOpen())
            {
                viewComponent.Dispose();
                viewComponent = null;
            }
        }

        private bool IsComponentOpen()
        {
            return null != viewComponent;
        }

        private bool MustRequestFacebook()
        {
            // Unboxes the SocialFacebookConnected setting; true allows friend requests and blocks
            // a new login.
            return (bool)Facade.SettingManager.Get(Setting.SocialFacebookConnected);
        }

        private void ConnectFacebook()
        {
            // Login is sent only when no job is running and the setting reports not connected.
            if (currentJob == Job.NONE && !MustRequestFacebook())
            {
                UpdateViewState(Job.CONNECTING);
                this.GetController().SendNotification(new SocialLoginNotification { Network = SocialNetwork.Facebook });
            }
        }

        private void RequestInvite()
        {
            // No job is recorded for the invite, so it can be sent while a connect or friend
            // request is pending.
            this.GetController().SendNotification(new SocialOpenInviteDialogueNotification
            {
                Network = SocialNetwork.Facebook,
                InviteEntity = new SocialInviteEntity
                {
                    Title = Facade.d().GetValue("InviteFriend"),
                    Message = Facade.d().GetValue("JoinMeInTheCastleCrafters")
                }
            });
        }

        private void OnFacebookAccountConnected(bool connected)
        {
            // The job is reset before RequestFriends is called, since that method refuses to start
            // while currentJob is not NONE.
            UpdateViewState(Job.NONE);

            if (IsComponentOpen())
            {
                // The profile and friends are cleared first; when connected, the friend list reply
                // fills them again.
                viewComponent.SetupFacebookProfile(null, null);
                if (connected)
                    RequestFriends();
            }
        }

        private void RequestFriends()
        {
            // Friends are requested only when no job is running and the setting reports
            // connected.
            if (currentJob == Job.NONE && MustRequestFacebook())
            {
                UpdateViewState(Job.REQUESTING_FRIENDS);
                this.GetController().SendNotification(new RemoteFriendListRequestNotification { Limit = FriendsLimit });
            }
        }

        private void OnFriendsReceived(bool received, ICollection<FriendAsset> friends)
        {
            // Runs whether or not the request succeeded, so a failed request still clears the
            // loading indicator and lets a new request start.
            UpdateViewState(Job.NONE);

            if (IsComponentOpen())
            {
                viewComponent.SetupFacebookProfile(null, friends);
            }
        }

        private void UpdateViewState(Job newJob)
        {
            // The indicator follows the job: on for CONNECTING and REQUESTING_FRIENDS, off for
            // NONE. With no component open, only the job is recorded.
            if (viewComponent != null)
                viewComponent.EnableLoadingController(newJob != Job.NONE);
            currentJob = newJob;
        }

        private void InitializeUserProfileConfigurations()
        {
        }

        #endregion
    }
}
