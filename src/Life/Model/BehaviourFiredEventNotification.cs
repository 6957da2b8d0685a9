/*
 * Pairs the behaviour actor with the behaviour tree event that BehaviourProxy.A reports to
 * observers.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class BehaviourFiredEventNotification : CustomViewNotification<BehaviourFiredEventNotification>
  {
    public IBehaviourActor BehaviourActor;
    public IBehaviourTreeEvent BehaviourTreeEvent;
  }
}
