/*
 * Defines serializable request messages for a backend. A base message carries a relative URI, an
 * action name and a timestamp taken at construction. Subclasses fix the URI and add a game id or a
 * user id. UserContent copies a UserMessage's user id into a payload that also holds a free-form
 * data dictionary.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Life.Model.Backend.Dorrilio
{
    internal abstract class MessageBase
    {
        /// <summary>
        /// Has no serialization attribute, unlike Action and Timestamp; ToUri builds the request
        /// address from it.
        /// </summary>
        public readonly string RelativeUri;

        [Common.Serialization.Property("action")]
        public readonly string Action;

        [Common.Serialization.Property("ts")]
        public readonly long Timestamp;

        public MessageBase(string relativeUri, string action)
        {
            Action = action;
            RelativeUri = relativeUri;
            // Set once in the constructor, so a message sent later still carries the time it was
            // created.
            Timestamp = Common.Utility.DateTimeHelper.Now();
        }

        public virtual string ToUri()
        {
            return RelativeUri + za.bhw.Fb();
        }
    }

    internal class GameMessage : MessageBase
    {
        /// <summary>
        /// Marked as always required, while the user ids in this file are nullable and carry no
        /// Required setting.
        /// </summary>
        [Common.Serialization.Property("id", Required = Common.Serialization.Required.Always)]
        public long GameId;

        public GameMessage()
            : base(za.bhw.RN(), za.bhw.Pf())
        {
        }
    }

    internal class UserContent : ContentBase
    {
        [Common.Serialization.Property("id")]
        public long? UserId;

        [Common.Serialization.Property("data")]
        public readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        public UserContent(UserMessage message)
            : base(message)
        {
            // The nullable value is copied at construction, so later changes to the message's
            // UserId do not show up here.
            UserId = message.UserId;
        }
    }

    internal class UserMessage : MessageBase
    {
        [Common.Serialization.Property("id")]
        public long? UserId;

        public UserMessage(string action)
            : base(za.bhw.Rn(), action)
        {
        }
    }
}
