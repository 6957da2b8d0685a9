/*
 * A custom-event button that sends the label's current text as the object parameter, and does
 * nothing at all when no label is set.
 */
using Life.Unity.Model;
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class ButtonCustomEventLabelBase : ButtonCustomEventBase
	{
		public UILabel Label;

		public override void Trigger()
		{
			if (null != Label)
			{
				ObjectParameter = Label.text;
				base.Trigger();
			}
		}
	}
}
