/*
 * Carries an optional promo interval in seconds; a null value is passed on unchanged.
 */
using System;
using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
	public sealed class RemotePromoRequestNotification : CustomControllerNotification<RemotePromoRequestNotification>
	{
		public Single? IntervalInSeconds;
	}
}
