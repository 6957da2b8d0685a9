////////////////////////////////////////////////////////////////////////////////
namespace CastleLife.View
{
	
  
  ////////////////////////////////////////////////////////////////////////////////
  using System;
  using System.Collections.Generic;
  
  ////////////////////////////////////////////////////////////////////////////////
  using CastleLife.Model;
  using Life.Controller;
  using Life.Model;
  using Life.Model.Data;
  using Life.Unity.Common.Mvc;
  using Life.Unity.Model;
  using Life.Unity.Utility;
  using Life.Unity.View;
  using Common.Linq;
  using Common.Mvc;

  ////////////////////////////////////////////////////////////////////////////////
  sealed class CampaignMediator : UnityMediator<CampaignMediator>
  {
    ////////////////////////////////////////////////////////////////////////////////
    public CampaignMediator(UpdateHandler updateHandler)
    {
      this.updateHandler = updateHandler;

      // Item types whose appearance in a user update means the set of active campaigns may have
      // changed; IsCampaignDataType checks against them.
      this.campaignItemTypes = new Type[] { typeof(CampaignItem), typeof(CampaignFloatingItem) };
    }
    
    
    
    ////////////////////////////////////////////////////////////////////////////////
    public override void OnRegister(
      )
    {
      // Subscribes to five notifications. View start and campaign-related user updates refresh the
      // active set, tile object state changes may complete campaigns, payment replies fill in
      // offer products, and open requests show the dialogue.
      GetView().RegisterMediator(this, 
        ViewStartedNotification.ID,
        UserUpdateManagerEntryNotification.ID,
        PlayfieldTileObjectViewStateChangedNotification.ID,
        PaymentRetrievedNotification.ID,
        CampaignOpenNotification.ID);
    }

    ////////////////////////////////////////////////////////////////////////////////
    public override void HandleNotification(
      IViewNotification notification)
    {
      if (UserUpdateManagerEntryNotification.ID == notification.GetID())
      {
        UserUpdateManagerEntryNotification userUpdateNotification = notification as UserUpdateManagerEntryNotification;
        // Only updates that touch CampaignItem or CampaignFloatingItem trigger a refresh; updates
        // to other item types are ignored.
        if (Enumerable.Any(userUpdateNotification.AffectedItemTypes, this.IsCampaignDataType))
        {
          this.UpdateActiveCampaignItems();
        }
      }
      else if (PlayfieldTileObjectViewStateChangedNotification.ID == notification.GetID())
      {
        PlayfieldTileObjectViewStateChangedNotification viewStateNotification = notification as PlayfieldTileObjectViewStateChangedNotification;
        // A change to a tile object's view state can complete any active campaign that observes
        // its definition; each completed campaign is deactivated.
        this.EvaluateCampaignsForRootDefinition(viewStateNotification.TileObjectItem.Definition);
      }
      else if (PaymentRetrievedNotification.ID == notification.GetID())
      {
        PaymentRetrievedNotification paymentRetrievedNotification = notification as PaymentRetrievedNotification;
        // Only replies to the PaymentRetrieveNotification sent by OpenCampaign carry a
        // CampaignData owner; replies with any other owner are ignored here.
        CampaignData data = paymentRetrievedNotification.Owner as CampaignData;
        if (null != data)
        {
          data.SetPaymentProducts(paymentRetrievedNotification.PaymentProducts, paymentRetrievedNotification.Result);
        }
      }
      else if (CampaignOpenNotification.ID == notification.GetID())
      {
        CampaignOpenNotification campaignNotification = notification as CampaignOpenNotification;
        this.OpenCampaign(campaignNotification.Campaign, campaignNotification.CustomAsset);
      }
      else if (ViewStartedNotification.ID == notification.GetID())
      {
        this.UpdateActiveCampaignItems();
      }
    }
    


    ////////////////////////////////////////////////////////////////////////////////
    public override void Initialize(
      )
    {
      // Schedules UpdateHandler at updateInterval (1), so the active campaign set is re-checked
      // periodically and not only when a notification arrives.
      this.updateHandler.Register(this.UpdateHandler, this.updateInterval, 0f, 0);
        
      base.Initialize();
    }

    ////////////////////////////////////////////////////////////////////////////////
    public override void OnRemove(
      )
    {
      this.updateHandler.Unregister(this.UpdateHandler);
      
      this.ResetViewComponent();

      
      base.OnRemove();
    }



    ////////////////////////////////////////////////////////////////////////////////
    private void UpdateActiveCampaignItems(
      )
    {
      // Collected into a list first, because DeactivateCampaignItem removes keys from
      // activeCampaigns and removing while enumerating its Keys would throw. An item is out of
      // date once Facade.ModelProxy.L() no longer contains it.
      List<CampaignItem> outdatedCampaigns = 
        Enumerable.ToList(Enumerable.Where(this.activeCampaigns.Keys, this.IsCampaignItemOutOfDate));
      
      foreach (CampaignItem campaignItem in outdatedCampaigns)
      {
        this.DeactivateCampaignItem(campaignItem);
      }
                
      
      // Example: L() yields A, B and C, and activeCampaigns holds A and D. D was deactivated above
      // and A is skipped as already active. B and C are activated only if their definitions report
      // IsActive.
      IEnumerable<CampaignItem> activatableItems = Enumerable.Where(Facade.ModelProxy.L(), this.IsCampaignItemInactive);
      activatableItems = Enumerable.Where(activatableItems, this.IsCampaignDefinitionActive);
      
      foreach (CampaignItem campaignItem in activatableItems)
      {
        this.ActivateCampaignItem(campaignItem);
      }
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    private void ActivateCampaignItem(
      CampaignItem campaignItem)
    {
      // build up state change dictionary, for updating after state changes
      CampaignData activeCampaignData = new CampaignData(campaignItem, new OfferItem[0]);
      // The data starts with no offers and OpenCampaign fills them later. It is indexed under
      // every RootDefinition that any requirement observes, so EvaluateCampaignsForRootDefinition
      // finds it when that definition's tile object changes state.
      foreach (RequirementDefinition requirementDefinition in campaignItem.Definition.Requirements)
      {
        foreach (RootDefinition rootDefinition in requirementDefinition.ObserveDefinitions)
        {
          if (false == this.stateChangeDefinitions.ContainsKey(rootDefinition))
          {
            this.stateChangeDefinitions.Add(rootDefinition, new List<CampaignData>());
          }
          
          // Prevents a second entry when two requirements observe the same definition, so the data
          // appears at most once per list.
          if (false == this.stateChangeDefinitions[rootDefinition].Contains(activeCampaignData))
          {
            this.stateChangeDefinitions[rootDefinition].Add(activeCampaignData);
          }
        }
      }
      
      // Add throws for an item that is already active; the caller filters with
      // IsCampaignItemInactive first.
      this.activeCampaigns.Add(campaignItem, activeCampaignData);
      

      CampaignBecameActiveNotification becameActiveNotification = new CampaignBecameActiveNotification()
      {
        Campaign = campaignItem
      };
      
      GetView().NotifyObservers(becameActiveNotification);
    }

    ////////////////////////////////////////////////////////////////////////////////
    private void DeactivateCampaignItem(
      CampaignItem campaignItem)
    {
      if (null == campaignItem)
      {
        // A null item is ignored with no notification.
        return;
      }
      
      
      // campaignItem must already be a key of activeCampaigns, otherwise the indexer throws
      // KeyNotFoundException. Both callers take the item from the indexes this class keeps in
      // step.
      CampaignData deactivateCampaignData = this.activeCampaigns[campaignItem];

      // remove from state change dictionary
      foreach (var kvPair in stateChangeDefinitions)
      {
        // A list emptied this way stays in stateChangeDefinitions under its RootDefinition. Only
        // the list contents change, not the dictionary, so iterating the dictionary here is
        // allowed.
        if (kvPair.Value.Contains(deactivateCampaignData))
        {
          kvPair.Value.Remove(deactivateCampaignData);
        }
      }

      // close the dialogue, if it is currently displaying this campaign
      if (this.viewComponent != null && deactivateCampaignData == this.viewComponent.Data)
      {
        // Closes the dialogue only when it shows this campaign's data; a dialogue for another
        // campaign stays open.
        this.ResetViewComponent();
      }


      this.activeCampaigns.Remove(campaignItem);

      CampaignBecameInactiveNotification becameInActiveNotification = new CampaignBecameInactiveNotification()
      {
        Campaign = campaignItem
      };
      
      // Observers get the item after it has been removed from both indexes and its dialogue has
      // been closed.
      GetView().NotifyObservers(becameInActiveNotification);
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    private void OpenCampaign(
      CampaignItem campaignData,
      string customAsset)
    {
      // Requests for campaigns that are not currently active are ignored.
      if (false == this.activeCampaigns.ContainsKey(campaignData))
      {
        return;
      }
      
      CampaignData data = this.activeCampaigns[campaignData];
      // Only one dialogue is shown at a time; while viewComponent exists, a further open request
      // does nothing.
      if (null == viewComponent)
      {
        // evaluate with user which offers are (still) available to him and which should be seen in this campaign
        List<OfferDefinition> eligibleOffers =
          Enumerable.ToList(Enumerable.Where(Facade.Definitions.Offers.Entries, p_ => Enumerable.Any(p_.Requirements, r_ => r_.ObserveDefinitions.Contains(data.Campaign.Definition) || Enumerable.Any(r_.SubRequirements, re_ => re_.ObserveDefinitions.Contains(data.Campaign.Definition))) ));

        bool showTeaser = true;
        // When no offer definition observes this campaign, no offers are requested, showTeaser
        // stays true and the teaser asset is used.
        if (0 < eligibleOffers.Count)
        {
          OfferCreateListNotification offerCreateNotication = new OfferCreateListNotification()
          {
            Definitions = eligibleOffers,
            Callback = (p_) =>
            {
              // The callback keeps offer items that are not in the NoRequirements state and stores
              // them in the data. It clears showTeaser when any remain, which selects the window
              // asset instead of the teaser.
              IEnumerable<OfferItem> filteredOfferItems =
                Enumerable.Where(p_, p_op => false == (OfferState.NoRequirements == p_op.State));
              
              data.SetOffers(filteredOfferItems);

              // check if we even have visible offer items
              showTeaser = false == Enumerable.Any(filteredOfferItems);
            }
          };
          
          this.GetController().SendNotification(offerCreateNotication);
        }
        
        
        // create & display campaign
        string dialogueAsset = false == String.IsNullOrEmpty(customAsset) ? customAsset : campaignData.Definition.Asset;
        
        // Example: with customAsset empty and a definition Asset of "Spring", the teaser file is
        // "LifeTeaserSpring" and the window file is "LifeWindowSpring". A non-empty customAsset
        // replaces "Spring" in both.
        if (showTeaser)
        {
          this.viewComponent = new CampaignViewComponent(Facade, String.Format(this.formatFilenameTeaser, dialogueAsset), data);
        }
        else
        {
          this.viewComponent = new CampaignViewComponent(Facade, String.Format(this.formatFilenameWindow, dialogueAsset), data);
        }

        
        // check for any pending paymentproducts & retrieve them
        List<OfferItem> paymentOffers = Enumerable.ToList(Enumerable.Where(data.Offers, p_=> OfferState.RequiresPayment == p_.State));
        // Offers that still require payment trigger a product lookup. The reply comes back as a
        // PaymentRetrievedNotification owned by this CampaignData and is applied in
        // HandleNotification.
        if (0 < paymentOffers.Count)
        {
          PaymentRetrieveNotification paymentNotification = new PaymentRetrieveNotification()
          {
            OfferItems = paymentOffers,
            Owner = data
          };
          
          this.GetController().SendNotification(paymentNotification);
        }
        
        // Subscribed after construction, so dialogue actions reach HandleEvent.
        this.viewComponent.OnEvent += this.HandleEvent;
      }
    }
    




    ////////////////////////////////////////////////////////////////////////////////
    private void ResetViewComponent(
      )
    {
      // Does nothing when no dialogue is open. Nulling the field lets OpenCampaign create a new
      // dialogue later.
      if (null != viewComponent)
      {
        this.viewComponent.Dispose();
        this.viewComponent = null;
      }
    }



    ////////////////////////////////////////////////////////////////////////////////
    private void PreselectOfferCategory(
      CampaignData campaignData)
    {
      if (null == campaignData)
      {
        return;
      }

      // we want to preselect an offer category
      // the first offer with a new tileobject or inherenceshops as target is what we use
      OfferItem selectOfferItem = Enumerable.FirstOrDefault(campaignData.Offers, p_ => p_.Definition.ReferencedItem is TileObjectDefinition && Enumerable.Any(p_.Definition.c(), s_ => Family.InherenceShop == s_.Family));
      // Falls back to the first offer with an InherenceShop entry when no offer targets a tile
      // object definition.
      if (null == selectOfferItem)
      {
        selectOfferItem = Enumerable.FirstOrDefault(campaignData.Offers, p_ => Enumerable.Any(p_.Definition.c(), s_ => Family.InherenceShop == s_.Family));
      }
      
      if (null == selectOfferItem)
      {
        return;
      }
      
      // Stops without closing the dialogue when the chosen offer's InherenceShop entry is not an
      // InherenceDefinition.
      InherenceDefinition shopDefinition = this.GetInherenceDefinitionByOfferItemId(selectOfferItem);
      if (null == shopDefinition)
      {
        return;
      }
      
      
      // close it, shop needs a little moment
      this.ResetViewComponent();

      
      // Enumerable.First throws when the chosen offer definition's e() is empty, so that offer
      // needs at least one element there.
      UnityShopEventNotification shopNotification = new UnityShopEventNotification()
      {
        Event = ViewEventAction.SelectCategory,
        ShopDefinition = shopDefinition,
        ObjectParameters = new object[] { Enumerable.First(selectOfferItem.Definition.e()) }
      };
      
      GetView().NotifyObservers(shopNotification);
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    private void DisplayShopViaCampaign(
      ViewEventArguments arguments,
      CampaignData campaignData)
    {
      // The dialogue passes either an OfferItem or a PaymentProduct. For a product, the matching
      // offer is looked up by PaymentIdentifier.
      OfferItem offerItem = arguments.ObjectParameter as OfferItem;
      PaymentProduct paymentProduct = null;
      if (null == offerItem)
      {
        paymentProduct = arguments.ObjectParameter as PaymentProduct;
        // Single throws unless exactly one offer in the campaign data has this PaymentIdentifier.
        offerItem = Enumerable.Single(campaignData.Offers, op_ => String.Compare(op_.Definition.PaymentIdentifier, paymentProduct.PaymentIdentifier) == 0);
      }
      
      InherenceDefinition shopDefinition = this.GetInherenceDefinitionByOfferItemId(offerItem);
      if (null == shopDefinition)
      {
        return;
      }

      // The payment product, when there is one, is sent in place of the offer item; Owner marks
      // this mediator as the sender.
      UnityShopEventNotification shopNotification = new UnityShopEventNotification()
      {
        Event = ViewEventAction.SelectItem,
        ObjectParameters = new object [] { paymentProduct ?? (object)offerItem },
        ShopDefinition = shopDefinition,
        Owner = this
      };
      
      GetView().NotifyObservers(shopNotification);
    }
    
    
    
    ////////////////////////////////////////////////////////////////////////////////
    private void EvaluateCampaignsForRootDefinition(
      RootDefinition rootDefinition)
    {
      // Created only when a campaign is found completed, so the usual case allocates nothing.
      List<CampaignData> stateChangedCampaigns = null;
      
      if (this.stateChangeDefinitions.ContainsKey(rootDefinition))
      {
        foreach (CampaignData campaignData in this.stateChangeDefinitions[rootDefinition])
        {
          // Skips data already collected in this pass.
          if (null != stateChangedCampaigns &&
            stateChangedCampaigns.Contains(campaignData))
          {
            continue;
          }
          
          if (campaignData.Campaign.Definition.IsCompleted(Facade.ModelProxy))
          {
            if (null == stateChangedCampaigns)
            {
              stateChangedCampaigns = new List<CampaignData>();
            }
            
            stateChangedCampaigns.Add(campaignData);
          }
        }
      }
      
      if (null != stateChangedCampaigns)
      {
        // Deactivation runs after the scan because DeactivateCampaignItem removes entries from the
        // very list being enumerated above, which would throw mid-loop.
        foreach (CampaignData campaignData in stateChangedCampaigns)
        {
          this.DeactivateCampaignItem(campaignData.Campaign);
        }
      }
    }



    ////////////////////////////////////////////////////////////////////////////////
    // mediator own methods
    ////////////////////////////////////////////////////////////////////////////////
    private void HandleEvent(
      object sender,
      ViewEventArguments e)
    {
      // Read once before the switch, since the handlers below can set this.viewComponent to null.
      CampaignViewComponent component = this.viewComponent;
      switch(e.Action)
      {
        case ViewEventAction.Close:
          this.ResetViewComponent();
          break;
        
        case ViewEventAction.Open:
          this.PreselectOfferCategory(component.Data);
          break;
        
        case ViewEventAction.SelectItem:
          this.DisplayShopViaCampaign(e, component.Data);
          break;
          
        // Any other action is forwarded as a UnityDefaultCustomEventNotification with its
        // Parameter. ChartBoostMediator, for one, reacts when Parameter is "OpenMoreGames".
        default:
          UnityDefaultCustomEventNotification customEventNotification = new UnityDefaultCustomEventNotification()
          {
            Event = e.Action,
            Parameter = e.Parameter,
            ObjectParameters = new object[] { e.ObjectParameter }
          };
    
          GetView().NotifyObservers(customEventNotification);
          break;
      }
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    // Registering on the view already ran Initialize, which set up the one second UpdateHandler;
    // nothing is left to set up here.
    internal void SetupHandler(
      )
    {
    }

    ////////////////////////////////////////////////////////////////////////////////
    private void UpdateHandler(
      float delta)
    {
      // Each tick does the same refresh as ViewStartedNotification: it drops items gone from the
      // model and activates newly eligible ones.
      this.UpdateActiveCampaignItems();
    }
    
    ////////////////////////////////////////////////////////////////////////////////
    // various helpers
    ////////////////////////////////////////////////////////////////////////////////
    private InherenceDefinition GetInherenceDefinitionByOfferItemId(
      OfferItem offerItem)
    {
      if (null == offerItem)
      {
        return null;
      }
      
      // Takes the first InherenceShop-family entry from the offer definition's c(). The result is
      // null when there is none or when that entry is not an InherenceDefinition.
      InherenceDefinition inherenceDefinition = Enumerable.FirstOrDefault(offerItem.Definition.c(), p_ => Family.InherenceShop == p_.Family) as InherenceDefinition;
      if (null == inherenceDefinition)
      {
        return null;
      }
      
      return inherenceDefinition;
    }
    
    
    ////////////////////////////////////////////////////////////////////////////////
    private bool IsCampaignDataType(
      Type type)
    {
      return Enumerable.Contains(this.campaignItemTypes, type);
    }
    
    private bool IsCampaignItemOutOfDate(
      CampaignItem campaignItem)
    {
      // Scans the whole L() sequence on each call, so one refresh performs one scan per active
      // campaign.
      return false == Enumerable.Contains(Facade.ModelProxy.L(), campaignItem);
    }
    
    private bool IsCampaignItemInactive(
      CampaignItem campaignItem)
    {
      return false == Enumerable.Any(this.activeCampaigns.Keys, p_ => p_ == campaignItem);
    }

    private bool IsCampaignDefinitionActive(
      CampaignItem campaignItem)
    {
      return campaignItem.Definition.IsActive(Facade.ModelProxy);
    }
    

    ////////////////////////////////////////////////////////////////////////////////
    // mediator members
    ////////////////////////////////////////////////////////////////////////////////
    private readonly string formatFilenameWindow = "LifeWindow{0}";
    /// <summary>
    /// Format strings for the two dialogue assets; {0} receives the custom or definition asset
    /// name.
    /// </summary>
    private readonly string formatFilenameTeaser = "LifeTeaser{0}";
    
    private readonly Type[] campaignItemTypes;
    /// <summary>
    /// The single open campaign dialogue, or null. Its Data tells which campaign it shows.
    /// </summary>
    private CampaignViewComponent viewComponent = null;
    private readonly UpdateHandler updateHandler;
    
    private readonly float updateInterval = 1f;
    /// <summary>
    /// Maps each active campaign item to the CampaignData built for it in ActivateCampaignItem. The
    /// dialogue and the state-change index share these same data objects.
    /// </summary>
    private readonly Dictionary<CampaignItem, CampaignData> activeCampaigns = new Dictionary<CampaignItem, CampaignData>();
    /// <summary>
    /// Reverse index from each observed RootDefinition to the active campaign data whose
    /// requirements observe it. ActivateCampaignItem and DeactivateCampaignItem keep it in step
    /// with activeCampaigns.
    /// </summary>
    private readonly Dictionary<RootDefinition, List<CampaignData>> stateChangeDefinitions = new Dictionary<RootDefinition, List<CampaignData>>();
  }

}
////////////////////////////////////////////////////////////////////////////////
