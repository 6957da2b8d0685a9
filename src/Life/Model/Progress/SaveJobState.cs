/*
 * Stores six values for a save job: items grouped by IItemGroupCollection, a progress source, a
 * revision number, an identifier string, a flag and a completion callback. Each value has a public
 * getter. Every setter is an internal overload named A, so only code in the same assembly can
 * change a value, and the argument's type decides which field is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Life.Model.Data;

namespace Life.Model.Progress
{
  public sealed class SaveJobState
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<IItemGroupCollection, IList> itemsByGroup;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProgressSource source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private long revision;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string identifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool flag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action<ProgressResult> completed;

    public SaveJobState()
    {
    }

    public Dictionary<IItemGroupCollection, IList> A()
    {
      return itemsByGroup;
    }

    internal void A(Dictionary<IItemGroupCollection, IList> value)
    {
      itemsByGroup = value;
    }

    public ProgressSource a()
    {
      return source;
    }

    internal void A(ProgressSource value)
    {
      source = value;
    }

    public long B()
    {
      return revision;
    }

    /// <summary>
    /// An int argument such as A(5) binds here, because long is the only numeric parameter among
    /// the A overloads, and sets revision to 5.
    /// </summary>
    internal void A(long value)
    {
      revision = value;
    }

    public string b()
    {
      return identifier;
    }

    internal void A(string value)
    {
      identifier = value;
    }

    public bool C()
    {
      return flag;
    }

    internal void A(bool value)
    {
      flag = value;
    }

    public Action<ProgressResult> c()
    {
      return completed;
    }

    /// <summary>
    /// The callback is only stored here, never invoked, and stays null until this setter assigns
    /// it.
    /// </summary>
    internal void A(Action<ProgressResult> value)
    {
      completed = value;
    }
  }
}
