/*
 * Carries the demand item that DemandProxy.B reports as canceled.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DemandCanceledNotification : CustomViewNotification<DemandCanceledNotification>
  {
    public DemandItem DemandItem;
  }
}
