namespace Life.Model
{
	/// <summary>
	/// An event that is fired into a behaviour tree.
	/// </summary>
	public interface IBehaviourTreeEvent
	{
		bool IsTypeOf<T>()
		{
			return this is T;
		}
	}
}
