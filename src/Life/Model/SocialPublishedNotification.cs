/*
 * Carries a publish result and an untyped parent object supplied by the caller.
 */
using Common.Mvc;

namespace Life.Model
{
	public sealed class SocialPublishedNotification : CustomViewNotification<SocialPublishedNotification>
	{
		public SocialResult Result;

		public object Parent;
	}
}
