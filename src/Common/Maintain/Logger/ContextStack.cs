/*
 * Keeps a stack of named contexts. Push adds a Context and returns it as an IDisposable whose
 * Dispose pops the stack back below that context's depth. GetContents snapshots the names, newest
 * first, or returns a shared single-entry default collection when nothing is pushed.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Common.Maintain.Logger
{
	sealed class Context : IDisposable
	{
		readonly ContextStack parentStack;
		readonly int index;
		readonly string content;

		internal Context(ContextStack parentStack, int index, string contextName)
		{
			this.parentStack = parentStack;
			this.index = index;
			content = contextName;
		}

		internal string Content
		{
			get { return this.content; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			parentStack.Pop(index);
		}

		#endregion
	}

	public sealed class ContextStack
	{
		static ICollection<string> defaultContextContents = new List<string>(1) { string.Empty };

		readonly Stack<Context> stack = new Stack<Context>();

		public ContextStack() { }

		internal ICollection<string> GetContents()
		{
			if (stack.Count == 0)
			{
				return defaultContextContents;
			}

			return stack.Select<Context, string>(x => x.Content).ToArray();
		}

		// using を使用してスコープ終了でこのメソッドが呼び出されるので
		// 呼び出しごとに Context が確保されても問題ないと考える
		public IDisposable Push(string contextName)
		{
			// Index is the 1-based depth after this push; for example, it is 3 when two contexts
			// are already on the stack.
			Context context = new Context(this, stack.Count + 1, contextName);
			stack.Push(context);
			return context;
		}

		internal void Pop(int index)
		{
			// Removes every context at depth index or above, so disposing an outer context also
			// drops inner ones still on the stack. For example, with Count 3 and index 2, two
			// entries are popped.
			for (int i = stack.Count; i >= index; i--)
			{
				stack.Pop();
			}
		}
	}
}
