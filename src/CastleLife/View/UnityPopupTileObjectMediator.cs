/*
 * Mediator for tile object popups. It keeps a list of popup components, routes their events into a
 * queued behaviour tree, and turns user requests into controller notifications. OnRegister must
 * run before anything uses the tree, because it makes this mediator the behaviour's default and
 * wraps the behaviour in a queued executer that OnTick advances. CreateNewView builds a component
 * through the delegate, wires its events and opens it. The teardown methods unwire the same
 * handlers before closing. Update calls go to the last component in the list, and offer requests
 * from components come back through OnRequestCreateOffers into the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Resource;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
  public sealed class UnityPopupTileObjectMediator : UnityMediator<UnityPopupTileObjectMediator>
  {
    // MARK: -

    private readonly Func<string, UnityPopupTileObjectMediator, string, RootItem, IUnityUIViewComponent> viewComponentDelegate;
    /// <summary>
    /// Supplies the behaviour tree and receives this mediator as its DefaultItemMediator in
    /// OnRegister.
    /// </summary>
    private readonly Model.Behaviour.UIPopupItemInfoBehaviourBase behaviour;

    /// <summary>
    /// Stays null until OnRegister runs. Until then notifications are dropped, and calls that use tree
    /// directly would throw.
    /// </summary>
    private QueuedTreeExecuter tree;
    private List<UnityPopupTileObjectComponentBase> viewComponents;
    /// <summary>
    /// The tile object item most recently passed to CreateNewView. Offer creation, execution and
    /// the other notifications use it as owner or actor, so with several components open they all
    /// refer to that latest item.
    /// </summary>
    private RootItem view;

    // MARK: -

    public UnityPopupTileObjectMediator(Func<string, UnityPopupTileObjectMediator, string, RootItem, IUnityUIViewComponent> vvcDelegate, Model.Behaviour.UIPopupItemInfoBehaviourBase behaviour) : base()
    {
      this.viewComponents = new List<UnityPopupTileObjectComponentBase>();

      this.viewComponentDelegate = vvcDelegate;
      this.behaviour = behaviour;
    }

    // MARK: -

    internal List<UnityPopupTileObjectComponentBase> viewComponentsComputed { get { return this.viewComponents; } private set { this.viewComponents = value; } }

    public RootItem viewComputed { get { return this.view; } private set { this.view = value; } }

    // MARK: -

    public override void RegisterNotificationInterests()
    {
      // These notification IDs are the ones this mediator subscribes to. HandleNotification wraps
      // each one in a NotificationEvent for the behaviour tree.
      this.GetView().RegisterMediator(this, new string[]
      {
        CustomNotificationBase<UnityOpenPopupTileObjectNotification>.ID,
        CustomNotificationBase<OfferCreatedNotification>.ID,
        CustomNotificationBase<OfferExecutedNotification>.ID,
        CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID,
        CustomNotificationBase<UnityDefaultCustomEventNotification>.ID,
      });
    }

    public override void HandleNotification(IViewNotification notification)
    {
      // A notification that arrives before OnRegister has built the tree is dropped. It is not queued.
      if (null != this.tree)
      {
        this.tree.ExecTree(new NotificationEvent {Notification = notification});
      }
    }
    
    // MARK: -

    public override void OnRegister()
    {
      this.behaviour.DefaultItemMediator = this;
      // DefaultItemMediator is set before the tree is built. Loaded is called last, once
      // notifications can be handled.
      this.tree = new QueuedTreeExecuter(new TreeExecuter(this.behaviour.Behaviour), this.OnTick); 
      base.Loaded();
    }

    // MARK: -

    internal void CreateNewView(string vv, string asset, RootItem parent, I18nPlaceholders placeholders)
    {
      // A parent that is not a TileObjectItem is ignored: no component is created and viewComputed
      // keeps its previous value.
      if (parent is TileObjectItem)
      {
        this.viewComputed = parent;
        
        var viewComponent = viewComponentDelegate(vv, this, asset, parent) as UnityPopupTileObjectComponentBase;
        viewComponent.OnEvent += new EventHandler<Life.Unity.Model.ViewEventArguments>(OnRequestViewEvent);
        viewComponent.OnRequestOffers += new EventHandler<UnityPopupTileObjectComponentBase.RequestOffersEventArgs>(OnRequestCreateOffers);
        viewComponent.SetPlaceholders(placeholders);
        this.viewComponentsComputed.Add(viewComponent);  
        // Open runs only after the handlers are attached, because Open calls RequestOffers, which
        // may raise OnRequestOffers straight away.
        viewComponent.Open();
      }
    }

    internal void CreateToolbarSubView(TileObjectItem item)
    {
      if (0 < this.viewComponentsComputed.Count) 
      {
        var toolbarViewComponents =
          from pac in this.viewComponentsComputed where pac.tileObjectItemComputed == item select pac;
        // Closes and removes every component whose item equals the given item. ToList takes a
        // snapshot of the query so the list can change inside the loop.
        foreach (var tovc in  toolbarViewComponents.ToList()) 
        {
          this.viewComponentsComputed.Remove(tovc);
          // Removing with new delegate instances works because delegate equality compares the
          // target and the method.
          tovc.OnEvent -= new EventHandler<Life.Unity.Model.ViewEventArguments>(OnRequestViewEvent);
          tovc.OnRequestOffers -= new EventHandler<UnityPopupTileObjectComponentBase.RequestOffersEventArgs>(OnRequestCreateOffers);
          tovc.Close();
        }
      }
    }
    
    internal void DestroyTool()
    {
      if (0 < this.viewComponentsComputed.Count) 
      {
        // Only the last component in the list is closed.
        var toolbarViewComponent = this.viewComponentsComputed.Last();
        this.viewComponentsComputed.Remove(toolbarViewComponent);
        toolbarViewComponent.OnEvent -= new EventHandler<Life.Unity.Model.ViewEventArguments>(OnRequestViewEvent);
        toolbarViewComponent.OnRequestOffers -= new EventHandler<UnityPopupTileObjectComponentBase.RequestOffersEventArgs>(OnRequestCreateOffers);
        toolbarViewComponent.Close();  
      }
    }
    
    internal void OnRequestDestroyView()
    {
      while (0 < this.viewComponentsComputed.Count) 
      {
        // Each pass removes at least the first component, because its own item matches, so the
        // loop ends. For example, components for A, B, A are cleared in two passes, and the first
        // pass removes both A entries.
        this.CreateToolbarSubView(viewComponentsComputed[0].tileObjectItemComputed);
      }
    }

    private void OnRequestCreateOffers(object sender, UnityPopupTileObjectComponentBase.RequestOffersEventArgs e)
    {
      // The requesting component is passed as the event's sender, with viewComputed as the single
      // owner.
      tree.ExecTree(new CreateOfferItemsEvent(e.OffersReceived, new RootItem[] {this.viewComputed}, sender));
    }
    
    internal void UpdateList(ICollection<OfferItem> updatedItems)
    {
      // With no components, the updated items are dropped.
      if (0 < this.viewComponentsComputed.Count) 
      {
        var toolbarViewComponent = this.viewComponentsComputed.Last();
          toolbarViewComponent.SetOffers(updatedItems);  
      }
    }
    
    internal void OnUpdateOffer(OfferItem offerItem, RootItem owner, object obj)
    {
      if (0 < this.viewComponentsComputed.Count) 
      {
        var toolbarViewComponent = this.viewComponentsComputed.Last();
          toolbarViewComponent.UpdateOffer(offerItem, owner, obj);
      }
    }

    internal void OnUpdateView(TileObjectItem item, TileObjectViewState state)
    {
      // Any state other than WaitForHarvestHalf, WaitForHarvestFull and Producing closes the
      // item's components. Separately, if item.C() returns WaitForHarvestFull, they are closed as
      // well, even when the passed state is one of those three.
      if (state != TileObjectViewState.WaitForHarvestHalf 
          && state != TileObjectViewState.WaitForHarvestFull 
            && state != TileObjectViewState.Producing)
      {
        CreateToolbarSubView(item);
      }

      if (item.C() == TileObjectViewState.WaitForHarvestFull)
      {
        CreateToolbarSubView(item);
      }
    }

    private void OnRequestViewEvent(object sender, ViewEventArguments e)
    {
      tree.ExecTree(e);
    }

    internal void OnExecuteOffer(OfferItem offerItem, IBehaviourTreeEvent eventToFire)
    {
      // When the execute callback runs, whatever its success value, the given tree event is fired
      // on viewComputed through a second notification.
      this.GetController().SendNotification(new OfferExecuteNotification
                    {
                      OfferItem = offerItem,
                      Callback = (success, items) =>
                        {
                          this.GetController().SendNotification(new BehaviourFireEventRegisteredNotification
                                        {
                                          BehaviourActor = this.viewComputed,
                                          BehaviourTreeEvent = eventToFire,
                                        });
                        },
                      Owner = this.viewComputed,
                    });
    }

    private void OnTick(QueuedTreeExecuter treeExecuter)
    {
      // Advances the queue while contexts wait in it.
      if (!treeExecuter.IsQueueEmpty)
      {
        treeExecuter.Exec();
      }
    }

    internal void OnRequestOfferConstructPlot(OfferItem offerItem)
    {
      // Only OfferConstruct offers pass this check. The replacement targets viewComputed on the
      // playfield item taken from the PlayfieldProxy.
      if (((EntityDefinitionBase)offerItem.e()).Family != Family.OfferConstruct) throw new ArgumentException(za.bhw.Jk());

      this.GetController().SendNotification(new PlayfieldTileObjectReplaceOfferNotification
                    {
                      OfferItem = offerItem,
                      PlayfieldItem = ((CustomMediator<UnityPopupTileObjectMediator>)this).GetProxy<PlayfieldProxy>().c(),
                      ReplaceTileObjectItem = this.viewComputed as TileObjectItem,
                    });
    }

    internal void OnRequestOfferProduce(OfferItem offerItem)
    {
      if (((EntityDefinitionBase)offerItem.e()).Family != Family.OfferProduce) throw new ArgumentException(za.bhw.Jk());

      // Precondition: viewComputed is a HarvestBuildingItem, because the result of the as cast is
      // used directly.
      var harvestBuilding = this.viewComputed as HarvestBuildingItem;
      var offerHarvestBuilding = harvestBuilding.A(offerItem.e());
      
      this.GetController().SendNotification(new PlayfieldHarvestBuildingExecuteProduceOfferNotification
                    {
                      OfferItem = offerItem,
                      OfferHarvestBuildingItem = offerHarvestBuilding,
                      ParentHarvestBuildingItem = harvestBuilding,
                    });
    }

    internal void OnRequestOfferGamble(OfferItem offerItem)
    {
      Action<object, ViewEventArguments> onRequestOfferGambleCompletion = (snds, args) =>
        {
          // Only an Apply action on the prompt books the widget and then closes every component.
          if (args.Action == ViewEventAction.Apply)
          {
            this.GetController().SendNotification(new PlayfieldTileObjectBookWidgetNotification { OfferItem = offerItem, Owner = this.viewComputed as TileObjectItem });
            this.OnRequestDestroyView();
          }
        };

      ((INotifier)this.GetView()).NotifyObservers(
        new UnityOpenPromptNotification(
          new UnityPromptOfferItemViewComponent(
            this,
            this.Facade,
            za.bhw.JL(),
            offerItem,
            onRequestOfferGambleCompletion),
            this,
            null));
    }

    internal void OnRequestDestruct(WidgetItem item)
    {
      // Picks the first OfferDestruct offer whose c() result contains the widget's definition and
      // for which A passes with the item's manager. When there is none, no prompt is shown.
      var destructOffer = item.Definition.Manager.Offers
                            .GetByFamily(Family.OfferDestruct)
                            .FirstOrDefault(
                              o => o.c().Contains(item.Definition) &&
                                   o.A(((EntityItemBase)item).Manager, new Family[0]));

      if (null == destructOffer) return;

      Action<OfferItem> onOfferReceived = (OfferItem offer) =>
        {
          if (offer.B() == OfferState.OK)
          {
            this.GetController().SendNotification(new PlayfieldTileObjectRemoveWidgetNotification {OfferItem = offer, Owner = this.viewComputed as TileObjectItem, WidgetItem = item} );
          }
        };
        
      Action<object, ViewEventArguments> onRequestOfferDestructCompletion = (snds, args) =>
        {
          if (args.Action != ViewEventAction.Apply) return;

          // On Apply, two notifications go out in this order. The first creates the destruct
          // offer, whose callback removes the widget only when B() reports OfferState.OK. The
          // second is a debit carrying the item's an value.
          this.GetController().SendNotification(new OfferCreateSingleNotification
                              {
                                Definition = destructOffer,
                                Owner = this.viewComputed,
                                Callback = onOfferReceived,
                              });
          
          this.GetController().SendNotification(new PlayerDebitSingleNotification 
                              { 
                                ItemId = ((EntityItemBase)item).an,
                              });
        };

      // Four placeholders are filled from values looked up through the facade, and then given to a
      // simple prompt that uses the completion handler above.
      var placeholders = new I18nPlaceholders(new I18nPlaceholders[0]);
      placeholders.Set(za.bhw.IN(), ((Life.Model.ViewProxy)this.Facade).d().GetValue(za.bhw.Jl()));
      placeholders.Set(za.bhw.IO(), ((Life.Model.ViewProxy)this.Facade).d().GetValue(za.bhw.JM()));
      placeholders.Set(za.bhw.IW(), ((Life.Model.ViewProxy)this.Facade).d().GetValue(za.bhw.fm()));
      placeholders.Set(za.bhw.IP(), ((Life.Model.ViewProxy)this.Facade).d().GetValue(za.bhw.fN()));

      ((INotifier)this.GetView())
        .NotifyObservers(
          new UnityOpenPromptNotification(
              new UnityPromptSimpleViewComponent(
                this,
                this.Facade,
                za.bhw.Iu(),
                null,
                placeholders,
                onRequestOfferDestructCompletion),
                this,
            null)); 
    }

    internal void OnRequestOfferShareUpdate(OfferItem item, float share)
    {
      this.GetController().SendNotification(new OfferUpdateSingleNotification
      {
        OfferItem = item,
        Share = share,
      });
    }

    internal void OnRequestOfferUpdate(OfferItem offerItem)
    {
      this.GetController().SendNotification(new OfferUpdateSingleNotification
      {
        OfferItem = offerItem,
        Callback = this.OnOfferUpdated,
      });
    }

    private void OnOfferUpdated(OfferItem offerItem)
    {
      // After an update completes, the offer is executed through the tree with an ApplyEvent as
      // its inner event.
      var evt = new ExecuteOfferEvent();
      evt.OfferItem = offerItem;
      evt.InnerEvent = new ApplyEvent();
      this.tree.ExecTree(evt);
    }

    internal void OnInvokeFastForwardHarvest(OfferItem offerItem)
    {
      var evt = new ExecuteOfferEvent();
      evt.OfferItem = offerItem;
      // The boost factor is the By value of the BoosterDefinition obtained from offerItem.e().B().
      evt.InnerEvent = new BoostEvent { BoostFactor = (offerItem.e().B() as BoosterDefinition).By }; 
      tree.ExecTree(evt);
    }
  }
}
