/*
 * Connects an Android Amazon in-app purchase plugin to IPaymentImplementor. Startup puts the
 * plugin component on a hidden GameObject and subscribes handlers to its events, and Cleanup
 * undoes both. Product lists, purchases and restored receipts share one Interlocker: the method
 * that starts an operation takes it, and the plugin handler that ends the operation releases it. A
 * receipt to verify is parked in currentPurchase and currentState while receipts are requested.
 * AndroidReceiptsReceived then sends a JSON payload to PurchaseVerification, runs the
 * purchase-execute callback and reports to PurchaseResult. Inventory that arrives before
 * PurchaseHistoryRestore is cached until that call.
 */
#pragma warning disable 1591
namespace Life.Unity.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Life.Model;

    using UnityEngine;

    using global::Common.Serialization;
    using global::Common.Utility;

    /// <summary>
    /// Unity Amazon買取実装クラス。
    /// </summary>
    public sealed class UnityAmazonPayment : IPaymentImplementor
    {
        /// <summary>
        /// プラグインビヘイビア。
        /// </summary>
        private AmazonIAPManager androidPluginBehaviour;

        /// <summary>
        /// ゲームオブジェクト。
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// 初期化状態。
        /// </summary>
        private bool? isInitialized;

        /// <summary>
        /// 現在の処理。
        /// </summary>
        private AmazonReceipt currentPurchase;

        /// <summary>
        /// 現在の購入状態。
        /// </summary>
        private PaymentPurchaseState currentState;

        /// <summary>
        /// 検証結果。
        /// </summary>
        private PaymentVerifyData verificationResult;

        /// <summary>
        /// 排他処理。
        /// </summary>
        private readonly Interlocker locker = new Interlocker();

        /// <summary>
        /// リクエスト済み決済識別子リスト。
        /// </summary>
        private readonly List<string> paymentIdentifiersRequested = new List<string>();

        /// <summary>
        /// インベントリ停止中フラグ。
        /// </summary>
        private bool? doHandleInventory;

        /// <summary>
        /// インベントリハンドルまでのキャッシュ。
        /// </summary>
        private Hashtable historyCache;

        /// <summary>
        /// 履歴用シンクオブジェクト。
        /// </summary>
        private readonly object historySyncRoot = new object();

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
            if (completion == null)
                throw new ArgumentNullException("completion");

            if (doPurchaseExecute == null)
                throw new ArgumentNullException("doPurchaseExecute");

            // Both callbacks are stored before any plugin handler is attached, because Initialized
            // and purchaseComplete invoke them without a null check.
            this.PurchaseExecuteCallback = doPurchaseExecute;
            this.StartupCallback         = completion;

            // The GameObject only hosts the plugin component, and Cleanup destroys it again.
            this.gameObject                = new GameObject("___AmazonAndroidPlugin");
            this.androidPluginBehaviour    = this.gameObject.AddComponent<AmazonIAPManager>();
            if (null == this.androidPluginBehaviour) {
                throw new InvalidOperationException("GameObjectにBehaviourのアタッチに失敗しました");
            }

            // Each subscription here has a matching removal in Cleanup; the receipt handler is not
            // among them because beginVerification attaches it per verification.
            this.androidPluginBehaviour.OnProductListReceivedEvent  += this.AndroidReceivedProductListAction;
            this.androidPluginBehaviour.OnProductListFailedEvent    += this.AndroidReceivedProductListFailed;
            this.androidPluginBehaviour.OnPurchaseSucceededEvent    += this.purchaseComplete;
            this.androidPluginBehaviour.OnPurchaseFailedEvent       += this.AndroidPurchaseFailed;
            this.androidPluginBehaviour.OnInventoryReceivedEvent    += this.OnInventoryReceived;
            this.androidPluginBehaviour.OnProductListErrorEvent     += this.AndroidProductListError;
            
            // Startup reports success synchronously, right after the handlers are attached.
            this.Initialized(true);
        }

        /// <summary>
        /// 初期化完了を通知する。
        /// </summary>
        /// <param name="b">結果。</param>
        private void Initialized(bool b)
        {
            // The callback runs before the field is set, so a RequestPurchase made from inside it
            // still sees isInitialized as null and gets NotAvailable.
            this.StartupCallback(b);
            this.isInitialized = b;
        }

        /// <summary>
        /// 購入履歴の取得を開始する。
        /// </summary>
        /// <param name="paymentIdentifiersExisted">保存済み履歴。</param>
        public void PurchaseHistoryRestore(IEnumerable<string> paymentIdentifiersExisted)
        {
            // This shares historySyncRoot with OnInventoryReceived, so a plugin inventory event
            // cannot interleave with this call. Setting the flag to true makes the next inventory
            // event be processed.
            lock (this.historySyncRoot) {
                this.doHandleInventory = true;
                if (null != this.historyCache) {
                    // This replays an inventory cached while the flag was null. The cache is kept
                    // and the flag stays true here, so the next inventory event is processed as
                    // well.
                    this.InventoryReceived(this.historyCache[AmazonIAPManager.HistoryRevokedKey] as List<string>,
                                           this.historyCache[AmazonIAPManager.HistoryResultKey] as List<AmazonReceipt>);
                }
            }
        }

        /// <summary>
        /// doHandleInventory acts as a three-state switch. Null means no restore has been asked for
        /// yet, so the data is cached; true processes it once and then sets false; false drops it.
        /// Example: inventory arrives at startup and is cached, then a later PurchaseHistoryRestore
        /// replays it.
        /// </summary>
        private void OnInventoryReceived(List<string> revoked, List<AmazonReceipt> restore)
        {
            lock (this.historySyncRoot) {
                // GetValueOrDefault returns false for null, so this branch runs only when the flag
                // is exactly true.
                if (true == this.doHandleInventory.GetValueOrDefault() &&
                    this.doHandleInventory.HasValue)
                {
                    this.InventoryReceived(revoked, restore);
                    this.doHandleInventory = false;
                }
                else if (false == this.doHandleInventory.HasValue) {
                    // A fresh table replaces any earlier cache, so only the latest inventory
                    // received before a restore is kept.
                    this.historyCache = new Hashtable();

                    this.historyCache[AmazonIAPManager.HistoryRevokedKey] = revoked;
                    this.historyCache[AmazonIAPManager.HistoryResultKey]  = restore;
                }
            }
        }

        private void InventoryReceived(List<string> revoked, List<AmazonReceipt> restore)
        {
            // This drops receipts whose SKU is in the revoked list; receipts for A and B with B
            // revoked leave only A.
            var entries = restore.Where(x => (false == revoked.Contains(x.sku))).ToList();
            // Only the first remaining receipt is verified, because the loop breaks after one. The
            // locker taken here stays held until AndroidReceiptsReceived releases it. If the
            // locker is busy, this call verifies nothing.
            if (0 < entries.Count && this.locker.TryEnter()) {
                try {
                    foreach (var record in entries) {
                        this.beginVerification(record, PaymentPurchaseState.Purchased);
                        break;
                    }
                } catch (Exception x) {
                    // The locker is released only on failure; on success it passes to the receipt
                    // handler.
                    this.locker.Exit();
                    throw;
                }
            }
        }

        private void AndroidProductListError()
        {
            // This only logs; it neither answers RequestListCallback nor releases the locker.
            Log.Error("商品リストの取得エラー", "プラグイン側からの通知:リスト取得失敗です");
        }

        /// <summary>
        /// 商品情報をリクエストする。
        /// </summary>
        /// <param name="paymentIdentifiers">決済識別子一覧。</param>
        /// <param name="list">商品リスト取得コールバック。</param>
        /// <exception cref="ArgumentNullException">引数に空を指定できません。</exception>
        public void RequestMerchandiseList(IEnumerable<string> paymentIdentifiers, Action<PaymentResult, IEnumerable<PaymentProduct>> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            // Count() throws on a null sequence. An empty list is answered with Cancel at once
            // without touching the locker.
            if (0 == paymentIdentifiers.Count()) {
                list(PaymentResult.Cancel, null);
                return;
            }
            
            // A non-empty pending list means a request is still outstanding, and in that case the
            // call returns without invoking list at all.
            if (0 == this.paymentIdentifiersRequested.Count) {
                // The locker stays held across the asynchronous request, which keeps purchases out
                // until a list handler releases it. Busy is reported when another operation holds
                // it.
                if (locker.TryEnter()) {
                    try {
                        this.paymentIdentifiersRequested.AddRange(paymentIdentifiers);
                        this.RequestListCallback = list;
                        // The plugin answers through AndroidReceivedProductListAction or
                        // AndroidReceivedProductListFailed, and both end the request.
                        AmazonIAP.RequestItems(this.paymentIdentifiersRequested.ToArray());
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
        /// <param name="unavailable">利用できない商品一覧。</param>
        /// <param name="products">商品一覧。</param>
        private void AndroidReceivedProductListAction(List<string> unavailable, List<AmazonItem> products)
        {
            // A null callback means no request from this instance is pending, so the locker is not
            // released in that case.
            if (null != this.RequestListCallback) {
                try {
                    List<PaymentProduct> valid = new List<PaymentProduct>();
                    foreach (AmazonItem info in products) {
                        // Both identifiers are the SKU, Price stays 0, and LocalePrice carries the
                        // store's formatted price string.
                        valid.Add(new PaymentProduct {
                            PaymentIdentifier = info.sku,
                            ProductId         = info.sku,
                            Price             = 0F,
                            LocalePrice       = info.price,
                        });
                        
                        this.paymentIdentifiersRequested.Remove(info.sku);
                    }

                    this.RequestListCallback(PaymentResult.Success, valid);
                } finally {
                    // Pending state is reset before the locker is released, so the next
                    // RequestMerchandiseList can start even if the callback threw.
                    this.paymentIdentifiersRequested.Clear();
                    this.RequestListCallback = null;
                    this.locker.Exit();
                }
            }
        }

        /// <summary>
        /// 商品情報のリクエストが失敗した時の処理
        /// </summary>
        private void AndroidReceivedProductListFailed()
        {
            // A failure answers NotAvailable and resets the same pending state as the success
            // handler.
            if (null != this.RequestListCallback) {
                try {
                    Log.Error("Android商品情報のリクエストが失敗した時の処理", "プラグイン側からの通知:リスト取得失敗です");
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
            // This check comes before the locker, so a NotAvailable answer leaves the locker
            // untouched.
            if (this.isInitialized == null || this.isInitialized == false) {
                Log.Error("未初期化", "PaymentImplementorを初期化して下さい");
                this.purchaseFailed(PaymentResult.NotAvailable);
                return;
            }

            // On success the locker stays held through the asynchronous purchase.
            // AndroidPurchaseFailed or AndroidReceiptsReceived releases it.
            if (locker.TryEnter()) {
                try {
                    AmazonIAP.PurchaseItems(paymentIdentifier);
                } catch (Exception x) {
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
        /// <param name="record">購入データ。</param>
        private void purchaseComplete(AmazonReceipt record)
        {
            // This plugin success handler runs while the locker from RequestPurchase is still
            // held, and the receipt step inherits it.
            this.beginVerification(record, PaymentPurchaseState.Purchased);
        }

        /// <summary>
        /// Amazon購入に失敗した時の処理
        /// </summary>
        private void AndroidPurchaseFailed(string reason)
        {
            // Failure is reported first and the locker is released in finally, so a throwing
            // PurchaseResult handler still frees it. A reason is logged only when one is given.
            try {
                this.purchaseFailed(PaymentResult.Failure);
            } finally {
                this.locker.Exit();
                if (null != reason) {
                    Log.Error("Error", reason);
                }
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

            // The null check lets Cleanup run before Startup or a second time without
            // dereferencing a missing behaviour.
            if (null != this.androidPluginBehaviour) {
                this.androidPluginBehaviour.OnProductListReceivedEvent  -= this.AndroidReceivedProductListAction;
                this.androidPluginBehaviour.OnProductListFailedEvent    -= this.AndroidReceivedProductListFailed;
                this.androidPluginBehaviour.OnPurchaseSucceededEvent    -= this.purchaseComplete;
                this.androidPluginBehaviour.OnPurchaseFailedEvent       -= this.AndroidPurchaseFailed;
                this.androidPluginBehaviour.OnInventoryReceivedEvent    -= this.OnInventoryReceived;
                this.androidPluginBehaviour.OnProductListErrorEvent     -= this.AndroidProductListError;
            }

            //MonoBehaviourをアタッチしていても、DestroyするとMonobehaviourControllerもDestroyされる
            this.androidPluginBehaviour = null;
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        public void Dispose()
        {
            // Dispose and Cleanup release the same things.
            this.Cleanup();
        }

        #region --- Attached プラグイン接続

        /// <summary>
        /// レシートの取得を開始する。
        /// </summary>
        /// <param name="record">購入データ。</param>
        /// <param name="state">購入状態。</param>
        private void beginVerification(AmazonReceipt record, PaymentPurchaseState state)
        {
            // These single slots allow only one verification at a time; the locker held by the
            // caller keeps a second one from overwriting them.
            this.currentPurchase = record;
            this.currentState    = state;
            // The handler is attached per request and detached in AndroidReceiptsReceived, so it
            // runs for this receipt request and is then removed.
            this.androidPluginBehaviour.OnReceiptsReceivedEvent += this.AndroidReceiptsReceived;
            AmazonIAP.RequestReceipts();
        }

        /// <summary>
        /// プラグインのレシート取得通知
        /// </summary>
        /// <param name="receiptId">RECEIPT ID</param>
        private void AndroidReceiptsReceived(string receiptId)
        {
            // The slots are copied into locals because the finally block clears currentPurchase.
            var       record  = this.currentPurchase;
            var       state   = this.currentState;
            try {
                // In the payload, receiptId holds the stored receipt token and receipt holds the
                // id supplied by the plugin. The token is also the second verification argument,
                // and the third argument is empty.
                var payload = new Dictionary<string, string>{
                                { "sku" , record.sku },
                                { "receiptId" , record.token },
                                { "receipt" , receiptId},
                            }.ToJson();
                // Verification is synchronous. Its result is kept in verificationResult so
                // purchaseComplete can pass it on to PurchaseResult.
                this.verificationResult = this.PurchaseVerification(payload, record.token, string.Empty);
                if (this.verificationResult.Verified) {
                    this.purchaseComplete(record, state);
                } else {
                    // An unverified receipt is reported as Failure with no verification data
                    // attached.
                    this.AndroidPurchaseFailed(null);
                }
            } finally {
                // This runs whatever the outcome: it detaches the handler, clears the slot and
                // releases the locker taken by RequestPurchase or InventoryReceived.
                this.androidPluginBehaviour.OnReceiptsReceivedEvent -= this.AndroidReceiptsReceived;
                this.currentPurchase = null;
                this.locker.Exit();
            }
        }

        /// <summary>
        /// 購入完了処理を行う。
        /// </summary>
        /// <param name="record">購入データ。</param>
        /// <param name="state">購入状態。</param>
        private void purchaseComplete(AmazonReceipt record, PaymentPurchaseState state)
        {
            var paymentIdentifier = record.sku;
            // The execute callback decides whether the SKU is known and applied. False is reported
            // as Failure and true as Success, both carrying the stored verification data.
            var result            = this.PurchaseExecuteCallback(paymentIdentifier, state);
            if (false == result) {
                Log.Error("購入失敗", "Amazon販売商品表に登録していない商品情報の、購入通知を受けました。", paymentIdentifier);
                this.purchaseFailed(PaymentResult.Failure, this.verificationResult);
                return;
            }

            this.purchaseFailed(PaymentResult.Success, this.verificationResult);
        }
        #endregion
    }
}
#pragma warning restore
