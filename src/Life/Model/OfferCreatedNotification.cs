/*
 * Lists the offers OfferProxy reports as created, possibly none, along with the owner object
 * passed by the caller.
 */
using System.Collections.Generic;
using Common.Collection;
using Common.Mvc;

namespace Life.Model
{
  public sealed class OfferCreatedNotification : CustomViewNotification<OfferCreatedNotification>
  {
    public ICollection<OfferItem> OfferItems;
    public object Owner;
  }
}
