/*
 * Carries an offer and an owner as passed to OfferProxy.A(OfferItem, object).
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class OfferUpdatedNotification : CustomViewNotification<OfferUpdatedNotification>
  {
    public OfferItem OfferItem;
    public object Owner;
  }
}
