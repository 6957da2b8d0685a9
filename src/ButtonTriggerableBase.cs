/*
 * Base for clickable views: in Awake it runs the refreshable setup, then hooks the abstract
 * Trigger onto the onClick list of a UIButton found through UnityComponentHelper, if one exists.
 */
using Life.Unity.Model;
using Life.Unity.Utility;
using System;

public partial class LifeViewMonoBehaviour
{
	public abstract class ButtonTriggerableBase : RefreshableBase
	{
		public abstract void Trigger();

		protected override void Awake()
		{
			// Awake can run early through Init and again from Unity, so this guard keeps Trigger
			// from being added to onClick twice.
			if (isInitialized)
				return;
			base.Awake();

			UIButton button = UnityComponentHelper.FindComponent<UIButton>(this, true);
			if (button == null)
				return;

			button.onClick.Add(new EventDelegate(Trigger));
		}

		protected override void HandlePropertyChanged(object sender, EventArgs e)
		{

		}
	}
}
