/*
 * Carries the task definition and parent quest item that QuestFinishTaskCommand passes to
 * QuestProxy.A.
 */
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class QuestFinishTaskNotification : CustomControllerNotification<QuestFinishTaskNotification>
  {
    public TaskDefinition TaskDefinition;
    public QuestItem ParentQuestItem;
  }
}
