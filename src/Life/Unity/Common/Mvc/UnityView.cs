/*
 * Extends the MVC view so that each mediator receives notifications only through its own
 * NotificationAgentMediator. agentList maps mediator names to their agents. Registering, adding or
 * removing a notification for a mediator is applied to its agent instead, so delivery goes through
 * the agent's queue on the UpdateHandler thread. Group registration accepts only
 * IUnityModuleMediator instances. RemoveView removes the agent's subscriptions and the agent
 * itself before removing the named mediator.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Controller;

namespace Life.Unity.Common.Mvc
{
	/// <summary>
	/// 扩展Unity的mvc.
	/// </summary>
	public sealed class UnityView : global::Common.Mvc.View
	{
		private UpdateHandler Handler { get; set; }

		/// <summary>
		/// 为notification为只有主线程的订阅者, 它将找到主线程的updater. 通过update.
		/// </summary>
		private readonly Dictionary<string, NotificationAgentMediator> agentList = new Dictionary<string, NotificationAgentMediator>();

		public UnityView(UpdateHandler handler)
		{
			this.Handler = handler;
		}

		#region 重载

		public override void RegisterMediator(IViewMediator mediator, params string[] notifications)
		{
			NotificationAgentMediator agentMediator;
			// The first registration for a name creates the agent and places it in the mediator's
			// group. The base overload is called directly, so the IUnityModuleMediator check below
			// does not reject the agent.
			if (!agentList.TryGetValue(mediator.GetName(), out agentMediator))
			{
				agentMediator = new NotificationAgentMediator(mediator as IUnityModuleMediator, Handler);
				base.RegisterMediator(agentMediator, mediator.GetGroupName());
				agentList.Add(mediator.GetName(), agentMediator);
			}

			// Notifications are subscribed on the agent, never on the mediator itself. Later
			// registrations under the same name reuse the existing agent.
			base.RegisterMediator(agentMediator, notifications);
		}

		public override void AddNotification(string notificationName, IViewMediator mediator)
		{
			NotificationAgentMediator agentMediator;
			// A mediator with no agent is silently ignored.
			if (agentList.TryGetValue(mediator.GetName(), out agentMediator))
			{
				base.AddNotification(notificationName, agentMediator);
			}
		}

		public override void RemoveNotification(string notificationName, IViewMediator mediator)
		{
			NotificationAgentMediator agentMediator;
			if (agentList.TryGetValue(mediator.GetName(), out agentMediator))
			{
				base.RemoveNotification(notificationName, agentMediator);
			}
		}

		public override IViewMediator RegisterMediator(IViewMediator mediator, string groupName)
		{
			if (false == (mediator is IUnityModuleMediator))
			{
				throw new ArgumentException(ErrorCode.Keys.UnityMediatorMustImplement_IUnityModuleMediator);
			}
			return base.RegisterMediator(mediator, groupName);
		}

		public override IViewMediator RemoveView(string mediatorName)
		{
			NotificationAgentMediator agentMediator;
			if (agentList.TryGetValue(mediatorName, out agentMediator))
			{
				// Keys are copied first because RemoveNotification may modify the observer map while
				// iterating.
				var notificationNames = new string[ObserverMap.Keys.Count];
				ObserverMap.Keys.CopyTo(notificationNames, 0);
				// Every notification name is tried, not only those the agent was subscribed to.
				foreach (var name in notificationNames)
				{
					base.RemoveNotification(name, agentMediator);
				}
				base.RemoveView(agentMediator.GetName());
				agentList.Remove(mediatorName);
			}

			// Runs whether or not an agent existed, so a mediator without an agent is still
			// removed.
			return base.RemoveView(mediatorName);
		}
		#endregion	
	}
}
