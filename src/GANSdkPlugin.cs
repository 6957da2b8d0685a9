using UnityEngine;
using System.Reflection;


[Obfuscation(Exclude=true, ApplyToMembers= false)]
public class GANSdkPlugin : MonoBehaviour, IGANSdkEvents {
	
	private static string _gameObjectName;
	
	// all the callbacks
	#pragma warning disable
	private System.Action onAdvertisingSetupFailed;
	private System.Action onAdvertisingSetupFinished;
	private System.Action onAdvertisingWillShow;
	private System.Action onAdvertisingPrefetchingDidComplete;
	private System.Action onAdvertisingNotAvailable;
	private System.Action onAdvertisingIsReadyToPlay;
	private System.Action<string> onAdvertisingEventTracked;
	private System.Action onAdvertisingFailedToLoad;
	private System.Action onAdvertisingDidHide;
	private System.Action onAdvertisingClicked;
	#pragma warning restore
	
	// all the callback adds and removes
	#region callback adds and removes
	public event System.Action onAdvertisingSetupFailedEvent {
		add {
			this.onAdvertisingSetupFailed += value;
		}
		remove {
			this.onAdvertisingSetupFailed -= value;
		}
	}
	
	public event System.Action onAdvertisingSetupFinishedEvent {
		add {
			this.onAdvertisingSetupFinished += value;
		}
		remove {
			this.onAdvertisingSetupFinished -= value;
		}
	}
	
	public event System.Action onAdvertisingWillShowEvent {
		add {
			this.onAdvertisingWillShow += value;
		}
		remove {
			this.onAdvertisingWillShow -= value;
		}
	}
	
	public event System.Action onAdvertisingPrefetchingDidCompleteEvent {
		add {
			this.onAdvertisingPrefetchingDidComplete += value;
		}
		remove {
			this.onAdvertisingPrefetchingDidComplete -= value;
		}
	}
	
	public event System.Action onAdvertisingNotAvailableEvent {
		add {
			this.onAdvertisingNotAvailable += value;
		}
		remove {
			this.onAdvertisingNotAvailable -= value;
		}
	}
	
	public event System.Action onAdvertisingIsReadyToPlayEvent {
		add {
			this.onAdvertisingIsReadyToPlay += value;
		}
		remove {
			this.onAdvertisingIsReadyToPlay -= value;
		}
	}
	
	public event System.Action<string> onAdvertisingEventTrackedEvent {
		add {
			this.onAdvertisingEventTracked += value;
		}
		remove {
			this.onAdvertisingEventTracked -= value;
		}
	}
	
	public event System.Action onAdvertisingFailedToLoadEvent {
		add {
			this.onAdvertisingFailedToLoad += value;
		}
		remove {
			this.onAdvertisingFailedToLoad -= value;
		}
	}
	
	public event System.Action onAdvertisingDidHideEvent {
		add {
			this.onAdvertisingDidHide += value;
		}
		remove {
			this.onAdvertisingDidHide -= value;
		}
	}
	
	public event System.Action onAdvertisingClickedEvent {
		add {
			this.onAdvertisingClicked += value;
		}
		remove {
			this.onAdvertisingClicked -= value;
		}
	}
	#endregion
	
	
	
	
	[Obfuscation(Exclude = true)]
	private void Awake() {
		_gameObjectName = gameObject.name;
		
		// This is class keeps all the events. We definitey don't want to 
		// destroy it with scene changes.
		DontDestroyOnLoad(this);
	}

	// called by the native plugins
	public void OnAdvertisingSetupFailed() {
		if (null != onAdvertisingSetupFailed)
			onAdvertisingSetupFailed();
	}
	
	public void OnAdvertisingSetupFinished() {
		if (null != onAdvertisingSetupFinished)
			onAdvertisingSetupFinished();
	}
	
	public void OnAdvertisingWillShow() {
		if (null != onAdvertisingWillShow)
			onAdvertisingWillShow();
	}
	
	public void OnAdvertisingPrefetchingDidComplete() {
		if (null != onAdvertisingPrefetchingDidComplete)
			onAdvertisingPrefetchingDidComplete();
	}
	
	public void OnAdvertisingNotAvailable() {
		if (null != onAdvertisingNotAvailable)
			onAdvertisingNotAvailable();
	}
	
	public void OnAdvertisingIsReadyToPlay() {
		if (null != onAdvertisingIsReadyToPlay)
			onAdvertisingIsReadyToPlay();
	}
	
	public void OnAdvertisingEventTracked(string eventId) {
		if (null != onAdvertisingEventTracked)
			onAdvertisingEventTracked(eventId);
	}
	
	public void OnAdvertisingFailedToLoad() {
		if (null != onAdvertisingFailedToLoad)
			onAdvertisingFailedToLoad();	
	}
	
	public void OnAdvertisingDidHide() {
		if (null != onAdvertisingDidHide)
			onAdvertisingDidHide();
	}
	
	public void OnAdvertisingClicked() {
		if (null != onAdvertisingClicked)
			onAdvertisingClicked();	
	}
	
	
	// pass the platform call to the correct platform functions
	// registerWithPublisherID
	public void registerWithPublisherID(string publisherId) {
        #if UNITY_EDITOR
		GANSDKPluginNotAvailable.registerWithPublisherID(publisherId, _gameObjectName);
        #elif UNITY_ANDROID
        GANSDKPluginAndroid.registerWithPublisherID(publisherId, _gameObjectName);
        #elif UNITY_IPHONE
        GANSDKPluginiOS.registerWithPublisherID(publisherId, _gameObjectName);
        #endif
	}
	
	// startPrefetch
	public void startPrefetch() {
		#if UNITY_EDITOR
		GANSDKPluginNotAvailable.startPrefetch();
		#elif UNITY_ANDROID
		GANSDKPluginAndroid.startPrefetch();
		#elif UNITY_IPHONE
		GANSDKPluginiOS.startPrefetch();
		#endif
	}
	
	// playAdvertising
	public void playAdvertising() {
		#if UNITY_EDITOR
		GANSDKPluginNotAvailable.playAdvertising();
		#elif UNITY_ANDROID
		GANSDKPluginAndroid.playAdvertising();
		#elif UNITY_IPHONE
		GANSDKPluginiOS.playAdvertising();
		#endif
	}
	
	// clearCache
	public void clearCache() {
		#if UNITY_EDITOR
		GANSDKPluginNotAvailable.clearCache();
		#elif UNITY_ANDROID
		GANSDKPluginAndroid.clearCache();
		#elif UNITY_IPHONE
		GANSDKPluginiOS.clearCache();
		#endif
	}
	
	public void EnableLogging(bool enable) {
		#if UNITY_EDITOR
		GANSDKPluginNotAvailable.EnableLogging(enable);
		#elif UNITY_ANDROID
		GANSDKPluginAndroid.EnableLogging(enable);
		#elif UNITY_IPHONE
		GANSDKPluginiOS.EnableLogging(enable);
		#endif
	}
}
