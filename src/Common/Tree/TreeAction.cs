namespace Common.Tree
{
	using System;

	/// <summary>
	/// A leaf that runs its delegate on the context and succeeds.
	/// </summary>
	public class TreeAction<T> : Composite<T>
	{
		private readonly Action<T> action;

		public TreeAction(Action<T> action)
		{
			this.action = action;
		}

		/// <summary>
		/// For actions that override Execute instead of passing a delegate.
		/// </summary>
		protected TreeAction()
		{
		}

		protected virtual void Execute(T context)
		{
			this.action(context);
		}

		public override RunStatus Tick(T context)
		{
			this.Execute(context);
			return RunStatus.Success;
		}
	}

	public class TreeAction : TreeAction<object>
	{
		public TreeAction(Action<object> action)
			: base(action)
		{
		}

		protected TreeAction()
		{
		}
	}
}
