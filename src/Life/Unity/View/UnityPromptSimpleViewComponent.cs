/*
 * Prompt with an optional icon and placeholders that relays every view event and back press to an
 * optional callback before base handling. Subclasses pass their own icon and callback in through
 * this constructor.
 */
using System;
using Life.Model;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public class UnityPromptSimpleViewComponent : UnityPromptViewComponentBase
	{
		protected readonly string IconAsset;
		private Action<object, ViewEventArguments> callback;

		public UnityPromptSimpleViewComponent(object ownerRef, UnityViewProxy facade, string asset, string iconAsset = null, I18nPlaceholders i18nPlaceholders = null, Action<object, ViewEventArguments> callback = null) : base(facade, asset)
		{
			this.IconAsset = iconAsset;
			this.callback = callback;
			// AddPlaceholders takes these as the whole set when none are held yet and merges them
			// otherwise.
			if (i18nPlaceholders != null)
			{
				this.AddPlaceholders(i18nPlaceholders);
			}
		}

		protected override void OnLoadComplete()
		{
			// The icon step is skipped for a null or empty IconAsset, and also when the window has
			// no prompt processor.
			if (!string.IsNullOrEmpty(this.IconAsset))
			{
				IUnityPromptProcessor unityPromptProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptProcessor>(false) as IUnityPromptProcessor;
				if (unityPromptProcessor != null)
				{
					unityPromptProcessor.A(this.IconAsset);
				}
			}
			base.OnLoadComplete();
		}

		protected override void OnViewEvent(object sender, ViewEventArguments args)
		{
			// The callback sees the event first; base handling runs afterward whether or not a
			// callback exists.
			if (null != this.callback)
			{
				this.callback(sender, args);
			}
			base.OnViewEvent(sender, args);
		}

		protected override bool OnBack()
		{
			if (null != this.callback)
			{
				// A back press reaches the callback with a null sender and the Back action, before
				// the base decides whether the press is consumed.
				this.callback(null, new ViewEventArguments(ViewEventAction.Back));
			}
			return base.OnBack();
		}
	}
}
