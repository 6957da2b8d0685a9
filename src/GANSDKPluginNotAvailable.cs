/*
 * Answers ad calls with failure messages instead of loading ads. Registration looks up the handler
 * GameObject by name and keeps it. Prefetch and play then send failure messages to that object
 * through SendMessage.
 */
using UnityEngine;
	
using System.Reflection;

[Obfuscation(Exclude = true)]
public class GANSDKPluginNotAvailable : MonoBehaviour
{	
	/// <summary>
	/// This is set only by registerWithPublisherID. Until then, or if no object has that name, the
	/// other calls send nothing.
	/// </summary>
	private static GameObject handlerGameObject;
	
	 
	public static void registerWithPublisherID(string publisherId, string handlerClassname)
	{					
		// get the handler gameObject and call OnAdvertisingSetupFailed
		handlerGameObject = GameObject.Find(handlerClassname);
		if(handlerGameObject != null)
			handlerGameObject.SendMessage("OnAdvertisingSetupFailed", "GANSDKPluginNotAvailable.cs");
	}
	
	public static void startPrefetch()
	{
		if(handlerGameObject != null)
			handlerGameObject.SendMessage("OnAdvertisingPrefetchingFailed", "GANSDKPluginNotAvailable.cs");
	}
	
	public static void playAdvertising()
	{
		if(handlerGameObject != null)
			handlerGameObject.SendMessage("OnAdvertisingPrefetchingFailed", "GANSDKPluginNotAvailable.cs");
	}
	
	public static void clearCache()
	{
	}
	
	public static void EnableLogging(bool enable) {
		
	}
}
