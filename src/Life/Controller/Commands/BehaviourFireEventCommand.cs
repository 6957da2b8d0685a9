/*
 * Routes both fire-event notifications into the behaviour module. The registered variant goes
 * through FireEvent and the actor's executer, and the other runs the given container's tree
 * directly on this thread. Any failure is rethrown as a BehaviourModuleException whose message
 * ends with the inner message.
 */
namespace Life.Controller.Commands
{
	using System;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;

	/// <summary>
	/// 桔諒器触惹命令。
	/// </summary>
	internal sealed class BehaviourFireEventCommand : SimpleCommand
	{
		/// <summary>
		/// 桔諒械。
		/// </summary>
		private readonly BehaviourModule module;
		public BehaviourFireEventCommand(BehaviourModule b)
		{
			this.module = b;
		}

		/// <summary>
		/// 念旋。
		/// </summary>
		/// <param name="a">斌知。</param>
		public override void Execute(IControllerNotification a)
		{
			try
			{
				// Any notification whose ID is not the registered one is treated as the
				// unregistered variant.
				if (null != ((INotification)a).GetID() && BehaviourFireEventRegisteredNotification.ID == ((INotification)a).GetID())
				{
					BehaviourFireEventRegisteredNotification item = a as BehaviourFireEventRegisteredNotification;
					this.module.FireEvent(item.BehaviourActor, item.BehaviourTreeEvent);
				}
				else
				{
					BehaviourFireEventUnregisteredNotification item = a as BehaviourFireEventUnregisteredNotification;
					this.module.ExecuteBehaviourTree(item.BehaviourContainer, item.BehaviourActor, item.BehaviourTreeEvent);
				}
			}
			catch (Exception ex)
			{
				throw new BehaviourModuleException(za.bhw.vI() + ex.Message, ex);
			}
		}
	}
}
