/*
 * TrackingPurchaseCommand wraps failures of TrackingModule.Push in this exception, prefixing the
 * command name. The private constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Life.Controller
{
	public sealed class TrackingModuleException : Exception
	{
		public TrackingModuleException(string message) : base(message)
		{
		}

		public TrackingModuleException(string message, Exception innerException) : base(message, innerException)
		{
		}

		private TrackingModuleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
