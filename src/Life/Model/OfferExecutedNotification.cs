/*
 * Carries an offer, the booked item, an index and a parent owner, exactly as passed to
 * OfferProxy's executed-offer overload.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class OfferExecutedNotification : CustomViewNotification<OfferExecutedNotification>
  {
    public OfferItem OfferItem;
    public RootItem BookedItem;
    public int Index;
    public object ParentOwner;
  }
}
