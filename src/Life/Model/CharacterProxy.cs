/*
 * Obtains character items from ItemManager for one or several definitions and lets a
 * caller-supplied initializer adjust each one. Items whose CurrentLocation is not zero are
 * reported in a CharacterCreatedNotification, with a read-only item list and the caller's owner.
 * The single-definition form returns the item whatever its location. The batch form returns only
 * the reported items and sends one notification for all of them.
 */
using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Mvc;
using Life.Model.Data;

namespace Life.Model
{
  public sealed class CharacterProxy : CustomProxy<CharacterProxy>
  {
    private const ushort DefaultCount = 1;

    /// <summary>
    /// The initializer runs before the check of CurrentLocation, so it can set the value that decides whether
    /// the notification goes out. A null item is returned without any notification.
    /// </summary>
    public CharacterItem A(CharacterDefinition definition, object owner, Action<CharacterItem> initializer)
    {
      CharacterItem item;
      item = ItemManager.A<CharacterItem>(definition);
      if ((EntityItemBase)null != (EntityItemBase)item)
      {
        if (initializer != null)
        {
          initializer((CharacterItem)item);
        }
        if ((int)item.CurrentLocation != 0)
        {
          IView view;
          CharacterCreatedNotification notification;
          List<CharacterItem> items;
          CharacterCreatedNotification createdNotification;
          view = A();
          notification = new CharacterCreatedNotification();
          // notification and createdNotification refer to the same object, so both assignments
          // land on the one notification sent below.
          createdNotification = notification;
          items = new List<CharacterItem>();
          items.Add(item);
          createdNotification.CharacterItems = new ReadOnlyList<CharacterItem>(items);
          notification.Owner = owner;
          ((INotifier)view).NotifyObservers((IViewNotification)notification);
        }
      }
      return item;
    }

    public List<CharacterItem> A(IEnumerable<CharacterDefinition> definitions, object owner, Action<CharacterItem> initializer)
    {
      List<CharacterItem> items;
      items = new List<CharacterItem>();
      // A null definitions sequence throws at the foreach, before any item is obtained or any
      // notification is sent.
      foreach (CharacterDefinition definition in definitions)
      {
        CharacterItem item;
        item = ItemManager.A<CharacterItem>((EntityDefinitionBase)definition);
        if ((EntityItemBase)null != (EntityItemBase)item)
        {
          if (initializer != null)
          {
            initializer((CharacterItem)item);
          }
          // Unlike the single form, an item with a zero CurrentLocation is dropped from the
          // returned list as well as from the notification.
          if ((int)item.CurrentLocation != 0)
          {
            items.Add(item);
          }
        }
      }
      // Example: three definitions that give one null item, one item at location zero and one item
      // elsewhere return a one-item list and send one notification. If no item qualifies, nothing
      // is sent and an empty list is returned.
      if (0 < items.Count)
      {
        CharacterCreatedNotification notification;
        notification = new CharacterCreatedNotification
        {
          CharacterItems = new ReadOnlyList<CharacterItem>(items), Owner = owner
        };
        ((INotifier)A()).NotifyObservers((IViewNotification)notification);
      }
      return items;
    }
  }
}
