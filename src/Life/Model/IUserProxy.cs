using System;

namespace Life.Model
{
	/// <summary>
	/// Exposes ItemManager and TransactionManager plus the lock (B), flush (D) and unlock (c) of changes.
	/// </summary>
	public interface IUserProxy
	{
		ItemManager ItemManager { get; }

		TransactionManager TransactionManager { get; }

		Boolean B ();

		Boolean c ();

		void D ();

		Int64 d ();
	}
}
