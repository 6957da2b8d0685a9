/*
 * Base for a popup view component built around one tile object item: opening the popup first deals
 * with offers, and the display is set up only once the asset has loaded. Open calls the subclass's
 * RequestOffers, which either raises OnRequestOffers so the parent mediator can create offers, or
 * goes straight to loading. When the asset has loaded, OnLoadComplete runs SetupViewElements,
 * which hands the item to the toolbar processor and starts loading the content. Compatible manager
 * selection is off during that content load and is switched back on by its completion handler.
 * Close disposes the component and cancels every job in its list first.
 */
using System;
using System.Collections.Generic;

using Common.Linq;
using Life.Unity.Common.Resource;
using Life.Unity.Model;
using Life.Unity.View;
using static LifeViewMonoBehaviour;
using UnityEngine;
using Life.Model;
using Life.Unity.Utility;
using static ApplicationViewMonoBehaviour;

namespace CastleLife.View
{
  public abstract class UnityPopupTileObjectComponentBase : UnityUIViewComponentBase
  {
    // MARK: -

    private TileObjectItem tileObjectItem;
    protected readonly string Asset;
    protected readonly UnityPopupTileObjectMediator ParentMediator;
    private readonly List<IViewLoadJob> jobs = new List<IViewLoadJob>();

    public event EventHandler<RequestOffersEventArgs> OnRequestOffers;

    // MARK: -
    public class RequestOffersEventArgs : EventArgs
    {
      private IEnumerable<OfferDefinition> offersReceived;

      public RequestOffersEventArgs(IEnumerable<OfferDefinition> offersReceived)
      {
        this.OffersReceived = offersReceived;
      }

      public IEnumerable<OfferDefinition> OffersReceived
      {
        get { return this.offersReceived; }
        private set { this.offersReceived = value; }
      }
    }


    // MARK: -

    public UnityPopupTileObjectComponentBase(UnityPopupTileObjectMediator parentMediator, string asset, TileObjectItem toItem) : base(parentMediator.Facade)
    {
      this.ParentMediator = parentMediator;
      this.tileObjectItemComputed = toItem;
      // Asset is the given asset name with the string from za.bhw.@in() put in front of it, and
      // subclasses pass this prefixed value to LoadAsset.
      this.Asset = za.bhw.@in() + asset;
    }

    // MARK: -

    public TileObjectItem tileObjectItemComputed
    {
      get { return this.tileObjectItem; }
      private set { this.tileObjectItem = value; }
    }

    // MARK: -

    public virtual void Open()
    {
      this.RequestOffers();
    }

    public virtual void Close()
    {
      this.Dispose();
    }

    protected override void OnLoadComplete() => SetupViewElements();

    /// <summary>
    /// Virtual so that a subclass can fill its own processors before it calls this base version.
    /// The base then runs the framework's OnLoadComplete and starts the content load.
    /// </summary>
    protected virtual void SetupViewElements()
    {
      base.OnLoadComplete();
      this.DisplayElement.SelectCompatibleManager(false);
      this.DisplayElement.SetActiveInSelf(true);
      var toolbarableComponent = this.DisplayElement.GetComponentInWindowGameObject<IUnityTileObjectItemsProcessor>(false) as IUnityTileObjectItemsProcessor;
      toolbarableComponent.SetTileObjectItemModels(new TileObjectItem[] { this.tileObjectItemComputed });
      this.DisplayElement.Content.OnLoadComplete += new EventHandler<EventArgs>(OnViewLoadComplete);
      this.DisplayElement.Content.Load(this.Facade);

    }

    private void OnViewLoadComplete(object sender, EventArgs eventArgs)
    {
      // Unsubscribes first, so the handler runs once for each content load and does not stack
      // across reloads.
      this.DisplayElement.Content.OnLoadComplete -= new EventHandler<EventArgs>(OnViewLoadComplete);
      this.DisplayElement.SelectCompatibleManager(true);

    }

    // MARK: -

    public virtual void UpdateOffer(OfferItem offerItem, RootItem owner, object obj)
    {

    }
    #region Protected Methods
    protected abstract void RequestOffers();

    protected void RequestOffers(IEnumerable<OfferDefinition> offersReceived)
    {
      // Raises the event the mediator subscribes to in CreateNewView, and the definitions travel
      // in the event arguments.
      this.OnRequestOffers(this, new RequestOffersEventArgs(offersReceived));
    }

    public abstract void SetOffers(ICollection<OfferItem> updatedItems);

    public override void Dispose()
    {
      foreach(var job in this.jobs)
      {
        job.Cancel();
      }
      base.Dispose();
    }
    #endregion
  }
}
