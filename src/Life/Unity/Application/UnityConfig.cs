/*
 * Holds device-dependent display settings: it reads screen metrics from Android or from Unity's
 * Screen class, derives a graphics quality level and a camera orthographic size from the screen's
 * size relative to a 480x320 baseline, and exposes settable performance, memory and isometric
 * properties. DisplayMetrics loads on first access through its static constructor and must be
 * refreshed to see later screen changes.
 */
using System.Collections.Generic;
using System.Reflection;
using Common.Linq;
using Common.Math;
using Common.Maintain.Logger;
using UnityEngine;
namespace Life.Unity.Application
{
[Obfuscation(Exclude = true)]
public static class UnityConfig
{
    public const int QualityStep = 40;
    public const float ScreenWidthStep = 480f;
    public const float ScreenHeightStep = 320f;
    public const string ASSET_BUNDLE_MANIFEST_FILE_PATH = "Local/01/";
    public static IsometricTransformation IsometricTransform { get; set; }
    public static float GetPhysicalSizeInInch()
    {
        int widthX2 = DisplayMetrics.WidthPixels * DisplayMetrics.WidthPixels;
        int heightX2 = DisplayMetrics.HeightPixels * DisplayMetrics.HeightPixels;
        // Diagonal in pixels over dots per inch: 1920x1080 at 440 dpi gives sqrt(4852800) ≈ 2203
        // pixels, about 5.0 inches.
        return Mathf.Sqrt(widthX2 + heightX2) / DisplayMetrics.DensityDPI;
    }
    public enum SystemMemoryType
    {
        VERY_LOW,
        LOW,
        MEDIUM,
        HIGH
    }

    public enum SystemPerformanceType
    {
        VERY_SLOW,
        SLOW,
        MEDIUM,
        FAST
    }
    /// <summary>
    /// The levels are enumerated on every quality query and must be non-empty, since Min and Max
    /// throw otherwise; they are searched in their given order, so the first level at or above the
    /// target wins even if a larger one comes before a smaller.
    /// </summary>
    private static IEnumerable<int> qualitySettings = new List<int> { QualityStep, QualityStep * 2 };
    public static void SetQualitySettings(IEnumerable<int> settings)
    {
        qualitySettings = settings;
    }
    public static int GetGraphicQuality()
    {
        float screenQualitySize = GetScreenQualitySize();
        // Clamping to the largest level guarantees First finds a match. At 1920x1080 the size is
        // min(4, 3.375, 2) = 2, giving 80; at 800x480 it is 1.5, giving a target of 60, and the
        // first level at or above 60 is 80.
        return qualitySettings.First(q => q >= Mathf.Clamp((int)(screenQualitySize * QualityStep), System.Linq.Enumerable.Min(qualitySettings), System.Linq.Enumerable.Max(qualitySettings)));
    }
    public static string GetGraphicQualitySuffix()
    {
        int graphicQuality = GetGraphicQuality();
        return string.Format("_{0}", graphicQuality);
    }
    public static float GetOrtographicSize()
    {
        // The height ratio is floored at 1 but the width ratio is not: at 1920x1080 the ratios are
        // 4 and 3.375, giving 1/3.375 ≈ 0.296, while a width under 480 yields a size above 1.
        float screenSize = Mathf.Min(DisplayMetrics.WidthPixels / ScreenWidthStep, Mathf.Max(DisplayMetrics.HeightPixels / ScreenHeightStep, 1));
        return 1 / screenSize;
    }
    private static float GetScreenQualitySize()
    {
        // Same ratio as GetOrtographicSize, further capped at the top quality level divided by
        // QualityStep, which is 2 with the defaults.
        return Mathf.Min((DisplayMetrics.WidthPixels / ScreenWidthStep), Mathf.Max((DisplayMetrics.HeightPixels / ScreenHeightStep), 1), (System.Linq.Enumerable.Max(qualitySettings) / (float)QualityStep));
    }
    public static SystemPerformanceType SystemPerformance { get; set; }
    public static SystemMemoryType SystemMemory { get; set; }
    public struct VersionInfo
    {
        public string Name;
        public int Code;
        public string Hash;
    }
	[Obfuscation(Exclude = true)]
	public static class DisplayMetrics
	{
		static DisplayMetrics()
		{
			Refresh();
		}
        public static float Density { get; private set; }
        public static int DensityDPI { get; private set; }
        public static int HeightPixels { get; private set; }
        public static int WidthPixels { get; private set; }
        public static float ScaledDensity { get; private set; }
        public static float XDPI { get; private set; }
        public static float YDPI { get; private set; }
        public static void Refresh()
		{
			// On Android the values come from the current activity's default display via JNI;
			// elsewhere only DPI and pixel size are available, and the other fields are set to 0.
			if (UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				using (new AndroidJavaClass("android.util.DisplayMetrics"))
				using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					if (currentActivity == null)
					{
						Log.Error("DisplayMetrics", "Unable to get activity!");
					}
					using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
					using (AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager"))
					using(AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
					{
						display.Call("getMetrics", metrics);
						Density = metrics.Get<float>("density");
						DensityDPI = metrics.Get<int>("densityDpi");
						HeightPixels = metrics.Get<int>("heightPixels");
						WidthPixels = metrics.Get<int>("widthPixels");
						ScaledDensity = metrics.Get<float>("scaledDensity");
						XDPI = metrics.Get<float>("xdpi");
						YDPI = metrics.Get<float>("ydpi");
					}
				}
			}
			else
			{
                Density = 0;
				DensityDPI = (int)Screen.dpi;
				HeightPixels = Screen.height;
				WidthPixels = Screen.width;
				ScaledDensity = 0;
				XDPI = 0;
				YDPI = 0;
			}
		}
	}
}
}
