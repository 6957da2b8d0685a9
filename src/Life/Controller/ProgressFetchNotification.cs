/*
 * Carries the callback that receives the manager's IsInitialized value after fetching.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressFetchNotification : CustomControllerNotification<ProgressFetchNotification>
  {
    public Action<bool> Callback;
  }
}
