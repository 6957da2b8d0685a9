/*
 * Exception subclass whose only constructor passes the message to Exception.
 */
namespace Common.Exceptions
{
	using System;

	public class InvalidConfigurationException : Exception
	{
		public InvalidConfigurationException(string message) : base(message)
		{
		}
	}
}
