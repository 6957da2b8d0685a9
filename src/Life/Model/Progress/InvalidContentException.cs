/*
 * Thrown when progress content fails validation for an entity.
 */
using System;


namespace Life.Model.Progress
{
    public sealed class InvalidContentException : Exception
	{
		public InvalidContentException(ProgressEntity entity)
			: base(string.Format("Invalid progress content: {0}", entity))
		{
		}
	}
}
