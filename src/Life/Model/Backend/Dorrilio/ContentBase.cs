/*
 * Base for request bodies. It copies the action and timestamp from a MessageBase into read-only
 * fields tagged with the keys "action" and "ts".
 */
using System;
using System.Security.Cryptography;
using Common.Serialization;
using Common.Utility;
using Common.Network.Http.Client;
using Common.Network.Rest;
using Life.Model.Backend;

namespace Life.Model.Backend.Dorrilio
{
    internal abstract class ContentBase
	{
		[Property("action")]
		public readonly string Action;

		[Property("ts")]
		public readonly long Timestamp;

		public ContentBase(MessageBase message)
		{
			Action = message.Action;
			Timestamp = message.Timestamp;
		}
	}
}
