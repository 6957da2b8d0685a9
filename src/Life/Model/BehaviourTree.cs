/*
 * Declares the event types passed through behaviour trees. All of them except BoostEvent and
 * ExecuteEvent are empty markers that differ only by type. BoostEvent carries a factor that
 * defaults to 1, and ExecuteEvent names the root item to act on.
 */
namespace Life.Model
{
    public sealed class ApplyEvent : IBehaviourTreeEvent
    {
    }

    public sealed class BoostEvent : IBehaviourTreeEvent
    {
        public float BoostFactor = 1f;
    }

    public sealed class CancelEvent : IBehaviourTreeEvent
    {
    }

    public sealed class EditEnterEvent : IBehaviourTreeEvent
    {
    }

    public sealed class EditExitEvent : IBehaviourTreeEvent
    {
    }

    public sealed class ExecuteEvent : IBehaviourTreeEvent
    {
        public RootItem Item;
    }

    public sealed class InitializeEvent : IBehaviourTreeEvent
    {
    }

    public sealed class LogoutEvent : IBehaviourTreeEvent
    {
    }

    public sealed class RemoveEvent : IBehaviourTreeEvent
    {
    }
}
