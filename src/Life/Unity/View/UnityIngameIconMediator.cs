using System;
using Common.Mvc;
using Life.Unity.Common.Mvc;

namespace Life.Unity.View
{
	public sealed class UnityIngameIconMediator : UnityMediator<UnityIngameIconMediator>
	{
		private readonly Func<IUnityModuleMediator, UnityIngameIconViewComponent> viewComponentDelegate;
		private readonly Model.Behaviour.IngameIconsBehaviourBase behaviour;
		private readonly Life.Controller.UpdateHandler updateHandler;
		private UnityIngameIconViewComponent ingameIconViewComponent;
		private Common.Tree.QueuedTreeExecuter treeExecuter;
		
		public UnityIngameIconMediator(Func<IUnityModuleMediator, UnityIngameIconViewComponent> viewComponentDelegate, Life.Controller.UpdateHandler updateHandler, Model.Behaviour.IngameIconsBehaviourBase behaviour)
		{
			this.viewComponentDelegate = viewComponentDelegate;
			this.updateHandler = updateHandler;
			this.behaviour = behaviour;
		}
		
		public override void RegisterNotificationInterests()
		{
			// Every ID listed here is forwarded unchanged to the behaviour tree by
			// HandleNotification.
			GetView().RegisterMediator(this, new[]
			{
				UnityIngameIconSetNotification.ID,
				UnityIngameIconRemoveNotification.ID,
				UnityIngameIconRemoveAllFromItemNotification.ID,
				UnityIngameIconOneShotNotification.ID,
				UnityIngameIconOneShotItemNotification.ID,
				UnityDisplayObjectChangedNotification.ID,
				Life.Model.UserRewardedNotification.ID
			});
		}
		
		public override void HandleNotification(IViewNotification notification)
		{
			// Notifications that arrive before OnRegister has built the executer are dropped; they
			// are not buffered.
			if (treeExecuter != null)
			{
				treeExecuter.UpdateBehaviour(new Model.NotificationEvent
				{
					Notification = notification
				});
			}
		}
		
		public override void OnRegister()
		{
			// The view component is created here, not in the constructor, so every member that
			// uses it must only be called after registration.
			ingameIconViewComponent = viewComponentDelegate(this);
			updateHandler.Register(ingameIconViewComponent.Update);
			ingameIconViewComponent.OnIconSelected += HandleOnIconSelected;
			behaviour.ViewComponent = ingameIconViewComponent;
			// The tree is created only after the behaviour has received the view component,
			// so the tree can rely on that component.
			treeExecuter = new Common.Tree.QueuedTreeExecuter(new Common.Tree.TreeExecuter(behaviour.BehaviourTree()), HandleOnTickFinished);
			SubscribeGuiEvents();
		}
		
		/// <summary>
		/// Subscribes the handler of the view's icon taps once: taken off first, so a second
		/// subscription never sends the selection twice.
		/// </summary>
		private void SubscribeGuiEvents()
		{
			ingameIconViewComponent.OnIconSelected -= HandleOnIconSelected;
			ingameIconViewComponent.OnIconSelected += HandleOnIconSelected;
		}
		
		public override void OnRemove()
		{
			// Unhooks the same Update delegate and selection handler that OnRegister added; the
			// tree executer is kept.
			updateHandler.Unregister(ingameIconViewComponent.Update);
			ingameIconViewComponent.OnIconSelected -= HandleOnIconSelected;
		}
		
		internal void ShowIcons(Life.Model.RootItem item, Model.ViewCustomDataSet viewdata, string itemOffset, string itemScale, global::Common.Math.Vector3F rotationCompesation, global::Common.Math.Vector3F rotation)
		{
			ingameIconViewComponent.AddOneShotIcon(item, viewdata, itemOffset, itemScale, rotationCompesation, rotation);
		}
		
		internal void AddIcon(global::Common.Math.Vector3F location, global::Common.Math.Vector3F rotationCompesation, string iconName)
		{
			ingameIconViewComponent.AddOneShotIcon(location, rotationCompesation, iconName);
		}
		
		internal void AddIcon(global::Common.Math.Vector3F location, global::Common.Math.Vector3F rotationCompensation, string iconName, Model.ViewCustomDataSet viewData, string id)
		{
			ingameIconViewComponent.AddOneShotIcon(location, rotationCompensation, iconName, viewData, id);
		}
		
		/// <summary>
		/// After each tree tick, the next queued notification event runs, until none is left.
		/// </summary>
		private void HandleOnTickFinished(Common.Tree.QueuedTreeExecuter sender)
		{
			if (!sender.IsQueueEmpty)
			{
				sender.Exec();
			}
		}
		
		/// <summary>
		/// Turns a view-level selection into a facade notification carrying the icon's display
		/// object, item and id.
		/// </summary>
		private void HandleOnIconSelected(object source, UnityIngameIconViewComponent.IconSelectedEventArgs eventArgs)
		{
			GetView().NotifyObservers(new UnityIngameIconSelectedNotification(eventArgs.ParallaxObject, eventArgs.RootItemId, eventArgs.Id));
		}
	}
}
