namespace Common.Tree
{
	/// <summary>
	/// The outcome of one tick of a node.
	/// </summary>
	public enum RunStatus
	{
		Success,
		Failure,
		Running
	}

	/// <summary>
	/// The root of every node, whatever its context type.
	/// </summary>
	public abstract class CompositeBase
	{
	}

	/// <summary>
	/// A node of a behaviour tree over the context type T.
	/// </summary>
	public abstract class Composite<T> : CompositeBase
	{
		/// <summary>
		/// Runs the node once on the context. A node that answers Running resumes where it
		/// stopped on the next tick.
		/// </summary>
		public abstract RunStatus Tick(T context);
	}
}

namespace Common.Tree.Base { }

namespace Common.Tree.Conditions { }
