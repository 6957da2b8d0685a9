/*
 * Stands in for a real social network and reports success without contacting any service. Login
 * and Logout only flip a private flag that LoggedIn exposes, and Online stays false whatever that
 * flag holds. Publish and Request call back with Success when a callback is given. Request hands
 * out the one SocialNullProfile built in the constructor. Invite throws instead of answering
 * through its callback.
 */
using System;
using Common.Math;
using JetBrains.Annotations;

namespace Life.Model
{
    using SocialResultActionBoth = Action<SocialResult, string>;
    using SocialResultAction = Action<SocialResult>;
    using SocialResultActionBoth2 = Action<SocialResult, ISocialProfile>;

    /// <summary>
    /// A dummy implementation of a social network.
    /// </summary>
    public sealed class NullSocialNetwork : ISocialNetworkImplementor
    {
        /// <summary>
        /// A class implementing a dummy profile information of a social network.
        /// </summary>
        public sealed class SocialNullProfile : ISocialProfile
        {
            public string TranslationKey
            {
                get;
                internal set;
            }

            public override string ToString()
            {
                // The locale format string receives TranslationKey, Name and ProfileUrl as
                // arguments 0, 1 and 2, in that order.
                return string.Format(Locale.Get("PLY_SocialPublishBody"), this.TranslationKey, this.Name, this.ProfileUrl);
            }

            public string Key
            {
                get
                {
                    // Reuses the network's own identifier, so a profile's Key matches the Name of
                    // the NullSocialNetwork that produced it.
                    return SocialNetwork.Dummy;
                }
            }

            public string Name
            {
                get;
                internal set;
            }

            public string ProfileUrl
            {
                get;
                internal set;
            }

            public long JoinDate
            {
                get
                {
                    return 5L;
                }
            }

            [CanBeNull]
            public object Icon
            {
                get
                {
                    // Never supplies an image, so callers reading Icon must cope with null, as the
                    // CanBeNull attribute warns.
                    return null;
                }
            }

            public SocialProfileGender Gender
            {
                get;
                internal set;
            }
        }

        /// <summary>
        /// Profiles are peeked, not dequeued, so the first one is handed out on every request.
        /// </summary>
        private readonly System.Collections.Generic.Queue<ISocialProfile> pool = new System.Collections.Generic.Queue<ISocialProfile>();
        /// <summary>
        /// Starts false and changes only through Login and Logout.
        /// </summary>
        private bool isLoggedIn;

        /// <summary>
        /// Creates a new dummy social network.
        /// </summary>
        public NullSocialNetwork()
        {
            // The pool starts with a single profile: every Request succeeds with it.
            this.pool.Enqueue(new SocialNullProfile { TranslationKey = Locale.Get("Base_EveryMan"), Name = Locale.Get("Base_Anonyomous"), ProfileUrl = Locale.Get("Base_Null"), Gender = SocialProfileGender.Male });
        }

        public bool IsUseButton
        {
            get
            {
                return true;
            }
        }

        public string Name
        {
            get
            {
                return SocialNetwork.Dummy;
            }
        }

        public bool LoggedIn
        {
            get
            {
                return this.isLoggedIn;
            }
        }

        public bool Online
        {
            get
            {
                return false;
            }
        }

        public void Login(SocialResultActionBoth completitionCallback)
        {
            // The flag is set before the callback runs, so the callback already sees LoggedIn as
            // true; a null callback still logs in.
            this.isLoggedIn = true;
            if (null != completitionCallback)
            {
                completitionCallback(SocialResult.Success, Locale.Get("PLY_SocialNetwork_MissingSDKMessageError"));
            }
        }

        public void Publish(SocialResultAction completitionCallback, SocialPublishEntity entity)
        {
            if (null != completitionCallback)
            {
                completitionCallback(SocialResult.Success);
            }
        }

        public void Request(SocialResultActionBoth2 completitionCallback, string contextUser, Vector2I pictureSize)
        {
            if (null != completitionCallback)
            {
                // Peek leaves the profile in the queue, so every request gets the same instance;
                // an empty pool yields Failure with a null profile. contextUser and pictureSize
                // have no effect on the result.
                if (0 < this.pool.Count)
                {
                    completitionCallback(SocialResult.Success, this.pool.Peek());
                }
                else
                {
                    completitionCallback(SocialResult.Failure, default(ISocialProfile));
                }
            }
        }

        public void Logout()
        {
            this.isLoggedIn = false;
        }

        public void Invite(SocialResultAction completitionCallback, SocialInviteEntity entity)
        {
            // Unlike the other operations, no callback is invoked, so callers must catch
            // NotSupportedException themselves.
            throw new NotSupportedException();
        }
    }
}
