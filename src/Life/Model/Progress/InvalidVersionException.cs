/*
 * Thrown when progress data carries an unsupported version number.
 */
using System;


namespace Life.Model.Progress
{
    public sealed class InvalidVersionException : Exception
	{
		public InvalidVersionException(int version)
			: base(string.Format("Invalid progress version: {0}", version))
		{
		}
	}
}
