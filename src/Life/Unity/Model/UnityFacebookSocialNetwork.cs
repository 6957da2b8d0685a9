/*
 * Implements the social-network interface on Android through the Prime31 Facebook plugin: login
 * with read permissions, posting a link message, showing the app-invite dialog and fetching user
 * profiles with an optional picture. The constructor subscribes this instance's handlers to
 * FacebookManager's static login and share-dialog events and initializes the plugin. Login results
 * therefore reach whatever callback the last Login call stored. Each profile request runs in its
 * own ProfileRequestor, which checks a static cache keyed by user id and picture size before its
 * network calls and fills that cache afterwards.
 */
using System;
using System.Collections.Generic;
using Common.Math;
using Common.Serialization;
using Common.Utility;
using Life.Model;
using Prime31;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityFacebookSocialNetwork : ISocialNetworkImplementor
    {
        /// <summary>
        /// Cache key made from a network id and picture size. Only the combined hash is kept, so
        /// two keys compare equal whenever their hashes match.
        /// </summary>
        private sealed class ProfileCompareWrapper
        {
            private int hash;

            public ProfileCompareWrapper(string networkId, Vector2I pictureDimension)
            {
                this.hash = ObjectHelper.CombineHashCodes2(new object[]
                {
                    networkId,
                    pictureDimension.X,
                    pictureDimension.Y
                });
            }

            public override int GetHashCode()
            {
                return this.hash;
            }

            public override bool Equals(object obj)
            {
                UnityFacebookSocialNetwork.ProfileCompareWrapper other = obj as UnityFacebookSocialNetwork.ProfileCompareWrapper;
                if (other != null)
                {
                    return this.hash.Equals(other.hash);
                }
                return this.hash.Equals(obj);
            }
        }

        /// <summary>
        /// Does its work from the constructor. A cache hit calls back at once with Success and
        /// makes no request. A miss starts a get for the id, whose result goes to
        /// OnProfileRequestComplete and then, if a picture is wanted, to OnImageRequestComplete.
        /// </summary>
        private sealed class ProfileRequestor
        {
            /// <summary>
            /// Static and shared by every requestor, so cached profiles last for the process; the
            /// code here only adds or replaces entries.
            /// </summary>
            private static readonly Dictionary<UnityFacebookSocialNetwork.ProfileCompareWrapper, ISocialProfile> cachedProfiles = new Dictionary<UnityFacebookSocialNetwork.ProfileCompareWrapper, ISocialProfile>();
            private readonly Action<SocialResult, ISocialProfile> callback;
            private readonly string networkId;
            private readonly Vector2I pictureDimension;
            private readonly JsonHandler jsonHandler;
            private readonly UnityFacebookSocialNetwork.ProfileCompareWrapper key;
            private UnitySocialProfile profile;

            public ProfileRequestor(JsonHandler jsonHandler, Action<SocialResult, ISocialProfile> callback, string networkId, Vector2I pictureDimension)
            {
                this.key = new UnityFacebookSocialNetwork.ProfileCompareWrapper(networkId, pictureDimension);
                ISocialProfile cachedProfile;
                if (UnityFacebookSocialNetwork.ProfileRequestor.cachedProfiles.TryGetValue(this.key, out cachedProfile))
                {
                    callback(SocialResult.Success, cachedProfile);
                    // On a hit the instance fields stay unset; no request is started, so nothing
                    // reads them.
                    return;
                }
                this.callback = callback;
                this.networkId = networkId;
                this.pictureDimension = pictureDimension;
                this.jsonHandler = jsonHandler;
                Facebook.instance.get(networkId, new Action<string, object>(this.OnProfileRequestComplete));
            }

            private void OnProfileRequestComplete(string error, object result)
            {
                // The JSON is parsed, and its fields are read, only when no error came back; a failed
                // request gets a profile with the asked id alone.
                JsonDictionary resultString = string.IsNullOrEmpty(error) ? this.jsonHandler.DecodeDictionary(result.ToString(), null) : null;
                // Any non-empty error string makes the result Failure.
                SocialResult success = (!string.IsNullOrEmpty(error)) ? SocialResult.Failure : SocialResult.Success;
                // On success the fields come from the decoded dictionary. Gender is Male only when
                // its field equals one fixed value, and Female for every other value.
                this.profile = (null == resultString) ? new UnitySocialProfile { Network = SocialNetwork.Facebook, NetworkId = this.networkId } : new UnitySocialProfile
                {
                    Network = SocialNetwork.Facebook,
                    NetworkId = resultString[za.bhw.Aak()].ToString(),
                    Username = resultString[za.bhw.xO()].ToString(),
                    Name = resultString[za.bhw.xo()].ToString(),
                    Gender = (resultString[za.bhw.MP()].ToString() != za.bhw.yD()) ? SocialProfileGender.Female : SocialProfileGender.Male
                };
                // A picture is fetched only for a successful profile with both dimensions
                // positive. For example, (0, 0) or (50, 0) skips the image, and the profile is
                // cached without one.
                if (success == SocialResult.Success && 0 < this.pictureDimension.X && 0 < this.pictureDimension.Y)
                {
                    // The image is requested for the id the server returned, not the requested id.
                    Facebook.instance.fetchProfileImageForUserId(this.profile.NetworkId, this.pictureDimension.X, this.pictureDimension.Y, new Action<Texture2D>(this.OnImageRequestComplete));
                }
                else
                {
                    // Failures are never cached, so a later request for the same key goes to the
                    // network again.
                    if (success == SocialResult.Success)
                    {
                        // Two requests for the same key made before either finished both store their
                        // profile; the later one stays.
                        UnityFacebookSocialNetwork.ProfileRequestor.cachedProfiles[this.key] = this.profile;
                    }
                    if (null != this.callback)
                    {
                        this.callback(success, this.profile);
                    }
                }
            }

            private void CancelComplete(string name)
            {
            }

            private void ErrorComplete(string name)
            {
            }

            /// <summary>
            /// The profile is handed back even when no texture arrived, but only a profile with a
            /// picture is cached.
            /// </summary>
            private void OnImageRequestComplete(Texture2D texture)
            {
                SocialResult success = (!(null != texture)) ? SocialResult.Failure : SocialResult.Success;
                this.profile.ProfileImage = texture;
                if (success == SocialResult.Success)
                {
                    UnityFacebookSocialNetwork.ProfileRequestor.cachedProfiles[this.key] = this.profile;
                }
                if (null != this.callback)
                {
                    this.callback(success, this.profile);
                }
            }
        }

        private const bool Status = true;
        private const bool Xfbml = false;
        private const bool FrictionlessRequests = true;
        private const bool Cookie = true;
        private readonly JsonHandler jsonHandler = new JsonHandler(null);
        private readonly string appId;
        private readonly string defaultLink;
        private readonly string defaultLinkImage;
        private readonly string defaultCaption;
        private readonly bool publishInstall;
        private Action<SocialResult> dialogCallback;
        /// <summary>
        /// Login overwrites loginCallback, so with overlapping logins only the most recent caller
        /// hears the result.
        /// </summary>
        private Action<SocialResult, string> loginCallback;

        public UnityFacebookSocialNetwork(string appId, string defaultLink, string defaultLinkImage, string defaultCaption, bool publishInstall)
        {
            this.appId = appId;
            this.defaultLink = defaultLink;
            this.defaultLinkImage = defaultLinkImage;
            this.defaultCaption = defaultCaption;
            this.publishInstall = publishInstall;
            this.Initialization();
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
                return SocialNetwork.Facebook;
            }
        }

        public bool LoggedIn
        {
            get
            {
                // Asks the plugin directly whether its session is valid; no login state is kept in
                // this class.
                return Prime31.FacebookAndroid.isSessionValid();
            }
        }

        public bool Online
        {
            get
            {
                return false;
            }
        }

        private void Initialization()
        {
            FacebookManager.shareDialogSucceededEvent += new Action<string>(this.OnShareDialogSucceeded);
            FacebookManager.shareDialogFailedEvent += new Action<P31Error>(this.OnShareDialogFailed);
            FacebookManager.sessionOpenedEvent += new Action(this.OnLoginSucceeded);
            FacebookManager.loginFailedEvent += new Action<P31Error>(this.OnLoginFailed);

            FacebookAndroid.init(false);
            // SSO_WITH_FALLBACK lets login use single sign-on through the installed Facebook app
            // and fall back to a web dialog when that is not possible.
            FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSO_WITH_FALLBACK);
        }

        private void InternalInitialization()
        {
            try
            {
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// onOff false freezes Unity time by setting timeScale to 0; true restores normal speed 1.
        /// </summary>
        private void OnOpenDialog(bool onOff)
        {
            if (!onOff)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// The result comes back later through OnLoginSucceeded or OnLoginFailed. The single
        /// permission requested is a fixed string.
        /// </summary>
        public void Login(Action<SocialResult, string> callback)
        {
            loginCallback = callback;
            FacebookAndroid.loginWithReadPermissions(new string[]
            {
                za.bhw.Uz()
            });
        }

        /// <summary>
        /// Clears the stored login callback so later login events no longer reach it.
        /// </summary>
        private void OnLoginComplete(string message)
        {
            try
            {
            }
            finally
            {
                if (null != loginCallback)
                {
                    this.loginCallback = null;
                }
            }
        }

        /// <summary>
        /// Message and LinkName are required, and a null one throws ArgumentException before any
        /// request. Link, image and caption fall back to the constructor's defaults. The callback
        /// gets Success only when the post returns a null or empty error.
        /// </summary>
        public void Publish(Action<SocialResult> callback, SocialPublishEntity entity)
        {
            if (null == entity.Message)
            {
                throw new ArgumentException(za.bhw.uA());
            }
            if (null == entity.LinkName)
            {
                throw new ArgumentException(za.bhw.ua());
            }
            Facebook.instance.postMessageWithLinkAndLinkToImage(entity.Message, (entity.Link ?? defaultLink), entity.LinkName, (entity.LinkToImage ?? defaultLinkImage), (entity.Caption ?? defaultCaption), delegate (string error, object result)
            {
                bool completed = string.IsNullOrEmpty(error);
                if (null != callback)
                {
                    callback((!completed) ? SocialResult.Failure : SocialResult.Success);
                }
            });
        }

        public void Invite(Action<SocialResult> callback, SocialInviteEntity entity)
        {
            // Shows the invite dialog with the constructor's default link and image.
            FacebookAndroid.showAppInviteDialog(defaultLink, defaultLinkImage);
        }

        public void Request(Action<SocialResult, ISocialProfile> callback, string networkId, Vector2I pictureDimension)
        {
            // The requestor is not stored; it runs from its constructor and the plugin callbacks
            // it registers.
            new ProfileRequestor(this.jsonHandler, callback, networkId, pictureDimension);
        }

        public void Logout()
        {
            try
            {
                // Any exception from the plugin's logout is caught and ignored, so Logout itself
                // does not throw.
                FacebookAndroid.logout();
            }
            catch { }
        }

        private void OnShareDialogSucceeded(string str)
        {
            if (null != dialogCallback)
            {
                dialogCallback(SocialResult.Success);
            }
        }

        private void OnShareDialogFailed(P31Error err)
        {
            if (null != dialogCallback)
            {
                dialogCallback(SocialResult.Failure);
            }
        }

        /// <summary>
        /// Both login handlers pass Facebook.instance.accessToken as the string argument.
        /// </summary>
        private void OnLoginSucceeded()
        {
            if (null != loginCallback)
            {
                loginCallback(SocialResult.Success, Facebook.instance.accessToken);
            }
        }

        private void OnLoginFailed(P31Error err)
        {
            if (null != loginCallback)
            {
                loginCallback(SocialResult.Failure, Facebook.instance.accessToken);
            }
        }
    }
}
