/*
 * Runs a behaviour tree for an actor; the event context defaults to null.
 */
namespace Life.Model
{
	using Common.Mvc;

	public interface IBehaviourContainer
	{
		void ExecuteBehaviourTree (IMvcHandler behaviour, IBehaviourActor actor, IBehaviourTreeEvent context = null);
	}
}
