/*
 * Carries the quest definition that QuestBookCommand passes to QuestModule.QuestBook.
 */
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class QuestBookNotification : CustomControllerNotification<QuestBookNotification>
  {
    public QuestDefinition QuestDefinition;
  }
}
