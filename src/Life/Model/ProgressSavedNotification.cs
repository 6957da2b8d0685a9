/*
 * Carries a progress result and, separately, the last error as an Exception, which may be null.
 */
using System;
using Common.Mvc;

namespace Life.Model
{
  public sealed class ProgressSavedNotification : CustomViewNotification<ProgressSavedNotification>
  {
    public ProgressResult Result;
    public Exception LastError;
  }
}
