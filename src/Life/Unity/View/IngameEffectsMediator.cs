/*
 * Forwards two kinds of view notifications to an IngameEffectsViewComponent. A display-object
 * change records the new display object for its item, and a one-shot notification attaches an
 * effect to its parent item. Between OnRegister and OnRemove, the component's UpdateEffectIcons
 * runs through the supplied UpdateHandler. The PlayEffect overloads let other code start effects
 * between two world positions without sending a notification.
 */
using System.Linq;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;
using Life.Controller;
using Common.Math;

namespace Life.Unity.View
{ 
   public sealed class IngameEffectsMediator : UnityMediator<IngameEffectsMediator>
   {
      private readonly UpdateHandler updateHandler;
      private IngameEffectsViewComponent viewComponent;
      
      public IngameEffectsMediator(IngameEffectsViewComponent viewComponent, UpdateHandler updateHandler)
      {
          this.viewComponent = viewComponent;
          this.updateHandler = updateHandler;
      }

      public override void RegisterNotificationInterests()
      {
         // Only these two notification kinds reach HandleNotification.
         GetView().RegisterMediator(this, CustomNotificationBase<IngameEffectOneShotItemNotification>.ID, CustomNotificationBase<UnityDisplayObjectChangedNotification>.ID);
      }

      /// <summary>
      /// Picks a branch by notification ID and ignores any other ID. Each branch casts with "as",
      /// so it relies on every notification carrying an ID being of that ID's class; a mismatch
      /// leaves notification2 null and the property read throws.
      /// </summary>
      public override void HandleNotification(IViewNotification notification)
      {
          if (CustomNotificationBase<UnityDisplayObjectChangedNotification>.ID == notification.GetID())
          {
              UnityDisplayObjectChangedNotification notification2 = notification as UnityDisplayObjectChangedNotification;
              viewComponent.AddDisplayObjectForItem(notification2.Item, notification2.DisplayObject);
          }
          else if (CustomNotificationBase<IngameEffectOneShotItemNotification>.ID == notification.GetID())
          {
              IngameEffectOneShotItemNotification notification2 = notification as IngameEffectOneShotItemNotification;
              viewComponent.AddOneShotEffectToItem(notification2.ParentItem, notification2.Data, notification2.Asset, notification2.Id, notification2.Offset, notification2.Alignment);
          }
      }

      public override void OnRegister()
      {
          // Ties the view component's per-frame update to the handler; OnRemove removes the same
          // callback, so the two must stay paired.
          updateHandler.Register(new UpdateHandler.UpdateCallback(viewComponent.UpdateEffectIcons));
          this.Loaded();
      }

      public override void OnRemove()
      {
          // Undoes the subscription made in OnRegister.
          updateHandler.Unregister(new UpdateHandler.UpdateCallback(viewComponent.UpdateEffectIcons));
      }

      /// <summary>
      /// Plays an effect between two world positions rather than on an item.
      /// </summary>
      internal void PlayEffect(Vector3F from, Vector3F to, string asset)
      {
          viewComponent.AddOneShotEffectToWorldPosition(from, to, asset);
      }

      /// <summary>
      /// Same as the overload above, with data and id passed to the component unchanged.
      /// </summary>
      internal void PlayEffect(Vector3F from, Vector3F to, string asset, ViewCustomDataSet data, string id)
      {
          viewComponent.AddOneShotEffectToWorldPosition(from, to, asset, data, id);
      }
    }
}
