/*
 * Registers or unregisters a demand item's behaviour with the module, depending on which of the
 * two demand notifications arrives; other notification types fall through with no effect. Failures
 * are wrapped in a BehaviourModuleException carrying the inner message.
 */
namespace Life.Controller.Commands
{
	using System;
	using Common.Mvc;
	using Life.Controller;
	using Life.Controller.Module;
	using Life.Model;

	/// <summary>
	/// 桔諒器登記命令。
	/// </summary>
	internal sealed class BehaviourRegisterDemandCommand : SimpleCommand
	{
		/// <summary>
		/// 桔諒械。
		/// </summary>
		private readonly BehaviourModule module;

		/// <summary>
		/// 初始化一個桔諒器登記命令。
		/// </summary>
		/// <param name="b">桔諒械和。</param>
		public BehaviourRegisterDemandCommand(BehaviourModule b)
		{
			this.module = b;
		}

		/// <summary>
		/// 念旋。
		/// </summary>
		/// <param name="b">斌知。</param>
		public override void Execute(IControllerNotification b)
		{
			try
			{
				BehaviourRegisterDemandNotification item = b as BehaviourRegisterDemandNotification;
				if (null != item)
				{
					// A null DemandItem or Behaviour makes the module throw ArgumentNullException,
					// which the catch below wraps.
					this.module.RegisterBehaviourComponent(item.DemandItem, item.Behaviour);
					return;
				}

				BehaviourUnregisterDemandNotification item1 = b as BehaviourUnregisterDemandNotification;
				if (null != item1)
				{
					this.module.UnregisterBehaviourComponent(item1.DemandItem);
					return;
				}
			}
			catch (Exception ex)
			{
				throw new BehaviourModuleException(za.bhw.vi() + ex.Message, ex);
			}
		}
	}
}
