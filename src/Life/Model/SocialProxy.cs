/*
 * Looks up social network implementors by name and tells observers the result of a publish.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;

namespace Life.Model
{
	public sealed class SocialProxy : CustomProxy<SocialProxy>
	{
		private readonly SocialManager socialManager;
		private readonly IList<ISocialNetworkImplementor> socialNetworks;

		public SocialProxy(SocialManager manager, IList<ISocialNetworkImplementor> networks)
		{
			this.socialManager = manager;
			this.socialNetworks = networks;
		}

		public ISocialNetworkImplementor A(string networkName)
		{
			if (networkName == null)
			{
				throw new ArgumentNullException(za.bhw.FW());
			}
			// A linear scan with case-sensitive ordinal string equality. If names repeat, the
			// first match wins; if none matches, NotSupportedException is thrown naming the
			// requested network.
			foreach (ISocialNetworkImplementor network in this.socialNetworks)
			{
				if (network.Name == networkName)
				{
					return network;
				}
			}
			throw new NotSupportedException(string.Format(za.bhw.Fw(), networkName));
		}

		public void A(SocialResult result, object parent)
		{
			this.A().NotifyObservers(new SocialPublishedNotification
			{
				Result = result,
				Parent = parent
			});
		}
	}
}
