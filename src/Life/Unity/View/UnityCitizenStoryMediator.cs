/*
 * Runs citizen story logic as behaviour trees driven by view notifications. OnRegister builds the
 * main tree from the injected behaviour and then signals that loading is done. From then on, each
 * subscribed notification is wrapped in a NotificationEvent and fed to the main tree and to every
 * active per-quest story tree. A story tree is added per quest with an immediate InitializeEvent
 * and disposed when its quest is removed.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Common.Linq;

namespace Life.Unity.View
{
    public sealed class UnityCitizenStoryMediator : UnityMediator<UnityCitizenStoryMediator>
    {
        private readonly Func<UnityCitizenStoryMediator, QuestItem, CharacterItem, CitizenStoryEntityBehaviourBase>
            storyEntityDelegate;

        private readonly Func<IUnityModuleMediator, UnityCitizenStoryViewComponent> citizenComponentDelegate;

        private readonly CitizenStoryBehaviourBase behaviour;

        /// <summary>
        /// Holds one executer per quest, keyed by the quest item, so each quest has at most one
        /// tree.
        /// </summary>
        private readonly Dictionary<RootItem, QueuedTreeExecuter> storyEntityTrees =
            new Dictionary<RootItem, QueuedTreeExecuter>();

        private QueuedTreeExecuter treeExecuter;

        private UnityCitizenStoryViewComponent citizenComponent;
        public int PendingCitizenItems;

        public UnityCitizenStoryMediator(
            Func<IUnityModuleMediator, UnityCitizenStoryViewComponent> citizenComponentDelegate,
            CitizenStoryBehaviourBase behaviour,
            Func<UnityCitizenStoryMediator, QuestItem, CharacterItem, CitizenStoryEntityBehaviourBase>
                storyEntityDelegate)
        {
            this.citizenComponentDelegate = citizenComponentDelegate;
            this.storyEntityDelegate = storyEntityDelegate;
            this.behaviour = behaviour;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(
                this,
                ViewStartedNotification.ID,
                CharacterCreatedNotification.ID,
                QuestViewStateChangedNotification.ID,
                UserRewardedNotification.ID,
                UnityIngameIconSelectedNotification.ID);
        }

        public override void HandleNotification(IViewNotification notification)
        {
            // Notifications arriving before OnRegister are dropped, because no tree exists yet.
            if (this.treeExecuter != null)
            {
                var notificationEvent = new NotificationEvent { Notification = notification };
                this.treeExecuter.UpdateBehaviour(notificationEvent);
                this.UpdateStoryEntityTrees(notificationEvent);
            }
        }

        public override void OnRegister()
        {
            this.citizenComponent = this.citizenComponentDelegate.Invoke(this);
            // The mediator is set on the behaviour before BehaviourTree() is called on it.
            this.behaviour.Mediator = this;
            this.treeExecuter = new QueuedTreeExecuter(
                new TreeExecuter(this.behaviour.BehaviourTree()),
                this.FinishedCallback);
            this.Loaded();
        }

        public void AddCitizenStoryEntity(QuestItem item, CharacterItem citizenOfferReceiver)
        {
            // A second add for a quest that already has a tree is ignored, and the first tree and
            // its citizen are kept.
            if (!this.storyEntityTrees.ContainsKey(item))
            {
                CitizenStoryEntityBehaviourBase behaviour = this.storyEntityDelegate.Invoke(
                    this,
                    item,
                    citizenOfferReceiver);

                var executer =
                    new QueuedTreeExecuter(new TreeExecuter(behaviour.BehaviourTree()), this.FinishedCallback);
                this.storyEntityTrees.Add(item, executer);
                // The new tree is initialised right away, before any notification reaches it.
                executer.UpdateBehaviour(new InitializeEvent());
            }
        }

        public void RemoveCitizenStoryEntity(QuestItem item)
        {
            if (this.storyEntityTrees.ContainsKey(item))
            {
                // The executer is disposed before it is dropped from the map.
                this.storyEntityTrees[item].Dispose();
                this.storyEntityTrees.Remove(item);
            }
        }


        /// <summary>
        /// Shared by every executer: after a run finishes, the next queued event is executed if one
        /// is waiting.
        /// </summary>
        private void FinishedCallback(QueuedTreeExecuter treeExecuter)
        {
            if (!treeExecuter.IsQueueEmpty)
            {
                treeExecuter.Exec();
            }
        }

        private void UpdateStoryEntityTrees(object notification)
        {
            // Iterates over a copy, so a tree that adds or removes quests during its update does
            // not break the enumeration; inactive trees receive nothing.
            var trees = this.storyEntityTrees.Values.ToList();
            foreach (QueuedTreeExecuter executer in trees)
            {
                if (executer.IsActive)
                {
                    executer.UpdateBehaviour(notification);
                }
            }
        }
    }
}
