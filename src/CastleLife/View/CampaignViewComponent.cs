////////////////////////////////////////////////////////////////////////////////
namespace CastleLife.View
{
  ////////////////////////////////////////////////////////////////////////////////
  using System;
  using System.Collections.Generic;
  using Common.Linq;



  ////////////////////////////////////////////////////////////////////////////////
  using Life.Unity.Model;
  using Life.Unity.Utility;
  using Life.Unity.View;
  using Life.Model;
  using Life.Model.Data;
  using Life.Controller;



  ////////////////////////////////////////////////////////////////////////////////
  public sealed class CampaignViewComponent : UnityUIViewComponentBase
  {
    ////////////////////////////////////////////////////////////////////////////////
    public CampaignViewComponent(
      UnityViewProxy viewProxy,
      string filename,
      CampaignData data) : base(viewProxy)
    {
			// Data is set before the loop, which builds one OfferItemBridge per offer currently in
			// the data. The bridges are placed into the dialogue once the asset has loaded.
			this.Data = data;
      
      foreach (OfferItem offerItem in this.Data.Offers)
      {
        this.bridgeByOfferItem.Add(offerItem, new OfferItemBridge(data, offerItem));
      }
      
      // Loading starts only after the bridges exist, because OnLoadComplete adds them to the grid.
      base.LoadAsset(filename);
    }

    ////////////////////////////////////////////////////////////////////////////////
    public override void Dispose()
    {
      // Disposes every bridge, then drops the map and the data so the component holds no
      // references after disposal.
      foreach (OfferItemBridge offerBridge in this.bridgeByOfferItem.Values)
      {
        offerBridge.Dispose();
      }
      
      this.bridgeByOfferItem.Clear();
      bridgeByOfferItem = null;
      
      this.Data = null;
      base.Dispose();
    }
    
    
    ////////////////////////////////////////////////////////////////////////////////
    // UnityUIViewComponentBase
    ////////////////////////////////////////////////////////////////////////////////
    protected override void OnLoadComplete(
      )
    {
      // hide window for now
      this.DisplayElement.SelectCompatibleManager(false);
      // The element is activated while its manager stays deselected; TransitionInCompleteHandler
      // selects it again once the content has loaded.
      this.DisplayElement.SetActiveInSelf(true);
      
      this.dialogue = this.DisplayElement.Content as LifeViewMonoBehaviour.DialogueBase;
      
      
      // iterate through all the offer items 
      UIRepositionGrid grid = UnityComponentHelper.FindComponentRecursively<UIRepositionGrid>(dialogue, true);
      // Without a grid in the dialogue no offers are shown, but the rest of the setup still runs.
      if(null != grid)
      {
        UIPrefab uiPrefab = UnityComponentHelper.FindComponent<UIPrefab>(grid, true);
        // The grid's template prefabs are hidden. Each bridge gets its own SalePrefab instance
        // named SaleGroup0, SaleGroup1 and so on, and is registered as a child dialogue.
        UnityUIHelper.HidePrefabs(uiPrefab.Prefabs);
        
        int count = 0;
        foreach ( OfferItemBridge offerItemBridge in bridgeByOfferItem.Values)
        {
          offerItemBridge.AddToParent(grid.gameObject, uiPrefab.GetPrefab("SalePrefab"), String.Format("SaleGroup{0}", count++));
          dialogue.GetChildDialogues().Add(offerItemBridge.ReferenceOfferItem);
          offerItemBridge.ReferenceOfferItem.gameObject.SetActive(true);
        }
      }
      
      
    
      // Binds the expirationTime text placeholder to LocalizationCallback, which derives the
      // remaining time from Data.
      this.dialogue.I18nPlaceholders.Set("expirationTime", I18nPlaceholderExtensions.ToI18nPlaceholder(this, this.LocalizationCallback));
      // Subscribed before Load, so the handler is attached even if loading completes during the
      // call.
      this.DisplayElement.Content.OnLoadComplete += this.TransitionInCompleteHandler;
      
      this.DisplayElement.Content.Load(Facade);
      
      base.OnLoadComplete();
    }
    
    private void TransitionInCompleteHandler(
      object sender,
      EventArgs e)
    {
      // Unsubscribes itself, so the manager is selected again only once.
      this.DisplayElement.Content.OnLoadComplete -= this.TransitionInCompleteHandler;
      this.DisplayElement.SelectCompatibleManager(true);
    }
    

    ////////////////////////////////////////////////////////////////////////////////
    private object LocalizationCallback(
      object obj)
    {
      // The timestamp from Facade.D().a() goes to Data.GetRemainingSeconds; that result, passed
      // through TimeSpan.FromTicks and TotalSeconds, is returned as a long.
      long timestamp = Facade.D().a();
      return (long)TimeSpan.FromTicks(this.Data.GetRemainingSeconds(timestamp)).TotalSeconds;
    }




    ////////////////////////////////////////////////////////////////////////////////
    // properties
    ////////////////////////////////////////////////////////////////////////////////
    [CustomProperty]
    public CampaignData Data
    {
      get;
      private set;
    }
    
    
    ////////////////////////////////////////////////////////////////////////////////
    // members
    ////////////////////////////////////////////////////////////////////////////////
    private Dictionary<OfferItem, OfferItemBridge> bridgeByOfferItem = new Dictionary<OfferItem, OfferItemBridge>();
    /// <summary>
    /// The loaded content cast to a dialogue, set in OnLoadComplete.
    /// </summary>
    private LifeViewMonoBehaviour.DialogueBase dialogue = null;
  }

}
