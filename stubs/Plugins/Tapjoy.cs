// Stands in for the Tapjoy plugin: never connects, holds no points, no event fires.
using System;
using UnityEngine;

public enum TapjoyViewType { FULLSCREEN_AD, DAILY_REWARD_AD, OFFERWALL_AD }

public class TapjoyPlugin : MonoBehaviour
{
    public event Action connectCallSucceeded;
    public event Action connectCallFailed;
    public event Action<int> getTapPointsSucceeded;
    public event Action getTapPointsFailed;
    public event Action<int> spendTapPointsSucceeded;
    public event Action spendTapPointsFailed;
    public event Action awardTapPointsSucceeded;
    public event Action awardTapPointsFailed;
    public event Action<int> tapPointsEarned;
    public event Action getFullScreenAdSucceeded;
    public event Action getFullScreenAdFailed;
    public event Action getDisplayAdSucceeded;
    public event Action getDisplayAdFailed;
    public event Action videoAdStarted;
    public event Action videoAdFailed;
    public event Action videoAdCompleted;
    public event Action<TapjoyViewType> viewOpened;
    public event Action<TapjoyViewType> viewClosed;
    public event Action showOffersFailed;

    public static void RequestTapjoyConnect(string appId, string secretKey) { }
    public static void ShowOffers() { }
    /// <summary>
    /// No answer comes, so getTapPointsSucceeded never fires, whereas Tapjoy reports the balance
    /// through it.
    /// </summary>
    public static void GetTapPoints() { }
    public static void SpendTapPoints(int points) { }
}
