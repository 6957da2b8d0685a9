/*
 * Reports quest failures. The commands pass the original exception as inner, while the booking
 * callback uses the message-only constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Life.Controller
{
	/// <summary>
	/// Provides information about any quest module related error.
	/// </summary>
	[Serializable()]
	public sealed class QuestModuleException : Exception
	{

		#region Constructors

		public QuestModuleException(string message)
			: base(message)
		{
		}

		public QuestModuleException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Deserialization constructor used by the runtime for serializable exceptions.
		/// </summary>
		private QuestModuleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion

	}
}
