/*
 * Carries a demand and the view state it had before DemandProxy replaced it; the new state is on
 * the demand itself.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class DemandViewStateChangedNotification : CustomViewNotification<DemandViewStateChangedNotification>
  {
    public DemandItem DemandItem;
    public DemandViewState PreviousViewState;
  }
}
