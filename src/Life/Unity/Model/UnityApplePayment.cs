/*
 * Connects an iOS StoreKit plugin to IPaymentImplementor. Startup hosts the plugin component on a
 * hidden GameObject, subscribes handlers to its events and reports readiness, and Cleanup detaches
 * them and destroys the object. A purchase spans two plugin events. On purchase success,
 * launchAppleVerification sends a JSON payload to PurchaseVerification and stores the result keyed
 * by the transaction. On transaction success, purchaseComplete looks that result up, runs the
 * purchase-execute callback and reports to PurchaseResult. One Interlocker is taken by the public
 * request methods and released by the plugin handlers that end an operation.
 */
#pragma warning disable 1591
namespace Life.Unity.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Life.Model;

    using UnityEngine;

    using global::Common.Serialization;
    using global::Common.Utility;

    /// <summary>
    /// Unity Apple買取実装クラス。
    /// </summary>
    public sealed class UnityApplePayment : IPaymentImplementor
    {
        /// <summary>
        /// プラグインビヘイビア。
        /// </summary>
        private StoreKitManager pluginBehaviour;

        /// <summary>
        /// ゲームオブジェクト。
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// 初期化状態。
        /// </summary>
        private bool? isInitialized;

        /// <summary>
        /// 排他処理。
        /// </summary>
        private readonly Interlocker locker = new Interlocker();

        /// <summary>
        /// リクエスト済み決済識別子リスト。
        /// </summary>
        private readonly List<string> paymentIdentifiersRequested = new List<string>();

        /// <summary>
        /// 検証結果を保存するディクショナリー。
        /// </summary>
        private readonly IDictionary<StoreKitTransaction, PaymentVerifyData> verificationResults = new Dictionary<StoreKitTransaction, PaymentVerifyData>();

        /// <summary>
        /// 購入実行コールバック。
        /// </summary>
        private event Func<string, PaymentPurchaseState, bool> PurchaseExecuteCallback;

        /// <summary>
        /// 商品リスト取得コールバック。
        /// </summary>
        private event Action<PaymentResult, IEnumerable<PaymentProduct>> RequestListCallback;

        /// <summary>
        /// 初期化コールバック。
        /// </summary>
        private event Action<bool> StartupCallback;

        /// <summary>
        /// 購入検証コールバック。
        /// </summary>
        public event Func<string, string, string, PaymentVerifyData> PurchaseVerification;
        
        /// <summary>
        /// 商品購入結果取得コールバック。
        /// </summary>
        public event Action<PaymentResult, PaymentVerifyData> PurchaseResult;

        /// <summary>
        /// Store利用可能状態を非同期で取得する。
        /// </summary>
        /// <param name="completion">初期化完了コールバック。</param>
        /// <param name="doPurchaseExecute">購入を実行する処理。</param>
        /// <exception cref="ArgumentNullException">引数に空を指定できません。</exception>
        /// <exception cref="InvalidOperationException">プラグインビヘイビアが見つかりません。</exception>
        public void Startup(Action<bool> completion, Func<string, PaymentPurchaseState, bool> doPurchaseExecute)
        {
            // Both callbacks are required, because Initialized and purchaseComplete invoke them
            // without a null check.
            if (completion == null)
                throw new ArgumentNullException("completion");

            if (doPurchaseExecute == null)
                throw new ArgumentNullException("doPurchaseExecute");

            this.PurchaseExecuteCallback = doPurchaseExecute;
            this.StartupCallback         = completion;
            // This static plugin switch is set before the component is created.
            StoreKitManager.showConsole  = false;
            this.gameObject              = new GameObject("___StoreKitManager");

            this.pluginBehaviour = this.gameObject.AddComponent<StoreKitManager>();
            if (null == this.pluginBehaviour) {
                throw new InvalidOperationException("GameObjectにBehaviourのアタッチに失敗しました");
            }

            var canMakePayments = StoreKitBinding.canMakePayments();
            // Purchase and transaction failures share onPurchaseError. Cleanup removes each of
            // these subscriptions.
            this.pluginBehaviour.productListReceivedEvent  += this.appleReceivedProductListAction;
            this.pluginBehaviour.productListRequestFailed  += this.appleReceivedProductListFailure;
            this.pluginBehaviour.purchaseSuccessfulEvent   += this.launchAppleVerification;
            this.pluginBehaviour.transactionSucceededEvent += this.appleTransactionAction;
            this.pluginBehaviour.purchaseFailedEvent       += this.onPurchaseError;
            this.pluginBehaviour.transactionFailedEvent    += this.onPurchaseError;

            // Startup reports false to the completion callback and leaves isInitialized false, so
            // RequestPurchase then answers NotAvailable.
            this.Initialized(false);
        }

        /// <summary>
        /// 初期化完了を通知する。
        /// </summary>
        /// <param name="b">結果。</param>
        private void Initialized(bool b)
        {
            // The callback runs before the field is set, so isInitialized is still null while the
            // callback executes.
            this.StartupCallback(b);
            this.isInitialized = b;
        }

        /// <summary>
        /// 購入履歴の取得を開始する。
        /// </summary>
        /// <param name="paymentIdentifiersExisted">保存済み履歴。</param>
        public void PurchaseHistoryRestore(IEnumerable<string> paymentIdentifiersExisted)
        {
        }

        /// <summary>
        /// 商品情報をリクエストする。
        /// </summary>
        /// <param name="paymentIdentifiers">決済識別子一覧。</param>
        /// <param name="list">商品リスト取得コールバック。</param>
        /// <exception cref="ArgumentNullException">引数に空を指定できません。</exception>
        public void RequestMerchandiseList(IEnumerable<string> paymentIdentifiers, Action<PaymentResult, IEnumerable<PaymentProduct>> list)
        {
            // Both arguments are checked here; an empty identifier list is answered with Cancel
            // without taking the locker.
            if (list == null)
                throw new ArgumentNullException("list");

            if (null == paymentIdentifiers)
                throw new ArgumentNullException("paymentIdentifiers");

            if (0 >= paymentIdentifiers.Count()) {
                list(PaymentResult.Cancel, null);
                return;
            }

            // A non-empty pending list means a request is still outstanding, and in that case the
            // call returns without invoking list.
            if (0 == this.paymentIdentifiersRequested.Count) {
                if (locker.TryEnter()) {
                    try {
                        // The identifiers and callback are kept for the plugin list handlers,
                        // which clear them and release the locker.
                        this.paymentIdentifiersRequested.AddRange(paymentIdentifiers);
                        this.RequestListCallback = list;

                        // list is answered with Cancel at once. RequestListCallback stays set, so
                        // a later product-list event would call it again with Success or
                        // NotAvailable.
                        list(PaymentResult.Cancel, null);
                    } catch (Exception x) {
                        this.locker.Exit();
                        throw;
                    }
                }
                else {
                    list(PaymentResult.Busy, null);
                }
            }
        }

        /// <summary>
        /// 商品情報のリクエストが成功した時の処理
        /// </summary>
        /// <param name="products">商品一覧。</param>
        private void appleReceivedProductListAction(List<StoreKitProduct> products)
        {
            // A null callback means nothing is pending, so the locker is not released in that
            // case.
            if (null != this.RequestListCallback) {
                try {
                    List<PaymentProduct> valid = new List<PaymentProduct>();
                    foreach (StoreKitProduct info in products) {
                        // Both identifiers are the product identifier, Price stays 0, and
                        // LocalePrice is the plugin's formatted price string.
                        valid.Add(new PaymentProduct {
                            PaymentIdentifier = info.productIdentifier,
                            ProductId         = info.productIdentifier,
                            Price             = 0F,
                            LocalePrice       = info.formattedPrice,
                        });

                        this.paymentIdentifiersRequested.Remove(info.productIdentifier);
                    }

                    this.RequestListCallback(PaymentResult.Success, valid);
                } finally {
                    // Pending state is reset before the locker is released, even when the callback
                    // throws.
                    this.paymentIdentifiersRequested.Clear();
                    this.RequestListCallback = null;
                    this.locker.Exit();
                }
            }
        }

        private void appleReceivedProductListFailure(string reason)
        {
            if (null != this.RequestListCallback) {
                try {
                    // A failure answers NotAvailable and resets the same pending state as the
                    // success handler.
                    this.RequestListCallback(PaymentResult.NotAvailable, null);
                } finally {
                    this.paymentIdentifiersRequested.Clear();
                    this.RequestListCallback = null;
                    this.locker.Exit();
                }
            }
        }
        
        /// <summary>
        /// 商品購入をリクエストする。
        /// </summary>
        /// <param name="paymentIdentifier">決済識別子。</param>
        /// <param name="productCount">購入する商品数。</param>
        /// <param name="applicationUserName">アプリケーションユーザー名。</param>
        public void RequestPurchase(string paymentIdentifier, int productCount, string applicationUserName)
        {
            // Busy is reported when another list or purchase operation already holds the locker.
            if (locker.TryEnter()) {
                try {
                    // With isInitialized null or false, the request ends with NotAvailable through
                    // PurchaseResult.
                    if (this.isInitialized == null || this.isInitialized == false) {
                        Log.Error("未初期化", "PaymentImplementorを初期化して下さい");
                        this.purchaseFailed(PaymentResult.NotAvailable);
                        return;
                    }

                    this.purchaseFailed(PaymentResult.NotAvailable);
                } catch {
                    this.locker.Exit();
                    throw;
                }
            }
            else {
                this.purchaseFailed(PaymentResult.Busy);
            }
        }

        /// <summary>
        /// 購入処理を完了する。
        /// </summary>
        /// <param name="transaction">購入トランザクション。</param>
        private void appleTransactionAction(StoreKitTransaction transaction)
        {
            // The locker is released in finally, so a throwing downstream handler does not leave
            // later operations blocked.
            try {
                this.purchaseComplete(transaction, PaymentPurchaseState.Purchased);
            } finally {
                this.locker.Exit();
            }
        }

        /// <summary>
        /// Apple購入エラー
        /// </summary>
        /// <param name="transaction">例外。</param>
        private void onPurchaseError(string transaction)
        {
            // The same handler serves both failure events. It reports Failure, releases the locker
            // and logs the message when one is given.
            try {
                this.purchaseFailed(PaymentResult.Failure);
            } finally {
                this.locker.Exit();
                if (null != transaction) {
                    Log.Error("Error", transaction);
                }
            }
        }

        /// <summary>
        /// This handles the purchase success event. The payload carries the product and transaction
        /// identifiers, the quantity as text and the base64 receipt.
        /// </summary>
        private void launchAppleVerification(StoreKitTransaction transaction){
            var payload = new Dictionary<string, string>{
                                { "productIdentifier"       , transaction.productIdentifier },
                                { "transactionIdentifier"   , transaction.transactionIdentifier },
                                { "quantity"                , transaction.quantity.ToString() },
                                { "receipt"                 , transaction.base64EncodedTransactionReceipt},
                            }.ToJson();
            // The second argument is the receipt decoded from base64 and read as UTF-8 text.
            // Convert.FromBase64String throws FormatException on malformed input, before anything
            // is stored.
            var verification = this.PurchaseVerification(payload, Encoding.UTF8.GetString(Convert.FromBase64String(transaction.base64EncodedTransactionReceipt)), string.Empty);
            // This lock guards the dictionary shared with purchaseComplete and Cleanup; for a
            // duplicate transaction the first stored result is kept.
            lock (this.verificationResults)
            {
                if (!this.verificationResults.ContainsKey(transaction))
                {
                    this.verificationResults.Add(transaction, verification);
                }
            }

            // A failed verification is reported and releases the locker here. A passed one is
            // finished later by appleTransactionAction.
            if (!verification.Verified)
            {
                this.onPurchaseError(null);
                return;
            }
        }

        /// <summary>
        /// 購入失敗。
        /// </summary>
        /// <param name="result">Store結果。</param>
        /// <param name="data">検証データ。</param>
        private void purchaseFailed(PaymentResult result, PaymentVerifyData data = null)
        {
            // This is the single outlet to PurchaseResult for every outcome, Success included;
            // with no subscriber the result is dropped.
            if (null != this.PurchaseResult) {
                this.PurchaseResult(result, data);
            }
        }

        /// <summary>
        /// 各種プロパティを再初期化する。
        /// </summary>
        public void Cleanup()
        {
            // Resetting this makes any RequestPurchase after Cleanup report NotAvailable.
            this.isInitialized = null;

            if (null != this.pluginBehaviour) {
                this.pluginBehaviour.productListReceivedEvent  -= this.appleReceivedProductListAction;
                this.pluginBehaviour.productListRequestFailed  -= this.appleReceivedProductListFailure;
                this.pluginBehaviour.purchaseSuccessfulEvent   -= this.launchAppleVerification;
                this.pluginBehaviour.transactionSucceededEvent -= this.appleTransactionAction;
                this.pluginBehaviour.purchaseFailedEvent       -= this.onPurchaseError;
                this.pluginBehaviour.transactionFailedEvent    -= this.onPurchaseError;
            }

            //MonoBehaviourをアタッチしていても、DestroyするとMonobehaviourControllerもDestroyされる
            this.pluginBehaviour = null;
            // Stored verification results are removed only here, so entries accumulate for the
            // life of the instance.
            lock (this.verificationResults)
            {
                this.verificationResults.Clear();
            }
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        public void Dispose()
        {
            this.Cleanup();
        }

        #region --- Attached プラグイン接続

        /// <summary>
        /// 購入完了処理を行う。
        /// </summary>
        /// <param name="transaction">購入トランザクション。</param>
        /// <param name="state">購入状態。</param>
        private void purchaseComplete(StoreKitTransaction transaction, PaymentPurchaseState state)
        {
            var paymentIdentifier               = transaction.productIdentifier;
            PaymentVerifyData verificationResult = null;
            // The lookup depends on the transaction object being the same key that
            // launchAppleVerification stored.
            lock (this.verificationResults)
            {
                // A transaction with no stored result, because verification never ran or threw
                // before storing, is reported as Failure with no data.
                if (!this.verificationResults.TryGetValue(transaction, out verificationResult))
                {
                    Log.Error("購入失敗", "Amazon販売商品表に登録していない商品情報の、購入通知を受けました。", paymentIdentifier);
                    this.purchaseFailed(PaymentResult.Failure);
                    return;
                }
            }
            // A stored null or unverified result also fails, and the Failure report carries
            // whatever data was stored.
            if (null == verificationResult || !verificationResult.Verified) {
                this.purchaseFailed(PaymentResult.Failure, verificationResult);
                return;
            }
            // The execute callback decides whether the product is known and applied. False is
            // reported as Failure and true as Success, both with the stored verification data.
            var result                          = this.PurchaseExecuteCallback(paymentIdentifier, state);
            if (false == result) {
                Log.Error("購入失敗", "Amazon販売商品表に登録していない商品情報の、購入通知を受けました。", paymentIdentifier);
                this.purchaseFailed(PaymentResult.Failure, verificationResult);
                return;
            }

            this.purchaseFailed(PaymentResult.Success, verificationResult);
        }

        #endregion
    }
}
#pragma warning restore
