/*
 * Routes in-game icon notifications from a behaviour tree to a view component. A subclass builds
 * the tree in BehaviourTree from two kinds of nodes. The decorators test whether the current node
 * is a NotificationEvent carrying one particular notification type. The TreeAction classes cast
 * the node and pass the notification's fields to ViewComponent. Each action reads ViewComponent
 * when it runs, not when it is built, so the property must be set before the tree processes
 * events.
 */
using System;
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.View;
using UnityEngine;

namespace Life.Unity.Model.Behaviour
{
  public abstract class IngameIconsBehaviourBase
  {
    /// <summary>
    /// Shared by every action built with this behaviour instance, so replacing it redirects all of
    /// them at once.
    /// </summary>
    private UnityIngameIconViewComponent viewComponent;

    public UnityIngameIconViewComponent ViewComponent
    {
      get
      {
        return this.viewComponent;
      }
      set
      {
        this.viewComponent = value;
      }
    }

    /// <summary>
    /// Subclasses combine the decorators and actions below here, passing this instance to each
    /// action.
    /// </summary>
    public abstract Composite<object> BehaviourTree();

    public class IsIngameIconsSetNotificationDecorator : Decorator
    {
      /// <summary>
      /// Static, so one delegate is shared by every instance of this decorator class; each nested
      /// decorator class has its own field.
      /// </summary>
      private static Func<object, bool> Expression;

      /// <summary>
      /// The ?? assignment creates the delegate from Method on the first construction and reuses it
      /// afterwards.
      /// </summary>
      public IsIngameIconsSetNotificationDecorator(Composite<object> child)
        : base(Expression ?? (Expression = Method), child)
      {
      }

      /// <summary>
      /// Returns true only for a NotificationEvent whose Notification is a
      /// UnityIngameIconSetNotification; a null node or any other object gives false.
      /// </summary>
      private static bool Method(object node)
      {
        if (node != null && node is NotificationEvent)
          return (node as NotificationEvent).Notification is UnityIngameIconSetNotification;
        return false;
      }
    }

    public class IsIngameIconsRemoveNotificationDecorator : Decorator
    {
      private static Func<object, bool> Expression;

      public IsIngameIconsRemoveNotificationDecorator(Composite<object> child)
        : base(Expression ?? (Expression = Method), child)
      {
      }

      /// <summary>
      /// Same test as the set decorator, but matching UnityIngameIconRemoveNotification.
      /// </summary>
      private static bool Method(object node)
      {
        if (node != null && node is NotificationEvent)
          return (node as NotificationEvent).Notification is UnityIngameIconRemoveNotification;
        return false;
      }
    }

    public class IsIngameIconRemoveAllFromItemNotificationDecorator : Decorator
    {
      private static Func<object, bool> Expression;

      public IsIngameIconRemoveAllFromItemNotificationDecorator(Composite<object> child)
        : base(Expression ?? (Expression = Method), child)
      {
      }

      /// <summary>
      /// Matches only UnityIngameIconRemoveAllFromItemNotification, which is a different type from
      /// the single-icon remove notification.
      /// </summary>
      private static bool Method(object node)
      {
        if (node != null && node is NotificationEvent)
          return (node as NotificationEvent).Notification is UnityIngameIconRemoveAllFromItemNotification;
        return false;
      }
    }

    public class IsIngameIconsOneShotNotificationDecorator : Decorator
    {
      private static Func<object, bool> Expression;

      public IsIngameIconsOneShotNotificationDecorator(Composite<object> child)
        : base(Expression ?? (Expression = Method), child)
      {
      }

      /// <summary>
      /// Matches UnityIngameIconOneShotNotification; it does not match the item variant tested by
      /// the next decorator.
      /// </summary>
      private static bool Method(object node)
      {
        if (node != null && node is NotificationEvent)
          return (node as NotificationEvent).Notification is UnityIngameIconOneShotNotification;
        return false;
      }
    }

    public class IsIngameIconsOneShotItemNotificationDecorator : Decorator
    {
      private static Func<object, bool> Expression;

      public IsIngameIconsOneShotItemNotificationDecorator(Composite<object> child)
        : base(Expression ?? (Expression = Method), child)
      {
      }

      private static bool Method(object node)
      {
        if (node != null && node is NotificationEvent)
          return (node as NotificationEvent).Notification is UnityIngameIconOneShotItemNotification;
        return false;
      }
    }

    public sealed class SetItemIcon : TreeAction
    {
      /// <summary>
      /// A new Handler captures the behaviour, and its Method becomes the action's delegate.
      /// </summary>
      public SetItemIcon(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          // Expects the node to be a NotificationEvent carrying this notification type, as
          // IsIngameIconsSetNotificationDecorator checks; otherwise notification is null.
          UnityIngameIconSetNotification notification = (node as NotificationEvent).Notification as UnityIngameIconSetNotification;
          // The final argument is always an empty string from this action.
          this.behaviour.ViewComponent.AddIcon(notification.Item, notification.Asset, notification.IconId, notification.Offset, notification.Alignment, notification.Data, string.Empty);
        }
      }
    }

    public sealed class RemoveItemIcon : TreeAction
    {
      public RemoveItemIcon(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          UnityIngameIconRemoveNotification notification = (node as NotificationEvent).Notification as UnityIngameIconRemoveNotification;
          // Removes only the icon matching IconId on the given item, leaving the item's other
          // icons.
          this.behaviour.ViewComponent.RemoveIcon(notification.Item, notification.IconId);
        }
      }
    }

    public sealed class RemoveAllItemIcons : TreeAction
    {
      public RemoveAllItemIcons(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          UnityIngameIconRemoveAllFromItemNotification notification = (node as NotificationEvent).Notification as UnityIngameIconRemoveAllFromItemNotification;
          // Takes only the item, so every icon on it is removed.
          this.behaviour.ViewComponent.RemoveIcons(notification.Item);
        }
      }
    }

    public sealed class ShotRewardIconsAction : TreeAction
    {
      /// <summary>
      /// The asset is fixed when the tree is built and is used for every reward this action shows.
      /// </summary>
      public ShotRewardIconsAction(IngameIconsBehaviourBase behaviour, string asset)
        : base(new Handler { behaviour = behaviour, asset = asset }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;
        internal string asset;

        internal void Method(object node)
        {
          // Reads a UserRewardedNotification, not an in-game icon notification, and attaches the
          // icon to its ParentItem.
          UserRewardedNotification notification = (node as NotificationEvent).Notification as UserRewardedNotification;
          // A new data set is built on each call, holding only the Rewarded value under the key
          // from StringResources.
          ViewCustomDataSet data = new ViewCustomDataSet();
          data.Add(StringResources.RewardedDataKey(), notification.Rewarded);
          // Icon id, zero offset and CenteredTopFront alignment are constant, so reward icons
          // differ only by item and rewarded data.
          this.behaviour.ViewComponent.AddOneShotIcon(notification.ParentItem, data, this.asset, StringResources.RewardIconId(), Vector3F.Zero, IngameIconAlignment.CenteredTopFront);
        }
      }
    }

    public sealed class UpdateParentDisplayObject : TreeAction
    {
      public UpdateParentDisplayObject(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          UnityDisplayObjectChangedNotification notification = (node as NotificationEvent).Notification as UnityDisplayObjectChangedNotification;
          // Passes the item and its changed display object to the view component through
          // NotifyAttached.
          this.behaviour.ViewComponent.NotifyAttached(notification.Item, notification.DisplayObject);
        }
      }
    }

    public sealed class IngameIconOneShotAction : TreeAction
    {
      public IngameIconOneShotAction(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          UnityIngameIconOneShotNotification notification = (node as NotificationEvent).Notification as UnityIngameIconOneShotNotification;
          // Uses the positional overload: the icon is placed at Position and not tied to an item,
          // and it also passes Content.
          this.behaviour.ViewComponent.AddOneShotIcon(notification.Position, notification.Alignment, notification.Asset, notification.Data, notification.Content);
        }
      }
    }

    public sealed class IngameIconOneShotItemAction : TreeAction
    {
      public IngameIconOneShotItemAction(IngameIconsBehaviourBase behaviour)
        : base(new Handler { behaviour = behaviour }.Method)
      {
      }

      internal sealed class Handler
      {
        internal IngameIconsBehaviourBase behaviour;

        internal void Method(object node)
        {
          UnityIngameIconOneShotItemNotification notification = (node as NotificationEvent).Notification as UnityIngameIconOneShotItemNotification;
          // Uses the item overload like the reward action, but takes offset, alignment, asset and
          // data from the notification, with one shared icon id from StringResources.
          this.behaviour.ViewComponent.AddOneShotIcon(notification.Item, notification.Data, notification.Asset, StringResources.OneShotItemIconId(), notification.Offset, notification.Alignment);
        }
      }
    }
  }
}
