namespace Common.Mvc
{
	using System;
	using System.Collections.Generic;

	public interface IViewObserver
	{
		void HandleNotification(IViewNotification notification);
	}

	public interface IViewMediator
	{
		string GetName();

		string GetGroupName();

		/// <summary>
		/// Called by the view when the mediator is registered in a group.
		/// </summary>
		void Register(IMvcHandler mvc, string groupName);

		/// <summary>
		/// Called by the view when the mediator's group loads, or at registration once a group has loaded.
		/// </summary>
		void Setup();

		/// <summary>
		/// Called by the view when the mediator is removed.
		/// </summary>
		void Remove();
	}

	public interface IView : INotifier
	{
		IViewMediator RegisterMediator(IViewMediator mediator, string groupName = "");

		void RegisterMediator(IViewMediator mediator, params string[] notifications);

		void AddNotification(string notificationName, IViewMediator mediator);

		void RemoveNotification(string notificationName, IViewMediator mediator);

		IViewMediator RemoveView(string mediatorName);

		void LoadGroup(string groupName);

		IEnumerable<IViewMediator> GetMediators(string groupName);

		bool HasMediator<T>();
	}

	/// <summary>
	/// Holds the mediators by name and group, and hands each view notification to the mediators
	/// observing its ID, in the order they subscribed.
	/// </summary>
	public class View : IView
	{
		protected readonly Dictionary<string, List<IViewMediator>> ObserverMap = new Dictionary<string, List<IViewMediator>>();

		private readonly Dictionary<string, IViewMediator> mediatorMap = new Dictionary<string, IViewMediator>();

		private readonly object syncRoot = new object();

		public IMvcHandler Mvc { get; set; }

		/// <summary>
		/// Until a group has loaded, mediators are set up when their group loads (after the model);
		/// from then on at their registration.
		/// </summary>
		private bool groupLoaded;

		/// <summary>
		/// A mediator already registered under the same name stays; the new one is not registered.
		/// </summary>
		public virtual IViewMediator RegisterMediator(IViewMediator mediator, string groupName = "")
		{
			if (mediator == null) throw new ArgumentNullException("mediator");

			lock (syncRoot)
			{
				if (mediatorMap.ContainsKey(mediator.GetName())) return mediator;
				mediatorMap.Add(mediator.GetName(), mediator);
			}

			mediator.Register(Mvc, groupName);
			if (groupLoaded) mediator.Setup();
			return mediator;
		}

		public void LoadGroup(string groupName)
		{
			groupLoaded = true;
			foreach (var mediator in GetMediators(groupName)) mediator.Setup();
		}

		public virtual void RegisterMediator(IViewMediator mediator, params string[] notifications)
		{
			// Subscribes the given mediator itself, not through the virtual AddNotification, which
			// UnityView maps to the agent of a mediator.
			foreach (var notification in notifications)
			{
				Subscribe(notification, mediator);
			}
		}

		public virtual void AddNotification(string notificationName, IViewMediator mediator)
		{
			Subscribe(notificationName, mediator);
		}

		private void Subscribe(string notificationName, IViewMediator mediator)
		{
			lock (syncRoot)
			{
				List<IViewMediator> observers;
				if (!ObserverMap.TryGetValue(notificationName, out observers))
				{
					observers = new List<IViewMediator>();
					ObserverMap.Add(notificationName, observers);
				}
				if (!observers.Contains(mediator)) observers.Add(mediator);
			}
		}

		public virtual void RemoveNotification(string notificationName, IViewMediator mediator)
		{
			lock (syncRoot)
			{
				List<IViewMediator> observers;
				if (!ObserverMap.TryGetValue(notificationName, out observers)) return;
				observers.Remove(mediator);
				if (observers.Count == 0) ObserverMap.Remove(notificationName);
			}
		}

		public virtual IViewMediator RemoveView(string mediatorName)
		{
			IViewMediator mediator;
			lock (syncRoot)
			{
				if (!mediatorMap.TryGetValue(mediatorName, out mediator)) return null;
				mediatorMap.Remove(mediatorName);

				var notificationNames = new List<string>(ObserverMap.Keys);
				foreach (var notificationName in notificationNames)
				{
					var observers = ObserverMap[notificationName];
					observers.Remove(mediator);
					if (observers.Count == 0) ObserverMap.Remove(notificationName);
				}
			}

			mediator.Remove();
			return mediator;
		}

		public IEnumerable<IViewMediator> GetMediators(string groupName)
		{
			lock (syncRoot)
			{
				var mediators = new List<IViewMediator>();
				foreach (var mediator in mediatorMap.Values)
				{
					if (mediator.GetGroupName() == groupName) mediators.Add(mediator);
				}
				return mediators;
			}
		}

		public bool HasMediator<T>()
		{
			lock (syncRoot)
			{
				foreach (var mediator in mediatorMap.Values)
				{
					if (mediator is T) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Observers run at once, before this returns; one that subscribes or leaves meanwhile
		/// takes effect from the next notification.
		/// </summary>
		public virtual void NotifyObservers(IViewNotification notification)
		{
			if (notification == null) throw new ArgumentNullException("notification");

			IViewMediator[] observers;
			lock (syncRoot)
			{
				List<IViewMediator> list;
				if (!ObserverMap.TryGetValue(notification.GetID(), out list)) return;
				observers = list.ToArray();
			}

			foreach (var observer in observers)
			{
				var viewObserver = observer as IViewObserver;
				if (viewObserver != null) viewObserver.HandleNotification(notification);
			}
		}
	}
}
