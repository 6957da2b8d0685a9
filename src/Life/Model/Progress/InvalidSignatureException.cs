/*
 * Thrown when a progress signature fails to validate.
 */
using System;


namespace Life.Model.Progress
{
    public sealed class InvalidSignatureException : Exception
	{
		public InvalidSignatureException()
			: base("Invalid progress signature")
		{
		}
	}
}
