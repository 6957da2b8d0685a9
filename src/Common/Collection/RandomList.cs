using System.Collections.Generic;
using Common.Utility;

namespace Common.Collection
{
	public class RandomList<T> : List<T>
	{
		/// <summary>
		/// Puts the items in a random order (Fisher-Yates).
		/// </summary>
		public void SortByPropability()
		{
			for (int i = this.Count - 1; i > 0; i--)
			{
				int j = RandomHelper.Between(0, i + 1);
				T item = this[i];
				this[i] = this[j];
				this[j] = item;
			}
		}
	}
}
