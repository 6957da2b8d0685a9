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
  /// <summary>
  /// Base class for one popup view inside a tile popup. Open prepares the view and Close disposes
  /// it, after stopping any pending load jobs.
  /// </summary>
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
      // The asset path is built from a fixed prefix followed by the name passed in.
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

    protected virtual void SetupViewElements()
    {
      base.OnLoadComplete();
      // The view is kept hidden until its load completes. OnViewLoadComplete then shows it.
      this.b().C(false);
      this.b().B(true);
      var toolbarableComponent = this.b().A<IUnityTileObjectItemsProcessor>(false) as IUnityTileObjectItemsProcessor;
      toolbarableComponent.A(new TileObjectItem[] { this.tileObjectItemComputed });
      // Subscribes before loading starts, so a load that finishes at once is not missed.
      this.b().B().OnLoadComplete += new EventHandler<EventArgs>(OnViewLoadComplete);
      this.b().B().A(this.Facade);

    }

    private void OnViewLoadComplete(object sender, EventArgs eventArgs)
    {
      // Unsubscribes right away, so a later reload cannot raise this handler twice.
      this.b().B().OnLoadComplete -= new EventHandler<EventArgs>(OnViewLoadComplete);
      this.b().C(true);

    }

    // MARK: -

    public virtual void UpdateOffer(OfferItem offerItem, RootItem owner, object obj)
    {

    }
    #region Protected Methods
    protected abstract void RequestOffers();

    protected void RequestOffers(IEnumerable<OfferDefinition> offersReceived)
    {
      // Throws if no one has subscribed. The mediator subscribes in CreateNewView before it calls
      // Open.
      this.OnRequestOffers(this, new RequestOffersEventArgs(offersReceived));
    }

    public abstract void SetOffers(ICollection<OfferItem> updatedItems);

    public override void Dispose()
    {
      foreach(var job in this.jobs)
      {
        job.B();
      }
      base.Dispose();
    }
    #endregion
  }
}
