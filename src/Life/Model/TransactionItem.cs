namespace Life.Model
{
	/// <summary>
	/// An immutable transaction entity representing a ledger.
	/// </summary>
	public sealed class TransactionItem
	{
		#region Constructors

		/// <summary>
		/// Creates a new TransactionItem.
		/// </summary>
		public TransactionItem()
		{
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns a human readable version of this object.
		/// </summary>
		/// <returns>
		/// A string.
		/// </returns>
		public override string ToString()
		{
			// ProcessContainer never sets TransactionId here, so parsed items keep zero; the batch
			// id is kept on the container.
			return string.Format(Locale.Get("PLY_TransactionItemBody"), this.DefinitionId, this.RepositoryId, this.TransactionId, this.TransactionAmount);
		}

		#endregion
		#region Properties

		/// <summary>
		/// An unsigned integer representing a uniqe identifier in definition repositories.
		/// </summary>
		public uint DefinitionId;

		/// <summary>
		/// A long representing the amount of stock being posted for the given definition.
		/// The number can be negative as well, in this case it will be removed from account
		/// container in the local storage.
		/// <remarks>
		/// Default value is +1.
		/// </remarks>
		/// </summary>
		public long TransactionAmount = 1L;

		/// <summary>
		/// An unsigned integer representing a uniqe identifier in account repositories.
		/// </summary>
		public uint RepositoryId;

		/// <summary>
		/// A long representing the unique transaction identifier.
		/// </summary>
		public long TransactionId;

		/// <summary>
		/// A string representing raw value of json model in the context
		/// of this item instance.
		/// </summary>
		public string Json;
		#endregion
	}
}
