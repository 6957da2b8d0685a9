/*
 * UI window configured by a Settings struct. Placeholders from the settings are merged at
 * construction. Custom data sets go straight to the window once it exists and are queued until
 * load completes otherwise. On load, the queue is flushed, the first button's sprite is restyled
 * and the target parent is applied. View events and back presses go to the settings callback
 * before base handling, and Dispose unloads the window content before base disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;

namespace Life.Unity.View
{
	public class UnityUISimpleViewComponent : UnityPromptViewComponentBase
	{
		/// <summary>
		/// Describes one button; only the Sprite of the first entry is read in this class.
		/// </summary>
		public struct Button
		{
			public ViewEventAction Event;
			public I18nPlaceholders Localization;
			public string Sprite;
		}

		public struct Settings
		{
			/// <summary>
			/// When non-null, assigned to the window collection's TargetParent on load.
			/// </summary>
			public string TargetParent;
			public I18nPlaceholders I18NPlaceholders;
			public Action<object, ViewEventArguments> Callback;
			/// <summary>
			/// Read with Count() and First(), so a lazy sequence is enumerated more than once.
			/// </summary>
			public IEnumerable<Button> Buttons;
		}

		protected readonly string IconAsset;
		private readonly Settings settings;
		/// <summary>
		/// Holds custom data received before the window loads; it is applied in arrival order on
		/// load.
		/// </summary>
		private readonly List<ViewCustomDataSet> pendingCustomData = new List<ViewCustomDataSet>();

		public UnityUISimpleViewComponent(UnityViewProxy facade, string asset, Settings settings)
			: base(facade, asset)
		{
			this.settings = settings;
			if (settings.I18NPlaceholders != null) {
				this.AddPlaceholders(settings.I18NPlaceholders);
			}
		}

		public override void Dispose()
		{
			// Unloads the content while DisplayElement is still set; base.Dispose then finishes
			// the element and clears the reference, so this must run first.
			if (null != this.DisplayElement) {
				this.DisplayElement.Content.Unload();
			}
			base.Dispose();
		}

		public void SetCustomData(ViewCustomDataSet data)
		{
			// Before load DisplayElement is null and the data is queued. After load it goes
			// straight to the processor, and is dropped if the window has no custom data
			// processor.
			if (null != this.DisplayElement) {
				IUnityCustomDataProcessor unityCustomDataProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomDataProcessor>(false) as IUnityCustomDataProcessor;
				if (null != unityCustomDataProcessor) {
					unityCustomDataProcessor.A(data);
				}
			} else {
				this.pendingCustomData.Add(data);
			}
		}

		protected override void OnLoadComplete()
		{
			if (!string.IsNullOrEmpty(this.IconAsset)) {
				IUnityPromptProcessor unityPromptProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityPromptProcessor>(false) as IUnityPromptProcessor;
				if (null != unityPromptProcessor) {
					unityPromptProcessor.A(this.IconAsset);
				}
			}
			// The queue is cleared only when a custom data processor is found.
			if (0 < this.pendingCustomData.Count) {
				IUnityCustomDataProcessor unityCustomDataProcessor = this.DisplayElement.GetComponentInWindowGameObject<IUnityCustomDataProcessor>(false) as IUnityCustomDataProcessor;
				if (null != unityCustomDataProcessor) {
					foreach (var data in this.pendingCustomData) {
						unityCustomDataProcessor.A(data);
					}
					this.pendingCustomData.Clear();
				}
			}
			// Only the first UIButton found under the collection is restyled, using the first
			// Button entry. Its first UISprite whose name starts with "spr_btn" takes the
			// configured sprite and is resized by MakePixelPerfect. With two entries, the second
			// entry's Sprite is never used.
			if (null != this.settings.Buttons && 0 < this.settings.Buttons.Count()) {
				var button = UnityComponentHelper.FindComponentRecursively<UIButton>(this.DisplayElement.Collection, true);
				if (null != button) {
					var buttonSetting = this.settings.Buttons.First();
					var sprite = UnityComponentHelper.FindComponentsRecursively<UISprite>(button, true).FirstOrDefault(c => c.spriteName.StartsWith("spr_btn"));
					if (null != sprite) {
						sprite.spriteName = buttonSetting.Sprite;
						sprite.MakePixelPerfect();
					}
				}
			}
			// Null leaves the collection's existing TargetParent unchanged.
			if (null != this.settings.TargetParent) {
				this.DisplayElement.Collection.TargetParent = this.settings.TargetParent;
			}
			base.OnLoadComplete();
		}

		protected override void OnViewEvent(object sender, ViewEventArguments args)
		{
			// The callback runs before base handling raises the event.
			if (null != this.settings.Callback) {
				this.settings.Callback(sender, args);
			}
			base.OnViewEvent(sender, args);
		}

		protected override bool OnBack()
		{
			if (null != this.settings.Callback) {
				// A back press reaches the callback with a null sender and the Back action before
				// base handling.
				this.settings.Callback(null, new ViewEventArguments(ViewEventAction.Back));
			}
			return base.OnBack();
		}
	}
}
