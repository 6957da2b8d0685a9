/*
 * Connects playfield notifications to tile object views and their behaviour trees.
 * HandleNotification sends most events straight to the behaviour-tree component. Placements,
 * view-state changes and destructions are held in addItems, viewStates and removeItems until
 * BecomeDeaf drains them in the order add, view state, remove. OnRegister must run first to build
 * both view components from the constructor delegates. PublishParameters then adds items already
 * in stock, and OnRemove detaches the load handler. Behaviour trees are chosen by item family and
 * shared per composite type through sharedBehaviourCache.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using CastleLife.Model;
using CastleLife.Model.Behaviour;
using Common.Tree;
using Common.Mvc;
using Common.Utility;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using Life.Unity.View;

namespace CastleLife.View
{
  /// <summary>
  /// The base class is generic over this mediator type itself.
  /// </summary>
  public sealed class UnityTileObjectMainMediator : UnityMediator<UnityTileObjectMainMediator>
  {
    /// <summary>
    /// The two asset paths are the one-shot effects played in the OfferExecuted branch.
    /// </summary>
    private readonly string assetEffectAutoRepair = za.bhw.iH();       // "Assets/_Artwork/Printed/Offers/Auto_repair.prefab"
    private readonly string assetEffectBoughtBird = za.bhw.ih();       // "Assets/_Artwork/Printed/Offers/Offer_Hatch_Bird.prefab"
    /// <summary>
    /// Offer definition id compared in the OfferExecuted branch; executing this offer plays the
    /// auto-repair effect.
    /// </summary>
    private readonly uint autoRepairOfferId = 9275u;
    /// <summary>
    /// Both delegates are called once in OnRegister with this mediator as argument, and their
    /// results fill the two component fields below.
    /// </summary>
    private readonly Func<UnityTileObjectMainMediator, UnityTileObjectMainViewComponent> tileObjectsComponentDelegate;
    private readonly Func<IUnityModuleMediator, UnityTileObjectBehaviourTreesViewComponent> behaviourTreesViewComponentDelegate;
    /// <summary>
    /// Both components stay null until OnRegister, so handlers that use them before then would
    /// throw.
    /// </summary>
    private UnityTileObjectMainViewComponent tileObjectsViewComponent;
    private UnityTileObjectBehaviourTreesViewComponent behaviourTreesViewComponent;
    /// <summary>
    /// Read from the PlayfieldProxy in PublishParameters and only used there.
    /// </summary>
    private PlayfieldItem activePlayfieldItem;
    /// <summary>
    /// Keyed by composite view type, so each type gets one SharedComposite no matter how many items
    /// use it.
    /// </summary>
    private readonly IDictionary<Type, SharedComposite> sharedBehaviourCache = new Dictionary<Type, SharedComposite>();
    /// <summary>
    /// Sets, so an item queued twice in one cycle is handled once; removeItems can get the same
    /// item both as Destructed and as a replaced item.
    /// </summary>
    private readonly HashSet<TileObjectItem> addItems = new HashSet<TileObjectItem>();
    private readonly HashSet<TileObjectItem> removeItems = new HashSet<TileObjectItem>();
    /// <summary>
    /// A list keeps every view-state change in arrival order, repeats included, so each one reaches
    /// the tree as its own event.
    /// </summary>
    private readonly List<PlayfieldTileObjectViewStateChangedNotification> viewStates = new List<PlayfieldTileObjectViewStateChangedNotification>();
    /// <summary>
    /// Toggled by UnityDefaultCustomEventNotification; while false, focus list changes are ignored
    /// and currentFocusList is left as it was.
    /// </summary>
    private bool useAccessTileObject = true;
    /// <summary>
    /// The previous focus set; the focus branch compares it with the new list to find the items
    /// that lost focus.
    /// </summary>
    private IList<TileObjectItem> currentFocusList = new List<TileObjectItem>();

    public UnityTileObjectMainMediator(
        Func<UnityTileObjectMainMediator, UnityTileObjectMainViewComponent> componentDelegate,
        Func<IUnityModuleMediator, UnityTileObjectBehaviourTreesViewComponent> behaviourTreesViewComponentDelegate)
    {
      tileObjectsComponentDelegate = componentDelegate;
      this.behaviourTreesViewComponentDelegate = behaviourTreesViewComponentDelegate;
    }

    /// <summary>
    /// HandleNotification has one branch for each of these twelve IDs; a notification not listed
    /// here never reaches it.
    /// </summary>
    public override void RegisterNotificationInterests()
    {
      this.GetView().RegisterMediator(this, new[]
      {
          OfferCreatedNotification.ID,
          PlayfieldFocusListChangedNotification.ID,
          PlayfieldTileObjectViewStateChangedNotification.ID,
          PlayfieldTileObjectActionStateChangedNotification.ID,
          PlayfieldTileObjectPlacedNotification.ID,
          UnityTileObjectUseAssetNotification.ID,
          UnityTileObjectRegisterBehaviourNotification.ID,
          UnityTileObjectUnregisterBehaviourNotification.ID,
          UnityIngameIconSelectedNotification.ID,
          UnityTileObjectFireEventNotification.ID,
          OfferExecutedNotification.ID,
          UnityDefaultCustomEventNotification.ID
      });
    }

    /// <summary>
    /// Dispatches on the notification ID and casts with as. A NullReferenceException from any
    /// branch, including a failed cast, is rethrown wrapped with the notification in its message
    /// and the original as inner exception; other exceptions pass through unchanged.
    /// </summary>
    public override void HandleNotification(IViewNotification notification)
    {
      Exception exception = null;
      try
      {
        if (notification.GetID() == UnityIngameIconSelectedNotification.ID)
        {
          UnityIngameIconSelectedNotification notif = notification as UnityIngameIconSelectedNotification;
          // Only a TileObjectItem selected without an icon id counts as a focus; a selection with
          // an icon id is ignored here.
          if (null != notif.Item && notif.Item is TileObjectItem && string.IsNullOrEmpty(notif.IconId))
          {
            // if we haven't selected an icon, but the item itself
            behaviourTreesViewComponent.FireEvent(notif.Item as TileObjectItem, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.Focused));
          }
        }
        else if (notification.GetID() == OfferExecutedNotification.ID)
        {
          var castedNotif = notification as OfferExecutedNotification;

          // The fixed offer id is checked first. Otherwise an offer whose definition B() is a
          // WidgetDefinition with a fixed name prefix plays the bird effect. Any other offer plays
          // nothing. Both effects hang on ParentOwner as RootItem, so an owner that is not a
          // RootItem gives a null parent.
          if (this.autoRepairOfferId == castedNotif.OfferItem.Definition.Id)
          {
            this.GetView().NotifyObservers(new IngameEffectOneShotItemNotification() { Asset = this.assetEffectAutoRepair, ParentItem = castedNotif.ParentOwner as RootItem, Alignment = IngameIconAlignment.CenteredBottom });
          }
          else if (castedNotif.OfferItem.Definition.B() is WidgetDefinition && castedNotif.OfferItem.Definition.B().IdentificationName.StartsWith(za.bhw.iI())) // "bird_"
          {
            this.GetView().NotifyObservers(new IngameEffectOneShotItemNotification() { Asset = this.assetEffectBoughtBird, ParentItem = castedNotif.ParentOwner as RootItem, Alignment = IngameIconAlignment.CenteredBottom });
          }
        }
        else if (notification.GetID() == PlayfieldFocusListChangedNotification.ID)
        {
          if (this.useAccessTileObject)
          {
            // The new focus list is read from the proxy, not from the notification.
            var focusList = GetProxy<PlayfieldProxy>().D<TileObjectItem>();

            // unfocus old ones
            foreach (TileObjectItem item in currentFocusList.Where(x => !focusList.Contains(x)))
              behaviourTreesViewComponent.FireEvent(item, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.Unfocused));

            // and focus new ones
            foreach (TileObjectItem item in focusList)
              behaviourTreesViewComponent.FireEvent(item, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.Focused));

            // Stored after both loops so the next change compares against it. Example: old {A,B},
            // new {B,C}. A gets Unfocused, and both B and C get Focused, so an item that stays
            // focused is sent Focused again.
            currentFocusList = focusList;
          }
        }
        else if (notification.GetID() == PlayfieldTileObjectViewStateChangedNotification.ID)
        {
          PlayfieldTileObjectViewStateChangedNotification castedNotif = notification as PlayfieldTileObjectViewStateChangedNotification;

          // Destructed items are queued for removal and their view-state change is queued too.
          // BecomeDeaf fires the ViewStateChanged event before the removal, so the tree sees the
          // destruction before it is removed.
          if (castedNotif.ViewState == TileObjectViewState.Destructed)
            removeItems.Add(castedNotif.TileObjectItem);

          // Every change is queued, Destructed included, and is fired in BecomeDeaf before any
          // queued removal.
          viewStates.Add(castedNotif);
        }
        else if (notification.GetID() == PlayfieldTileObjectActionStateChangedNotification.ID)
        {
          PlayfieldTileObjectActionStateChangedNotification castedNotif = notification as PlayfieldTileObjectActionStateChangedNotification;
          // Action-state changes are not queued; the tree gets them at once with the previous
          // action state.
          behaviourTreesViewComponent.FireEvent(castedNotif.TileObjectItem, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.ActionStateChanged, castedNotif.PreviousActionState));
        }
        else if (notification.GetID() == PlayfieldTileObjectPlacedNotification.ID)
        {
          PlayfieldTileObjectPlacedNotification castedNotif = notification as PlayfieldTileObjectPlacedNotification;

          // If a view of this item's type is still being loaded, the item joins that load straight
          // away. Otherwise it waits for BecomeDeaf so that its view and behaviour tree are created
          // together.
          if (tileObjectsViewComponent.IsTypeItemBeingLoaded(castedNotif.TileObjectItem))
            tileObjectsViewComponent.LoadItems(new[] { castedNotif.TileObjectItem });
          else
            addItems.Add(castedNotif.TileObjectItem);

          // The replaced item is queued for removal. BecomeDeaf adds before it removes, so the new
          // item gets its view and tree before the old one is torn down.
          if (null != castedNotif.ReplacedTileObjectItem)
            removeItems.Add(castedNotif.ReplacedTileObjectItem);
        }
        else if (notification.GetID() == UnityTileObjectUseAssetNotification.ID)
        {
          UnityTileObjectUseAssetNotification castedNotif = notification as UnityTileObjectUseAssetNotification;

          // The representation changes only for a non-empty asset on an item that already has a
          // tree; otherwise the notification is dropped without effect.
          if (!string.IsNullOrEmpty(castedNotif.Asset) &&
              HasTileObjectBehaviourTree(castedNotif.TileObjectItem))
          {
            tileObjectsViewComponent.ItemChangeRepresentation(castedNotif.TileObjectItem, castedNotif.Asset, castedNotif.Level);
          }
        }
        else if (notification.GetID() == UnityTileObjectRegisterBehaviourNotification.ID)
        {
          UnityTileObjectRegisterBehaviourNotification castedNotif = notification as UnityTileObjectRegisterBehaviourNotification;
          // An explicit composite is wrapped in its own SharedComposite and is not cached.
          // InitializeEvent follows SetComposite so that the new tree is there to receive it.
          AddTileObjectBehaviourTree(castedNotif.TileObjectItem, castedNotif.Composite);
          behaviourTreesViewComponent.FireEvent(castedNotif.TileObjectItem, new InitializeEvent());
        }
        else if (notification.GetID() == UnityTileObjectUnregisterBehaviourNotification.ID)
        {
          UnityTileObjectUnregisterBehaviourNotification castedNotif = notification as UnityTileObjectUnregisterBehaviourNotification;
          RemoveTileObjectBehaviourTree(castedNotif.TileObjectItem);
        }
        else if (notification.GetID() == UnityTileObjectFireEventNotification.ID)
        {
          var castedNotif = notification as UnityTileObjectFireEventNotification;
          // An Item that is not a TileObjectItem is passed on as null.
          behaviourTreesViewComponent.FireEvent(castedNotif.Item as TileObjectItem, castedNotif.BehaviourTreeEvent);
        }
        else if (notification.GetID() == UnityDefaultCustomEventNotification.ID)
        {
          UnityDefaultCustomEventNotification castedNotification = notification as UnityDefaultCustomEventNotification;

          // The parameter is compared with two fixed strings; any other value leaves
          // useAccessTileObject unchanged.
          if (string.Equals(castedNotification.Parameter, za.bhw.ii())) // "StateDisable"
          {
            useAccessTileObject = false;
          }
          else if (string.Equals(castedNotification.Parameter, za.bhw.iJ())) // "StateEnable"
          {
            useAccessTileObject = true;
          }
        }
        else if (notification.GetID() == OfferCreatedNotification.ID)
        {
          var castedNotification = notification as OfferCreatedNotification;
          // Offers whose owner is not a TileObjectItem are ignored; otherwise the whole
          // notification is wrapped and sent to the owner's tree.
          var tileObjectOwner = castedNotification.Owner as TileObjectItem;
          if (null != tileObjectOwner)
          {
            this.behaviourTreesViewComponent.FireEvent(tileObjectOwner, new NotificationEvent() { Notification = notification });
          }
        }
      }
      catch (NullReferenceException e)
      {
        // The format string takes the caught exception as {0} and the notification as {1}.
        exception = new Exception(string.Format(za.bhw.ij(), e, notification), e);           // "UnityTileObjectMainMediator null reference exception: {0}, notification: {1}"
      }

      if (null != exception)
        throw exception;
    }

    public override void BecomeDeaf()
    {
      // BecomeDeaf does nothing until OnRegister has set up the view component. Until then
      // notifications keep filling the queues.
      if (tileObjectsViewComponent == null)
        return;

      // The order add, view state, remove matters. A newly placed item has its tree before queued
      // view-state events target it, and a destructed item gets its ViewStateChanged before its
      // TileObjectRemoveEvent.
      if (0 < addItems.Count)
      {
        foreach (TileObjectItem item in addItems)
        {
          tileObjectsViewComponent.ItemAdd(item);
          AddTileObjectBehaviourTree(item);
        }

        // Cleared only after the loop, because a HashSet cannot be changed while it is being
        // enumerated.
        addItems.Clear();
      }

      if (0 < viewStates.Count)
      {
        foreach (PlayfieldTileObjectViewStateChangedNotification info in viewStates)
          behaviourTreesViewComponent.FireEvent(info.TileObjectItem, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.ViewStateChanged, info.PreviousViewState));

        // Notifications that arrive during a later cycle queue again after this clear.
        viewStates.Clear();
      }

      if (0 < removeItems.Count)
      {
        foreach (TileObjectItem item in removeItems)
        {
          // The remove event is fired before the view and the composite are removed, so the tree
          // still exists to receive it.
          behaviourTreesViewComponent.FireEvent(item, new TileObjectRemoveEvent());
          tileObjectsViewComponent.ItemRemove(item);
          RemoveTileObjectBehaviourTree(item);
        }

        removeItems.Clear();
      }
    }

    /// <summary>
    /// Must run before any notification that touches the components and before PublishParameters,
    /// which uses both.
    /// </summary>
    public override void OnRegister()
    {
      // get the actual view
      tileObjectsViewComponent = this.tileObjectsComponentDelegate(this);
      // Loaded is unsubscribed in OnRemove. Registering twice without unregistering in
      // between would deliver every load twice.
      tileObjectsViewComponent.RepresentationLoaded += OnRepresentationLoaded;

      // set up components
      behaviourTreesViewComponent = this.behaviourTreesViewComponentDelegate(this);
    }

    public override void PublishParameters()
    {
      // get the current playfield (set by the loader's remote setup, after registration)
      activePlayfieldItem = GetProxy<PlayfieldProxy>().Playfield;

      // Items already on the playfield when the mediators load are added at once rather than
      // queued, so they have views before the setup notification below is sent.
      if (null != activePlayfieldItem)
      {
        // Only TileObjectItem entries of the stock are taken; other stock items are skipped.
        foreach (TileObjectItem item in activePlayfieldItem.EnumerateStock().OfType<TileObjectItem>())
        {
          tileObjectsViewComponent.ItemAdd(item);
          AddTileObjectBehaviourTree(item);
        }
      }

      // set visibility to default state
      this.GetController().SendNotification(new PlayfieldSetupTileObjectsBehaviourNotification());
      // The base call comes last, after the setup notification has been sent.
      base.PublishParameters();
    }

    /// <summary>
    /// Detaching the handler stops load notifications from views after the mediator is removed.
    /// </summary>
    public override void OnRemove()
    {
      // unbind event
      tileObjectsViewComponent.RepresentationLoaded -= OnRepresentationLoaded;
    }

    /// <summary>
    /// Fires Selected carrying the world position, then asks the controller to replace the focus
    /// list with just this item.
    /// </summary>
    public void SelectTileObjectItem(TileObjectItem tileObjectItem, Common.Math.Vector3F worldPosition)
    {
      behaviourTreesViewComponent.FireEvent(tileObjectItem, new TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType.Selected, worldPosition));

      // update focus list
      this.GetController().SendNotification(new PlayfieldChangeFocusListNotification()
      {
        Change = PlayfieldChangeFocusListNotification.ChangeMode.Set,
        Items = new RootItem[] { tileObjectItem }
      });
    }

    /// <summary>
    /// Example: the first decoration item creates one UnityDefaultDecorationComposite and caches
    /// it; every later decoration item gets that same SharedComposite.
    /// </summary>
    private SharedComposite GetSharedBehaviour<T>() where T : TileObjectCompositeBaseView, new()
    {
      // There is one composite instance per view type, shared by every tile object that uses that
      // type. Its Mediator is set to this mediator when it is first created.
      SharedComposite behaviour;
      if (!sharedBehaviourCache.TryGetValue(typeof(T), out behaviour))
      {
        T t = new T();
        // Mediator is set only when the instance is created, so every later user of the cached
        // composite sees this mediator.
        t.Mediator = this;
        behaviour = new SharedComposite(t);
        sharedBehaviourCache.Add(typeof(T), behaviour);
      }

      return behaviour;
    }

    /// <summary>
    /// Used for trees supplied by UnityTileObjectRegisterBehaviourNotification; it replaces
    /// whatever composite the item had if SetComposite overwrites.
    /// </summary>
    private void AddTileObjectBehaviourTree(TileObjectItem tileObjectItem, Composite<object> composite)
    {
      SharedComposite sharedComposite = new SharedComposite(composite);
      behaviourTreesViewComponent.SetComposite(tileObjectItem, sharedComposite);
    }

    /// <summary>
    /// Picks a cached composite from the definition family, and for some families also from the
    /// identification name or a fixed definition id. Any family not listed gets the empty
    /// composite.
    /// </summary>
    private void AddTileObjectBehaviourTree(TileObjectItem tileObjectItem)
    {
      SharedComposite composite = null;
      var family = tileObjectItem.Definition.Family;

      if (family == Family.StreetBasic ||
          family == Family.IdleBuildingDecorations)
      {
        composite = this.GetSharedBehaviour<UnityDefaultDecorationComposite>();
      }
      else if (family == Family.HarvestBuildingSoftcurrency ||
          family == Family.HarvestBuildingHardcurrency)
      {
        composite = this.GetSharedBehaviour<UnityDefaultIndustrialComposite>();
      }
      else if (family == Family.HarvestBuildingMaterials)
      {
        composite = this.GetSharedBehaviour<UnityDefaultProductionComposite>();
      }
      else if (family == Family.HarvestBuildingMonster)
      {
        composite = this.GetSharedBehaviour<UnityDefaultMonsterComposite>();
      }
      else if (family == Family.HarvestBuildingPlants)
      {
        composite = this.GetSharedBehaviour<UnityDefaultPlantComposite>();
      }
      else if (family == Family.HarvestBuildingPlantDecay)
      {
        composite = this.GetSharedBehaviour<UnityDefaultPlantDecayComposite>();
      }
      else if (family == Family.HarvestBuildingCrafting)
      {
        composite = this.GetSharedBehaviour<UnityDefaultCraftingComposite>();
      }
      else if (family == Family.IdleBuildingMainBuilding)
      {
        if (tileObjectItem.Definition.IdentificationName == za.bhw.iK())
        {
          composite = this.GetSharedBehaviour<UnityGoblinMainBuildingComposite>();
        }
        else if (tileObjectItem.Definition.IdentificationName == za.bhw.ik())
        {
          composite = this.GetSharedBehaviour<UnityMerchantMainBuildingBehaviour>();
        }
        else
        {
          composite = this.GetSharedBehaviour<UnityDefaultMainBuildingComposite>();
        }
      }
      else if (family == Family.IdleBuildingEnvironmentDefault)
      {
        composite = this.GetSharedBehaviour<UnityDefaultEnvironmentComposite>();
      }
      else if (family == Family.IdleBuildingQuestBuildingStatic)
      {
        // Having any construct offers takes precedence over the fixed id check below.
        if (tileObjectItem.Definition.GetOffers(Family.OfferConstruct).Count > 0)
        {
          composite = this.GetSharedBehaviour<UnityDefaultQuestComposite>();
        }
        else if (tileObjectItem.Definition.Id == 5185)
        {
          composite = this.GetSharedBehaviour<UnityMarketPlaceBuildingBehaviour>();
        }
        else
        {
          composite = this.GetSharedBehaviour<UnityDefaultQuestComingSoonComposite>();
        }
      }
      else if (tileObjectItem.Definition.Family == Family.IdleBuildingQuestBuildingDefault)
      {
        // This family has no fallback branch, so an item that matches none of its three checks
        // leaves composite null.
        if (tileObjectItem.Definition.Id == 5314)
        {
          composite = this.GetSharedBehaviour<UnityDefaultQuestWizardTowerComposite>();
        }
        else if (tileObjectItem.Definition.Id == 5349)
        {
          composite = this.GetSharedBehaviour<UnityDefaultQuestSwampCottageComposite>();
        }
        else if (tileObjectItem.Definition.IdentificationName == za.bhw.iL())
        {
          composite = this.GetSharedBehaviour<UnityDefaultBirdcageComposite>();
        }
      }
      else if (family == Family.IdleBuildingPatch ||
          family == Family.IdleBuildingPatchRefresh)
      {
        composite = this.GetSharedBehaviour<UnityDefaultPatchComposite>();
      }
      else if (family == Family.TileObjectBuildingSites)
      {
        // ConstructionSite default
        composite = this.GetSharedBehaviour<UnityDefaultBuildingSiteComposite>();
      }
      else if (family == Family.TileObjectBuildingSiteStatic)
      {
        // ConstructionSiteStatic default
        composite = this.GetSharedBehaviour<UnityDefaultBuildingSiteStaticComposite>();
      }
      else
      {
        composite = this.GetSharedBehaviour<UnityDefaultEmptyComposite>();
      }

      // Skipped only in that unmatched case, and the item then gets no tree from here.
      if (null != composite)
      {
        behaviourTreesViewComponent.SetComposite(tileObjectItem, composite);
      }
    }

    private void RemoveTileObjectBehaviourTree(TileObjectItem tileObjectItem)
    {
      this.behaviourTreesViewComponent.RemoveComposite(tileObjectItem);
    }

    /// <summary>
    /// Gates UseAsset: assets are only swapped for items that have a tree.
    /// </summary>
    private bool HasTileObjectBehaviourTree(TileObjectItem tileObjectItem)
    {
      return this.behaviourTreesViewComponent.HasComposite(tileObjectItem);
    }

    /// <summary>
    /// Runs for each finished representation load. It first announces the new display object, then
    /// sends a FireEvent notification, which is one of the IDs this mediator registers and whose
    /// branch passes RepresentationLoadedEvent to the item's tree.
    /// </summary>
    private void OnRepresentationLoaded(object sender, UnityTileObjectMainViewComponent.LoadedEventArgs e)
    {
      this.GetView().NotifyObservers(new UnityDisplayObjectChangedNotification() { Item = e.Item, DisplayObject = e.Display });
      this.GetView().NotifyObservers(new UnityTileObjectFireEventNotification()
      {
        BehaviourTreeEvent = new RepresentationLoadedEvent() { Item = e.Item },
        Item = e.Item
      });
    }
  }
}
