/*
 * Starts a session with a Java tracker on Android and forwards purchase and consume notices to it.
 * The tracker field stays null on other platforms, or when getInstance or registerActivity fails,
 * and both Track methods then do nothing.
 */
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityTrackingTradeMob
    {
        readonly AndroidJavaObject tracker;

        public UnityTrackingTradeMob()
        {
            if (UnityEngine.Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // The using blocks release the Java handles for the player class, the activity and the
            // tracker class. The tracker object returned by getInstance is kept.
            using (var javaPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = javaPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var javaTracker = new AndroidJavaClass("com.trademob.mad.Tracker"))
            {
                tracker = javaTracker.CallStatic<AndroidJavaObject>("getInstance");

                if (tracker != null)
                {
                    bool success = tracker.Call<bool>("registerActivity", activity);

                    if (success)
                    {
                        tracker.Call("startSession");
                    }
                    else
                    {
                        tracker = null;
                    }
                }
            }
        }

        public void TrackPurchase(string sku, int price = 0, string currency = "0")
        {
            if (tracker != null)
            {
                tracker.Call("onItemPurchased", sku, price, currency);
            }
        }

        public void TrackConsume(string sku, int price = 0, string currency = "0")
        {
            if (tracker != null)
            {
                tracker.Call("onPurchaseConsumed", sku, price, currency);
            }
        }
    }
}
