using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Serialization;

namespace Life.Model
{
	/// <summary>
	/// A transaction manager aims to parse competence and community transactions.
	/// </summary>
	public sealed class TransactionManager
	{
		#region Constructors

		/// <summary>
		/// Creates a new TransactionManager instance.
		/// </summary>
		public TransactionManager()
		{
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns a collection of processed <see cref="TransactionContainer"/> references
		/// that were previously entered by <see cref="Set(string, string, long)"/>
		/// for the given key.
		/// </summary>
		/// <param name="key">
		/// A string containing the key identifier.
		/// </param>
		/// <returns>
		/// A collection of <see cref="TransactionContainer"/> references.
		/// </returns>
		public ICollection<TransactionContainer> GetTransactions(string key)
		{
			// Returns a copy of the stored list taken under the lock, so later additions do not
			// show up in it.
			lock (syncRoot)
			{
				return new List<TransactionContainer>(this.transactions[key]);
			}
		}

		/// <summary>
		/// Enters a json string to the internal json transaction processing system. A transaction
		/// json string might consist of a collection of <see cref="TransactionItem"/> entities.
		/// </summary>
		/// <remarks>
		/// Parsing failures are ignored.
		/// </remarks>
		/// <param name="transactionKey">
		/// A string containing the key to register the processed container with. The registered
		/// containers can be accessed with <see cref="GetTransactions"/>.
		/// </param>
		/// <param name="container">
		/// A string containing the transaction json collection.
		/// </param>
		/// <param name="transactionId">
		/// A long representing a unique identifier for the given container.
		/// </param>
		public void Set(string transactionKey, string container, long transactionId = 0L)
		{
			// Any parse error is discarded; the container is only added at the end, so a failing
			// batch registers nothing.
			try
			{
				this.ProcessContainer(transactionKey, container, transactionId);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Enters a collection of json strings to the internal json transaction processing system.
		/// Transaction json strings might consist of a collection of <see cref="TransactionItem"/>
		/// entities.
		/// </summary>
		/// <remarks>
		/// Please mind to refer to <see cref="Set(string, string, long)"/> remarks to
		/// get a guidelined usage of this method.
		/// </remarks>
		/// <param name="transactionKey">
		/// A string containing the key to register the processed containers with. The registered
		/// containers can be accessed with <see cref="GetTransactions"/>.
		/// </param>
		/// <param name="jsonContainer">
		/// A dictionary containing transaction json collections.
		/// </param>
		public void Set(string transactionKey, Dictionary<long, string> jsonContainer)
		{
			try
			{
				// An error stops the remaining entries while those already processed stay
				// registered; dictionary order is not defined.
				foreach (var transaction in jsonContainer)
				{
					this.ProcessContainer(transactionKey, transaction.Value, transaction.Key);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unregister a registered transaction implementor by key.
		/// </summary>
		/// <param name="transactionKey">
		/// A string representing the registered key.
		/// </param>
		public void Unregister(string transactionKey)
		{
			lock (syncRoot)
			{
				this.transactions.Remove(transactionKey);
			}
		}

		private void ProcessContainer(string transactionKey, string json, long transactionId = 0L)
		{
			// Parsing happens outside the lock; only the shared dictionary is touched under it.
			var jsonTransactions = this.transactionJson.DecodeList(json);
			var helpChainJsonContainer = new TransactionContainer
			{
				TransactionId = transactionId, 
				Items = new List<TransactionItem>(jsonTransactions.Count)
			};
			foreach (var jsonTransaction in jsonTransactions)
			{
				var transactionItem = new TransactionItem();
				transactionItem.DefinitionId = jsonTransaction.Value<uint>("DefinitionId");
				// A missing amount is taken from the parser, replacing the +1 field default.
				transactionItem.TransactionAmount = jsonTransaction.Value<long>("TransactionAmount");
				transactionItem.RepositoryId = jsonTransaction.Value<uint>("RepositoryId");
				// The raw json of each entry is kept for callers that need fields not copied
				// above.
				transactionItem.Json = this.transactionJson.Serialize(jsonTransaction);

				helpChainJsonContainer.Items.Add(transactionItem);
			}
			lock (syncRoot)
			{
				this.transactions[transactionKey].Add(helpChainJsonContainer);
			}
		}

		private readonly object syncRoot = new System.Object();
		private readonly JsonHandler transactionJson = new JsonHandler(null);
		private readonly IDictionary<string, System.Collections.Generic.List<TransactionContainer>> transactions = new SafeAutoDictionary<string, System.Collections.Generic.List<TransactionContainer>>();

		#endregion
	}
}
