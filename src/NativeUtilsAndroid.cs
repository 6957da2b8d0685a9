/*
 * Bridges to a Java plugin singleton that shows native choice dialogs. The static constructor
 * fetches the plugin instance only on Android, and each call returns early elsewhere, so the null
 * plugin is never used off Android. Button presses come back through the NativeUtilsAndroidManager
 * events.
 */
using UnityEngine;
using Common.Utility;

public class NativeUtilsAndroid {
    private static AndroidJavaObject _plugin;

    static NativeUtilsAndroid () {
        if (Application.platform != RuntimePlatform.Android)
            return;

        // find the plugin instance
        using (var pluginClass = new AndroidJavaClass("net.htmlparser.jericho.androidutils.NativeUtils")) {
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }
    }

    /// <summary>
    /// The shorter overloads fill the missing buttons with empty strings before reaching the
    /// six-argument call.
    /// </summary>
    public static void A(string title, string text, bool cancelable, string buttonPositive) {
        A(title, text, cancelable, buttonPositive, string.Empty);
    }

    public static void A(string title, string text, bool cancelable, string buttonPositive, string buttonNegative) {
        A(title, text, cancelable, buttonPositive, buttonNegative, string.Empty);
    }

    public static void A(string title,  string text, bool cancelable, string buttonPositive, string buttonNegative, string buttonNeutral) {
        if (Application.platform != RuntimePlatform.Android)
            return;

        _plugin.Call("showDialogChoice", new object[]{ title, text, cancelable, buttonPositive, buttonNegative, buttonNeutral });
    }
}
