/*
 * Applies a view-state change. When the note is a QuestSetViewStateNotification, its quest item
 * and view state are passed to the quest proxy's A, and any exception is wrapped in a
 * QuestModuleException with a log prefix.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;

namespace Life.Controller.Commands
{
	/// <summary>
	/// Modifies the view state of a quest item.
	/// </summary>
	internal sealed class QuestSetViewStateCommand : SimpleCommand
	{
		private readonly QuestModule module;

		
		#region Constructors

		public QuestSetViewStateCommand(QuestModule module)
		{
			this.module = module;
		}

		#endregion

		public override void Execute(IControllerNotification note)
		{
			// Other notification types are ignored.
			if(note is QuestSetViewStateNotification)
			{
				try
				{
					QuestSetViewStateNotification questSetViewState = note as QuestSetViewStateNotification;
					this.module.QuestProxy.A(
						questSetViewState.QuestItem,
						questSetViewState.ViewState);
				}
				catch(Exception ex)
				{
					throw new QuestModuleException(Logs.Quest_SetViewStatusNotification + ex.Message, ex);
				}
			}
		}
	}
}
