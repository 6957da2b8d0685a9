namespace Life.Model
{
	/// <summary>
	/// Marker interface with no members; it types the actor passed to IBehaviourContainer.Request.
	/// </summary>
	public interface IBehaviourActor
	{}
}
