/*
 * Holds the current coins offer, boost offer and demand item for a fortune wheel view, and relays
 * three signals to subscribers. The demand item is fixed at construction. Both offers are replaced
 * together through A(OfferItem, OfferItem), which then raises DataUpdated. A(IList) forwards a
 * reward list to RewardsGranted, and b() raises TriggerAnimation. Each raise is skipped when
 * nothing is subscribed.
 */
using System.Collections.Generic;
using Life.Model;

namespace CastleLife.View
{
  public class FortuneWheelBridge
  {
    private System.Action OffersUpdatedEvent;
    private System.Action<IList<RewardDefinition.RewardStruct>> UserRewardedEvent;
    private System.Action BoostOfferClickedEvent;
    public bool AnimationRunning;

    public OfferItem CurrentCoinsOfferItem { get; private set; }

    public OfferItem A() { return CurrentCoinsOfferItem; }

    public OfferItem BoostOfferItem { get; private set; }

    public OfferItem a() { return BoostOfferItem; }

    public DemandItem CurrentDemandItem { get; private set; }

    public DemandItem B() { return CurrentDemandItem; }

    public FortuneWheelBridge(DemandItem demand)
    {
      this.CurrentDemandItem = demand;
    }

    public event System.Action DataUpdated
    {
      add
      {
        this.OffersUpdatedEvent += value;
      }
      remove
      {
        this.OffersUpdatedEvent -= value;
      }
    }

    public event System.Action<IList<RewardDefinition.RewardStruct>> RewardsGranted
    {
      add
      {
        this.UserRewardedEvent += value;
      }
      remove
      {
        this.UserRewardedEvent -= value;
      }
    }

    public event System.Action TriggerAnimation
    {
      add
      {
        this.BoostOfferClickedEvent += value;
      }
      remove
      {
        this.BoostOfferClickedEvent -= value;
      }
    }

    /// <summary>
    /// Both offers are stored before DataUpdated fires, so handlers that read the properties see
    /// the new pair. Passing null simply clears an offer.
    /// </summary>
    public void A(OfferItem incentivized, OfferItem interstitial)
    {
      this.CurrentCoinsOfferItem = incentivized;
      this.BoostOfferItem = interstitial;
      // Raising a delegate with no subscribers would throw a NullReferenceException, so the event
      // is only invoked when a handler is attached.
      if (this.OffersUpdatedEvent == null)
        return;
      this.OffersUpdatedEvent();
    }

    public void A(IList<RewardDefinition.RewardStruct> rewards)
    {
      if (this.UserRewardedEvent == null)
        return;
      // The list is passed through to handlers unchanged; an empty or null list is forwarded
      // as-is.
      this.UserRewardedEvent(rewards);
    }

    public void b()
    {
      if (this.BoostOfferClickedEvent == null)
        return;
      this.BoostOfferClickedEvent();
    }
  }
}
