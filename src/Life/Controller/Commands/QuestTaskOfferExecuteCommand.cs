/*
 * Runs a task-bound offer by passing the note's offer, task definition and parent quest to the
 * module's three-argument OfferExecuteNotification. The call is bracketed by UserProxy B before
 * and D after, and c runs in finally even when the offer throws.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
	/// <summary>
	/// Executes a task offer by server request.
	/// </summary>
	internal sealed class QuestTaskOfferExecuteCommand : SimpleCommand
	{
		private readonly QuestModule module;

		
		#region Constructors

		public QuestTaskOfferExecuteCommand(QuestModule module)
		{
			this.module = module;
		}

		#endregion

		public override void Execute(IControllerNotification note)
		{
			try
			{
				this.module.UserProxy.B();

				QuestTaskOfferExecuteNotification exec = note as QuestTaskOfferExecuteNotification;
				// Throws, and so skips D, when the offer is not one of the task's highlighted
				// offers.
				this.module.OfferExecuteNotification(exec.OfferItem, exec.TaskDefinition, exec.ParentQuestItem);
				
				this.module.UserProxy.D();
			}
			catch(Exception ex)
			{
				throw new QuestModuleException(Logs.Quest_OfferExecuteTaskNotification + ex.Message, ex);
			}
			finally
			{
				this.module.UserProxy.c();
			}
		}
	}
}
