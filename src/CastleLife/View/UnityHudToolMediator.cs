/*
 * Connects a HUD tool view to a behaviour tree. OnRegister builds the view through the supplied
 * delegate, gives the behaviour this mediator as its View, and creates a QueuedTreeExecuter over
 * the behaviour's AssetBehaviour. Each registered notification is wrapped in a NotificationEvent
 * and fed to that executer, and OnTickFinished keeps it running while its queue has entries. View
 * events go the other way: they are re-sent to observers as UnityDefaultCustomEventNotification.
 */
namespace CastleLife.View
{
    using System;
    using System.Runtime.CompilerServices;
    using CastleLife.Model.Behaviour;
    using Common.Mvc;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Common.Mvc;
    using Life.Unity.Common.Tree;
    using Life.Unity.Model;
    using Life.Unity.View;

    public sealed class UnityHudToolMediator : UnityMediator<UnityHudToolMediator>
    {
        /// <summary>
        /// Called once in OnRegister, with this mediator, to build the view component.
        /// </summary>
        private readonly Func<IUnityModuleMediator, UnityHudToolViewComponent> viewComponentDelegate;

        private readonly TileObjectsToolBehaviourBase behaviour;


        private UnityHudToolViewComponent viewComponent;
        private QueuedTreeExecuter treeExecuter;

        public RootItem TileObject { get; set; }

        private bool active;

        public UnityHudToolMediator(Func<IUnityModuleMediator, UnityHudToolViewComponent> viewComponentDelegate, TileObjectsToolBehaviourBase behaviour)
        {
            this.viewComponentDelegate = viewComponentDelegate;            
            this.behaviour = behaviour;
        }

        public override void RegisterNotificationInterests()
        {
            // Registers for five notification IDs; these feed the tree through HandleNotification.
            GetView().RegisterMediator(this, UnityDefaultCustomEventNotification.ID, UnityTileObjectEditItemFinishedNotification.ID, PlayfieldTileObjectViewStateChangedNotification.ID,
                PlayfieldTileObjectActionStateChangedNotification.ID, PlayfieldFocusListChangedNotification.ID);
        }

        /// <summary>
        /// Notifications that arrive before OnRegister are dropped, because the executer only
        /// exists after activation.
        /// </summary>
        public override void HandleNotification(IViewNotification notification)
        {
            if (null != treeExecuter)
                treeExecuter.ExecTree(new NotificationEvent { Notification = notification });
        }

        public override void OnRegister()
        {
            viewComponent = viewComponentDelegate(this);
            viewComponent.OnCustomEvent += OnCustomEvent;

            behaviour.View = this;
            // Created last, after behaviour.View is set, so the tree never runs against a
            // behaviour without its view.
            treeExecuter = new QueuedTreeExecuter(new TreeExecuter(behaviour.AssetBehaviour), OnTickFinished);
        }

        public override void OnRemove()
        {
            // Unsubscribes before disposing; requires OnRegister to have created the view
            // component.
            viewComponent.OnCustomEvent -= OnCustomEvent;
            viewComponent.Dispose();
            viewComponent = null;
        }

        /// <summary>
        /// Reads and writes lock on this instance. Setting the value also shows or hides the view,
        /// which needs the view component created in OnRegister.
        /// </summary>
        internal bool Active
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return active;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                active = value;
                viewComponent.SetActive(value);
            }
        }

        private void OnCustomEvent(object sender, UnityHudToolViewComponent.CustomEventArgs e)
        {
            // Owner is left null; the view event's action and parameter are copied unchanged.
            var notification = new UnityDefaultCustomEventNotification {Event = e.Event, Parameter = e.Parameter, Owner = null};
            GetView().NotifyObservers(notification);
        }

        /// <summary>
        /// Continues with executer.Exec() while events are queued and stops once the queue is
        /// empty.
        /// </summary>
        private void OnTickFinished(QueuedTreeExecuter executer)
        {
            if (executer.IsQueueEmpty)
                return;

            executer.Exec();
        }

    }
}
