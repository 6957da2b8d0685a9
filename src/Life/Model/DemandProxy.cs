/*
 * Sends one observer notification for each demand event: created, executed count increased,
 * canceled, expired and view state changed. Every method except the created one rejects a null
 * demand with ArgumentNullException before anything is sent. Two methods change the demand first,
 * raising ExecutedCount or replacing State, so observers already see the updated item.
 */
using System;
using Common.Mvc;
using Life.Model.Data;

namespace Life.Model
{
  public sealed class DemandProxy : CustomProxy<DemandProxy>
  {
    public void A(DemandItem demand)
    {
      IView view;
      DemandCreatedNotification notification;
      view = A();
      notification = new DemandCreatedNotification();
      notification.DemandItem = demand;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void a(DemandItem demand)
    {
      IView view;
      DemandExecutedIncreasedNotification notification;
      if ((EntityItemBase)null == (EntityItemBase)demand)
      {
        throw new ArgumentNullException(za.bhw.dQ());
      }
      // The count is raised before the notification is built, so observers read the new value. For
      // example, a demand at 2 is reported with ExecutedCount 3.
      demand.ExecutedCount = demand.ExecutedCount + 1u;
      view = A();
      notification = new DemandExecutedIncreasedNotification();
      notification.DemandItem = demand;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void B(DemandItem demand)
    {
      IView view;
      DemandCanceledNotification notification;
      if ((EntityItemBase)null == (EntityItemBase)demand)
      {
        throw new ArgumentNullException(za.bhw.dQ());
      }
      view = A();
      notification = new DemandCanceledNotification();
      notification.DemandItem = demand;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void b(DemandItem demand)
    {
      IView view;
      DemandExpiredNotification notification;
      if ((EntityItemBase)null == (EntityItemBase)demand)
      {
        throw new ArgumentNullException(za.bhw.dQ());
      }
      view = A();
      notification = new DemandExpiredNotification();
      notification.DemandItem = demand;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void A(DemandItem demand, DemandViewState viewState)
    {
      DemandViewStateChangedNotification notification;
      if ((EntityItemBase)null == (EntityItemBase)demand)
      {
        throw new ArgumentNullException(za.bhw.dQ());
      }
      notification = new DemandViewStateChangedNotification();
      notification.DemandItem = demand;
      // The old State must be read before the assignment below, because the notification carries
      // only the previous state. Observers read the new one from DemandItem.State.
      notification.PreviousViewState = demand.State;
      demand.State = viewState;
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }
  }
}
