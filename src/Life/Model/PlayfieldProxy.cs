/*
 * Holds the active playfield and a focus list of root items, and tells observers about playfield,
 * focus and tile object changes. Every read and change of the focus list locks focusSyncRoot. Each
 * change records the previous list in a PlayfieldFocusListChangedNotification, releases the lock
 * and only then notifies, so observer code never runs while the lock is held. The active playfield
 * is replaced only through a(PlayfieldItem), which notifies only on a real change. The tile object
 * methods either relay caller data or capture the old state from the tile object before setting
 * the new one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Common.Collection;
using Common.Linq;
using Common.Mvc;
using Life.Model.Data;

namespace Life.Model
{
  public sealed class PlayfieldProxy : CustomProxy<PlayfieldProxy>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PlayfieldItem activePlayfield;
    /// <summary>
    /// Guards focusList for every read and change. It is a fixed object, so the lock stays the same
    /// while focusList itself is replaced.
    /// </summary>
    private readonly object focusSyncRoot = new object();
    /// <summary>
    /// A(IEnumerable) and d() replace this list wholesale, while A(RootItem[]) and a(RootItem[])
    /// change it in place. It can hold the same item more than once, because AddRange does not
    /// filter duplicates.
    /// </summary>
    private List<RootItem> focusList = new List<RootItem>();

    public PlayfieldProxy()
    {
      return;
    }

    public new PlayfieldItem c()
    {
      return activePlayfield;
    }

    /// <summary>
    /// Both this property and Item return the same field as c().
    /// </summary>
    public PlayfieldItem Playfield { get { return c(); } }

    public PlayfieldItem Item { get { return c(); } }

    private void SetActivePlayfield(PlayfieldItem playfield)
    {
      activePlayfield = playfield;
    }

    /// <summary>
    /// Returns a new list of the focus items of type T, built under the lock, so callers can change
    /// it without touching the shared list. An empty focus list or no match gives an empty list.
    /// </summary>
    public IList<T> D<T>() where T : RootItem
    {
      object syncRoot;
      syncRoot = focusSyncRoot;
      System.Threading.Monitor.Enter(syncRoot);
      try
      {
        return ((IEnumerable)focusList).OfType<T>().ToList<T>();
      }
      finally
      {
        System.Threading.Monitor.Exit(syncRoot);
      }
    }

    public void A(IEnumerable<RootItem> items)
    {
      PlayfieldFocusListChangedNotification notification;
      object syncRoot;
      notification = new PlayfieldFocusListChangedNotification();
      syncRoot = focusSyncRoot;
      System.Threading.Monitor.Enter(syncRoot);
      try
      {
        // The old list object is wrapped here and then detached when focusList is swapped for a
        // new list, so later focus changes do not reach it.
        notification.PreviousFocusList = new ReadOnlyList<RootItem>((IList<RootItem>)focusList);
        // A null items argument makes this constructor throw. focusList then stays unchanged,
        // finally still releases the lock, and no notification is sent.
        focusList = new List<RootItem>(items);
      }
      finally
      {
        System.Threading.Monitor.Exit(syncRoot);
      }
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void A(RootItem[] items)
    {
      PlayfieldFocusListChangedNotification notification;
      object syncRoot;
      notification = new PlayfieldFocusListChangedNotification();
      syncRoot = focusSyncRoot;
      System.Threading.Monitor.Enter(syncRoot);
      try
      {
        // Here the same list object is then changed in place by AddRange, unlike the swap done in
        // A(IEnumerable) and d().
        notification.PreviousFocusList = new ReadOnlyList<RootItem>((IList<RootItem>)focusList, true);

        // A null array makes AddRange throw inside the try, so the lock is released and no
        // notification goes out.
        focusList.AddRange(items);
      }
      finally
      {
        System.Threading.Monitor.Exit(syncRoot);
      }
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void a(RootItem[] items)
    {
      PlayfieldFocusListChangedNotification notification;
      object syncRoot;
      notification = new PlayfieldFocusListChangedNotification();
      syncRoot = focusSyncRoot;
      System.Threading.Monitor.Enter(syncRoot);
      try
      {
        notification.PreviousFocusList = new ReadOnlyList<RootItem>((IList<RootItem>)focusList, true);
        foreach (RootItem item in items)
        {
          // Remove takes out only the first match, so an item held twice and listed once stays
          // once: [x, x] minus [x] leaves [x].
          if (focusList.Contains(item))
          {
            focusList.Remove(item);
          }
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(syncRoot);
      }
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void d()
    {
      PlayfieldFocusListChangedNotification notification;
      object syncRoot;
      notification = new PlayfieldFocusListChangedNotification();
      syncRoot = focusSyncRoot;
      System.Threading.Monitor.Enter(syncRoot);
      try
      {
        notification.PreviousFocusList = new ReadOnlyList<RootItem>((IList<RootItem>)focusList);
        // Swapping in a new empty list, instead of clearing the old one, leaves the list held by
        // the notification untouched.
        focusList = new List<RootItem>();
      }
      finally
      {
        System.Threading.Monitor.Exit(syncRoot);
      }
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void A(TileObjectDefinition definition, object owner)
    {
      TileObjectItem tileObject;
      IView view;
      PlayfieldTileObjectCreatedNotification notification;
      // The tile object reaches others only through the notification; this method returns nothing
      // to its caller.
      tileObject = ItemManager.A<TileObjectItem>((EntityDefinitionBase)definition);
      view = A();
      notification = new PlayfieldTileObjectCreatedNotification();
      notification.TileObjectItem = tileObject;
      notification.Owner = owner;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void a(PlayfieldItem playfield)
    {
      // Compared as EntityItemBase. Passing the playfield that is already active changes nothing
      // and sends no notification.
      if ((EntityItemBase)playfield != (EntityItemBase)c())
      {
        SetActivePlayfield(playfield);
        ((INotifier)A()).NotifyObservers((IViewNotification)new PlayfieldActiveChangedNotification());
      }
    }

    /// <summary>
    /// Only relays the placement data to observers; no playfield or tile object state changes here.
    /// </summary>
    public void A(PlayfieldItem playfield, TileObjectItem tileObject, TileObjectItem replacedTileObject, RepositoryItem previousRepository, System.Nullable<int> previousTileX, System.Nullable<int> previousTileZ, System.Nullable<byte> previousRotation)
    {
      PlayfieldTileObjectPlacedNotification notification;
      notification = new PlayfieldTileObjectPlacedNotification
      {
        PlayfieldItem = playfield, TileObjectItem = tileObject, ReplacedTileObjectItem = replacedTileObject, PreviousRepositoryItem = previousRepository, PreviousPositionTileX = previousTileX, PreviousPositionTileZ = previousTileZ, PreviousRotation = previousRotation
      };
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void A(TileObjectItem tileObject, TileObjectViewState viewState)
    {
      PlayfieldTileObjectViewStateChangedNotification notification;
      notification = new PlayfieldTileObjectViewStateChangedNotification
      {
        TileObjectItem = tileObject, ViewState = viewState, PreviousViewState = tileObject.C()
      };
      // The previous view state was read from tileObject.C() while the notification was built,
      // before this call sets the new one. Swapping the two steps would report the new state as
      // the previous one.
      tileObject.A(viewState);
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }

    public void A(TileObjectItem tileObject, TileObjectActionState actionState)
    {
      PlayfieldTileObjectActionStateChangedNotification notification;
      notification = new PlayfieldTileObjectActionStateChangedNotification
      {
        TileObjectItem = tileObject, PreviousActionState = tileObject.c()
      };
      // As with the view state, the previous action state from tileObject.c() is captured first.
      // This notification has no field for the new action state.
      tileObject.A(actionState);
      ((INotifier)A()).NotifyObservers((IViewNotification)notification);
    }
  }
}
