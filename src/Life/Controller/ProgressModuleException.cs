/*
 * Wraps failures from progress commands, keeping the original as the inner exception and marking
 * them with IModuleException.
 */
using System;
using Life.Controller.Module;
namespace Life.Controller
{
  public sealed class ProgressModuleException : Exception, IModuleException
  {
    public ProgressModuleException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
