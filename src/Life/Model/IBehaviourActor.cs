namespace Life.Model
{
	/// <summary>
	/// Marker interface with no members; it types the actor passed to IBehaviourContainer.ExecuteBehaviourTree.
	/// </summary>
	public interface IBehaviourActor
	{}
}
