/*
 * Acts as the mediator actually subscribed to view notifications on behalf of a parent
 * IUnityModuleMediator. HandleNotification can be called from any thread and only appends to a
 * queue under a lock. Update runs through the UpdateHandler it joins in Initialize and leaves in
 * Destroyed. Each call drains the queue and replays the notifications in arrival order to the
 * parent on the updating thread, then calls BecomeDeaf once per nonempty batch. The queue holds at
 * most CacheMaxLimit pending notifications.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Mvc;
using Life.Controller;

namespace Life.Unity.Common.Mvc
{
	/// <summary>
	/// 提供保障, 在mediator通知去释放的时候进行处理.<br />
	/// 必须和view.registerMediator, view.removeView配合使用.
	/// </summary>

	public sealed class NotificationAgentMediator : BaseMediator, IUpdateable
	{
		/// <summary>
		/// agent名称的格式.
		/// </summary>
		private const string NameFormat = "{0}_agent";

		/// <summary>
		/// 缓冲队列初始化大小.
		/// </summary>
		private const int CacheInitSize = 64;
		
		/// <summary>
		/// 缓冲队列最大限制大小.
		/// </summary>
		private const int CacheMaxLimit = 8192;

		private readonly IUnityModuleMediator parentMediator;

		private readonly UpdateHandler updateHandler;

		/// <summary>
		/// 线程间的资源交换. (lock的安全)
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// 缓冲队列.
		/// </summary>
		private readonly List<IViewNotification> notificationCache;

		/// <summary>
		/// view组件宿主所在的线程ID.
		/// </summary>
		private readonly int ownerThreadId;

		/// <summary>
		/// The agent's name is derived from the parent's, for example a parent named Hud gives
		/// Hud_agent.
		/// </summary>
		public NotificationAgentMediator(IUnityModuleMediator parentMediator, UpdateHandler updateHandler) : base(string.Format(NameFormat, parentMediator.GetName()))
		{
			if (updateHandler == null) throw new ArgumentNullException("updateHandler");
			if (parentMediator == null) throw new ArgumentNullException("parentMediator");

			notificationCache = new List<IViewNotification>(CacheInitSize);

			this.parentMediator = parentMediator;
			this.updateHandler = updateHandler;

			// IsMainThread is true only on the thread that constructed this agent.
			ownerThreadId = Thread.CurrentThread.ManagedThreadId;
		}

		public bool IsMainThread
		{
			get { return Thread.CurrentThread.ManagedThreadId == ownerThreadId; }
		}

		public override void Initialize()
		{
			updateHandler.Register(Update);
		}

		public override void Destroyed()
		{
			updateHandler.Unregister(Update);
		}

		public override void HandleNotification(IViewNotification notification)
		{
			lock (syncRoot)
			{
				// With 8192 notifications already pending, the next one throws instead of being
				// queued.
				if (CacheMaxLimit <= notificationCache.Count)
				{
					throw new InvalidOperationException(ErrorCode.Keys.CacheQueueFull);
				}
				notificationCache.Add(notification);
			}
		}

		/// <summary>
		/// 属于主线程 执行视图操作.
		/// </summary>
		/// <param name="delta">帧间隔时间.</param>
		public void Update(float delta)
		{
			IViewNotification[] newly = null;
			lock (syncRoot)
			{
				if (0 < notificationCache.Count)
				{
					// The batch is copied and cleared inside the lock and dispatched outside it.
					// Parent handlers therefore run without the lock, and notifications that
					// arrive meanwhile wait for the next Update.
					newly = new IViewNotification[notificationCache.Count];
					notificationCache.CopyTo(newly);
					notificationCache.Clear();
				}
			}

			if (newly != null)
			{
				foreach (var notification in newly)
				{
					parentMediator.HandleNotification(notification);
				}

				parentMediator.BecomeDeaf();
			}
		}
	}
}
