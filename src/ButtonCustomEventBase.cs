/*
 * A button that, once its parent dialogue has finished preloading, raises OnTriggerEvent with the
 * click action and its parameters at the end of the frame, then ignores clicks for a few frames.
 * Awake registers the button with each DialogueBase on its object or its parents, inactive ones
 * included. Preload completion (HandlePropertyChanged) arms the button. Trigger disarms it and
 * sets a frame counter, and Update counts that down to arm it again.
 */
using System;
using UnityEngine;
using Life.Unity.Model;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract class ButtonCustomEventBase : ButtonTriggerableBase
	{
		public string Event = string.Empty;
		public string Parameter;
		public string StringParameter;
		public object ObjectParameter;
		public Life.Unity.Model.ViewEventAction OnClickEvent;
		public Action<object, ViewEventArguments> OnTriggerEvent;

		private int currentBlock = 0;
		private bool isReady = false;
		private readonly int cap = 3;
		
		public override void Trigger()
		{
			if (isReady && ContentLoader != null && OnTriggerEvent != null)
			{
				StartCoroutine(DelayedAction(new ViewEventArguments(OnClickEvent, StringParameter, ObjectParameter)));
				// After a trigger the button stays blocked for cap (3) Update calls; Update sets
				// isReady back to true when the counter reaches zero.
				currentBlock = cap;
				isReady = false;
			}
		}

		protected override void Awake()
		{
			DialogueBase[] components = GetComponentsInParent<DialogueBase>(true);
			foreach (DialogueBase component in components)
			{
				component.AddHandler(this);
			}
			base.Awake();
		}

		protected override void HandlePropertyChanged(object sender, EventArgs e)
		{
			isReady = true;
		}

		private System.Collections.IEnumerator DelayedAction(ViewEventArguments args)
		{
			// The handler runs after the current frame has rendered; it is checked again because
			// the delegate may have been cleared during the wait.
			yield return new WaitForEndOfFrame();
			if (OnTriggerEvent != null)
				OnTriggerEvent(this, args);
		}

		protected void Update()
		{
			if (0 < currentBlock)
				isReady = 0 == --currentBlock;
		}
	}
}
