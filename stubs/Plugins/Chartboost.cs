// Stands in for the Chartboost SDK: nothing is ever cached, so there is no ad to show, and no event fires.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Settings = new CBLocation();
    }

    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation> didCacheInterstitialEvent;
        public static event Action<CBLocation> didDisplayInterstitialEvent;
        public static event Action<CBLocation> didDismissInterstitialEvent;
    }

    public static class CBExternal
    {
        public static void CacheInterstitial(CBLocation location) { }
        public static bool HasInterstitial(CBLocation location) { return false; }
        public static void ShowInterstitial(CBLocation location) { }
        public static void CloseInterstitial(CBLocation location) { }
        public static bool HasRewardedVideo(CBLocation location) { return false; }
        public static void ShowRewardedVideo(CBLocation location) { }
    }
}
