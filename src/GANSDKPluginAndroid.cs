/*
 * Forwards each ad call through JNI to a same-named static method on one Java class. The
 * AndroidJavaClass handle is created on first use and kept in a static field, so every later call
 * reuses it.
 */
using UnityEngine;
	
using System.Reflection;

[Obfuscation(Exclude = true)]
public class GANSDKPluginAndroid : MonoBehaviour
{
    private static AndroidJavaClass ganSdkUnity = null;

    private static AndroidJavaClass GANSdkUnity
    {
        get
        {
            if(ganSdkUnity == null)
            {
                ganSdkUnity = new AndroidJavaClass(@"me.gameanalytics.unity.GameAnalyticsSDKUnity");
                if (ganSdkUnity == null)
                {
                    Debug.LogError("GANSDKPluginAndroid-error_androidjavaclassNotFound");
                }
            }

            return ganSdkUnity;
        }
    }

    public static void registerWithPublisherID(string publisherId, string handlerClassname)
    {
        // The handler name goes to the Java side along with the publisher id.
        GANSdkUnity.CallStatic("registerWithPublisherID", publisherId, handlerClassname);
    }

    public static void startPrefetch()
    {
        GANSdkUnity.CallStatic("startPrefetch");
    }

    public static void playAdvertising()
    {
        GANSdkUnity.CallStatic("playAdvertising");
    }

    public static void clearCache()
    {
        GANSdkUnity.CallStatic("clearCache");
    }

	public static void EnableLogging(bool enable)
	{	
		// The bool is passed as the single argument of the static Java method.
		GANSdkUnity.CallStatic("EnableLogging", enable);
	}
}
