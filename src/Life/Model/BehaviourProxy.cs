/*
 * Turns a behaviour actor and a tree event into a BehaviourFiredEventNotification and sends it to
 * observers at once, passing both arguments through as given.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class BehaviourProxy : CustomProxy<BehaviourProxy>
  {
    public void A(IBehaviourActor actor, IBehaviourTreeEvent treeEvent)
    {
      BehaviourFiredEventNotification notification;
      notification = new BehaviourFiredEventNotification
      {
        BehaviourTreeEvent = treeEvent, BehaviourActor = actor
      };
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }
  }
}
