namespace Common.Tree
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Runs its children in order until one returns the stop status, which it then returns; when
	/// none does it returns the other outcome. A running child is resumed on the next tick.
	/// </summary>
	public abstract class OrderedComposite<T> : Composite<T>
	{
		private readonly Composite<T>[] children;

		private readonly RunStatus stop;

		private int current;

		protected OrderedComposite(RunStatus stop, Composite<T>[] children)
		{
			this.stop = stop;
			this.children = children;
		}

		public override RunStatus Tick(T context)
		{
			for (; this.current < this.children.Length; this.current++)
			{
				RunStatus status = this.children[this.current].Tick(context);
				if (RunStatus.Running == status)
				{
					return status;
				}

				if (this.stop == status)
				{
					this.current = 0;
					return status;
				}
			}

			this.current = 0;
			return RunStatus.Failure == this.stop ? RunStatus.Success : RunStatus.Failure;
		}
	}

	/// <summary>
	/// Runs its children in order until one fails.
	/// </summary>
	public class Sequence<T> : OrderedComposite<T>
	{
		public Sequence(params Composite<T>[] children)
			: base(RunStatus.Failure, children)
		{
		}
	}

	public class Sequence : Sequence<object>
	{
		public Sequence(params Composite<object>[] children)
			: base(children)
		{
		}
	}

	/// <summary>
	/// Runs its children in order until one succeeds.
	/// </summary>
	public class PrioritySelector<T> : OrderedComposite<T>
	{
		public PrioritySelector(params Composite<T>[] children)
			: base(RunStatus.Success, children)
		{
		}
	}

	public class PrioritySelector : PrioritySelector<object>
	{
		public PrioritySelector(params Composite<object>[] children)
			: base(children)
		{
		}
	}

	/// <summary>
	/// One case of a switch: the child that runs when the switch selects the value.
	/// </summary>
	public class SwitchArgument<T, TValue>
	{
		public SwitchArgument(TValue value, Composite<T> child)
		{
			this.Value = value;
			this.Child = child;
		}

		public TValue Value { get; private set; }

		public Composite<T> Child { get; private set; }
	}

	/// <summary>
	/// Selects a value from the context and runs the child of the matching case; fails when no
	/// case matches.
	/// </summary>
	public class Switch<T, TValue> : Composite<T>
	{
		private readonly Func<T, TValue> selector;

		private readonly SwitchArgument<T, TValue>[] arguments;

		private Composite<T> running;

		public Switch(Func<T, TValue> selector, params SwitchArgument<T, TValue>[] arguments)
		{
			this.selector = selector;
			this.arguments = arguments;
		}

		public override RunStatus Tick(T context)
		{
			Composite<T> child = this.running;
			if (null == child)
			{
				TValue value = this.selector(context);
				foreach (SwitchArgument<T, TValue> argument in this.arguments)
				{
					if (EqualityComparer<TValue>.Default.Equals(argument.Value, value))
					{
						child = argument.Child;
						break;
					}
				}

				if (null == child)
				{
					return RunStatus.Failure;
				}
			}

			RunStatus status = child.Tick(context);
			this.running = RunStatus.Running == status ? child : null;
			return status;
		}
	}

	/// <summary>
	/// Runs one child once for each item that construct yields, on the context that activator
	/// makes of the item, in order until one fails.
	/// </summary>
	public class DynamicMultiplexSequence<T, TItem> : Composite<T>
	{
		private readonly Composite<T> startup;

		private readonly Func<TItem, T, T> activator;

		private readonly Func<T, IEnumerable<TItem>> construct;

		/// <summary>
		/// The items of a run that answered Running, and the one to resume with.
		/// </summary>
		private List<TItem> items;

		private int current;

		public DynamicMultiplexSequence(Composite<T> startup, Func<TItem, T, T> activator, Func<T, IEnumerable<TItem>> construct)
		{
			this.startup = startup;
			this.activator = activator;
			this.construct = construct;
		}

		public override RunStatus Tick(T context)
		{
			if (null == this.items)
			{
				this.items = new List<TItem>(this.construct(context));
				this.current = 0;
			}

			RunStatus status = RunStatus.Success;
			for (; this.current < this.items.Count; this.current++)
			{
				status = this.startup.Tick(this.activator(this.items[this.current], context));
				if (RunStatus.Running == status)
				{
					return status;
				}

				if (RunStatus.Failure == status)
				{
					break;
				}
			}

			this.items = null;
			return status;
		}
	}
}
