/*
 * Implements the application context for Android by calling into Java through Unity's
 * AndroidJavaClass and AndroidJavaObject bridge, and falls back to the base class when the runtime
 * platform is not Android. Most queries start from the application Context, reached through the
 * current Unity player activity. Every Java proxy is wrapped in using so its reference is
 * released. The public methods mostly turn failures into empty or null results, while the private
 * helpers let exceptions reach their callers. The store flavour is probed once and cached in a
 * static field.
 */
using System.Reflection;

namespace Life.Unity.Application
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using global::Common.Exceptions;
	using global::Common.Maintain;
	using global::Common.Serialization;
	using global::Common.Utility;
	using Life.Model;
	using UnityEngine;
	using json = global::Common.Serialization;
	using Debug = UnityEngine.Debug;
	using Logger = global::Common.Maintain.Logger;

	[Obfuscation(Exclude = true)]
	internal class UnityAndroidContext : UnityApplicationContextBase, IApplicationContext
	{
		private static bool? isAmazon = null;

		[DllImport("NativeUtils")]
		private static extern void NativeLog(int level, string tag, string message);

		public UnityAndroidContext()
		{
		}

		/// <summary>
		/// Reports KindleOs when the store probe in IsAmazon succeeds, and Android otherwise.
		/// </summary>
		public OperatingSystemDerivat OperatingSystem {
			get { return IsAmazon ? OperatingSystemDerivat.KindleOs : OperatingSystemDerivat.Android; }
		}

		/// <summary>
		/// internal = true asks Android for the app's private files directory; false returns
		/// Unity's persistentDataPath. Any exception yields an empty string, which the base class
		/// treats as no path from that source.
		/// </summary>
		protected override string GetPersistentDataPath(bool @internal)
		{
			#pragma warning disable

			try {
				if (@internal) {
					using (var context = UnityAndroidContext.GetApplicationContext()) {
						using (var directory = context.Call<AndroidJavaObject>("getFilesDir")) {
							return directory.Call<string>("getAbsolutePath");
						}
					}
				}
				return UnityEngine.Application.persistentDataPath;
			} catch (Exception) {}

			return string.Empty;

			#pragma warning restore
		}

		public string GetPackageName()
		{
			if (UnityEngine.Application.platform != RuntimePlatform.Android) {
				return (string.Empty);
			}

			using (var context = UnityAndroidContext.GetApplicationContext()) {
				using (context.Call<AndroidJavaObject>("getPackageManager")) {
					return context.Call<string>("getPackageName");
				}
			}
		}

		/// <summary>
		/// Passes the ApplicationInfo to PackageManager.getApplicationLabel and converts the
		/// returned CharSequence with toString. Returns null off Android, for a null label, or when
		/// any call throws.
		/// </summary>
		public string GetApplicationLabel()
		{
#pragma warning disable
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
				try {
					using (var context = UnityAndroidContext.GetApplicationContext()) {
						using (var info = context.Call<AndroidJavaObject>("getApplicationInfo")) {
							using (var manager = context.Call<AndroidJavaObject>("getPackageManager")) {
								var labelObject = manager.Call<AndroidJavaObject>("getApplicationLabel", info);
								if (null != labelObject) {
									var nameString = labelObject.Call<string>("toString");
									return nameString;
								}
							}
						}
					}
				} catch { }
			}
			return null;
		}

		/// <summary>
		/// Reads the default Locale's language, e.g. "en". Returns null off Android or on failure,
		/// which makes GetLocale use its default.
		/// </summary>
		protected override string GetLanguage()
		{
			#pragma warning disable

			if (UnityEngine.Application.platform != RuntimePlatform.Android) {
				return (null);
			}

			try {
				using (var context = new AndroidJavaClass("java.util.Locale")) {
					using (var defaultLocale = context.CallStatic<AndroidJavaObject>("getDefault")) {
						return defaultLocale.Call<string>("getLanguage");
					}
				}
			} catch { return (null); }

			#pragma warning restore
		}

		protected override string GetCountry()
		{
			#pragma warning disable

			if (UnityEngine.Application.platform != RuntimePlatform.Android) {
				return (null);
			}

			try {
				using (var context = new AndroidJavaClass("java.util.Locale")) {
					using (var defaultLocale = context.CallStatic<AndroidJavaObject>("getDefault")) {
						return defaultLocale.Call<string>("getCountry");
					}
				}
			} catch { return (null); }

			#pragma warning restore
		}

		/// <summary>
		/// On Android, fills code and name from PackageInfo and the hash from the signing
		/// certificates. If a step throws, the fields already set are kept and the rest stay at
		/// their defaults. Other platforms get the base class version.
		/// </summary>
		public override VersionInfo GetVersion()
		{
		
			if (UnityEngine.Application.platform == RuntimePlatform.Android) {
				var info = new VersionInfo();

				#pragma warning disable
				try {
					if (UnityEngine.Application.platform == RuntimePlatform.Android) {
						using (var package = UnityAndroidContext.GetPackageInfo()) {
							info.Code = package.Get<int>("versionCode");
							info.Name = package.Get<string>("versionName");
							info.Hash = UnityAndroidContext.GetApplicationSignatureHash();
						}
					}
				} catch {}

				#pragma warning restore

				return (info);
			} else {
				return (base.GetVersion());
			}
		}

		/// <summary>
		/// Returns the advertising id only while ad tracking is not limited. Limited tracking, a
		/// missing Play Services class or any other failure gives an empty string.
		/// </summary>
		public string GetAdvertiserId()
		{
			try {
				using (var pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (var activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						using (var infoClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient")) {
							using (var info = infoClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity)) {
								if (!(info.Call<bool>("isLimitAdTrackingEnabled"))) {
									return (info.Call<string>("getId"));
								}
							}
						}
					}
				}
			} catch { }
			return (string.Empty);
		}

		public override void DoNativeLog(string message, Logger.Level level, DateTime timeStamp)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.Android) {
				// The values follow the android.util.Log priorities, from 2 for verbose to 6 for
				// error. The ladder takes the highest threshold the level reaches, so
				// Logger.Level.Warn gives 5 and anything below Debug stays 2.
				int tLevel = 2;
				if (level >= Logger.Level.Error) {
					tLevel = 6;
				} else if (level >= Logger.Level.Warn) {
					tLevel = 5;
				} else if (level >= Logger.Level.Info) {
					tLevel = 4;
				} else if (level >= Logger.Level.Debug) {
					tLevel = 3;
				}

				try {
					NativeLog(tLevel, "INFO", message);
				} catch (Exception e) {
					//use default if lib is not included
					if (tLevel == 6) {
						Debug.LogError(message);
					} else if (tLevel == 5) {
						Debug.LogWarning(message);
					} else {
						Debug.Log(message);
					}
				}
			} else { 
				 base.DoNativeLog(message, level, timeStamp);
			}
		}

		#region Helper

		/// <summary>
		/// Google Play gets a referrer made of percent-encoded utm parameters, with the given
		/// referrer as utm_content. The Amazon scheme, used when IsAmazon is true, drops the
		/// referrer. The URI is opened with an ACTION_VIEW intent from the current activity; off
		/// Android nothing happens.
		/// </summary>
		public void OpenMarket(string referrer)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.Android) {
				string uri;
				if (false == IsAmazon) {
					uri = string.Format("https://play.google.com/store/apps/details?id={0}&referrer=utm_source%3Dmpk%26utm_campaign%3Dpromotion%26utm_content%3D{1}", GetPackageName(), referrer);
				} else {
					uri = string.Format("amzn://apps/android?p={0}&showAll=1", GetPackageName());
				}

				#pragma warning disable
				using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
						using (var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW")) {
							using (var unity = new AndroidJavaClass("android.net.Uri")) {
								intent.Call<AndroidJavaObject>("setData", unity.CallStatic<AndroidJavaObject>("parse", new object[] { uri }));
								activity.Call("startActivity", intent);
							}
						}
					}
				}
			
				#pragma warning restore
			}
		}

		#endregion

		/// <summary>
		/// The caller owns and must dispose the returned Context proxy; the proxies used to reach
		/// it are released here.
		/// </summary>
		private static AndroidJavaObject GetApplicationContext()
		{
			using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity")) {
					return activity.Call<AndroidJavaObject>("getApplicationContext");
				}
			}
		}

		private static string GetApkPath()
		{
			#pragma warning disable
			AndroidJavaObject context = UnityAndroidContext.GetApplicationContext();
			return context.Call<string>("getPackageResourcePath");
			#pragma warning restore
		}

		/// <summary>
		/// Flags 0 request plain PackageInfo; the caller owns the returned proxy.
		/// </summary>
		private static AndroidJavaObject GetPackageInfo()
		{
			#pragma warning disable

			using (var context = UnityAndroidContext.GetApplicationContext()) {
				using (var manager = context.Call<AndroidJavaObject>("getPackageManager")) {
					using (var packageName = context.Call<AndroidJavaObject>("getPackageName")) {
						var info = manager.Call<AndroidJavaObject>("getPackageInfo", new object[] { packageName, 0 });
						return info;
					}
				}
			}

			#pragma warning restore
		}

		/// <summary>
		/// Flag 64 is PackageManager.GET_SIGNATURES, which fills packageInfo.signatures. Each
		/// signature's character form is written in order into one stream, whose content goes to
		/// HashHelper.A. Exceptions are not caught here; GetVersion handles them.
		/// </summary>
		public static string GetApplicationSignatureHash()
		{
			#pragma warning disable

			using (var context = UnityAndroidContext.GetApplicationContext()) {
				using (var manager = context.Call<AndroidJavaObject>("getPackageManager")) {
        			using (var packageName = context.Call<AndroidJavaObject>("getPackageName")) {
					using(var packageInfo = manager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64)) {
						 var hash = string.Empty;
						AndroidJavaObject[] javaObjects = packageInfo.Get<AndroidJavaObject[]>("signatures");
						using (var stream = new MemoryStream()) {
							using (var writer = new StreamWriter(stream)) {
								foreach (AndroidJavaObject javaObject in javaObjects) {
									writer.Write(javaObject.Call<string>("toCharsString"));
									javaObject.Dispose();
								}

								// Flushing moves the writer's buffered text into the MemoryStream,
								// and rewinding lets the reader start at the first byte. Without
								// both steps the reader would miss the written data.
								writer.Flush();
								stream.Position = 0;
								return HashHelper.A(stream);
							}
						}
					}}}}

			#pragma warning restore
		}

		private static AndroidJavaObject GetApplicationInfo()
		{
			#pragma warning disable
			using (AndroidJavaObject info = UnityAndroidContext.GetPackageInfo()) {
				var application = info.Get<AndroidJavaObject>("applicationInfo");
				return (application);
			}
			#pragma warning restore
		}

		/// <summary>
		/// True when the Java class Android_UnityUtil loads and its static TAG can be read; any
		/// exception gives false. The result is kept in isAmazon, so the probe runs once per
		/// process.
		/// </summary>
		private static bool IsAmazon {
			get {
				if (!isAmazon.HasValue) {
					try {
						using (var utilClass = new AndroidJavaClass("Android_UnityUtil")) {
							utilClass.GetStatic<string>("TAG");
						}
						isAmazon = true;
					} catch { 
						isAmazon = false;
					}
				}
				return isAmazon.Value;
			}
		}
	}
}
