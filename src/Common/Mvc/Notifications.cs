namespace Common.Mvc
{
	using System;

	/// <summary>
	/// A message sent through the mvc; its ID names the notification type.
	/// </summary>
	public interface INotification
	{
		string GetID();
	}

	/// <summary>
	/// A notification sent to the controller, which runs the command registered for its ID.
	/// </summary>
	public interface IControllerNotification : INotification
	{
	}

	/// <summary>
	/// A notification sent to the view, which hands it to the observers registered for its ID.
	/// </summary>
	public interface IViewNotification : INotification
	{
	}

	/// <summary>
	/// Sends view notifications to their observers.
	/// </summary>
	public interface INotifier
	{
		void NotifyObservers(IViewNotification notification);
	}

	/// <summary>
	/// Gives every notification type T one ID, shared by all its instances.
	/// </summary>
	public abstract class CustomNotificationBase<T> : INotification
	{
		public static readonly string ID = typeof(T).FullName;

		public string GetID()
		{
			return ID;
		}
	}

	public abstract class CustomControllerNotification<T> : CustomNotificationBase<T>, IControllerNotification
	{
	}

	public abstract class CustomViewNotification<T> : CustomNotificationBase<T>, IViewNotification
	{
	}
}
