/*
 * Request to publish PublishEntity on Network. Callback receives the result, and Parent is handed
 * with the result to the module's Proxy.
 */
using System;
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class SocialPublishMessageNotification : CustomControllerNotification<SocialPublishMessageNotification>
	{
		public string Network;

		public object Parent;

		public SocialPublishEntity PublishEntity;

		public Action<SocialResult> Callback;
	}
}
