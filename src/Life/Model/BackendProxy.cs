/*
 * Keeps an optional user id and sends it to the backend service. With no id it asks for user info
 * and stores the id returned on success; with an id it sends an update instead. Both backend
 * callbacks turn the response state and user meta into a BackendUserMetaRequstedNotification for
 * observers, whatever the state.
 */
using System;
using Common.Mvc;

namespace Life.Model
{
  public sealed class BackendProxy : CustomProxy<BackendProxy>
  {
    private readonly BackendDorrilio backend;
    /// <summary>
    /// Null until A(id) stores a value; d() reads it to choose between the get call and the update
    /// call.
    /// </summary>
    private System.Nullable<long> userId;

    public BackendProxy(BackendDorrilio backendService)
    {
      backend = backendService;
    }

    public void A(System.Nullable<long> id)
    {
      userId = id;
    }

    public void c()
    {
      return;
    }

    public void D()
    {
      return;
    }

    public void d()
    {
      BackendUserMetaObject userMeta;
      userMeta = new BackendUserMetaObject
      {
        UserId = userId
      };
      // No id yet: ask for user info through the callback that can store the returned id.
      // Otherwise send an update for the known id.
      if (!userId.HasValue)
      {
        backend.GetUserInfo(userMeta, new System.Action<BackendResponseState, BackendUserMetaObject>(this.OnUserMetaReceivedWithNewId));
      }
      else
      {
        backend.UpdateUserInfo(userMeta, new System.Action<BackendResponseState, BackendUserMetaObject>(this.OnUserMetaReceived));
      }
    }

    public void E()
    {
      return;
    }

    public void e()
    {
      return;
    }

    public void F()
    {
      return;
    }

    public void f()
    {
      return;
    }

    public void G()
    {
      return;
    }

    public void g()
    {
      return;
    }

    private void OnUserMetaReceivedWithNewId(BackendResponseState state, BackendUserMetaObject userMeta)
    {
      if (state == BackendResponseState.OK)
      {
        // Only an OK response stores the returned id. On any other state userId keeps its previous
        // value, so if it was null the next d() call takes the get path again.
        A(userMeta.UserId);
      }
      BackendUserMetaRequstedNotification notification;
      notification = new BackendUserMetaRequstedNotification
      {
        State = state, UserMeta = userMeta
      };
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    private void OnUserMetaReceived(BackendResponseState state, BackendUserMetaObject userMeta)
    {
      BackendUserMetaRequstedNotification notification;
      notification = new BackendUserMetaRequstedNotification
      {
        State = state, UserMeta = userMeta
      };
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }
  }
}
