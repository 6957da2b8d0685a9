/*
 * Forwards any notification it receives to the module's SetupBehaviours, whatever its type.
 * Failures are rewrapped as a QuestModuleException with the original as inner exception.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
	/// <summary>
	/// Setup quest behaviours.
	/// </summary>
	internal sealed class QuestSetupBehavioursCommand : SimpleCommand
	{
		private readonly QuestModule module;

		
		#region Constructors

		public QuestSetupBehavioursCommand(QuestModule module)
		{
			this.module = module;
		}

		#endregion

		public override void Execute(IControllerNotification note)
		{
			try
			{
				this.module.SetupBehaviours();
			}
			catch(Exception ex)
			{
				throw new QuestModuleException(Logs.Quest_CreateBehavioursNotification + ex.Message, ex);
			}
		}
	}
}
