namespace CastleLife.View
{
   using System;
   using System.Collections.Generic;
   using Common;
   using Common.Collections;
   using Common.Mvc;
   using Life.Model;
   using Life.Unity.Common.Mvc;
   using Life.Unity.Common.Tree;
   using Life.Unity.Model;
   using Life.Unity.View;

   /// <summary>
   /// Feeds notifications and zone selections into a queued behaviour tree that drives the
   /// playfield view.
   /// </summary>
   public sealed class UnityPlayfieldMainMediator : UnityMediator<UnityPlayfieldMainMediator>
   {
      #region Fields

      private readonly CastleLife.Model.Behaviour.PlayfieldBehaviourBase behaviour;
      private Func<IUnityModuleMediator, UnityPlayfieldMainViewComponent> playfieldViewComponentDelegate;

      private QueuedTreeExecuter treeExecuter;
      private UnityPlayfieldMainViewComponent playfieldViewComponent;
      private PlayfieldItem playfield;

      #endregion

      public UnityPlayfieldMainMediator(Func<IUnityModuleMediator, UnityPlayfieldMainViewComponent> playfieldViewComponentDelegate,
                                        CastleLife.Model.Behaviour.PlayfieldBehaviourBase behaviour)
      {
         this.playfieldViewComponentDelegate = playfieldViewComponentDelegate;
         this.behaviour = behaviour;
      }

      #region Implementation of INotificationObserver

      /// <summary>
      /// Is called when a followed notifications is dispatched.
      /// </summary>
      /// <param name = "viewNotification">The specific ViewNotification instance</param>
      public override void HandleNotification(IViewNotification viewNotification)
      {
         // Notifications that arrive before hooking completes have no executer and are dropped.
         if (null != this.treeExecuter)
         {
            this.treeExecuter.ExecTree(new NotificationEvent() { Notification = viewNotification });
         }
      }

      #endregion

      #region Implementation of IMediator

      /// <summary>
      /// Is called when the extended MediatorBase instance is initialized (Not). M.e. OnRegister is
      /// (not) called before OnInitialize.
      /// </summary>
      public override void RegisterNotificationInterests()
      {
         GetView().RegisterMediator(this, new[] { PlayfieldActiveChangedNotification.ID });
         GetView().RegisterMediator(this, new[] { UnityDefaultCustomEventNotification.ID });
         GetView().RegisterMediator(this, new[] { OfferCreatedNotification.ID });
         GetView().RegisterMediator(this, new[] { UserUpdateManagerEntryNotification.ID });
      }

      /// <summary>
      /// Initializes the mediator completely.
      /// There are no elements in here that need to be async, like for example UI. In this manner the required
      /// Dependencies for the Rootview are instantiated first and the rootview can be accessed fully directly after instantiation.
      /// </summary>
      public override void OnRegister()
      {
         // The view component must exist before the behaviour initializes, because the behaviour
         // calls back into this mediator.
         this.playfieldViewComponent = this.playfieldViewComponentDelegate(this);
         this.playfieldViewComponent.ZoneSelected += this.OnZoneSelected;
         this.behaviour.Initialize(this);
         this.treeExecuter = new QueuedTreeExecuter(new TreeExecuter(this.behaviour.Root), this.OnTickFinished);

         this.Playfield = this.GetProxy<PlayfieldProxy>().c();
         if (null != this.Playfield)
         {
            this.playfieldViewComponent.Initialize(this.Playfield);
         }
         else
         {
            // With no current playfield the view is cleared so it starts empty.
            this.CleanUp(); // Start empty...
         }
      }

      public override void OnRemove()
      {
         this.playfieldViewComponent.ZoneSelected -= this.OnZoneSelected;
      }

      #endregion

      #region Methods

      private void OnTickFinished(QueuedTreeExecuter treeExecuter)
      {
         // Events queued during a tick run next.
         if (false == treeExecuter.IsQueueEmpty)
         {
            treeExecuter.Exec();
         }
      }

      private void OnZoneSelected(object sender, UnityPlayfieldMainViewComponent.ZoneSelectedEventArgs e)
      {
         // Assumes hooking has completed, since the event is only subscribed there.
         this.treeExecuter.ExecTree(new PlayfieldZoneSelectedEvent { PlayfieldZoneDefinition = e.Zone});
      }

      internal void CleanUp()
      {
         this.playfieldViewComponent.Close();
      }

      internal ICollection<PlayfieldZoneDefinition> AnimateToZone(PlayfieldZoneDefinition zone)
      {
         return this.playfieldViewComponent.CheckZoneIsTooThin(zone);
      }

      internal void AssignNewUnits(PlayfieldZoneDefinition[] defs, bool freshSpawn)
      {
         this.playfieldViewComponent.TriggerHighlightZone(defs, freshSpawn);
      }

      #region Properties

      internal PlayfieldItem Playfield
      {
         get { return this.playfield; }
         private set { this.playfield = value; }
      }

      #endregion
      #endregion
   }
}
