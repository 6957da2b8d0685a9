/*
 * Thrown when an entity's progress hash does not validate.
 */
using System;


namespace Life.Model.Progress
{
    public sealed class InvalidHashException : Exception
	{
		public InvalidHashException(ProgressEntity entity)
			: base(string.Format("Invalid progress hash: {0}", entity))
		{
		}
	}
}
