namespace CastleLife.View
{
   using Common.Mvc;
   using Life.Model;
   using Life.Unity.Common.Mvc;
   using UnityEngine.iOS;

   /// <summary>
   /// Registers for the view start notification; its handler and the low end device list take no
   /// action.
   /// </summary>
   public sealed class PerformanceWarningMediator : UnityMediator<PerformanceWarningMediator>
   {
      private DeviceGeneration[] lowEndDevices;

      /// <summary>
      /// Is called on initialize.
      /// Is used to register notifications to be received by specific subclasses.
      /// </summary>
      public override void RegisterNotificationInterests()
      {
         GetView().RegisterMediator(this, new[] { ViewStartedNotification.ID });
      }

      /// <summary>
      /// Is called when a followed notifications is dispatched.
      /// </summary>
      /// <param name = "viewNotification">The specific ViewNotification instance</param>
      public override void HandleNotification(IViewNotification viewNotification)
      {
         if (ViewStartedNotification.ID == viewNotification.GetID())
         {
         }
      }
   }
}
