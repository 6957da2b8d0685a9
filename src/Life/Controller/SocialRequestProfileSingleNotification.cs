/*
 * Asks Network for the profile of user NetworkId with a picture of PictureDimension. Callback
 * receives the result and the profile.
 */
using System;
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class SocialRequestProfileSingleNotification : CustomControllerNotification<SocialRequestProfileSingleNotification>
	{
		public string Network;

		public string NetworkId;

		public Common.Math.Vector2I PictureDimension;

		public Action<SocialResult, ISocialProfile> Callback;
	}
}
