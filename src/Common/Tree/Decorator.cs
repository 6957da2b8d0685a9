namespace Common.Tree
{
	using System;

	/// <summary>
	/// Guards its child with a condition: the child runs only while the condition holds,
	/// otherwise the decorator fails. Without a child it answers the condition itself.
	/// </summary>
	public class Decorator<T> : Composite<T>
	{
		private readonly Func<T, bool> condition;

		private readonly Composite<T> child;

		/// <summary>
		/// A running child is resumed without checking the condition again.
		/// </summary>
		private bool running;

		public Decorator(Func<T, bool> condition, Composite<T> child)
		{
			this.condition = condition;
			this.child = child;
		}

		public Decorator(Func<T, bool> condition)
			: this(condition, null)
		{
		}

		public Decorator(Composite<T> child)
			: this(null, child)
		{
		}

		protected virtual bool Check(T context)
		{
			return null == this.condition || this.condition(context);
		}

		public override RunStatus Tick(T context)
		{
			return this.Tick(context, RunStatus.Failure);
		}

		/// <summary>
		/// Runs the child if the condition holds; answers failed when it does not.
		/// </summary>
		protected RunStatus Tick(T context, RunStatus failed)
		{
			if (!this.running && !this.Check(context))
			{
				return failed;
			}

			if (null == this.child)
			{
				return RunStatus.Success;
			}

			RunStatus status = this.child.Tick(context);
			this.running = RunStatus.Running == status;
			return status;
		}
	}

	public class Decorator : Decorator<object>
	{
		public Decorator(Func<object, bool> condition, Composite<object> child)
			: base(condition, child)
		{
		}

		public Decorator(Func<object, bool> condition)
			: base(condition)
		{
		}

		public Decorator(Composite<object> child)
			: base(child)
		{
		}
	}

	/// <summary>
	/// Like the decorator, but it reports success whether or not its condition holds or its child
	/// fails, so that a sequence continues with its next child.
	/// </summary>
	public class DecoratorContinue<T> : Decorator<T>
	{
		public DecoratorContinue(Func<T, bool> condition, Composite<T> child)
			: base(condition, child)
		{
		}

		public DecoratorContinue(Func<T, bool> condition, Action<T> action)
			: base(condition, new TreeAction<T>(action))
		{
		}

		public DecoratorContinue(Composite<T> child)
			: base(child)
		{
		}

		// Only a running child holds the parent; otherwise the sequence continues with its next child.
		public override RunStatus Tick(T context)
		{
			return RunStatus.Running == this.Tick(context, RunStatus.Success) ? RunStatus.Running : RunStatus.Success;
		}
	}

	public class DecoratorContinue : DecoratorContinue<object>
	{
		public DecoratorContinue(Func<object, bool> condition, Composite<object> child)
			: base(condition, child)
		{
		}

		public DecoratorContinue(Composite<object> child)
			: base(child)
		{
		}
	}

	/// <summary>
	/// A condition node: succeeds when the condition holds, or runs its child then.
	/// </summary>
	public class Condition<T> : Decorator<T>
	{
		public Condition(Func<T, bool> condition, Composite<T> child)
			: base(condition, child)
		{
		}

		public Condition(Func<T, bool> condition)
			: base(condition)
		{
		}

		private bool holds;

		protected override bool Check(T context)
		{
			return this.holds = base.Check(context);
		}

		// A holding condition has taken the tick: its child's failure does not let a selector try the next branch.
		public override RunStatus Tick(T context)
		{
			RunStatus status = base.Tick(context);
			return this.holds && RunStatus.Failure == status ? RunStatus.Success : status;
		}
	}

	public class Condition : Condition<object>
	{
		public Condition(Func<object, bool> condition, Composite<object> child)
			: base(condition, child)
		{
		}

		public Condition(Func<object, bool> condition)
			: base(condition)
		{
		}
	}

	/// <summary>
	/// Runs the first child when the condition holds, the second when it does not. A missing
	/// child leaves the condition's answer: success for a holding one, failure otherwise.
	/// </summary>
	public class Choice<T> : Composite<T>
	{
		private readonly Func<T, bool> condition;

		private readonly Composite<T> first;

		private readonly Composite<T> second;

		/// <summary>
		/// The branch that answered Running, resumed on the next tick.
		/// </summary>
		private Composite<T> running;

		public Choice(Func<T, bool> condition, Composite<T> first, Composite<T> second)
		{
			this.condition = condition;
			this.first = first;
			this.second = second;
		}

		public Choice(Func<T, bool> condition, Composite<T> first)
			: this(condition, first, null)
		{
		}

		public Choice(Func<T, bool> condition)
			: this(condition, null, null)
		{
		}

		public override RunStatus Tick(T context)
		{
			Composite<T> branch = this.running;
			if (null == branch)
			{
				bool holds = this.condition(context);
				branch = holds ? this.first : this.second;
				if (null == branch)
				{
					return holds ? RunStatus.Success : RunStatus.Failure;
				}
			}

			RunStatus status = branch.Tick(context);
			this.running = RunStatus.Running == status ? branch : null;
			return status;
		}
	}

	public class Choice : Choice<object>
	{
		public Choice(Func<object, bool> condition, Composite<object> first, Composite<object> second)
			: base(condition, first, second)
		{
		}

		public Choice(Func<object, bool> condition, Composite<object> first)
			: base(condition, first)
		{
		}

		public Choice(Func<object, bool> condition)
			: base(condition)
		{
		}
	}
}
