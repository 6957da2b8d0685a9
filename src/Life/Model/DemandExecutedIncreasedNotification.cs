/*
 * Carries the demand item whose ExecutedCount DemandProxy.a has just raised.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DemandExecutedIncreasedNotification : CustomViewNotification<DemandExecutedIncreasedNotification>
  {
    public DemandItem DemandItem;
  }
}
