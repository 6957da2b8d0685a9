/*
 * Opens a URL from the app: store links go to the store app through an Android VIEW intent, and
 * anything else goes to the native web view. The constructor ignores autoClose, and
 * WebViewClosedEvent is raised only by OnAutoClose.
 */
namespace Life.Unity.View
{
	using System;
	using System.Text;
	using UnityEngine;

	public sealed class UnityNativeDialogWebView : IDisposable
	{
		public event Action WebViewClosedEvent;

		public UnityNativeDialogWebView(bool autoClose)
		{
		}

		public void Dispose()
		{}

		private void OnClosed()
		{
		}

		private void OnAutoClose()
		{
			if (null != WebViewClosedEvent) {
				WebViewClosedEvent();
			}
		}

		/// <summary>
		/// Returns false and does nothing off Android or for a null or empty location; otherwise it
		/// returns true after handing the location off.
		/// </summary>
		public bool A(string location)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(location)) {
				if (location.Contains("marketlink")) {
					var b = new StringBuilder(location);
					b.Replace("marketlink://market/details?id=", "market://details?id=");
					b.Replace("http://play.google.com/store/apps/details?id=", "market://details?id=");
					b.Replace("https://market.android.com/details?id=", "market://details?id=");
					b.Replace("http://market.android.com/details?id=", "market://details?id=");

					location = b.ToString();
				} else if (location.Contains("amzn://amzn.com/apps/android?asin=")) {
					var b = new StringBuilder(location);
					b.Replace("amzn://amzn.com/apps/android?asin=", "amzn://apps/android?asin=");
					b.Replace("http://www.amazon.com/gp/mas/dl/android?asin=", "amzn://apps/android?asin=");

					location = b.ToString();
				}

				if (location.StartsWith("market://details?id=") || location.StartsWith("amzn://")) {
					using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
						using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
							using (var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW")) {
								using (var unity = new AndroidJavaClass("android.net.Uri")) {
									intent.Call<AndroidJavaObject>("setData", unity.CallStatic<AndroidJavaObject>("parse", new object[] { location }));
									activity.Call("startActivity", intent);
								}
							}
						}
					}
				} else {
					Prime31.EtceteraAndroid.showWebView(location);
				}
				return true;
			}
			return false;
		}
	}
}
