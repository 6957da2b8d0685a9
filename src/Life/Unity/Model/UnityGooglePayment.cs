/*
 * Connects a Google in-app billing plugin to the IPaymentImplementor contract. Startup creates a
 * GameObject that hosts GoogleIABManager, subscribes to its billing events and initializes
 * GoogleIAB. One Interlocker serializes the work: each request takes it with TryEnter, and the
 * plugin callback that ends that request releases it. A purchase stores a verification result
 * through the PurchaseVerification event. If that result is verified, the purchase is consumed,
 * and the consume callback asks PurchaseExecuteCallback to grant it before raising PurchaseResult.
 * Inventory queries (RequestMerchandiseList, PurchaseHistoryRestore) attach temporary handlers and
 * send owned purchases down the same verify-and-consume path.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Serialization;
using Common.Utility;
using Life.Unity.Model;
using UnityEngine;
using PropertyAttribute = Common.Serialization.PropertyAttribute;
using Life.Model;

namespace Life.Unity.Model {
    /// <summary>
    /// IPaymentImplementor製
    /// Unity用 GooglePayment実装
    /// </summary>
    public sealed class UnityGooglePayment : IPaymentImplementor, IDisposable {

        /// <summary>
        /// Caps retries of a failed merchandise query: with every query failing, the counter goes
        /// 0→5 over five retries, so at most six queries run before NotAvailable is reported.
        /// </summary>
        private const Int32 inventoryQueryRetryLimit = 5;
        /// <summary>
        /// Single in-flight guard shared by startup, inventory queries, purchases and consumes. A
        /// failed TryEnter is reported as Busy or logged, never waited on.
        /// </summary>
        private readonly Interlocker locker = new Interlocker();
        private readonly Func<String> publicKeyGetter;
        private GoogleIABManager pluginBehaviour;
        private GameObject gameObject;
        /// <summary>
        /// Null before Startup completes and after Cleanup, then true or false from the
        /// billing-support event. RequestPurchase treats both null and false as not available.
        /// </summary>
        private Boolean? isInitialized;
        private volatile Int32 inventoryQueryRetry;
        /// <summary>
        /// Set when a purchase failure has already triggered one inventory re-query. Each new
        /// request clears it, so there is at most one automatic re-query per attempt.
        /// </summary>
        private volatile Boolean isPurchaseRetry;
        /// <summary>
        /// Written by Verification and by the restore loop, then read later by OnPurchaseSucceeded
        /// and the consume callbacks, which pass it to PurchaseResult.
        /// </summary>
        private PaymentVerifyData verificationResult;
        /// <summary>
        /// Serves as both the pending merchandise query and a busy marker: while it holds entries,
        /// RequestMerchandiseList starts no new query. Store-matched identifiers are removed as
        /// results arrive.
        /// </summary>
        private readonly List<String> paymentIdentifiersRequested = new List<String>();
        /// <summary>
        /// Identifiers remembered from PurchaseHistoryRestore. A purchase failure reuses them to
        /// re-query the inventory.
        /// </summary>
        private IEnumerable<String> paymentIdentifiers;
        private event Func<String, PaymentPurchaseState, Boolean> PurchaseExecuteCallback;
        private event Action<Boolean> StartupCallback;
        private event Action<PaymentResult, IEnumerable<PaymentProduct>> RequestListCallback;

        /// <summary>
        /// Deserialization target whose fields are bound to the JSON keys named in each Property
        /// attribute. Note that NotificationId comes from the developerPayload key.
        /// </summary>
        public sealed class PurchaseData {

            [Property(PropertyName = "developerPayload")]
            public String NotificationId = String.Empty;
            [Property(PropertyName = "orderId")]
            public String OrderId = String.Empty;
            [Property(PropertyName = "packageName")]
            public String PackageName = String.Empty;
            [Property(PropertyName = "productId")]
            public String ProductId = String.Empty;
            [Property(PropertyName = "purchaseTime")]
            public Int64 PurchaseTime;
            [Property(PropertyName = "purchaseState")]
            private Int32 purchaseState;
            [Property(PropertyName = "purchaseToken")]
            public String PurchaseToken = String.Empty;

            /// <summary>
            /// The stored integer is cast straight to the enum, so its numbering must match the
            /// values the store sends.
            /// </summary>
            public PaymentPurchaseState GetPaymentPurchaseState() {

                return (PaymentPurchaseState)this.purchaseState;
            }
        }

        public UnityGooglePayment(Func<String> publicKeyGetter = null) {
            this.publicKeyGetter = publicKeyGetter;
        }

        public void Startup(Action<Boolean> startupCallback, Func<String, PaymentPurchaseState, Boolean> purchaseExecuteCallback) {

            if(null == startupCallback) {
                throw new ArgumentNullException(SR.STR_00001);
            }
            if(null == purchaseExecuteCallback) {
                throw new ArgumentNullException(SR.STR_00002);
            }
            // Handlers are stored and plugin events subscribed before Init, so a support event
            // raised during initialization still finds them.
            this.StartupCallback = startupCallback;
            this.PurchaseExecuteCallback = purchaseExecuteCallback;
            this.gameObject = new GameObject(SR.STR_00003);
            this.pluginBehaviour = this.gameObject.AddComponent<GoogleIABManager>();
            if(null == this.pluginBehaviour) {
                throw new InvalidOperationException(SR.STR_00004);
            }
            this.pluginBehaviour.OnBillingSupportedEvent += this.OnStartupSuccessCallback;
            this.pluginBehaviour.OnBillingNotSupportedEvent += this.OnStartupFailureCallback;
            this.pluginBehaviour.PurchaseSucceededEvent += this.OnPurchaseSucceeded;
            this.pluginBehaviour.PurchaseFailedEvent += this.OnPurchaseFailureCallback;
            this.pluginBehaviour.PurchaseCompleteAwaitingVerificationEvent += this.Verification;
            this.pluginBehaviour.ConsumePurchaseSucceededEvent += this.OnPurchaseSucceededCallback;
            this.pluginBehaviour.ConsumePurchaseFailedEvent += this.OnPurchaseFailedCallback;
            // The lock taken here is released only by the startup success or failure handler,
            // which ends the startup phase. If the lock is already held, the failure is only
            // logged.
            if(this.locker.TryEnter()) {
                try {
                    // Signature auto-verification is switched on only when a public key source was
                    // supplied, and that key is then passed to Init.
                    GoogleIAB.SetAutoVerifySignatures(null != this.publicKeyGetter);
                    GoogleIAB.Init(null != this.publicKeyGetter ? this.publicKeyGetter() : null);
                }
                catch(Exception exception) {
                    Log.Error(SR.STR_00005, SR.STR_00006, exception.ToString());
                    // Routes an Init exception through the same failure path as the plugin event,
                    // so the lock is released and the caller hears false.
                    this.OnStartupFailureCallback(exception.Message);
                }
            }
            else {
                Log.Error(SR.STR_00005, SR.STR_00007);
            }
        }

        private void OnStartupSuccessCallback() {

            // Checking the callback and clearing it after use means only the first startup outcome
            // is handled and the lock is released only once.
            if(null != this.StartupCallback) {
                this.isInitialized = true;
                this.locker.Exit();
                this.StartupCallback(true);
                this.StartupCallback = null;
            }
        }

        private void OnStartupFailureCallback(String reason) {

            if(null != this.StartupCallback) {
                this.isInitialized = false;
                this.locker.Exit();
                this.StartupCallback(false);
                this.StartupCallback = null;
            }
        }

        public void PurchaseHistoryRestore(IEnumerable<String> paymentIdentifiers) {

            if(null == paymentIdentifiers) {
                throw new ArgumentNullException(SR.STR_00008);
            }
            // A restore starts a fresh purchase attempt, so a later purchase failure may trigger
            // its one inventory re-query again.
            this.isPurchaseRetry = false;
            this.paymentIdentifiers = paymentIdentifiers;
            this.RequestListInternal();
        }

        private void RequestListInternal() {

            if(this.locker.TryEnter()) {
                try {
                    this.pluginBehaviour.QueryInventorySucceededEvent += this.OnQueryInventorySucceeded;
                    this.pluginBehaviour.QueryInventoryFailedEvent += this.OnQueryInventoryFailed;
                    // Identifiers beginning with the SR.STR_00009 prefix are not sent to the store
                    // query.
                    GoogleIAB.QueryInventory(this.paymentIdentifiers.Where(s => !s.StartsWith(SR.STR_00009)).ToArray());
                }
                catch(Exception exception) {
                    this.OnQueryInventoryFailed(exception.Message);
                }
            }
            else {
                Log.Error(SR.STR_00010, SR.STR_00007);
            }
        }

        private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {

            // Handlers are detached and the lock released before the purchases are passed on,
            // because the consume path takes the lock itself.
            this.RemoveCallbacks();
            this.locker.Exit();
            this.OnPurchaseSucceededCallback(purchases);
        }

        private void OnQueryInventoryFailed(String failureReason) {

            try {
                if(null != failureReason) {
                    // Failure reasons containing the SR.STR_00011 marker are not logged. In every
                    // case the finally block detaches the handlers and frees the lock.
                    if(!failureReason.Contains(SR.STR_00011)) {
                        Log.Error(SR.STR_00010, SR.STR_00013, failureReason);
                    }
                }
            }
            finally {
                this.RemoveCallbacks();
                this.locker.Exit();
            }
        }

        private void RemoveCallbacks() {

            this.pluginBehaviour.QueryInventorySucceededEvent -= this.OnQueryInventorySucceeded;
            this.pluginBehaviour.QueryInventoryFailedEvent -= this.OnQueryInventoryFailed;
        }

        /// <summary>
        /// 結果通知メソッド(呼び出し側指定)
        /// </summary>
        public void RequestMerchandiseList(IEnumerable<String> paymentIdentifiers, Action<PaymentResult, IEnumerable<PaymentProduct>> callback) {

            if(null == callback) {
                throw new ArgumentNullException(SR.STR_00014);
            }
            if(null == paymentIdentifiers) {
                throw new ArgumentNullException(SR.STR_00008);
            }
            if(!paymentIdentifiers.Any()) {
                callback(PaymentResult.Cancel, null);
            }
            this.isPurchaseRetry = false;
            // A non-empty pending list means a query is already running, and the call then returns
            // without invoking the callback.
            if(0 == this.paymentIdentifiersRequested.Count) {
                if(this.locker.TryEnter()) {
                    try {
                        IEnumerable<String> paymentIdentifiersTemp = paymentIdentifiers;
                        this.paymentIdentifiersRequested.AddRange(paymentIdentifiersTemp);
                        this.RequestListCallback = callback;
                        this.pluginBehaviour.QueryInventorySucceededEvent += this.OnRequestListSucceeded;
                        this.pluginBehaviour.QueryInventoryFailedEvent += this.RequestListFailed;
                        // Only identifiers without the SR.STR_00009 prefix go to the store.
                        // Prefixed ones are answered locally in OnRequestListSucceeded.
                        GoogleIAB.QueryInventory(this.paymentIdentifiersRequested.Where(s => !s.StartsWith(SR.STR_00009)).ToArray());
                    }
                    catch(Exception exception) {
                        // The catch hands an exception to the failure handler, so it is retried
                        // like a store failure and frees the lock there.
                        this.RequestListFailed(exception.Message);
                    }
                }
                else {
                    // The lock is held by another operation, so the caller is told Busy at once
                    // and nothing is queued.
                    callback(PaymentResult.Busy, null);
                }
            }
        }

        private void RemoveRequestListCallbackInternal() {

            this.pluginBehaviour.QueryInventorySucceededEvent -= this.OnRequestListSucceeded;
            this.pluginBehaviour.QueryInventoryFailedEvent -= this.RequestListFailed;
        }

        private void OnRequestListSucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos) {

            try {
                var productList = new List<PaymentProduct>();
                // Each store item becomes a product with Price 0 and the store's formatted price
                // text as LocalePrice. Its identifier is then removed from the pending list.
                foreach(var skuInfo in skuInfos) {
                    PaymentProduct product = new PaymentProduct() {
                        PaymentIdentifier = skuInfo.GetProductId(),
                        ProductId = skuInfo.GetProductId(),
                        Price = 0,
                        LocalePrice = skuInfo.GetPrice(),
                    };
                    productList.Add(product);
                    this.paymentIdentifiersRequested.Remove(skuInfo.GetProductId());
                }
                // Leftovers are identifiers the store did not return. Only those with the
                // SR.STR_00009 prefix get a fixed 1.23 product. For example, requesting a and a
                // prefixed p, where the store returns only a, yields products a and p.
                if(0 < this.paymentIdentifiersRequested.Count) {
                    foreach(var paymentIdentifier in this.paymentIdentifiersRequested) {
                        if(paymentIdentifier.StartsWith(SR.STR_00009)) {
                            PaymentProduct product = new PaymentProduct() {
                                PaymentIdentifier = paymentIdentifier,
                                ProductId = paymentIdentifier,
                                Price = 1.23F,
                                LocalePrice = CultureHelper.GetCurrencyFormatString(SR.STR_00016, 1.23F),
                            };
                            productList.Add(product);
                        }
                    }
                }
                RequestListCallback(PaymentResult.Success, productList);
            }
            finally {
                this.RemoveRequestListCallbackInternal();
                // Success resets the retry counter, so the next query gets a full retry budget.
                this.inventoryQueryRetry = 0;
                this.locker.Exit();
            }
            // Owned purchases found by the query go to the consume path after the lock is released
            // here, since that path takes the lock again.
            this.OnPurchaseSucceededCallback(purchases);
        }

        private void RequestListFailed(String failureReason) {

            try {
                // For a retry the pending list is copied and cleared first, because
                // RequestMerchandiseList starts a query only when that list is empty. The lock is
                // freed so the retry can take it.
                if(this.inventoryQueryRetry < UnityGooglePayment.inventoryQueryRetryLimit) {
                    List<String> copyPaymentIdentifiers = this.paymentIdentifiersRequested.ToList();
                    this.paymentIdentifiersRequested.Clear();
                    this.inventoryQueryRetry++;
                    this.locker.Exit();
                    this.RequestMerchandiseList(copyPaymentIdentifiers, this.RequestListCallback);
                }
                else {
                    // When the budget is used up, the state is reset and the caller receives
                    // NotAvailable with no products.
                    this.paymentIdentifiersRequested.Clear();
                    this.locker.Exit();
                    Log.Error(String.Format(SR.STR_00017, this.inventoryQueryRetry), SR.STR_00018, failureReason);
                    this.inventoryQueryRetry = 0;
                    this.RequestListCallback(PaymentResult.NotAvailable, null);
                }
            }
            finally {
                this.RemoveRequestListCallbackInternal();
            }
        }

        // IPaymentImplementor impliment

        public event Func<String, String, String, PaymentVerifyData> PurchaseVerification;

        public event Action<PaymentResult, PaymentVerifyData> PurchaseResult;

        public void RequestPurchase(String paymentIdentifier, Int32 quantity, String developerPayload) {

            // A purchase before a successful startup, or after Cleanup, is refused with
            // NotAvailable without touching the lock.
            if(this.isInitialized.GetValueOrDefault() == false) {
                Log.Error(SR.STR_00019, SR.STR_00020);
                this.OnPurchaseResult(PaymentResult.NotAvailable);
                return;
            }
            // The lock taken here stays held through verification and consumption. It is released
            // by the failure handler, the consume callbacks or the unverified branch of
            // OnPurchaseSucceeded.
            if(this.locker.TryEnter()) {
                try {
                    this.isPurchaseRetry = false;
                    GoogleIAB.Purchase(paymentIdentifier, developerPayload);
                }
                catch(Exception exception) {
                    OnPurchaseFailureCallback(exception.Message);
                }
            }
            else {
                this.OnPurchaseResult(PaymentResult.Busy);
            }
        }

        private void OnPurchaseSucceeded(GooglePurchase purchase) {

            // Relies on the result last stored in verificationResult. A verified purchase is
            // consumed, and the consume events finish the request.
            if(this.verificationResult.Verified) {
                GoogleIAB.ConsumeProduct(purchase.GetToken());
            }
            else {
                // A null reason reports Failure and frees the lock without logging or retrying.
                this.OnPurchaseFailureCallback(null);
            }
        }

        private void OnPurchaseFailureCallback(String failureReason) {

            try {
                this.OnPurchaseResult(PaymentResult.Failure);
            }
            finally {
                this.locker.Exit();
                if(null != failureReason) {
                    // Reasons containing SR.STR_00021 are neither logged nor retried. Reasons
                    // containing SR.STR_00022 trigger one inventory re-query, provided restore
                    // identifiers are known. Any other reason is logged.
                    if(!failureReason.Contains(SR.STR_00021)) {
                        if(!this.isPurchaseRetry && (null != this.paymentIdentifiers) && failureReason.Contains(SR.STR_00022)) {
                            this.isPurchaseRetry = true;
                            this.RequestListInternal();
                        }
                        else {
                            Log.Error(SR.STR_00019, failureReason);
                        }
                    }
                }
            }
        }

        private void Verification(String payload, String signature) {

            // The payload is passed as both of the first two event arguments. The event must have
            // a subscriber here, as the code invokes it without a null check.
            this.verificationResult = this.PurchaseVerification(payload, payload, signature);
        }

        private void OnPurchaseSucceededCallback(GooglePurchase purchase) {

            try {
                String signData = purchase.GetProductId();
                Boolean confirmedPurchase;
                // Purchased and Refunded map straight across, and every other store state is
                // reported as Canceled. The mapped state is passed to PurchaseExecuteCallback.
                if(GooglePurchase.GooglePurchaseState.Purchased == purchase.GetPurchaseState()) {
                    confirmedPurchase = this.PurchaseExecuteCallback(signData, PaymentPurchaseState.Purchased);
                }
                else if(GooglePurchase.GooglePurchaseState.Refunded == purchase.GetPurchaseState()) {
                    confirmedPurchase = this.PurchaseExecuteCallback(signData, PaymentPurchaseState.Refunded);
                }
                else {
                    confirmedPurchase = this.PurchaseExecuteCallback(signData, PaymentPurchaseState.Canceled);
                }
                // If the callback declines the grant, the purchase is logged and reported as
                // Failure, while the finally block still releases the lock.
                if(!confirmedPurchase) {
                    Log.Error(SR.STR_00023, SR.STR_00024, signData);
                    this.OnPurchaseResult(PaymentResult.Failure, this.verificationResult);
                    return;
                }
                this.OnPurchaseResult(PaymentResult.Success, this.verificationResult);
            }
            finally {
                this.locker.Exit();
            }
        }

        /// <summary>
        /// Handles failed consumes and exceptions from the restore loop. In both cases it reports
        /// Failure, frees the lock and logs any reason given.
        /// </summary>
        private void OnPurchaseFailedCallback(String failureReason) {

            try {
                this.OnPurchaseResult(PaymentResult.Failure);
            }
            finally {
                this.locker.Exit();
                if(null != failureReason) {
                    Log.Error(SR.STR_00023, SR.STR_00025, failureReason);
                }
            }
        }

        private void OnPurchaseResult(PaymentResult paymentResult, PaymentVerifyData verifyData = null) {

            // PurchaseResult may have no subscribers, so results are simply dropped in that case.
            if(null != this.PurchaseResult) {
                this.PurchaseResult(paymentResult, verifyData);
            }
        }

        public void Cleanup() {

            // Clearing the flag first means purchases are refused even if the plugin teardown
            // below throws. Exceptions from GoogleIAB.Dispose are ignored.
            this.isInitialized = null;
            try {
                GoogleIAB.Dispose();
            }
            catch(Exception exception) {
            }
            // Unsubscribes the same handlers Startup attached, so a later Startup does not leave
            // them attached twice.
            if(null != this.pluginBehaviour) {
                this.pluginBehaviour.OnBillingSupportedEvent -= this.OnStartupSuccessCallback;
                this.pluginBehaviour.OnBillingNotSupportedEvent -= this.OnStartupFailureCallback;
                this.pluginBehaviour.PurchaseSucceededEvent -= this.OnPurchaseSucceeded;
                this.pluginBehaviour.PurchaseFailedEvent -= this.OnPurchaseFailureCallback;
                this.pluginBehaviour.PurchaseCompleteAwaitingVerificationEvent -= this.Verification;
                this.pluginBehaviour.ConsumePurchaseSucceededEvent -= this.OnPurchaseSucceededCallback;
                this.pluginBehaviour.ConsumePurchaseFailedEvent -= this.OnPurchaseFailedCallback;
            }
            this.pluginBehaviour = null;
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Disposal is the same as Cleanup.
        /// </summary>
        public void Dispose() {

            this.Cleanup();
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method from builds without the DEBUG
        /// symbol. Failures of Permit are ignored.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void PermitLog() {

            try {
                GoogleIAB.Permit(true);
            }
            catch(Exception exception) {
            }
        }

        private void OnPurchaseSucceededCallback(List<GooglePurchase> purchases) {

            // An empty list does nothing. When the lock is busy, these purchases are dropped
            // without a report.
            if(0 < purchases.Count) {
                if(this.locker.TryEnter()) {
                    this.isPurchaseRetry = false;
                    try {
                        Log.Notice(SR.STR_00026, purchases.Count);
                        var consume = new List<String>(purchases.Count);
                        foreach(var purchase in purchases.Where(p => null != p)) { // 最初の有効な購入の消化要求を作成
                            // Builds the JSON payload from the purchase's own fields. The
                            // developer payload key is added only when that value is present, and
                            // the purchase time always comes last.
                            var extendPayload = new Dictionary<String, System.Object> {
                                { SR.STR_00027, purchase.GetNotificationId() },
                                { SR.STR_00028, purchase.GetOrderId() },
                                { SR.STR_00029, purchase.GetToken() },
                                { SR.STR_00030, purchase.GetProductId() },
                                { SR.STR_00031, (Int32)purchase.GetPurchaseState() },
                            };
                            if(null != purchase.GetDeveloperPayload()) {
                                extendPayload.Add(SR.STR_00032, purchase.GetDeveloperPayload());
                            }
                            extendPayload.Add(SR.STR_00033, purchase.GetPurchaseTime());
                            var payload = extendPayload.ToJson();
                            this.verificationResult = this.PurchaseVerification(payload, payload, purchase.GetSignature());
                            // Only the first purchase that passes verification is consumed. The
                            // lock stays held until the consume callback releases it.
                            if(this.verificationResult.Verified) {
                                consume.Add(purchase.GetToken());
                                break;
                            }
                        }
                        // When nothing passes verification, no consume call is made, so the lock
                        // taken above is released here.
                        if(0 < consume.Count) {
                            GoogleIAB.ConsumeProducts(consume.ToArray());
                        }
                        else {
                            this.locker.Exit();
                        }
                    }
                    catch(Exception exception) {
                        // Any exception in the loop reports Failure and releases the lock through
                        // the consume-failed handler.
                        this.OnPurchaseFailedCallback(SR.STR_00034 + exception.Message);
                    }
                }
            }
        }
    }
}
