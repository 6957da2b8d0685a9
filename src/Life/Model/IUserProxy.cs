using System;

namespace Life.Model
{
	/// <summary>
	/// Exposes ItemManager and TransactionManager plus training, restore and reset controls.
	/// </summary>
	public interface IUserProxy
	{
		ItemManager ItemManager { get; }

		TransactionManager TransactionManager { get; }

		Boolean IsTraining ();

		Boolean IsRestore ();

		void Reset ();

		Int64 GetSpan ();
	}
}
