/*
 * Popup component for a tile object that owns offer definitions. It collects offer items for those
 * definitions, creates extra offers for invoices flagged as underflowing, and only then loads its
 * asset. RequestOffers clears both lists. It then asks the mediator for the owning definitions'
 * offers, or loads at once when there are none. SetOffers gathers returned items until their count
 * equals the number of owning definitions. Next it sends one creation notification per selected
 * invoice and loads the asset after every callback has added its item. SetupViewElements gives
 * both lists to their processors before the base starts the view load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Utility;
using static ApplicationViewMonoBehaviour;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using static LifeViewMonoBehaviour;
using UnityEngine;

namespace CastleLife.View
{
  public class UnityPopupTileObjectGeneralViewComponent : UnityPopupTileObjectComponentBase
  {
    // MARK: -
    private List<OfferItem> offerItems = new List<OfferItem>();
    /// <summary>
    /// Offers created for selected invoices during SetOffers. The asset loads when this list's
    /// count reaches the number of notifications sent.
    /// </summary>
    private List<OfferItem> invoiceOfferItems = new List<OfferItem>();

    // MARK: -

    public UnityPopupTileObjectGeneralViewComponent(UnityPopupTileObjectMediator parentMediator, string asset, TileObjectItem toItem) : base(parentMediator, asset, toItem)
    {
    }
    #region Protected Methods
    protected override void RequestOffers()
    {
      var offerDefinitions = ((RootDefinition)this.tileObjectItemComputed.F()).OwningOfferDefinitions;

      this.offerItems.Clear();
      this.invoiceOfferItems.Clear();
      
      if (0 < offerDefinitions.Count)
      {
        this.RequestOffers(offerDefinitions);
      }
      else
      {
        this.LoadAsset(Asset);
      }
    }

    public override void SetOffers(ICollection<OfferItem> updatedItems)
    {
      this.offerItems.AddRange(updatedItems);

      // Items accumulate across calls, and work continues only when the total equals the owning
      // definition count. For example, 3 definitions delivered as 2 items and then 1 item continue
      // on the second call, and a total that goes past the count never matches.
      if (this.offerItems.Count != ((RootDefinition)this.tileObjectItemComputed.F()).OwningOfferDefinitions.Count)
        return;

      var notifications = new List<OfferCreateSingleNotification>();
      foreach(var offerItem in offerItems)
      {
        foreach(var invoice in offerItem.Invoices.Where(IsSelectedInvoice))
        {
          var invoiceOfferDefinition = ((Life.Model.ViewProxy)this.Facade).c().Offers.FindOffer(invoice.FeeDefinition, (Func<OfferDefinition, bool>)null);
          // An invoice whose fee definition has no matching offer adds no notification, so it is
          // not counted toward the callback target.
          if(null == invoiceOfferDefinition)
            continue;

          notifications.Add(new OfferCreateSingleNotification
          {
            Definition = ((Life.Model.ViewProxy)this.Facade).c().Offers.FindOffer(invoice.FeeDefinition, (Func<OfferDefinition, bool>)null),
            Count = (ushort)invoice.GetAmount(),
            Callback = (OfferItem item) =>
            {
              invoiceOfferItems.Add(item);
              // The notifications list is complete before any notification is sent, so only the
              // callback that brings the count up to the target loads the asset.
              if(invoiceOfferItems.Count == notifications.Count)
              {
                this.LoadAsset(this.Asset);
              }
            },
          });          
        }
      }

      if(0 != notifications.Count)
      {
        foreach(var notification in notifications)
        {
          this.ParentMediator.GetController().SendNotification(notification);
        }
      }
      else
      {
        // No selected invoices means no callback will ever trigger the load, so the asset loads
        // here.
        this.LoadAsset(this.Asset);
      }
    }

    public override void UpdateOffer(OfferItem offerItem, RootItem owner, object obj)
    {
      // Sends the whole offer list to the controller for an update. Its callback calls b on the
      // DialogueBase found under the collection.
      this.UpdateOfferItems();

      if(this.DisplayElement != null)
      {
        var gameObject = this.DisplayElement.Collection.gameObject;
        var aop = UnityGameObjectHelper.FindComponent<ApplicationViewMonoBehaviour.DialogueTileObjectBase>(gameObject, false);

        if(null != aop)
        {
          aop.RefreshOffer(offerItem, owner, obj);
        }
      }

        base.UpdateOffer(offerItem, owner, obj);
    }

    protected override void SetupViewElements()
    {
      var generalProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityGeneralOfferItemsProcessor>(false) as IUnityGeneralOfferItemsProcessor;
      generalProcessor.SetGeneralOfferItemModels(this.offerItems.AsReadOnly());

     var customProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomOfferItemsProcessor>(false) as IUnityCustomOfferItemsProcessor;
     customProcessor.SetCustomOfferItemModels(this.invoiceOfferItems);

      // The processors are filled before base.SetupViewElements(), because the base starts loading the view.
      base.SetupViewElements();
    }
    #endregion

    #region Private Methods

    private void UpdateOfferItems()
    {
      this.ParentMediator.GetController().SendNotification(new OfferUpdateListNotification
      {
        OfferItems = this.offerItems,
        Callback = this.OnOfferItemsUpdated,
      });
    }

    private static bool IsSelectedInvoice(Life.Model.ChargeDefinition.ChargeInvoice inv)
    {
      // An invoice counts as selected only when its Underflow flag is set.
      return inv.Underflow;
    }

    private void OnLoad(object sender, EventArgs eventArgs)
    {
      if (this.DisplayElement.IsActiveInHierarchy && this.DisplayElement.IsActiveInSelf)
      {
        this.UpdateOfferItems();
      }
    }

    private void OnOfferItemsUpdated(IEnumerable<OfferItem> items)
    {
      if(this.DisplayElement != null)
      {
        var component = UnityGameObjectHelper.FindComponent<DialogueBase>(this.DisplayElement.Collection.gameObject, true);
        component.b();
      }
    }
    #endregion
  }
}
