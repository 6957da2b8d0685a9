/*
 * Base for mediators that open prompts. It subscribes to open-prompt notifications and records
 * each prompt with its owner and arguments. It then hooks the prompt's events to the subclass
 * handler and starts loading the prompt's asset. Closing reverses these steps: the prompt is
 * removed from the record, unhooked and disposed. Subclasses decide when to close by implementing
 * the event handler.
 */
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public abstract class UnityPromptMediatorBase : UnityMediator<UnityPromptMediatorBase>
	{
		public class CurrentData
		{
			public object Owner;
			public object[] Arguments;
		}

		/// <summary>
		/// Keyed by prompt component, so Dictionary.Add throws if a component that is still open is
		/// opened again.
		/// </summary>
		protected Dictionary<UnityUIViewComponentBase, CurrentData> viewComponents = new Dictionary<UnityUIViewComponentBase, CurrentData>();

		public readonly string AssetBasePath;

		public UnityPromptMediatorBase(string assetBasePath)
		{
			AssetBasePath = assetBasePath;
		}

		public sealed override void OnRegister()
		{
			GetView().RegisterMediator(this, new[] { UnityOpenPromptNotification.ID });
		}

		public sealed override void HandleNotification(IViewNotification note)
		{
			if (note.GetID() == UnityOpenPromptNotification.ID)
			{
				var notification = note as UnityOpenPromptNotification;

				HandleOpenPromptNotification(notification.PopUp, notification.Owner, notification.Arguments);
			}
		}

		protected virtual void HandleOpenPromptNotification(UnityPromptViewComponentBase popUpViewComponent, object owner, params object[] arguments)
		{
			viewComponents.Add(popUpViewComponent, new CurrentData() { Owner = owner, Arguments = arguments });

			popUpViewComponent.OnEvent += OnActivationChanged;
			popUpViewComponent.InitializeResources();
		}

		protected virtual void ClosePromptComponent(UnityUIViewComponentBase component)
		{
			// A null or unknown component is ignored, so closing the same prompt twice does
			// nothing the second time.
			if (null != component && viewComponents.ContainsKey(component))
			{
				viewComponents.Remove(component);

				component.OnEvent -= OnActivationChanged;
				component.Dispose();
			}
		}

		protected abstract void OnActivationChanged(object s, ViewEventArguments e);
	}
}
