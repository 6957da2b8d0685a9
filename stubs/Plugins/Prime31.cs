// Stands in for the Prime31 plugins: Google IAB, Amazon IAP, StoreKit (global) and Etcetera, Facebook, Flurry (Prime31). Nothing is signed in (a Facebook sign-in answers failed); the Google store answers the products asked for and a purchase unpaid, paid only when a test's own call (GoogleIAB.PayNextPurchase) says so; other stores and plugins are inert.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    private static bool payNext;

    // The store's answers reach the game through its manager's events on a later frame, as the native store's callbacks do.
    private static GoogleIABManager Manager { get { return UnityEngine.Object.FindObjectOfType<GoogleIABManager>(); } }

    /// <summary>
    /// Does nothing, so OnBillingSupportedEvent and OnBillingNotSupportedEvent never fire, while
    /// the real plugin answers init with one of them.
    /// </summary>
    public static void Init(string publicKey) { }
    public static void SetAutoVerifySignatures(bool shouldVerify) { }

    // The products asked for (the stand-in knows no prices) and the owned purchases among them.
    public static void QueryInventory(string[] skus)
    {
        var manager = Manager;
        manager.Answer(() => manager.QueryInventorySucceeded(manager.owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0), new List<GoogleSkuInfo>(Array.ConvertAll(skus, sku => new GoogleSkuInfo { productId = sku }))));
    }

    // Unpaid, unless a test's own call said to pay this one: then the purchase is owned until consumed.
    public static void Purchase(string sku, string developerPayload)
    {
        var manager = Manager;
        if (!payNext)
        {
            manager.Answer(() => manager.PurchaseFailed("unpaid: " + sku));
            return;
        }
        payNext = false;
        // signature stays null and purchaseState keeps its default, Purchased, while Google Play
        // returns a signature with each real purchase.
        var purchase = new GooglePurchase { orderId = Guid.NewGuid().ToString(), productId = sku, developerPayload = developerPayload, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseToken = Guid.NewGuid().ToString() };
        manager.owned.Add(purchase);
        manager.Answer(() => manager.PurchaseCompleteAwaitingVerification("{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + purchase.purchaseTime + ",\"purchaseState\":" + (int)purchase.purchaseState + ",\"developerPayload\":\"" + developerPayload + "\",\"purchaseToken\":\"" + purchase.purchaseToken + "\"}", purchase.signature));
        manager.Answer(() => manager.PurchaseSucceeded(purchase));
    }

    public static void ConsumeProduct(string token)
    {
        var manager = Manager;
        var purchase = manager.owned.Find(p => p.purchaseToken == token);
        if (manager.owned.Remove(purchase)) manager.Answer(() => manager.ConsumePurchaseSucceeded(purchase));
        else manager.Answer(() => manager.ConsumePurchaseFailed("not owned: " + token));
    }

    public static void ConsumeProducts(string[] tokens) { foreach (var token in tokens) ConsumeProduct(token); }
    public static void Permit(bool permit) { }
    public static void Dispose() { }

    // A test's own call: the next purchase is paid.
    public static void PayNextPurchase() { payNext = true; }
}

public class GoogleIABManager : MonoBehaviour
{
    internal readonly List<GooglePurchase> owned = new List<GooglePurchase>();

    public event Action OnBillingSupportedEvent;
    public event Action<string> OnBillingNotSupportedEvent;
    public event Action<List<GooglePurchase>, List<GoogleSkuInfo>> QueryInventorySucceededEvent;
    public event Action<string> QueryInventoryFailedEvent;
    public event Action<string, string> PurchaseCompleteAwaitingVerificationEvent;
    public event Action<GooglePurchase> PurchaseSucceededEvent;
    public event Action<string> PurchaseFailedEvent;
    public event Action<GooglePurchase> ConsumePurchaseSucceededEvent;
    public event Action<string> ConsumePurchaseFailedEvent;

    // The store answers on a later frame, as the native store's callbacks come.
    private readonly Queue<Action> answers = new Queue<Action>();
    internal void Answer(Action answer) { answers.Enqueue(answer); }
    private void Update() { while (answers.Count > 0) answers.Dequeue()(); }

    internal void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { QueryInventorySucceededEvent?.Invoke(purchases, skus); }
    internal void PurchaseCompleteAwaitingVerification(string purchaseData, string signature) { PurchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature); }
    internal void PurchaseSucceeded(GooglePurchase purchase) { PurchaseSucceededEvent?.Invoke(purchase); }
    internal void PurchaseFailed(string error) { PurchaseFailedEvent?.Invoke(error); }
    internal void ConsumePurchaseSucceeded(GooglePurchase purchase) { ConsumePurchaseSucceededEvent?.Invoke(purchase); }
    internal void ConsumePurchaseFailed(string error) { ConsumePurchaseFailedEvent?.Invoke(error); }
}

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string orderId;
    public string productId;
    public string developerPayload;
    public long purchaseTime;
    public string purchaseToken;
    public string signature;
    public GooglePurchaseState purchaseState;

    public string GetNotificationId() { return developerPayload; }
    public string GetOrderId() { return orderId; }
    public string GetProductId() { return productId; }
    public string GetDeveloperPayload() { return developerPayload; }
    public long GetPurchaseTime() { return purchaseTime; }
    public string GetToken() { return purchaseToken; }
    public string GetSignature() { return signature; }
    public GooglePurchaseState GetPurchaseState() { return purchaseState; }
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;

    public string GetProductId() { return productId; }
    public string GetPrice() { return price; }
}

public static class AmazonIAP
{
    /// <summary>
    /// Does nothing, and AmazonIAPManager's events never fire, while the real plugin answers each
    /// request through them.
    /// </summary>
    public static void RequestItems(string[] skus) { }
    public static void PurchaseItems(string sku) { }
    public static void RequestReceipts() { }
}

public class AmazonIAPManager : MonoBehaviour
{
    public const string HistoryResultKey = "HistoryResultKey";
    public const string HistoryRevokedKey = "HistoryRevokedKey";

    public event Action<List<string>, List<AmazonItem>> OnProductListReceivedEvent;
    public event Action OnProductListFailedEvent;
    public event Action OnProductListErrorEvent;
    public event Action<AmazonReceipt> OnPurchaseSucceededEvent;
    public event Action<string> OnPurchaseFailedEvent;
    public event Action<List<string>, List<AmazonReceipt>> OnInventoryReceivedEvent;
    public event Action<string> OnReceiptsReceivedEvent;
}

public class AmazonItem
{
    public string sku;
    public string price;
}

public class AmazonReceipt
{
    public string sku;
    public string token;
}

public static class StoreKitBinding
{
    /// <summary>
    /// Always false, whereas StoreKit reports whether this device may make payments.
    /// </summary>
    public static bool canMakePayments() { return false; }
}

public class StoreKitManager : MonoBehaviour
{
    public static bool showConsole;

    public event Action<List<StoreKitProduct>> productListReceivedEvent;
    public event Action<string> productListRequestFailed;
    public event Action<StoreKitTransaction> purchaseSuccessfulEvent;
    public event Action<string> purchaseFailedEvent;
    public event Action<StoreKitTransaction> transactionSucceededEvent;
    public event Action<string> transactionFailedEvent;
}

public class StoreKitProduct
{
    public string productIdentifier;
    public string formattedPrice;
}

public class StoreKitTransaction
{
    public string productIdentifier;
    public string transactionIdentifier;
    public string base64EncodedTransactionReceipt;
    public int quantity;
}

namespace Prime31
{
    public class AbstractManager : MonoBehaviour
    {
        /// <summary>
        /// Empty here, whereas Prime31's initialize creates the manager's game object; so a
        /// GoogleIABManager must already be in the scene, or GoogleIAB's store calls throw on a
        /// null manager.
        /// </summary>
        public static void initialize(Type type) { }
    }

    public class P31Error { }

    public static class EtceteraAndroid
    {
        public static void showToast(string text, bool useShortDuration) { }
        /// <summary>
        /// No dialog appears and EtceteraAndroidManager's events never fire, so code waiting for a
        /// button click or prompt text waits forever; the real plugin raises them when the user
        /// answers.
        /// </summary>
        public static void showAlert(string title, string message, string positiveButton) { }
        public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton) { }
        public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) { }
        public static void showWebView(string url) { }
        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isCustomLayout) { }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action<string> promptFinishedWithTextEvent;
        public static event Action promptCancelledEvent;
        public static event Action askForReviewRemindMeLaterEvent;
    }

    public static class FacebookAndroid
    {
        public static void init(bool printDebugLogs) { }
        public static void setSessionLoginBehavior(Enum loginBehavior) { }
        public static bool isSessionValid() { return false; }
        // No one is signed in: the sign-in answers failed.
        public static void loginWithReadPermissions(string[] permissions) { FacebookManager.LoginFailed(new P31Error()); }
        public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl) { }
        public static void logout() { }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<string> shareDialogSucceededEvent;
        public static event Action<P31Error> shareDialogFailedEvent;

        /// <summary>
        /// Raised synchronously inside loginWithReadPermissions, so a handler subscribed after that
        /// call misses it; the real sign-in answers later, after its dialog.
        /// </summary>
        internal static void LoginFailed(P31Error error) { loginFailedEvent?.Invoke(error); }
    }

    public class Facebook
    {
        public static readonly Facebook instance = new Facebook();

        public string accessToken;

        /// <summary>
        /// completionHandler is never called, while the real plugin calls it with the result or an
        /// error.
        /// </summary>
        public void get(string graphPath, Action<string, object> completionHandler) { }
        public void fetchProfileImageForUserId(string userId, int width, int height, Action<Texture2D> completionHandler) { }
        public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler) { }
    }

    public static class FlurryAnalytics
    {
        public static void setLogEnabled(bool enable) { }
        public static void setContinueSessionMillis(long milliseconds) { }
        public static void startSession(string apiKey, bool enableCrashReporting) { }
        public static void onEndSession() { }
        public static void logEvent(string eventName, Dictionary<string, string> parameters = null) { }
        public static void onError(string errorId, string message, string errorClass) { }
    }
}
