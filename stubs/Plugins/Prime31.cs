// Stands in for the Prime31 plugins: Google IAB, Amazon IAP, StoreKit (global) and Etcetera, Facebook, Flurry (Prime31). Inert: stores stay unpaid, nothing is signed in, no event fires.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    public static void Init(string publicKey) { }
    public static void SetAutoVerifySignatures(bool shouldVerify) { }
    public static void QueryInventory(string[] skus) { }
    public static void Purchase(string sku, string developerPayload) { }
    public static void ConsumeProduct(string token) { }
    public static void ConsumeProducts(string[] tokens) { }
    public static void Permit(bool permit) { }
    public static void Dispose() { }
}

public class GoogleIABManager : MonoBehaviour
{
    public event Action OnBillingSupportedEvent;
    public event Action<string> OnBillingNotSupportedEvent;
    public event Action<List<GooglePurchase>, List<GoogleSkuInfo>> QueryInventorySucceededEvent;
    public event Action<string> QueryInventoryFailedEvent;
    public event Action<string, string> PurchaseCompleteAwaitingVerificationEvent;
    public event Action<GooglePurchase> PurchaseSucceededEvent;
    public event Action<string> PurchaseFailedEvent;
    public event Action<GooglePurchase> ConsumePurchaseSucceededEvent;
    public event Action<string> ConsumePurchaseFailedEvent;
}

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string GetNotificationId() { return null; }
    public string GetOrderId() { return null; }
    public string GetProductId() { return null; }
    public string GetDeveloperPayload() { return null; }
    public long GetPurchaseTime() { return 0; }
    public string GetToken() { return null; }
    public string GetSignature() { return null; }
    public GooglePurchaseState GetPurchaseState() { return GooglePurchaseState.Canceled; }
}

public class GoogleSkuInfo
{
    public string GetProductId() { return null; }
    public string GetPrice() { return null; }
}

public static class AmazonIAP
{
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
        public static void initialize(Type type) { }
    }

    public class P31Error { }

    public static class EtceteraAndroid
    {
        public static void showToast(string text, bool useShortDuration) { }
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
        public static void loginWithReadPermissions(string[] permissions) { }
        public static void showAppInviteDialog(string appLinkUrl, string previewImageUrl) { }
        public static void logout() { }
    }

    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<string> shareDialogSucceededEvent;
        public static event Action<P31Error> shareDialogFailedEvent;
    }

    public class Facebook
    {
        public static readonly Facebook instance = new Facebook();

        public string accessToken;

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
