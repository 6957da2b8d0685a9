/*
 * Carries the backend response state and the user meta that BackendProxy's callbacks pass on to
 * observers.
 */
using Common.Mvc;

namespace Life.Model
{
  public sealed class BackendUserMetaRequstedNotification : CustomViewNotification<BackendUserMetaRequstedNotification>
  {
    public BackendResponseState State;
    public BackendUserMetaObject UserMeta;
  }
}
