/*
 * Shows a Chartboost advertisement at the Settings location when a forwarded custom view event
 * carries the "OpenMoreGames" parameter. The isBusy flag blocks repeat requests from the moment an
 * ad is requested until the Chartboost wrapper reports that an ad will display or has stopped.
 * OnRegister subscribes to both wrapper callbacks and OnRemove unsubscribes them, so the two calls
 * come in pairs.
 */
namespace CastleLife.View
{

  using System;
  
    using CastleLife.Model;
    using Common.Mvc;
    using Life.Unity.Model;
    using Life.Unity.Common.Mvc;
    using Life.Unity.View;
    using ChartboostSDK;


  ////////////////////////////////////////////////////////////////////////////////
  sealed class ChartBoostMediator : UnityMediator<ChartBoostMediator>
  {
    ////////////////////////////////////////////////////////////////////////////////
    public ChartBoostMediator(
      UnityAdvertisementChartBoost facadeComponent)
    {
        this.chartBoost = facadeComponent;
    }



    ////////////////////////////////////////////////////////////////////////////////
    public override void OnRegister(
      )
    {
      GetView().RegisterMediator(this, new[] { UnityDefaultCustomEventNotification.ID });

      // Either callback clears isBusy, so a new request is accepted after whichever arrives first.
      this.chartBoost.OnAdvertisingWillDisplayEvent += this.HandleChartBoostStarted;
      this.chartBoost.AddStoppedCallback(this.HandleChartBoostStopped);
    }

      public override void OnRemove()
      {
        this.chartBoost.OnAdvertisingWillDisplayEvent -= this.HandleChartBoostStarted;
        this.chartBoost.RemoveStoppedCallback(this.HandleChartBoostStopped);
    }



    ////////////////////////////////////////////////////////////////////////////////
    public override void HandleNotification(
      IViewNotification notification)
    {
      if (UnityDefaultCustomEventNotification.ID == notification.GetID())
      {
        UnityDefaultCustomEventNotification customEventNotification = notification as UnityDefaultCustomEventNotification;
        // Requests that arrive while isBusy is set are dropped, not queued.
        if (string.Equals(this.openMoreGamesEvent, customEventNotification.Parameter) && !this.isBusy)
        {
          OpenMoreGames();
        }
      }
    }

      
    ////////////////////////////////////////////////////////////////////////////////
    private void OpenMoreGames(
      )
    {
      // Set before showing, so a second event that arrives before any callback does not request
      // another ad.
      this.isBusy = true;

	  this.chartBoost.ShowAdvertisement(CBLocation.Settings);
    }
    
    
    ////////////////////////////////////////////////////////////////////////////////
    private void HandleChartBoostStarted(
	  CBLocation cbLocation
      )
    {
      // presuming this is only called after we show more games
      this.isBusy = false;
    }

      ////////////////////////////////////////////////////////////////////////////////
      private void HandleChartBoostStopped(
	  CBLocation cbLocation
      )
    {
      // presuming this is only called after we show more games
      this.isBusy = false;
    }



    ////////////////////////////////////////////////////////////////////////////////
    private bool isBusy = false;
    /// <summary>
    /// Matched against the Parameter of UnityDefaultCustomEventNotification, which CampaignMediator
    /// sends for dialogue actions it does not handle itself.
    /// </summary>
    private readonly string openMoreGamesEvent = "OpenMoreGames";
    private UnityAdvertisementChartBoost chartBoost = null;
    
  }

}
