/*
 * Runs an offer for a QuestOfferExecuteNotification. The module's offer run is bracketed by
 * UserProxy calls, B before and D after. Each created quest is then handed to SetupBehaviour, and
 * the result and quests go back through the optional callback. Any failure is rethrown as a
 * QuestModuleException that keeps the original exception as its inner exception.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	/// <summary>
	/// Executes an offer by server request.
	/// </summary>
	internal sealed class QuestOfferExecuteCommand : SimpleCommand
	{
		private readonly QuestModule module;

		
		#region Constructors

		public QuestOfferExecuteCommand(QuestModule module)
		{
			this.module = module;
		}

		#endregion

		public override void Execute(IControllerNotification note)
		{
			// Notifications with any other ID are ignored.
			if(CustomNotificationBase<QuestOfferExecuteNotification>.ID == note.GetID())
			{
				try
				{
					this.module.UserProxy.B();

					QuestOfferExecuteNotification exec = note as QuestOfferExecuteNotification;
					IList<QuestItem> created;
					bool executeResult = this.module.OfferExecuteNotification(exec.OfferItem, out created);
					
					this.module.UserProxy.D();

					foreach(QuestItem qi in created)
					{
						this.module.SetupBehaviour(qi);
					}

					if(null != exec.Callback)
					{
						exec.Callback(executeResult, created);
					}
				}
				catch(Exception ex)
				{
					throw new QuestModuleException(Logs.Quest_OfferExecuteNotification + ex.Message, ex);
				}
				finally
				{
					// Runs in every case, including when an exception skipped D.
					this.module.UserProxy.c();
				}
			}
		}
	}
}
