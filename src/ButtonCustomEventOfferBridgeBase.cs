/*
 * Holds an offer family filter and looks up the custom-event button for this object through
 * UnityComponentHelper.FindComponent.
 */
using Life.Unity.Model;
using UnityEngine;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract class ButtonCustomEventOfferBridgeBase : MonoBehaviour
	{
		public Life.Model.Family[] OfferFamiliesFilter;

		public ButtonCustomEventBase GetCustomEvent()
		{
			return UnityComponentHelper.FindComponent<ButtonCustomEventBase>(this, true);
		}

	}
}
