/*
 * Relays plugin callbacks to static C# events. The instance methods promptButtonClicked and
 * promptCancelled raise promptButtonClickedEvent and promptCancelledEvent, and do nothing when
 * there are no subscribers. The static constructor passes this type to initialize.
 */
using System;
using UnityEngine;
using Prime31;

[System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
public class NativeUtilsAndroidManager : AbstractManager {
// Events
    public static event Action<string> promptButtonClickedEvent;

    public static event Action promptCancelledEvent;

    // cctor
    static NativeUtilsAndroidManager() {
        initialize(typeof(NativeUtilsAndroidManager));
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public void promptButtonClicked(string positiveButton) {
		if (null != promptButtonClickedEvent) {
			promptButtonClickedEvent(positiveButton);
		}
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public void promptCancelled(string empty) {
		if (null != promptCancelledEvent) {
			promptCancelledEvent();
		}
    }
}
