/*
 * Connects the citizen task view component to behaviour trees. On register it obtains the
 * component, hooks the component's per-frame Update into the update handler, subscribes to its
 * four task events, and builds the main tree from the behaviour's root, sending it an
 * InitializeEvent. OnRemove undoes each of these steps and disposes all trees. Each AddTask event
 * creates a per-task tree keyed by the task's citizen offer receiver, and RemoveTask disposes that
 * tree. Notifications go to the main tree and to all active task trees; task expiry goes only to
 * the task trees, and the creation timer only to the main tree.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Common.Linq;
using Life.Model.Data;

namespace Life.Unity.View
{
    public sealed class UnityCitizenTaskMediator : UnityMediator<UnityCitizenTaskMediator>
    {
        private readonly Func<UnityCitizenTaskMediator, ViewCitizenTaskEntity, CitizenTaskEntityBehaviourBase>
            taskEntityDelegate;

        private readonly Func<IUnityModuleMediator, UnityCitizenTaskViewComponent> citizenComponentDelegate;

        private readonly CitizenTaskBehaviourBase behaviour;

        private readonly UpdateHandler updateHandler;

        /// <summary>
        /// Holds one executer per task, keyed by the citizen that receives the offer.
        /// </summary>
        private readonly Dictionary<RootItem, QueuedTreeExecuter> taskEntityTrees =
            new Dictionary<RootItem, QueuedTreeExecuter>();

        private QueuedTreeExecuter treeExecuter;

        private UnityCitizenTaskViewComponent citizenComponent;
        public int PendingCitizenItems;

        public UnityCitizenTaskMediator(
            Func<IUnityModuleMediator, UnityCitizenTaskViewComponent> citizenComponentDelegate,
            UpdateHandler updateHandler,
            CitizenTaskBehaviourBase behaviour,
            Func<UnityCitizenTaskMediator, ViewCitizenTaskEntity, CitizenTaskEntityBehaviourBase> taskEntityDelegate)
        {
            this.citizenComponentDelegate = citizenComponentDelegate;
            this.updateHandler = updateHandler;
            this.taskEntityDelegate = taskEntityDelegate;
            this.behaviour = behaviour;
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(
                this,
                ViewStartedNotification.ID,
                UserUpdateItemValueNotification.ID,
                CharacterCreatedNotification.ID,
                OfferCreatedNotification.ID,
                OfferExecutedNotification.ID,
                OfferUpdatedNotification.ID,
                UnityIngameIconSelectedNotification.ID,
                UnityDefaultCustomEventNotification.ID
                );
        }

        public override void HandleNotification(IViewNotification notification)
        {
            // Nothing is forwarded before OnRegister or after OnRemove, when treeExecuter is null.
            if (this.treeExecuter != null)
            {
                var notificationEvent = new NotificationEvent { Notification = notification };
                this.treeExecuter.UpdateBehaviour(notificationEvent);
                this.UpdateTaskEntityTrees(notificationEvent);
            }
        }

        public override void OnRegister()
        {
            this.citizenComponent = this.citizenComponentDelegate.Invoke(this);
            // From here on, the component's Update runs each frame, advancing task lifetimes and
            // the creation timer.
            this.updateHandler.Register(this.citizenComponent.Update);
            this.citizenComponent.AddTask += this.AddTask;
            this.citizenComponent.RemoveTask += this.RemoveTask;
            this.citizenComponent.CreateTaskTimerExpired += this.CreateTaskTimerExpired;
            this.citizenComponent.TaskExpired += this.TaskExpired;

            // behaviour.Init is called before its Root is read for the main tree.
            this.behaviour.Init(this);
            this.treeExecuter = new QueuedTreeExecuter(
                new TreeExecuter(this.behaviour.Root),
                this.FinishedCallback);
            this.treeExecuter.UpdateBehaviour(new InitializeEvent());
            this.Loaded();
        }

        public override void OnRemove()
        {
            // Unsubscribes with the same method groups used in OnRegister; delegate removal
            // matches on target and method.
            this.updateHandler.Unregister(this.citizenComponent.Update);
            this.citizenComponent.AddTask -= this.AddTask;
            this.citizenComponent.RemoveTask -= this.RemoveTask;
            this.citizenComponent.CreateTaskTimerExpired -= this.CreateTaskTimerExpired;
            this.citizenComponent.TaskExpired -= this.TaskExpired;
            this.citizenComponent = null;
            if (this.treeExecuter != null)
            {
                this.treeExecuter.Dispose();
            }

            this.treeExecuter = null;

            // All task trees are disposed and the map is emptied.
            foreach (KeyValuePair<RootItem, QueuedTreeExecuter> pair in this.taskEntityTrees)
            {
                pair.Value.Dispose();
            }
            this.taskEntityTrees.Clear();
        }

        /// <summary>
        /// After a tree finishes a run, the next queued event runs if one is waiting.
        /// </summary>
        private void FinishedCallback(QueuedTreeExecuter treeExecuter)
        {
            if (!treeExecuter.IsQueueEmpty)
            {
                treeExecuter.Exec();
            }
        }

        private void AddTask(object sender, UnityCitizenTaskViewComponent.TaskEventArgs args)
        {
            CitizenTaskEntityBehaviourBase behaviour = this.taskEntityDelegate.Invoke(this, args.Task);

            var executer =
                new QueuedTreeExecuter(new TreeExecuter(behaviour.BehaviourTree()), this.FinishedCallback);
            // Dictionary.Add throws if a tree already exists for this receiver; the new tree then
            // gets an AddTaskEvent carrying the task.
            this.taskEntityTrees.Add(args.Task.CitizenOfferReceiver, executer);
            executer.UpdateBehaviour(new AddTaskEvent(args.Task));
        }

        private void RemoveTask(
            object sender,
            UnityCitizenTaskViewComponent.TaskEventArgs args)
        {
            // A receiver with no tree is ignored.
            if (this.taskEntityTrees.ContainsKey(args.Task.CitizenOfferReceiver))
            {
                this.taskEntityTrees[args.Task.CitizenOfferReceiver].Dispose();
                this.taskEntityTrees.Remove(args.Task.CitizenOfferReceiver);
            }
        }

        private void CreateTaskTimerExpired(object sender, EventArgs args)
        {
            // Only the main tree receives the creation-timer event.
            this.treeExecuter.UpdateBehaviour(new CreateTaskTimerExpiredEvent());
        }
        
        private void TaskExpired(object sender, UnityCitizenTaskViewComponent.TaskExpiredEventArgs args)
        {
            var timeExpired = new TaskExpiredEvent(args.Task);
            // Sent to every active task tree, not only to the tree for the expired task; the main
            // tree does not receive it.
            this.UpdateTaskEntityTrees(timeExpired);
        }

        internal void RegisterTask(CharacterItem citizenItem)
        {
            // This and the following internal methods forward to the component unchanged, so its
            // rules apply; for example, registering a citizen twice throws.
            this.citizenComponent.RegisterTask(citizenItem);
        }

        internal void UnregisterTask(CharacterItem citizenItem)
        {
            this.citizenComponent.UnregisterTask(citizenItem);
        }

        internal int PendingCharacterItemsOfType(CharacterDefinition characterDefinition)
        {
            // Counts waiting citizens whose definition has the same Id, comparing ids rather than
            // definition instances.
            return this.citizenComponent.GetWaitingCitizenItems()
                .Count(x => x.Definition.Id == characterDefinition.Id);
        }

        internal void StartTaskCreateTimer(float time)
        {
            this.citizenComponent.StartTaskCreateTimer(time);
        }

        internal void AddTaskIntern(CharacterItem citizenItem)
        {
            this.citizenComponent.AddTaskIntern(citizenItem);
        }

        internal void RemoveTaskDone(CharacterItem citizenItem)
        {
            this.citizenComponent.OnRemoveTaskDone(citizenItem);
        }

        internal void AssembleTask(CharacterItem citizenItem, OfferItem job, float lifeTimeMax)
        {
            this.citizenComponent.AssembleTask(citizenItem, job, lifeTimeMax);
        }

        internal Dictionary<CharacterItem, ViewCitizenTaskEntity> GetTasksByCitizen()
        {
            return this.citizenComponent.GetTasksByCitizen();
        }

        private void UpdateTaskEntityTrees(object notification)
        {
            // Copies the trees first, so a tree that adds or removes tasks while updating does not
            // break the loop; inactive trees are skipped.
            var trees = this.taskEntityTrees.Values.ToList();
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
