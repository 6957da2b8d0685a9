/*
 * Carries the demand item that DemandProxy.b reports as expired.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DemandExpiredNotification : CustomViewNotification<DemandExpiredNotification>
  {
    public DemandItem DemandItem;
  }
}
