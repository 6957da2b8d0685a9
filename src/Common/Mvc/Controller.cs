namespace Common.Mvc
{
	using System;
	using System.Collections.Generic;

	public interface ICommand
	{
		IController Controller { get; set; }

		void Execute(IControllerNotification notification);
	}

	/// <summary>
	/// A command that runs once for each notification it is registered for.
	/// </summary>
	public abstract class SimpleCommand : ICommand
	{
		public IController Controller { get; set; }

		public abstract void Execute(IControllerNotification notification);
	}

	public interface IController
	{
		void RegisterCommand(string notificationId, ICommand command);

		void RemoveCommand(params string[] notificationIds);

		bool IsRegistered(string notificationId);

		void SendNotification(IControllerNotification notification);
	}

	/// <summary>
	/// Maps notification IDs to commands. A notification runs its command at once, before
	/// SendNotification returns; a notification without a command is dropped.
	/// </summary>
	public class Controller : IController
	{
		private readonly Dictionary<string, ICommand> commandMap = new Dictionary<string, ICommand>();

		private readonly object syncRoot = new object();

		/// <summary>
		/// A second command for the same ID replaces the first.
		/// </summary>
		public virtual void RegisterCommand(string notificationId, ICommand command)
		{
			if (notificationId == null) throw new ArgumentNullException("notificationId");
			if (command == null) throw new ArgumentNullException("command");

			command.Controller = this;
			lock (syncRoot)
			{
				commandMap[notificationId] = command;
			}
		}

		public virtual void RemoveCommand(params string[] notificationIds)
		{
			lock (syncRoot)
			{
				foreach (var notificationId in notificationIds)
				{
					commandMap.Remove(notificationId);
				}
			}
		}

		public virtual bool IsRegistered(string notificationId)
		{
			lock (syncRoot)
			{
				return commandMap.ContainsKey(notificationId);
			}
		}

		public virtual void SendNotification(IControllerNotification notification)
		{
			if (notification == null) throw new ArgumentNullException("notification");

			ICommand command;
			lock (syncRoot)
			{
				if (!commandMap.TryGetValue(notification.GetID(), out command)) return;
			}

			// Runs outside the lock, so a command may register, remove and send in turn.
			command.Execute(notification);
		}
	}
}
