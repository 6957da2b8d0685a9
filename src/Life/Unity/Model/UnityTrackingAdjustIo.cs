/*
 * Bridges to the Android Adjust SDK through Unity's Java interop, so on other platforms every call
 * does nothing. The constructor keeps a non-empty token and, on Android only, opens the Java
 * class. Initialize must run before Resume, Pause, TrackEvent or TrackRevenue have any effect,
 * because each checks the flag it sets. Dispose clears that flag and releases the Java class.
 */
using System;
using UnityEngine;
using Life.Model;

namespace Life.Unity.Model {
	
	public sealed class UnityTrackingAdjustIo : IDisposable {
		/// <summary>
		/// Set true only at the end of a successful Initialize and reset by Dispose.
		/// </summary>
		private bool initialized;

		private readonly string appToken;

		private readonly AndroidJavaClass trackerClass;

		public UnityTrackingAdjustIo(string token)
        {
			if(!string.IsNullOrEmpty(token))
            {
                this.appToken = token;
            } else
            {
                this.initialized = false;
            }

            // Returning here leaves trackerClass null, which every later method treats as a reason
            // to skip its Java call.
            if(UnityEngine.Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            this.trackerClass = new AndroidJavaClass("com.adjust.sdk.Adjust");
		}

		public void Initialize()
		{
			if(this.trackerClass != null)
			{
				if(this.appToken != null)
				{
					using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.adjust.sdk.AdjustConfig"))
					{
						// The session is always created against the production environment
						// constant read from the Java config class.
						using (AndroidJavaObject androidPlayObject = androidJavaClass.GetStatic<AndroidJavaObject>("ENVIRONMENT_PRODUCTION"))
						{
							this.trackerClass.CallStatic("onCreate", new object[]
							{
								this.appToken,
								androidPlayObject
							});
							this.initialized = true;
						}
					}
				}
			}
		}

		public void Resume()
		{
			if (this.trackerClass != null)
			{
				if (this.appToken != null)
				{
					if (this.initialized)
					{
						this.trackerClass.CallStatic("onResume", new object[0]);
					}
				}
			}
		}

		public void Pause()
		{
			if (this.trackerClass != null && this.appToken != null && this.initialized)
			{
				this.trackerClass.CallStatic("onPause", new object[0]);
			}
		}

		public void TrackEvent(string eventToken)
		{
			if (this.trackerClass != null)
			{
				if (this.initialized)
				{
					this.trackerClass.CallStatic("trackEvent", new object[]
					{
						eventToken
					});
				}
			}
		}

		public void TrackRevenue(PaymentPurchaseState state, string eventToken, double amount = 0.0)
		{
			if (this.trackerClass != null)
			{
				if (this.initialized)
				{
                    // Revenue is reported only when state equals zero; any other state falls into
                    // the empty branch and is dropped.
                    if(state != 0)
                    {
                    } else
                    {
                        // The amount is scaled by 100 before sending, so 1.99 goes out as 199.0.
                        this.trackerClass.CallStatic("trackRevenue", new object[]
                            {
                                amount * 100.0,
                                eventToken
                            });
                    }
                }
			}
		}

		public void Dispose()
		{
			this.initialized = false;
			if (this.trackerClass != null)
			{
				this.trackerClass.Dispose();
			}
			GC.SuppressFinalize(this);
		}
	}
}
