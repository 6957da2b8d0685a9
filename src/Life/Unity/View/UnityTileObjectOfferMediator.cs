/*
 * Drives the placement of an offer's tile object on the playfield through a behaviour tree. On
 * registration it builds the view component through the supplied delegate, registers the behaviour
 * and wraps the behaviour's asset tree in a queued executer. After that, every subscribed
 * notification and every representation-load event is fed to the executer as a tree event. The
 * internal methods show or hide the window element and set or clear the item shown by the view
 * component.
 */
using System;
using Common.Linq;
using Common.Math;
using Common.Mvc;
using Common.Tree;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Common.Tree;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace Life.Unity.View
{
	public sealed class UnityTileObjectOfferMediator : UnityMediator<UnityTileObjectOfferMediator>
	{
        public OfferItem CurrentOfferItem { get; internal set; }

		private readonly Func<IUnityModuleMediator, UnityTileObjectOfferViewComponent> viewComponentDelegate;
		private readonly TileObjectsOfferBehaviourBase behaviour;
		private readonly UnityWindowElement windowElement;
		private readonly String parentWindowElement;

		private QueuedTreeExecuter treeExecuter;

		private UnityTileObjectOfferViewComponent viewComponent;

		public UnityTileObjectOfferMediator(Func<IUnityModuleMediator, UnityTileObjectOfferViewComponent> viewComponentDelegate, UnityWindowElement windowElement, String parentWindowElement, TileObjectsOfferBehaviourBase behaviour)
		{
			this.viewComponentDelegate = viewComponentDelegate;
			this.behaviour = behaviour;
			this.windowElement = windowElement;
			this.parentWindowElement = parentWindowElement;
		}

		public override void RegisterNotificationInterests()
		{
			GetView().RegisterMediator(this, UnityTileObjectPlaceOfferEnableNotification.ID, UnityTileObjectPlaceOfferSetItemNotification.ID, UnityTileObjectPlaceOfferDisableNotification.ID, OfferUpdatedNotification.ID, PlayfieldTileObjectCreatedNotification.ID);
		}

		public override void HandleNotification(IViewNotification note)
		{
			// Notifications arriving before OnRegister builds the executer are ignored.
			if (null != treeExecuter)
			{
				treeExecuter.UpdateBehaviour(new NotificationEvent() { Notification = note });
			}
		}

		public override void OnRegister()
		{
			// The component is built here rather than in the constructor, because its constructor
			// reads the facade and the playfield proxy from this mediator.
			viewComponent = viewComponentDelegate(this);
			viewComponent.OnRepresentationLoaded += OnRepresentationLoaded;

			behaviour.Register(this);

			// The tick-finished callback is what runs events still waiting in the queue.
			treeExecuter = new QueuedTreeExecuter(new TreeExecuter(behaviour.AssetBehaviour), OnTreeExecuterTickFinished);

			Loaded();
		}

		public override void OnRemove()
		{
			viewComponent.OnRepresentationLoaded -= OnRepresentationLoaded;
		}

		/// <summary>
		/// Activating appends the window element under the parent element; deactivating detaches
		/// it.
		/// </summary>
		internal void SetActiveInternal(bool active)
		{
			viewComponent.SetActiveInternal(active);

			if (active)
			{
				// The window element is appended under the named parent on activation and detached
				// on deactivation.
				Facade.WindowManager.PriorAppend(windowElement, parentWindowElement);
			}
			else
			{
				Facade.WindowManager.Detach(windowElement);
			}
		}

		internal void FireRepresentationLoaded(TileObjectItem item)
		{
			// A non-null item starts loading its representation. The previous item's definition,
			// tile and rotation are recorded first, so the new item can be placed beside it.
			viewComponent.SetTileObjectItem(item, true);
		}

		internal void CreateItem()
		{
			// Null releases the current item and destroys its display object if it has loaded.
			viewComponent.SetTileObjectItem(null, true);
		}

		private void OnRepresentationLoaded(object s, UnityTileObjectOfferViewComponent.LoadedEventArgs e)
		{
			// A finished load becomes a tree event that carries the loaded item.
			treeExecuter.UpdateBehaviour(new RepresentationLoadedEvent() { Item = e.Item });
		}

		/// <summary>
		/// After each tick the tree runs the next queued event, until none is left.
		/// </summary>
		private void OnTreeExecuterTickFinished(QueuedTreeExecuter tree)
		{
			if (!tree.IsQueueEmpty)
			{
				tree.Exec();
			}
		}
	}
}
