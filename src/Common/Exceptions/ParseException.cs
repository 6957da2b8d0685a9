/*
 * Exception subclass with a message constructor and a message-plus-inner-exception constructor,
 * both forwarded unchanged to Exception.
 */
namespace Common.Exceptions
{
	using System;

	public class ParseException : Exception
	{
		public ParseException(string message) : base(message)
		{
		}

		public ParseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
