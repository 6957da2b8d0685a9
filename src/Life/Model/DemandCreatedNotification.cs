/*
 * Carries the demand item that DemandProxy.A(DemandItem) announces as created.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DemandCreatedNotification : CustomViewNotification<DemandCreatedNotification>
  {
    public DemandItem DemandItem;
  }
}
