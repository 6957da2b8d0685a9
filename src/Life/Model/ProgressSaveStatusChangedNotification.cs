/*
 * Carries a save status, its progress source, and a ProgressMeta in its ComparedMeta field.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressSaveStatusChangedNotification : CustomViewNotification<ProgressSaveStatusChangedNotification>
  {
    public ProgressStatus SaveStatus;
    public ProgressSource Source;
    public ProgressMeta ComparedMeta;
  }
}
