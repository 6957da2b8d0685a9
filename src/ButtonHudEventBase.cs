/*
 * A button that, when triggered, passes its configured HudEvent and string parameters to the
 * EventCallbacks delegate; nothing happens if no callback is attached.
 */
using System;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class ButtonHudEventBase : ButtonTriggerableBase
	{
		[Flags]
		public enum HudEvent
		{
			None = 0,
			OpenShopPopup,
			OpenQuestBook,
			OpenShopPopupCategory,
			OpenOptions,
			OpenInventory,
			OpenWeb,
			OpenHelp,
			ActionSave,
		}

		public HudEvent Event = HudEvent.None;
		public string[] Parameters;

		/// <summary>
		/// Every handler attached to this delegate receives the same Event and Parameters.
		/// </summary>
		public Action<HudEvent, string[]> EventCallbacks;

		public override void Trigger()
		{
			if (EventCallbacks != null)
			{
				EventCallbacks(Event, Parameters);
			}
		}
	}
}
