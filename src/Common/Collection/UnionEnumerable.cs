using System;
using System.Collections.Generic;

namespace Common.Collection
{
	/// <summary>
	/// Yields every item of each added source in the order the sources were added. Sources are
	/// kept by reference, so later changes inside them show through.
	/// </summary>
	public sealed class UnionEnumerable<T> : IEnumerable<T>
	{
		private readonly List<IEnumerable<T>> sources;

		public UnionEnumerable(int capacity)
		{
			this.sources = new List<IEnumerable<T>>(capacity);
		}

		public void Add(IEnumerable<T> source)
		{
			this.sources.Add(source);
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (var source in this.sources)
				foreach (var item in source)
					yield return item;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{ return this.GetEnumerator(); }
	}
}
