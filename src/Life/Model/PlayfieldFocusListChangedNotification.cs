/*
 * Carries the focus list as it stood when PlayfieldProxy began a change; the current list is read
 * from the proxy.
 */
using System.Collections.Generic;
using Common.Mvc;

namespace Life.Model
{
  public sealed class PlayfieldFocusListChangedNotification : CustomViewNotification<PlayfieldFocusListChangedNotification>
  {
    public IList<RootItem> PreviousFocusList;
  }
}
