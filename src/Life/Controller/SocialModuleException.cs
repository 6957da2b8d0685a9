/*
 * The social commands wrap any failure in this exception, with the command name prefixed to the
 * message. The private constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Life.Controller
{
	public sealed class SocialModuleException : Exception
	{
		public SocialModuleException(string message) : base(message)
		{
		}

		public SocialModuleException(string message, Exception innerException) : base(message, innerException)
		{
		}

		private SocialModuleException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
