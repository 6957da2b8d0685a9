/*
 * Holds two ProgressSource values, read through the public A() and a() and set through internal
 * overloads of the same names. Only code in the same assembly can assign them, and both start at
 * their default.
 */
using System.Diagnostics;

namespace Life.Model.Progress
{
  public sealed class RestoreJobState
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProgressSource primarySource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProgressSource secondarySource;

    public RestoreJobState()
    {
      return;
    }

    public ProgressSource A()
    {
      return primarySource;
    }

    internal void A(ProgressSource value)
    {
      primarySource = value;
    }

    public ProgressSource a()
    {
      return secondarySource;
    }

    internal void a(ProgressSource value)
    {
      secondarySource = value;
    }
  }
}
