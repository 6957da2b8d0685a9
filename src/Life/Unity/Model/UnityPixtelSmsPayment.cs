/*
 * Adapts an SMS unlock handler to the payment contract, mapping each Product's ExtensionId,
 * ProductId and PaymentIdentifier onto handler calls. Startup must run first: it creates the
 * handler and params and stores the purchase callback, and most other methods quietly do nothing
 * or report failure while the handler is null. Purchases are reported by calling the stored
 * callback and then raising PurchaseResult. CheckTransaction hands polling to a
 * PixtelSmsPaymentManager GameObject, which calls OnTransaction and, once finished, the caller's
 * callback and then Dispose(CheckState). Dispose() nulls the handler, after which later calls see
 * the uninitialised paths.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Life.Unity.Model
{
    public sealed class UnityPixtelSmsPayment : IPaymentImplementor, IDisposable
    {
        /// <summary>
        /// Values are produced by casting the object returned from handler.B. The unboxing cast
        /// throws for any other boxed type, and the callers catch that.
        /// </summary>
        private enum CheckInAppState
        {
            Paid = 1,
            WaitForCode = -1,
            Uninitialized = -2,
        }

        public enum CheckState
        {
            Undefined = 0,
            Failed = 1,
            Booked = 2,
            SentOnly = 3,
            Pending = 4,
            Initiated = 5,
            Canceled = 6
        }

        public enum WebViewType
        {
            Game = 0,
            CGV = 1,
            More = 2
        }

        /// <summary>
        /// ExtensionId is matched against positive handler results, ProductId is passed to the
        /// handler and to RequestPurchase, and PaymentIdentifier is reported to callers.
        /// LocalePrice is filled lazily from GetPostbackString.
        /// </summary>
        public sealed class Product
        {
            public readonly int ExtensionId;
            public readonly string ProductId;
            public readonly string PaymentIdentifier;
            public string LocalePrice { get; internal set; }

            public Product(int extensionId, string productId, string paymentIdentifier)
            {
                this.ExtensionId = extensionId;
                this.ProductId = productId;
                this.PaymentIdentifier = paymentIdentifier;
            }
        }

        private readonly IEnumerable<Product> products;
        private readonly string gameId;
        private readonly string backOfficeCode;

        private Pxsmsunlock_handler handler;
        private Pxsmsunlock_params handlerParams;
        /// <summary>
        /// Invoked by RequestPurchase without a null check, so RequestPurchase fails with a
        /// NullReferenceException if Startup has not run.
        /// </summary>
        private event Func<string, PaymentPurchaseState, bool> PurchaseExecuteCallback;
        public event Func<string, string, string, PaymentVerifyData> PurchaseVerification;
        public event Action<PaymentResult, PaymentVerifyData> PurchaseResult;
        public event Action<Product> CompletePurchaseRequest;

        public UnityPixtelSmsPayment(string gameId, string backOfficeCode, IEnumerable<Product> products)
        {
            this.gameId = gameId;
            this.backOfficeCode = backOfficeCode;
            this.products = products;
        }

        /// <summary>
        /// The handler is always built with useWebView false, and callback always receives true.
        /// </summary>
        public void Startup(Action<bool> callback, Func<string, PaymentPurchaseState, bool> purchaseExecuteCallback)
        {
            this.PurchaseExecuteCallback = purchaseExecuteCallback;

            bool useWebView = false;

            this.handlerParams = new Pxsmsunlock_params(this.gameId, this.backOfficeCode, useWebView);
            this.handler = new Pxsmsunlock_handler(this.handlerParams);

            callback(true);
        }

        /// <summary>
        /// A positive handler result is an ExtensionId; a missing or duplicated match makes Single
        /// throw, which is logged, and the method returns without reporting anything. With a null
        /// handler the result stays 0 and nothing happens.
        /// </summary>
        public void PurchaseHistoryRestore(IEnumerable<string> purchaseIdentifiers)
        {
            int result = 0;
            string productId = string.Empty;
            try
            {
                if (this.handler != null)
                {
                    this.handler.b();
                    result = this.handler.D();
                    if (0 < result)
                    {
                        Product product = this.products.Single(p => p.ExtensionId == result);
                        productId = product.ProductId;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("RestorePurchase", "RestorePurchase: {0}", e.Message);
                return;
            }

            if (0 < result)
            {
                // The purchase is reported under the matched product's ProductId; the state value
                // 1 has no effect on the result.
                RequestPurchase(productId, 1, null);
            }
            else if (result == -2)
            {
                // For -2, the first product whose state reads WaitForCode gets its LocalePrice
                // refreshed and is offered through CompletePurchaseRequest. Any other non-positive
                // result does nothing.
                Product product = null;
                try
                {
                    foreach (var p in this.products)
                    {
                        object oState = this.handler.B(p.ProductId);
                        var state = (CheckInAppState)oState;
                        if (state == CheckInAppState.WaitForCode)
                        {
                            product = p;

                            product.LocalePrice = GetPostbackString(product.ProductId);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("RestorePurchase", "RestorePurchase: {0}", e.Message);
                }

                if (this.CompletePurchaseRequest != null && product != null)
                {
                    this.CompletePurchaseRequest(product);
                }
            }
        }

        /// <summary>
        /// Identifiers that match no product, or more than one, make Single throw and are skipped.
        /// Price is always 0, and the callback gets Success even when the list is empty.
        /// </summary>
        public void RequestMerchandiseList(IEnumerable<string> paymentIdentifiers, Action<PaymentResult, IEnumerable<PaymentProduct>> callback)
        {
            List<PaymentProduct> response = new List<PaymentProduct>();
            foreach (var paymentIdentifier in paymentIdentifiers)
            {
                try
                {
                    var product = this.products.Single(p => p.PaymentIdentifier == paymentIdentifier);
                    var productId = product.ProductId;
                    if (product.LocalePrice == null)
                    {
                        product.LocalePrice = GetPostbackString(productId);
                    }

                    PaymentProduct info = new PaymentProduct { PaymentIdentifier = paymentIdentifier, ProductId = productId, Price = 0f, LocalePrice = product.LocalePrice };
                    response.Add(info);
                }
                catch (Exception)
                {
                    continue;
                }
            }

            callback(PaymentResult.Success, response);
        }

        /// <summary>
        /// Reports the purchase before calling the handler, and the id is looked up as a ProductId.
        /// Exceptions from either step are swallowed, so a throwing PurchaseResult subscriber also
        /// stops the handler call.
        /// </summary>
        private void Complete(string productId)
        {
            try
            {
                if (this.handler != null)
                {
                    RequestPurchase(productId, 1, null);
                    this.handler.C(productId);
                }
            }
            catch (Exception) { }
        }

        public void RequestPurchase(string productId, int state, string userHash)
        {
            // SingleOrDefault throws if two products share this ProductId, and nothing here
            // catches that.
            var product = this.products.SingleOrDefault(x => x.ProductId == productId);
            if (!string.IsNullOrEmpty(productId) && product != null)
            {
                this.PurchaseExecuteCallback(product.PaymentIdentifier, PaymentPurchaseState.Purchased);
                PaymentVerifyData paymentVerifyData = new PaymentVerifyData(productId, userHash) { Verified = true };
                RequestPurchase((PaymentResult)200, paymentVerifyData);
            }
            else
            {
                Log.Error("RequestPurchase", "RequestPurchase: Unkown Product ↓\n{0}", productId);
                RequestPurchase(PaymentResult.Failure, new PaymentVerifyData(productId, userHash));
            }
        }

        private void RequestPurchase(PaymentResult result, PaymentVerifyData data)
        {
            if (this.PurchaseResult != null)
            {
                this.PurchaseResult(result, data);
            }
        }
        /// <summary>
        /// Unlike Dispose(), this leaves handler and handlerParams assigned.
        /// </summary>
        public void Cleanup()
        {
            Dispose(CheckState.Undefined);
        }

        /// <summary>
        /// After this runs, GetPostbackString returns its initialisation text, OnTransaction
        /// returns Failed and the handler-guarded methods become no-ops.
        /// </summary>
        public void Dispose()
        {
            if (this.handler != null)
                this.handler.c();

            this.handler = null;
            this.handlerParams = null;

            GC.SuppressFinalize(this);
        }

        public void RestorePurchaseRequest()
        {
            try
            {
                if (this.handler != null)
                    this.handler.b();
            }
            catch (Exception) { }
        }

        public void ShowWebView(WebViewType type)
        {
            if (this.handler == null) return;

            try
            {
                string sUrl;
                switch (type)
                {
                    case WebViewType.Game:
                        sUrl = handler.A(Pxsmsunlock_const.ClauseGame, null); break;
                    case WebViewType.More:
                        sUrl = handler.A(Pxsmsunlock_const.ServiceExplain, null); break;
                    // default is stacked with CGV, so any undefined enum value also opens the CGV
                    // page.
                    default:
                    case WebViewType.CGV:
                        sUrl = handler.A(Pxsmsunlock_const.ClauseCGV, null); break;
                }
                this.handler.d(sUrl);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true only for WaitForCode. A Paid state completes the purchase and still returns
        /// false, and a null handler throws inside the try and yields false.
        /// </summary>
        public bool CheckCompletePurchaseRequest(string paymentIdentifier)
        {
            CheckInAppState state;
            try
            {
                this.SetParameter(paymentIdentifier);
                state = (CheckInAppState)this.handler.B(paymentIdentifier);
            }
            catch (Exception)
            {
                return false;
            }
            if (state == CheckInAppState.Paid)
            {
                Complete(paymentIdentifier);
                return false;
            }
            return state == CheckInAppState.WaitForCode;
        }

        /// <summary>
        /// Polling reads its identifier through GetParameter instead of taking one from this call,
        /// so SetParameter must run before the manager is activated.
        /// </summary>
        public PixtelSmsPaymentManager CheckTransaction(string paymentIdentifier, Action<CheckState> callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            SetParameter(paymentIdentifier);

            GameObject go = new GameObject("PixtelSMS Transaction");
            PixtelSmsPaymentManager manager = go.AddComponent<PixtelSmsPaymentManager>();
            // Subscription order means the caller's callback runs before Dispose(CheckState).
            manager.Callback += callback;
            manager.Callback += Dispose;
            manager.UpdateCallback += OnTransaction;
            go.SetActive(true);

            return manager;
        }

        /// <summary>
        /// Returns true only when the handler reports a positive ExtensionId that matches exactly
        /// one product whose state is Paid; that purchase is completed first. A null handler
        /// throws, is logged, and yields false.
        /// </summary>
        public bool CheckInAppPurchase(string paymentIdentifier)
        {
            int result = 0;
            CheckInAppState state = CheckInAppState.Uninitialized;
            string productId = string.Empty;
            try
            {
                result = this.handler.b(paymentIdentifier);
                if (0 < result)
                {
                    productId = this.products.Single(p => p.ExtensionId == result).ProductId;
                    state = (CheckInAppState)this.handler.B(productId);
                }
            }
            catch (Exception e)
            {
                Log.Error("CheckInAppPurchase", "CheckInAppPurchase: {0}", e.Message);
            }

            if (0 < result && state == CheckInAppState.Paid)
            {
                this.Complete(productId);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the caller is built with DEBUG
        /// defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void ClearTransaction()
        {
            if (this.handler != null)
                this.handler.C();
        }

        /// <summary>
        /// Failures are swallowed, so a null handlerParams after Dispose() leaves the call without
        /// effect.
        /// </summary>
        private void SetParameter(string paymentIdentifier)
        {
            try
            {
                this.handlerParams.A(paymentIdentifier);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns null when the handler params are missing or the call throws.
        /// </summary>
        private string GetParameter()
        {
            try
            {
                return this.handlerParams.a();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns fixed text when Startup has not run or Dispose() has cleared the handler, and an
        /// empty string when the handler call throws.
        /// </summary>
        private string GetPostbackString(string productId)
        {
            if (this.handler == null) return "Initlize Required";

            try
            {
                return this.handler.E(productId);
            }
            catch (Exception) { }
            return string.Empty;
        }

        /// <summary>
        /// Maps handler results onto CheckState on every poll. Any exception, or a case not matched
        /// below, ends in Failed.
        /// </summary>
        private CheckState OnTransaction(CheckState status)
        {
            if (this.handler == null) return CheckState.Failed;

            try
            {
                var paymentIdentifier = this.GetParameter();
                // The first poll arrives with Undefined. If neither check returns -1, the state
                // decides the outcome: Paid completes and gives Booked, WaitForCode gives Pending,
                // and Uninitialized calls handler.a and gives Initiated.
                if (status == CheckState.Undefined)
                {
                    this.handler.b();
                    if (this.handler.c(paymentIdentifier) != -1 && this.handler.D(paymentIdentifier) != -1)
                    {
                        CheckInAppState result = (CheckInAppState)this.handler.B(paymentIdentifier);
                        switch (result)
                        {
                            case CheckInAppState.Paid: this.Complete(paymentIdentifier); return CheckState.Booked;
                            case CheckInAppState.WaitForCode: return CheckState.Pending;
                            case CheckInAppState.Uninitialized: this.handler.a(paymentIdentifier); return CheckState.Initiated;
                        }
                    }
                }

                // Later polls, and first polls not settled above, complete and return Booked as
                // soon as the state reads Paid.
                CheckInAppState Esult = (CheckInAppState)this.handler.B(paymentIdentifier);
                if (Esult == CheckInAppState.Paid)
                {
                    this.Complete(paymentIdentifier);
                    return CheckState.Booked;
                }

                // Example: state -1, c returns 1, D returns 0, so the result is SentOnly. If c
                // returns anything but 1, the result is Failed.
                int r = this.handler.c(paymentIdentifier);
                if (r == 1)
                {
                    int p = this.handler.D(paymentIdentifier);
                    if (p == 1)
                    {
                        Esult = (CheckInAppState)this.handler.B(paymentIdentifier);
                        if (Esult == CheckInAppState.Paid)
                        {
                            this.Complete(paymentIdentifier);
                            return CheckState.Booked;
                        }
                    }
                    return CheckState.SentOnly;
                }
            }
            catch (Exception) { }

            return CheckState.Failed;
        }

        /// <summary>
        /// Its signature matches Action&lt;CheckState&gt; so it can be subscribed to the manager's
        /// Callback; status is ignored, and the handler stays assigned.
        /// </summary>
        private void Dispose(CheckState status)
        {
            try
            {
                if (this.handler != null)
                    this.handler.c();
            }
            catch (Exception) { }
        }
    }
}
