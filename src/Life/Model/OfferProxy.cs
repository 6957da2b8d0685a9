/*
 * Obtains offer items from ItemManager for definitions and passes count, scale, attached items and
 * position to each offer's A overloads. It then runs the optional setup and postSetup callbacks,
 * in that order. Only offers for which B() is non-zero go into the OfferCreatedNotification, but
 * that notification is sent even when its list is empty. Other overloads forward an updated or
 * executed offer to observers. One overload asks an ItemManager for a value keyed from the offer
 * and returns zero when no manager is given.
 */
using System;
using System.Collections.Generic;
using Common.Collection;
using Common.Mvc;
using Life.Model.Data;

namespace Life.Model
{
  public sealed class OfferProxy : CustomProxy<OfferProxy>
  {
    private const ushort DefaultOfferCount = 1;

    /// <summary>
    /// The offer's A overloads run before the callbacks, so setup and postSetup see the count,
    /// scale, attached items and position already applied. attachedItems defaults to null.
    /// </summary>
    public OfferItem A(OfferDefinition definition, Action<OfferItem> setup, Action<OfferItem> postSetup, ushort count, float scale, object owner, short position, RootItem[] attachedItems = null)
    {
      OfferItem offer;
      offer = ItemManager.A<OfferItem>(definition);
      offer.A(count);
      offer.A(scale);
      offer.A(attachedItems);
      offer.A(position);
      if (setup != null)
      {
        setup((OfferItem)offer);
      }
      if (postSetup != null)
      {
        postSetup((OfferItem)offer);
      }
      // The offer is returned whether or not it was reported. When B() is zero, observers still
      // get a notification, with an empty array.
      A(((int)offer.B() != 0) ? new OfferItem[1]
      {
        offer
      } : new OfferItem[0], owner);
      return offer;
    }

    public ICollection<OfferItem> A(ICollection<OfferDefinition> definitions, Action<OfferItem> setup, Action<OfferItem> postSetup, object owner, short position, RootItem[] attachedItems)
    {
      EnhancedHashSet<OfferItem> offers;
      // The set is sized to the number of definitions. Each offer in this batch form is fixed at
      // count 1 and scale 1 instead of taking caller values.
      offers = new EnhancedHashSet<OfferItem>(definitions.Count);
      foreach (OfferDefinition definition in (IEnumerable<OfferDefinition>)definitions)
      {
        OfferItem offer;
        offer = ItemManager.A<OfferItem>((EntityDefinitionBase)definition);
        offer.A((ushort)1);
        offer.A(1f);
        offer.A(attachedItems);
        offer.A(position);
        if (setup != null)
        {
          setup((OfferItem)offer);
        }
        if (postSetup != null)
        {
          postSetup((OfferItem)offer);
        }
        if ((int)offer.B() != 0)
        {
          offers.Add(offer);
        }
      }
      // Observers get a read-only wrapper over the set while the caller receives the set itself.
      // The notification goes out even if no offer passed the B() check.
      A((ICollection<OfferItem>)new ReadOnlyEnhancedHashSet<OfferItem>(offers), owner);
      return (ICollection<OfferItem>)offers;
    }

    /// <summary>
    /// Shared sender for both create paths; owner defaults to null.
    /// </summary>
    private void A(ICollection<OfferItem> offers, object owner = null)
    {
      IView view;
      OfferCreatedNotification notification;
      view = A();
      notification = new OfferCreatedNotification();
      notification.OfferItems = offers;
      notification.Owner = owner;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void A(OfferItem offer, object owner = null)
    {
      IView view;
      OfferUpdatedNotification notification;
      view = A();
      notification = new OfferUpdatedNotification();
      notification.OfferItem = offer;
      notification.Owner = owner;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public void A(OfferItem offer, RootItem bookedItem, int index, object parentOwner)
    {
      IView view;
      OfferExecutedNotification notification;
      view = A();
      notification = new OfferExecutedNotification();
      notification.OfferItem = offer;
      notification.BookedItem = bookedItem;
      notification.Index = index;
      notification.ParentOwner = parentOwner;
      ((INotifier)view).NotifyObservers((IViewNotification)notification);
    }

    public long A(OfferItem offer, ItemManager itemManager)
    {
      // With no ItemManager the result is 0, not an exception.
      if (itemManager != null)
      {
        return itemManager.A(offer.e().B(), false, (Func<RootItem, bool>)null);
      }
      return 0L;
    }
  }
}
