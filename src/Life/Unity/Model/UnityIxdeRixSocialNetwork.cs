/*
 * Implements a social-network login that uses no external SDK: the user types a code into a native
 * text prompt, and the code together with the device's unique identifier is sent to a REST server,
 * whose JSON reply supplies the network id. Login state is held in memory only, in isLoggedIn.
 * Publishing, profile requests and invites are not supported and throw NotSupportedException.
 */
using System;
using Common.Math;
using Common.Network.Http.Client;
using Common.Network.Rest;
using Common.Serialization;
using Life.Model;
using Life.Unity.View;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityIxdeRixSocialNetwork : ISocialNetworkImplementor
    {
        private readonly RestClient restClient;
        private readonly SettingManager settingManager;
        /// <summary>
        /// Set to true after a successful Login and cleared again by Logout.
        /// </summary>
        private bool isLoggedIn;
        public string locaTitle;
        public string locaMessage;
        public string locaButtonOk;
        public string locaButtonCancel;

        public UnityIxdeRixSocialNetwork(Uri serverUri, SettingManager settingManager, string locaTitle, string locaMessage, string locaButtonOk, string locaButtonCancel)
        {
            this.restClient = new RestClient(new SocketHttpRequestFactory(5000), serverUri);
            this.settingManager = settingManager;
            this.locaTitle = locaTitle;
            this.locaMessage = locaMessage;
            this.locaButtonOk = locaButtonOk;
            this.locaButtonCancel = locaButtonCancel;
        }

        public bool IsUseButton
        {
            get
            {
                return false;
            }
        }

        public string Name
        {
            get
            {
                return SocialNetwork.IxdeRix;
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
                return true;
            }
        }

        public void Login(Action<SocialResult, string> callback)
        {
            // The prompt's callback receives whether the user confirmed and the text entered.
            // Cancelling reports SocialResult.Cancel with a null id.
            UnityNativeDialogPrompt dialog = new UnityNativeDialogPrompt(6, locaTitle, locaMessage, string.Empty, string.Empty, locaButtonOk, locaButtonCancel, true, delegate (bool ok, string text)
            {
                if (ok)
                {
                    string deviceId = SystemInfo.deviceUniqueIdentifier;
                    if (null != text)
                    {
                        // The code is upper-cased with invariant rules before sending, so abc12 is
                        // sent as ABC12. A null text is formatted as an empty string.
                        text = text.ToUpperInvariant();
                    }
                    this.restClient.MakeGetAsync<string>(za.bhw.yd(), string.Format(za.bhw.yE(), text, deviceId), delegate (RestAsyncCompletedEventArgs request)
                    {
                        SocialResult result = SocialResult.Failure;
                        string networkId = null;
                        // Success needs a request that was not cancelled and a successful response
                        // with content. The id is read from one field of the decoded JSON and is
                        // null if that field is not a string, while the result still counts as
                        // Success.
                        if (!request.Cancelled && request.Response.IsSuccess && request.Response.HasContent)
                        {
                            JsonHandler handler = new JsonHandler(null);
                            JsonDictionary dictionary = handler.DecodeDictionary(request.Response.Content, null);
                            networkId = dictionary[za.bhw.ye()] as string;
                            result = SocialResult.Success;
                            // isLoggedIn is set only here, in the async completion, so LoggedIn
                            // stays false until the server answers.
                            this.isLoggedIn = true;
                        }
                        if (null != callback)
                        {
                            callback(result, networkId);
                        }
                    }, new object[0]);
                }
                else if (null != callback)
                {
                    callback(SocialResult.Cancel, null);
                }
            });
            dialog.Show();
        }

        public void Publish(Action<SocialResult> callback, SocialPublishEntity entity)
        {
            throw new NotSupportedException();
        }

        public void Request(Action<SocialResult, ISocialProfile> callback, string networkId, Vector2I pictureDimension)
        {
            throw new NotSupportedException();
        }

        public void Logout()
        {
            this.isLoggedIn = false;
        }

        public void Invite(Action<SocialResult> callback, SocialInviteEntity entity)
        {
            throw new NotSupportedException();
        }
    }
}
