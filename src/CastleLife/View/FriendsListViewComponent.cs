/*
 * Holds the user and friends for a friends list dialogue and draws them once the asset and its
 * content have loaded. The constructor stores the data and starts LoadAsset. The override
 * OnLoadComplete finds the DialogueFriendsListBase and starts the content load, and the private
 * OnLoadComplete handler then draws the stored data. SetupFacebookProfile may be called at any
 * time: it always stores the data, but draws only when a dialogue exists and shows no friends yet.
 */
namespace CastleLife.View
{
    using System;
    using System.Collections.Generic;
    using static ApplicationViewMonoBehaviour;
    using Common.Mvc;
    using Life.Model.Remote;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using Life.Unity.View;
    using UnityEngine;

    public class FriendsListViewComponent : UnityUIViewComponentBase
    {
        private DialogueFriendsListBase dialogue;
        private IController controller;
        private UnitySocialProfile user;
        private ICollection<FriendAsset> friends;
        private bool enableLoadingController;

        public FriendsListViewComponent(IUnityModuleMediator mediator, string asset, UnitySocialProfile user, ICollection<FriendAsset> friends) : base(mediator.Facade)
        {
            this.controller = mediator.GetController();
            this.user = user;
            this.friends = friends;

            LoadAsset(asset);
        }

        public void SetupFacebookProfile(UnitySocialProfile user, ICollection<FriendAsset> friends)
        {
            this.user = user;
            this.friends = friends;

            // With no dialogue, the data waits for the content load handler. With friends already
            // listed, for example 3, the stored values change but the dialogue is not redrawn.
            if (null == dialogue || 0 < dialogue.Friends.Count)
                return;

            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();
            SetupFacebookProfile();
        }

        public void EnableLoadingController(bool enable)
        {
            // The value is stored so that a dialogue found later in OnLoadComplete starts in the
            // same state.
            enableLoadingController = enable;
            if (null != dialogue)
                dialogue.DisplayLoadingIndicator(enable);
        }

        protected override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // Subscribed before Content.Load so the handler is in place when loading ends; the
            // handler removes itself on its first call.
            this.DisplayElement.Content.OnLoadComplete += OnLoadComplete;

            // Manager selection stays off until the content handler has drawn the friends.
            this.DisplayElement.SelectCompatibleManager(false);
            this.DisplayElement.SetActiveInSelf(true);

            dialogue = UnityComponentHelper.FindComponent<DialogueFriendsListBase>(this.DisplayElement.Collection, true);
            dialogue.DisplayLoadingIndicator(enableLoadingController);

            this.DisplayElement.Content.Load(Facade);
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {
            this.DisplayElement.Content.OnLoadComplete -= OnLoadComplete;
            SetupFacebookProfile(user, friends);
            this.DisplayElement.SelectCompatibleManager(true);
        }

        private void SetupFacebookProfile()
        {
            if (null != dialogue)
                dialogue.DisplayFriends(user, friends, controller);
        }
    }
}
