/*
 * Registers or unregisters a quest item's behaviour with the module, chosen by the notification's
 * type. Unregistering also sends a progress push-score notification with Normal weight after the
 * job is stopped. Failures are wrapped in a BehaviourModuleException with the inner message
 * appended.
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
	internal sealed class BehaviourRegisterQuestCommand : SimpleCommand
	{
		/// <summary>
		/// 桔諒械。
		/// </summary>
		private readonly BehaviourModule module;

		/// <summary>
		/// 初始化一個桔諒器登記命令。
		/// </summary>
		/// <param name="b">桔諒械和。</param>
		public BehaviourRegisterQuestCommand(BehaviourModule b)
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
				BehaviourRegisterQuestNotification item = b as BehaviourRegisterQuestNotification;
				if (null != item)
				{
					this.module.RegisterBehaviourComponent(item.QuestItem, item.Behaviour);
					return;
				}

				BehaviourUnregisterQuestNotification item1 = b as BehaviourUnregisterQuestNotification;
				if (null != item1)
				{
					this.module.UnregisterBehaviourComponent(item1.QuestItem);
					IController c = this.Controller;
					// The score push comes after the unregister, so it is skipped when
					// UnregisterBehaviourComponent throws for a null QuestItem.
					ProgressPushScoreNotification n = new ProgressPushScoreNotification();
					n.Weight = ProgressScoreWeight.Normal;
					c.SendNotification(n);
					return;
				}
			}
			catch (Exception ex)
			{
				throw new BehaviourModuleException(za.bhw.vj() + ex.Message, ex);
			}
		}
	}
}
