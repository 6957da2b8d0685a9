using System.Collections.Generic;

namespace Life.Model
{
	/// <summary>
	/// A class encapsulating a conjunction of transactions indentified by given unique
	/// identifier.
	/// </summary>
	public sealed class TransactionContainer
	{
		/// <summary>
		/// Creates a new TransactionContainer instance.
		/// </summary>
		public TransactionContainer()
		{
		}

		/// <summary>
		/// A unique identifier given by the IxdeRix transaction back-end.
		/// </summary>
		public long TransactionId;

		/// <summary>
		/// A collection of single transactions.
		/// </summary>
		public ICollection<TransactionItem> Items;
	}
}
