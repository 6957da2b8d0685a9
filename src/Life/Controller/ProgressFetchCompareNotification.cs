/*
 * Carries the source to compare and a callback taking validity and progress metadata.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressFetchCompareNotification : CustomControllerNotification<ProgressFetchCompareNotification>
  {
    public Action<bool, ProgressMeta> Callback;
    public ProgressSource Source;
  }
}
