/*
 * Carries the callback that Adopt reports to with a success flag and an exception.
 */
using System;
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class ProgressAdoptNotification : CustomControllerNotification<ProgressAdoptNotification>
  {
    public Action<bool, Exception> Callback;
  }
}
