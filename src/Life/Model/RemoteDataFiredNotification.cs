/*
 * Carries the raw response body; Result is OK only for status 200.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class RemoteDataFiredNotification : CustomViewNotification<RemoteDataFiredNotification>
	{
		public string RawBody;

		public RemoteResult Result;
	}
}
