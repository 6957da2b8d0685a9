/*
 * Passes the notification's task definition and parent quest item to the quest module's
 * QuestProxy.A. Any exception is wrapped in QuestModuleException with a prefixed message.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class QuestFinishTaskCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.QuestModule module;

    public QuestFinishTaskCommand(Life.Controller.Module.QuestModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      try
      {
        QuestFinishTaskNotification finishTaskNotification = notification as QuestFinishTaskNotification;
        this.module.QuestProxy.A(finishTaskNotification.TaskDefinition, finishTaskNotification.ParentQuestItem);
      }
      catch (Exception ex)
      {
        throw new QuestModuleException(za.bhw.Wk() + ex.Message, ex);
      }
    }
  }
}
