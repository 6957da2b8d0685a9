/*
 * Passes the notification's quest definition to QuestModule.QuestBook. UserProxy.B runs before the
 * call and UserProxy.D after it, while UserProxy.c sits in a finally so it runs whether booking
 * succeeds or throws. Notifications of another type are ignored, and failures become
 * QuestModuleException.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller.Commands
{
  internal sealed class QuestBookCommand : SimpleCommand
  {
    private readonly Life.Controller.Module.QuestModule module;

    public QuestBookCommand(Life.Controller.Module.QuestModule module)
    {
      this.module = module;
    }

    public override void Execute(IControllerNotification notification)
    {
      QuestBookNotification notification1 = notification as QuestBookNotification;
      if (notification1 == null)
        return;
      try
      {
        this.module.UserProxy.B();
        this.module.QuestBook(notification1.QuestDefinition);
        this.module.UserProxy.D();
      }
      catch (Exception ex)
      {
        throw new QuestModuleException(za.bhw.WK() + ex.Message, ex);
      }
      finally
      {
        this.module.UserProxy.c();
      }
    }
  }
}
