/*
 * Runs the client side of a REST backend. The constructor builds a JSON handler, a request factory
 * with fixed headers, session metadata and a RemoteClient. It registers a RemoteProxy with the mvc
 * model handler and registers only the startup and enqueue commands. Startup finds or creates an
 * account id, raises the timeout to its maximum and registers the remaining request commands.
 * Account creation, purchase and account-code calls block and return directly; support, promo,
 * session, connect and friend requests run asynchronously behind their own Interlocker, and
 * failures raise the timeout while support and promo booking assets are deduplicated through
 * sessionNonces.
 */
namespace Life.Controller.Module
{
    using Common.Collection;
    using Common.Mvc;
    using Common.Network.Http.Client;
    using Common.Network.Rest;
    using Common.Serialization;
    using Common.Utility;
    using Life.Controller.Commands;
    using Life.Model;
    using Life.Model.Remote;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Must be disposed to unhook the settings handler and the startup commands, and, once Startup
    /// has succeeded, pending requests, the promo callback and the other commands.
    /// </summary>
    public sealed class RemoteModule : IModule, IDisposable
    {
        private const string ApiVersion = "2.1";

        /// <summary>
        /// Initial timeout handed to the request factory, and the unit that IncreaseTimeout scales.
        /// </summary>
        private const int TimeoutBase = 5000;

        /// <summary>
        /// Upper bound for the factory timeout; SetMaxTimeout jumps straight to it, and
        /// IncreaseTimeout does nothing once the timeout has reached it.
        /// </summary>
        private const int MaxTimeout = 300000;

        /// <summary>
        /// Multiplied by the running count of increases, so the n-th increase yields TimeoutBase *
        /// n * 1.25, e.g. 6250 after the first failure and 12500 after the second.
        /// </summary>
        private const float TimeoutFactor = 1.25f;

        /// <summary>
        /// NotificationCode values already handled in this module's lifetime, shared by the support
        /// and promo handlers under one lock so a booking asset seen by either is acted on only
        /// once.
        /// </summary>
        private readonly EnhancedHashSet<string> sessionNonces = new EnhancedHashSet<string>();

        private readonly JsonHandler jsonHandler;

        private readonly IMvcHandler mvc;

        private readonly UpdateHandler updateHandler;

        private readonly SettingManager settingManager;

        private readonly RemoteMetaData metaData;

        private readonly SocketHttpRequestFactory requestFactory;

        private readonly RestClient restClient;

        private readonly RemoteClient remoteClient;

        private readonly string userProxyName;

        /// <summary>
        /// One gate per asynchronous request kind: entered before the request starts and exited
        /// either in that request's completion handler or in the catch block when starting the
        /// request throws.
        /// </summary>
        private readonly Interlocker promosRequestLocker = new Interlocker();

        private readonly Interlocker supportRequestLocker = new Interlocker();

        private readonly Interlocker sessionRequestLocker = new Interlocker();

        private readonly Interlocker accountConnectRequestLocker = new Interlocker();

        private readonly Interlocker friendRequestLocker = new Interlocker();

        private readonly Interlocker binaryRequestLocker = new Interlocker();

        /// <summary>
        /// Handles of pending asynchronous requests, kept so Dispose can cancel them; each
        /// completion handler sets its own handle back to null.
        /// </summary>
        private RestRequestCanceler promosRequestOperation;

        private RestRequestCanceler supportRequestOperation;

        private RestRequestCanceler sessionRequestOperation;

        private RestRequestCanceler accountConnectRequestOperation;

        private RestRequestCanceler friendRequestOperation;

        /// <summary>
        /// Support code of the request in flight, read by OnSupportCodeCompleted because the
        /// completion arguments do not carry it.
        /// </summary>
        private string currentSupportCode;

        /// <summary>
        /// Prevents registering RequestPromos with the update handler more than once, and tells
        /// Dispose whether to unregister it.
        /// </summary>
        private bool promosUpdateRegistered;

        /// <summary>
        /// Set only by a successful Startup; Dispose uses it to decide whether the post-startup
        /// teardown applies.
        /// </summary>
        private bool hasStarted;

        /// <summary>
        /// Count of timeout increases, used as the multiplier in IncreaseTimeout.
        /// </summary>
        private volatile int timeOutIncrease;

        private RemoteProxy remoteProxy;

        public RemoteModule(IMvcHandler mvc, string userProxyName, UpdateHandler updateHandler, SettingManager settingManager, Uri remoteHost, string remoteKey, VersionInfo version, string remoteLanguage, string remoteUniqueDeviceId = null)
        {
            var deserializeOptions = new JsonOptions();
            // Case-insensitive matching and default values apply to every deserialization this
            // module does, not only to responses of one kind.
            deserializeOptions.IgnoreCase(true);
            deserializeOptions.IncludeDefaultValues(true);
            this.jsonHandler = new JsonHandler(deserializeOptions);
            this.mvc = mvc;
            this.userProxyName = userProxyName;
            this.updateHandler = updateHandler;
            this.settingManager = settingManager;
            if (this.settingManager != null)
            {
                // Subscribed before any request runs, so account or contact changes made elsewhere
                // reach the metadata and the proxy.
                this.settingManager.SettingsUpdated += new SettingManager.UpdateCallback(this.OnSettingUpdated);
            }

            // Requests start at the base timeout until Startup raises it to the maximum.
            this.requestFactory = new SocketHttpRequestFactory(TimeoutBase);
            // Both headers are attached by the factory to every request; the first carries the
            // remoteKey passed to the constructor.
            this.requestFactory.Headers.Add(za.bhw.Ra(), remoteKey);
            this.requestFactory.Headers.Add(za.bhw.RB(), za.bhw.Rb());
            // The session id starts as a fresh GUID and can be replaced through A(string); a null
            // device id is stored as an empty string.
            this.metaData = new RemoteMetaData
            {
                AppHash = version.Hash,
                Language = remoteLanguage,
                SessionId = Guid.NewGuid().ToString(),
                UniqueDeviceId = remoteUniqueDeviceId != null ? remoteUniqueDeviceId : string.Empty,
                VersionCode = version.Code,
                VersionName = version.Name
            };
            this.restClient = new RestClient(this.requestFactory, remoteHost);
            // The RemoteClient gets this same metaData object, so later assignments to its
            // AccountId or SessionId are seen through that shared reference.
            this.remoteClient = new RemoteClient(this.restClient, this.metaData, this.jsonHandler);
            // Registered with the mvc right after creation so commands can find the proxy by type;
            // Dispose removes it again only if Startup succeeded.
            this.SetRemoteProxy(new RemoteProxy(this.remoteClient));
            this.mvc.ModelHandler.RegisterModelProxy(this.a());
            // Only startup and enqueue commands exist before Startup runs; the other request commands
            // are registered only after an account id is known.
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteStartupNotification>.ID, new RemoteStartupCommand(this));
            this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteEnqueueRequestNotification>.ID, new RemoteEnqueueRequestCommand(this));
        }

        /// <summary>
        /// Looks the user proxy up by name on every call; the result is null when nothing is
        /// registered under that name or the registered proxy is not an IUserProxy.
        /// </summary>
        internal IUserProxy A()
        {
            return this.mvc.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
        }

        internal RemoteProxy a()
        {
            return this.remoteProxy;
        }

        private void SetRemoteProxy(RemoteProxy proxy)
        {
            this.remoteProxy = proxy;
        }

        /// <summary>
        /// Replaces the session id the constructor generated; it changes the shared metadata object
        /// that the RemoteClient also holds.
        /// </summary>
        public void A(string sessionId)
        {
            this.metaData.SessionId = sessionId;
        }

        /// <summary>
        /// Each argument is applied only when non-empty, so passing null keeps the stored value.
        /// Settings are saved whenever a setting manager exists, even if no argument changed
        /// anything. The account id goes into metadata even without a setting manager; contact and
        /// country codes exist only as settings.
        /// </summary>
        internal void SwitchAccount(string accountId = null, string socialContactId = null, string geoCountryCode = null)
        {
            if (!string.IsNullOrEmpty(accountId))
            {
                this.metaData.AccountId = accountId;
                if (this.settingManager != null)
                {
                    this.settingManager.Set(Setting.AccountId, accountId);
                }
            }

            if (!string.IsNullOrEmpty(socialContactId) && this.settingManager != null)
            {
                this.settingManager.Set(Setting.ContactId, socialContactId);
            }

            if (!string.IsNullOrEmpty(geoCountryCode) && this.settingManager != null)
            {
                this.settingManager.Set(Setting.GeoCountryCode, geoCountryCode);
            }

            if (this.settingManager != null)
            {
                this.settingManager.Save();
            }
        }

        /// <summary>
        /// Reacts to setting changes. The handler gets the former value, while the stored value is
        /// already the new one, so a differing non-empty pair is treated as an account switch.
        /// </summary>
        private void OnSettingUpdated(Setting setting, object value)
        {
            if (setting == Setting.AccountId)
            {
                var accountId = this.settingManager.Get(setting) as string;
                var previousAccountId = value as string;
                if (!string.IsNullOrEmpty(accountId))
                {
                    metaData.AccountId = accountId;
                    // The comparison ignores case, so "abc" replaced by "ABC" updates the metadata
                    // but does not count as a switch; an empty former value also does not count.
                    if (!string.IsNullOrEmpty(previousAccountId) && !string.IsNullOrEmpty(accountId) && string.Compare(previousAccountId, accountId, true) != 0)
                    {
                        var switchAccount = new AccountSwitchData();
                        switchAccount.PreviousAccountId = previousAccountId;
                        this.a().A(switchAccount);
                    }
                }
            }
            else if (setting == Setting.ContactId)
            {
                // The value passed in is ignored here; the proxy receives the currently stored
                // contact id.
                this.a().A(this.settingManager.Get(setting) as string);
            }
        }

        /// <summary>
        /// Returns the live metadata object, so changes made by callers affect later requests.
        /// </summary>
        public RemoteMetaData B()
        {
            return this.metaData;
        }

        /// <summary>
        /// Unregistering the startup commands always happens. Cancelling requests, the promo timer
        /// and the other commands happens only when Startup succeeded, since only then were they set up.
        /// </summary>
        public void Dispose()
        {
            if (this.settingManager != null)
            {
                // A new delegate over the same target and method compares equal to the one added
                // in the constructor, so this removes that subscription.
                this.settingManager.SettingsUpdated -= new SettingManager.UpdateCallback(this.OnSettingUpdated);
            }

            // Done whether or not Startup ran, since these two commands are registered in the
            // constructor.
            this.mvc.GetController().RemoveCommand(CustomNotificationBase<RemoteStartupNotification>.ID, CustomNotificationBase<RemoteEnqueueRequestNotification>.ID);
            if (this.hasStarted)
            {
                // Handles are null for requests that are not pending; CancelRequest skips those.
                this.CancelRequest(this.promosRequestOperation);
                this.CancelRequest(this.supportRequestOperation);
                this.CancelRequest(this.sessionRequestOperation);
                this.CancelRequest(this.accountConnectRequestOperation);
                this.CancelRequest(this.friendRequestOperation);
                if (this.promosUpdateRegistered)
                {
                    // A new delegate is built here as well; it matches the registered one by
                    // target and method.
                    this.updateHandler.Unregister(new UpdateHandler.UpdateCallback(this.RequestPromos));
                }

                this.mvc.GetController().RemoveCommand(CustomNotificationBase<RemoteSessionRequestNotification>.ID, CustomNotificationBase<RemoteSupportCodeRequestNotification>.ID, CustomNotificationBase<RemotePromoRequestNotification>.ID, CustomNotificationBase<RemotePurchaseMandateRequestNotification>.ID, CustomNotificationBase<RemotePurchaseVerifyRequestNotification>.ID, CustomNotificationBase<RemoteAccountConnectRequestNotification>.ID, CustomNotificationBase<RemoteFriendListRequestNotification>.ID, CustomNotificationBase<RemoteAccountCodeRequestNotification>.ID, CustomNotificationBase<RemoteAccountSwitchRequestNotification>.ID);
                this.mvc.ModelHandler.RemoveModelProxy<RemoteProxy>();
            }
        }

        /// <summary>
        /// Returns null on any failure, which Startup treats as "not started".
        /// </summary>
        private string CreateAccount()
        {
            var accountId = default(string);
            try
            {
                var createRequestData = new AccountCreateData();
                // Blocks until the response arrives; any exception, including one from decoding
                // the content, is caught below.
                var responseMessage = this.remoteClient.Request(createRequestData.URI, createRequestData);
                var content = responseMessage.Content;
                var createJson = this.jsonHandler.DecodeDictionary(content);
                accountId = createJson[za.bhw.RC()] as string;
            }
            catch (Exception)
            {
                // This runs before Startup calls SetMaxTimeout, so a failed account creation is
                // the case where the timeout actually grows.
                this.IncreaseTimeout();
            }

            return accountId;
        }

        internal bool Startup()
        {
            var accountId = default(string);
            if (this.settingManager != null)
            {
                // A stored account id is reused; a new account is requested only when none is
                // stored or the setting manager is absent.
                accountId = this.settingManager.Get(Setting.AccountId) as string;
            }

            if (string.IsNullOrEmpty(accountId))
            {
                accountId = this.CreateAccount();
            }

            // Runs even when no account id was obtained, which also means later IncreaseTimeout
            // calls have no effect because the timeout already equals MaxTimeout.
            this.SetMaxTimeout();
            var requestStart = !string.IsNullOrEmpty(accountId);
            if (requestStart)
            {
                this.metaData.AccountId = accountId;
                if (this.settingManager != null)
                {
                    // The stored contact id is handed to the proxy at startup, the same way
                    // OnSettingUpdated does when that setting changes.
                    this.a().A(this.settingManager.Get(Setting.ContactId) as string);
                    // Queued with a scheduled save, in contrast to SwitchAccount, which sets and
                    // saves at once.
                    this.settingManager.Queue(Setting.AccountId, accountId);
                    this.settingManager.ScheduleSave();
                }

                this.hasStarted = true;
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteSessionRequestNotification>.ID, new RemoteSessionRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteSupportCodeRequestNotification>.ID, new RemoteSupportRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemotePromoRequestNotification>.ID, new RemotePromoRequestCommand(this));
                // Purchase mandate and verify use two separate instances of the same command type,
                // as do the account connect, code and switch notifications below.
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemotePurchaseMandateRequestNotification>.ID, new RemotePurchaseRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemotePurchaseVerifyRequestNotification>.ID, new RemotePurchaseRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteAccountConnectRequestNotification>.ID, new RemoteAccountRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteAccountCodeRequestNotification>.ID, new RemoteAccountRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteFriendListRequestNotification>.ID, new RemoteFriendRequestCommand(this));
                this.mvc.GetController().RegisterCommand(CustomNotificationBase<RemoteAccountSwitchRequestNotification>.ID, new RemoteAccountRequestCommand(this));
            }

            // When no account id was obtained this is false and only the startup and enqueue
            // commands exist, so Startup can run again later.
            return this.hasStarted;
        }

        internal string PurchaseMandate(string package)
        {
            // Only a null package throws; any failure during the request results in a null mandate
            // instead.
            if (package == null)
            {
                throw new ArgumentNullException(za.bhw.Rc());
            }

            var mandate = default(string);
            try
            {
                var mandateData = new PurchaseMandateData
                {
                    Package = package
                };
                var responseMessage = this.remoteClient.Request(mandateData.URI, mandateData);
                var mandateJson = this.jsonHandler.DecodeDictionary(responseMessage.Content);
                // The mandate is read with `as string`, so a non-string value in the response also
                // yields null.
                mandate = mandateJson[za.bhw.RD()] as string;
            }
            catch (Exception)
            {
                this.IncreaseTimeout();
            }

            return mandate;
        }

        internal PaymentVerifyData PurchaseVerify(string receipt, string mandate, string signature)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(za.bhw.oB());
            }

            // Filled before the request so a failed verification still returns the caller's data.
            // The receipt goes into PurchaseData and the mandate into Receipt. Verified stays
            // false.
            var paymentData = new PaymentVerifyData();
            paymentData.PurchaseData = receipt;
            paymentData.Signature = signature;
            paymentData.Receipt = mandate;
            try
            {
                var verifyPurchase = new PurchaseVerifyData
                {
                    PurchaseDataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(receipt)),
                    Signature = signature
                };
                var responseMessage = this.remoteClient.Request(verifyPurchase.URI, verifyPurchase);
                var verifyJson = this.jsonHandler.DecodeDictionary(responseMessage.Content);
                // The verified flag is read without a ContainsKey check, while every field below
                // is copied only when its key is present.
                if (Convert.ToBoolean(verifyJson[za.bhw.gr()]))
                {
                    paymentData.Verified = true;
                }

                if (verifyJson.ContainsKey(za.bhw.Rd()) && Convert.ToBoolean(verifyJson[za.bhw.Rd()]))
                {
                    paymentData.HandleException = true;
                }

                if (verifyJson.ContainsKey(za.bhw.RE()))
                {
                    paymentData.ProductID = verifyJson[za.bhw.RE()] as string;
                }

                if (verifyJson.ContainsKey(za.bhw.Re()))
                {
                    paymentData.TransactionID = verifyJson[za.bhw.Re()] as string;
                }

                if (verifyJson.ContainsKey(za.bhw.RF()))
                {
                    paymentData.OriginalTransactionID = verifyJson[za.bhw.RF()] as string;
                }

                if (verifyJson.ContainsKey(za.bhw.Rf()))
                {
                    paymentData.TransactionDate = Convert.ToInt64(verifyJson[za.bhw.Rf()]);
                }

                if (verifyJson.ContainsKey(za.bhw.RG()))
                {
                    paymentData.CancellationID = verifyJson[za.bhw.RG()] as string;
                }

                if (verifyJson.ContainsKey(za.bhw.Rg()))
                {
                    paymentData.CancellationDate = Convert.ToInt64(verifyJson[za.bhw.Rg()]);
                }
            }
            catch (Exception)
            {
                // Whatever fields were set before the exception stay on the returned object.
                this.IncreaseTimeout();
            }

            return paymentData;
        }

        internal RemoteResult RequestAccountCode(out string accessToken)
        {
            accessToken = null;
            // Stays AccountCodeNotAvailable when the response is an error or carries an empty
            // token; OK is returned only together with a non-empty access token.
            var remoteResult = RemoteResult.AccountCodeNotAvailable;
            try
            {
                var accountCode = new AccountCodeData();
                var responseMessage = this.remoteClient.Request(accountCode.URI, accountCode);
                if (responseMessage.IsError == false)
                {
                    var content = responseMessage.Content;
                    var accountCodeJson = this.jsonHandler.DecodeDictionary(content);
                    var tokenAccess = accountCodeJson[za.bhw.He()] as string;
                    if (!string.IsNullOrEmpty(tokenAccess))
                    {
                        remoteResult = RemoteResult.OK;
                        accessToken = tokenAccess;
                    }
                }
            }
            catch (Exception)
            {
                // A thrown exception is reported as NoConnection, while an error response keeps
                // AccountCodeNotAvailable, letting callers tell the two apart.
                remoteResult = RemoteResult.NoConnection;
                this.IncreaseTimeout();
            }

            return remoteResult;
        }

        internal void SupportRequest(string supportCode)
        {
            if (supportCode == null)
            {
                throw new ArgumentNullException(za.bhw.He());
            }

            // Upper-cased first, so the length check and the stored code use the normalized form;
            // e.g. "ab12cd3" has 7 characters and is rejected without a request.
            supportCode = supportCode.ToUpperInvariant();
            if (supportCode.Length < 8)
            {
                this.a().A(RemoteResult.Error, supportCode);
                return;
            }

            // A busy gate is reported through the proxy as an error rather than silently ignored
            // as in the other request methods.
            if (this.supportRequestLocker.TryEnter() == false)
            {
                this.a().A(RemoteResult.Error, supportCode);
                return;
            }

            try
            {
                var supportData = new SupportCodeData
                {
                    SupportCode = supportCode
                };
                // Stored before the request starts so the completion handler can report it.
                this.currentSupportCode = supportCode;
                this.supportRequestOperation = this.remoteClient.Request(supportData.URI, supportData, new Action<RestAsyncCompletedEventArgs>(this.OnSupportCodeCompleted));
            }
            catch
            {
                // Starting the request failed, so no completion handler will release the gate; it
                // is released here before rethrowing.
                this.IncreaseTimeout();
                this.supportRequestLocker.Exit();
                throw;
            }
        }

        private void OnSupportCodeCompleted(RestAsyncCompletedEventArgs args)
        {
            var result = RemoteResult.Error;
            var content = string.Empty;
            try
            {
                // Only non-cancelled responses with content and without the error flag are
                // decoded; every other case ends as Error.
                if (!args.Cancelled && args.Response.HasContent && !args.Response.IsError)
                {
                    content = args.Response.Content;
                    var bookingAssets = this.jsonHandler.Deserialize<List<BookingAsset>>(content);
                    lock (this.sessionNonces)
                    {
                        foreach (var pendingAsset in bookingAssets)
                        {
                            // Assets whose NotificationCode was already handled, by this handler
                            // or the promo handler, are skipped.
                            if (!this.sessionNonces.Contains(pendingAsset.NotificationCode))
                            {
                                this.sessionNonces.Add(pendingAsset.NotificationCode);
                                // Without a transaction manager, the asset is still recorded as
                                // handled and the result still becomes OK, but no transaction or
                                // notification is produced.
                                if (this.A().TransactionManager != null)
                                {
                                    this.A().TransactionManager.Set(za.bhw.RH(), pendingAsset.ClaimCode, pendingAsset.BookingId);
                                    this.mvc.GetController().SendNotification(new PlayerHandleTransactionsNotification
                                    {
                                        TransactionGroup = za.bhw.RH()
                                    });
                                }

                                // OK means at least one new asset was found; a response with only
                                // known assets, or an empty list, is reported as Error.
                                result = RemoteResult.OK;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.IncreaseTimeout();
                Log.Error(za.bhw.Rh(), za.bhw.RI(), content, exception);
            }
            finally
            {
                this.supportRequestOperation = null;
                this.supportRequestLocker.Exit();
                // Runs after the gate is released, so the code in this call can start another
                // support request.
                this.a().A(result, this.currentSupportCode);
            }
        }

        internal void PromoRequest(float? promoTimerDelay)
        {
            // With a delay, RequestPromos is registered with the update handler once; later calls
            // with a delay change nothing until Dispose unregisters it. Without a delay a single
            // request starts immediately.
            if (promoTimerDelay != (float?)null)
            {
                if (!this.promosUpdateRegistered)
                {
                    this.updateHandler.Register(new UpdateHandler.UpdateCallback(this.RequestPromos), promoTimerDelay.Value, 0f);
                    this.promosUpdateRegistered = true;
                }
            }
            else
            {
                this.RequestPromos(0f);
            }
        }

        private void RequestPromos(float deltaTime)
        {
            // A promo request already in flight makes this call a no-op.
            if (this.promosRequestLocker.TryEnter() == false)
            {
                return;
            }

            // The promo request is sent without a body, using only the URI of a new
            // BookingPromosData.
            this.promosRequestOperation = this.remoteClient.Request(new BookingPromosData().URI, new Action<RestAsyncCompletedEventArgs>(this.OnPromosCompleted));
        }

        private void OnPromosCompleted(RestAsyncCompletedEventArgs args)
        {
            var content = string.Empty;
            try
            {
                // Unlike the support handler, this requires IsSuccess; no result is passed to the
                // proxy either way.
                if (!args.Cancelled && args.Response.HasContent && args.Response.IsSuccess)
                {
                    content = args.Response.Content;
                    var bookingAssets = this.jsonHandler.Deserialize<List<BookingAsset>>(content);
                    lock (this.sessionNonces)
                    {
                        foreach (var pendingAsset in bookingAssets)
                        {
                            if (!this.sessionNonces.Contains(pendingAsset.NotificationCode))
                            {
                                this.sessionNonces.Add(pendingAsset.NotificationCode);
                                // Each new asset is stored in the transaction manager under the
                                // promo group and announced with its expiration, with
                                // SkipProgressScore set.
                                this.A().TransactionManager.Set(za.bhw.Ri(), pendingAsset.ClaimCode, pendingAsset.BookingId);
                                this.mvc.GetController().SendNotification(new PlayerHandleTransactionsNotification
                                {
                                    TransactionGroup = za.bhw.Ri(),
                                    ExpirationTick = pendingAsset.Expire,
                                    SkipProgressScore = true
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.IncreaseTimeout();
                Log.Error(za.bhw.RJ(), za.bhw.RI(), content, exception);
            }
            finally
            {
                // Clearing the handle and exiting the gate lets the next update callback start a
                // new request.
                this.promosRequestOperation = null;
                this.promosRequestLocker.Exit();
            }
        }

        internal void SessionRequest(SessionData sessionData)
        {
            if (this.sessionRequestLocker.TryEnter() == false)
            {
                return;
            }

            try
            {
                // The caller's SessionData is modified in place to carry the language from the
                // metadata.
                sessionData.Language = this.metaData.Language;
                this.sessionRequestOperation = this.remoteClient.Request(sessionData.URI, sessionData, new Action<RestAsyncCompletedEventArgs>(this.OnSessionCompleted));
            }
            catch
            {
                this.IncreaseTimeout();
                this.sessionRequestLocker.Exit();
                throw;
            }
        }

        private void OnSessionCompleted(RestAsyncCompletedEventArgs args)
        {
            var result = RemoteResult.Error;
            SessionAsset sessionAsset = null;
            var content = string.Empty;
            try
            {
                if (!args.Cancelled && args.Response.HasContent && args.Response.IsSuccess)
                {
                    // Called only inside the success branch, so an error it raises is logged and
                    // leads to an Error result.
                    args.RaiseExceptionIfNecessary();
                    content = args.Response.Content;
                    sessionAsset = this.jsonHandler.Deserialize<SessionAsset>(content);
                    // Account id is passed as null so it stays unchanged; only non-empty contact
                    // and region values are written to settings, which are then saved.
                    this.SwitchAccount(null, sessionAsset.ClientId, sessionAsset.RegionCode);
                    result = RemoteResult.OK;
                }
            }
            catch (Exception exception)
            {
                this.IncreaseTimeout();
                Log.Error(za.bhw.Rj(), za.bhw.RI(), content, exception);
            }
            finally
            {
                this.sessionRequestOperation = null;
                this.sessionRequestLocker.Exit();
                // Called with a null asset whenever the response was not usable.
                this.a().A(result, sessionAsset);
            }
        }

        internal void Connect(string network, string token, string action)
        {
            if (this.accountConnectRequestLocker.TryEnter() == false)
            {
                return;
            }

            try
            {
                // A request is sent unless the token is empty and the action equals the value the
                // completion handler compares as connectConnected; that case is reported as Error
                // at once.
                if (!string.IsNullOrEmpty(token) || action != za.bhw.RK())
                {
                    var connectJson = new AccountConnectData
                    {
                        Action = action,
                        Token = token,
                        Network = network
                    };
                    this.accountConnectRequestOperation = this.remoteClient.Request(connectJson.URI, connectJson, new Action<RestAsyncCompletedEventArgs>(this.OnAccountConnectCompleted));
                }
                else
                {
                    // The gate is released here because no completion handler will run for this
                    // call.
                    this.accountConnectRequestLocker.Exit();
                    this.a().A(RemoteResult.Error, (Life.Model.Remote.AccountConnectAsset)null);
                }
            }
            catch
            {
                this.IncreaseTimeout();
                this.accountConnectRequestLocker.Exit();
                throw;
            }
        }

        private void OnAccountConnectCompleted(RestAsyncCompletedEventArgs args)
        {
            // Stays AccountFailure for status codes other than OK and Conflict, and for an OK
            // response whose Result is false.
            var result = RemoteResult.AccountFailure;
            Life.Model.Remote.AccountConnectAsset connectAsset = null;
            var content = string.Empty;
            try
            {
                if (!args.Cancelled && args.Response.HasContent && args.Response.IsSuccess)
                {
                    args.RaiseExceptionIfNecessary();
                    content = args.Response.Content;
                    connectAsset = this.jsonHandler.Deserialize<Life.Model.Remote.AccountConnectAsset>(content);
                    var network = connectAsset.Network;
                    // Status decides the outcome: OK with a true Result yields Connected,
                    // Reconnected or Disconnected, while Conflict sends a logout notification and
                    // yields AccountConflicted.
                    switch (args.Response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            var accountId = connectAsset.AccountId;
                            var connectAction = connectAsset.Action;
                            var connectConnected = za.bhw.RK() == connectAction;
                            if (connectAsset.Result)
                            {
                                if (connectConnected)
                                {
                                    // Connected needs a setting manager and a matching account id
                                    // in the metadata; a different returned account id, or no
                                    // setting manager, gives Reconnected.
                                    if (settingManager != null && metaData.AccountId == accountId)
                                    {
                                        result = RemoteResult.AccountConnected;
                                    }
                                    else
                                    {
                                        result = RemoteResult.AccountReconnected;
                                    }
                                }
                                else
                                {
                                    // Any action other than the compared connect value counts as a
                                    // disconnect and sends a logout notification for that network.
                                    result = RemoteResult.AccountDisconnected;
                                    this.mvc.GetController().SendNotification(new SocialLogoutNotification
                                    {
                                        Network = network
                                    });
                                }

                                if (this.settingManager != null)
                                {
                                    // Only Facebook and GooglePlus have a stored connected flag;
                                    // other networks change no setting.
                                    if (network == SocialNetwork.Facebook)
                                    {
                                        settingManager.Set(Setting.SocialFacebookConnected, connectConnected);
                                        settingManager.Save();
                                    }
                                    else if (network == SocialNetwork.GooglePlus)
                                    {
                                        settingManager.Set(Setting.SocialGooglePlusConnected, connectConnected);
                                        settingManager.Save();
                                    }
                                }
                            }

                            break;
                        case HttpStatusCode.Conflict:
                            this.mvc.GetController().SendNotification(new SocialLogoutNotification
                            {
                                Network = network
                            });
                            result = RemoteResult.AccountConflicted;
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                this.IncreaseTimeout();
                Log.Error(za.bhw.Rk(), za.bhw.RI(), content, exception);
            }
            finally
            {
                this.accountConnectRequestOperation = null;
                this.accountConnectRequestLocker.Exit();
                // Runs after the gate is released; connectAsset is null when the response was not
                // usable.
                this.a().A(result, connectAsset);
            }
        }

        internal void FriendList(int limit = 0, int offset = 0)
        {
            if (this.friendRequestLocker.TryEnter() == false)
            {
                return;
            }

            try
            {
                // Limit and offset are passed through as given, including their default of 0.
                var friendListData = new FriendListData
                {
                    Limit = limit,
                    Offset = offset
                };
                this.friendRequestOperation = this.remoteClient.Request(friendListData.URI, friendListData, new Action<RestAsyncCompletedEventArgs>(this.OnFriendListCompleted));
            }
            catch
            {
                this.IncreaseTimeout();
                this.friendRequestLocker.Exit();
                throw;
            }
        }

        private void OnFriendListCompleted(RestAsyncCompletedEventArgs args)
        {
            var result = RemoteResult.Error;
            ICollection<Life.Model.Remote.FriendAsset> friendAssets = null;
            var content = string.Empty;
            try
            {
                if (!args.Cancelled && args.Response.HasContent && args.Response.IsSuccess)
                {
                    args.RaiseExceptionIfNecessary();
                    content = args.Response.Content;
                    // Wrapped read-only, so receivers of the result cannot change the list.
                    friendAssets = this.jsonHandler.Deserialize<List<Life.Model.Remote.FriendAsset>>(content).AsReadOnly();
                    result = RemoteResult.OK;
                }
            }
            catch (Exception exception)
            {
                this.IncreaseTimeout();
                Log.Error(za.bhw.RL(), za.bhw.RI(), content, exception);
            }
            finally
            {
                this.friendRequestOperation = null;
                this.friendRequestLocker.Exit();
                this.a().A(result, friendAssets);
            }
        }

        private void CancelRequest(RestRequestCanceler operation)
        {
            // Pending handles are non-null only between request start and completion, so null is
            // skipped.
            if (operation != null)
            {
                operation.Cancel();
            }
        }

        private void IncreaseTimeout()
        {
            // After SetMaxTimeout the check is false and the counter stops. Otherwise the n-th
            // call sets min(5000 * n * 1.25, 300000), e.g. 6250, 12500, 18750, and the cap is
            // first hit at n = 48.
            if (this.requestFactory.Timeout < MaxTimeout)
            {
                this.requestFactory.Timeout = (Math.Min((int)((float)TimeoutBase * (++this.timeOutIncrease * TimeoutFactor)), MaxTimeout));
            }
        }

        private void SetMaxTimeout()
        {
            // Applies to every request the factory builds from now on.
            this.requestFactory.Timeout = MaxTimeout;
        }
    }
}
