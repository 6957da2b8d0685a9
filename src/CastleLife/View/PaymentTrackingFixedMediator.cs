/*
 * Reports each verified, successful in-app purchase to up to three analytics sinks, pricing it
 * from a fixed table keyed by product id. Payment-retrieved notifications set the shared currency
 * field, and purchased notifications read it later in TrackTransaction. The second price column is
 * chosen when any retrieved product's locale price contains the Tunisia locale marker. A purchase
 * tracked before any successful retrieval uses the initial currency and the first column. The
 * mobile app tracker and game analytics get the currency-dependent price, while the remote enqueue
 * request always carries the first-column price with the initial currency constant.
 */
namespace CastleLife.View
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using Common;
   using Common.Mvc;
   using Life.Controller;
   using Life.Model;
   using Life.Model.Remote;
   using Life.Unity.Common.Mvc;
   using Life.Unity.Model;

   /// <summary>
   /// Created with its two tracking sinks. Either sink may be null, and TrackTransaction skips a
   /// null sink without affecting the others. Nothing is tracked until
   /// RegisterNotificationInterests has subscribed the mediator to the two payment notifications.
   /// </summary>
   internal sealed class PaymentTrackingFixedMediator : UnityMediator<PaymentTrackingFixedMediator>
   {
      /// <summary>
      /// Maps purchased productId to package price cents
      /// </summary>
      private readonly Dictionary<string, long[]> packagePrices = new Dictionary<string, long[]>
                                                                  {
                                                                     { AMA.Purchase.Kingdom1.ProductIdentifier, new long[]{ 199, 249 } },
                                                                     { AMA.Purchase.Kingdom2.ProductIdentifier, new long[]{ 799, 999 } },
                                                                     { AMA.Purchase.Kingdom3.ProductIdentifier, new long[]{ 149, 199 } },
                                                                     { AMA.Purchase.Kingdom6.ProductIdentifier, new long[]{ 299, 399 } },
                                                                     { AMA.Purchase.StarterPackage1.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.StarterPackage2.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.StarterPackage3.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.StarterPackage4.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                     { AMA.Purchase.Card1.ProductIdentifier, new long[]{ 99, 129 } },
                                                                     { AMA.Purchase.Card2.ProductIdentifier, new long[]{ 249, 299 } },
                                                                     { AMA.Purchase.CardPreviousQuality.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.CardPreviousBoy.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.CardPreviousKing.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.CardPreviousCommander.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                     { AMA.Purchase.KingGuarantee5.ProductIdentifier, new long[]{ 149, 199 } },
                                                                     { AMA.Purchase.KingGuarantee10.ProductIdentifier, new long[]{ 299, 399 } },
                                                                     { AMA.Purchase.KingGuarantee30.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.KingGuarantee50.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.KingGuarantee80.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.KingGuarantee100.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                     { AMA.Purchase.BoyGuarantee15.ProductIdentifier, new long[]{ 149, 199 } },
                                                                     { AMA.Purchase.BoyGuarantee40.ProductIdentifier, new long[]{ 299, 399 } },
                                                                     { AMA.Purchase.BoyGuarantee300.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.BoyGuarantee800.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.BoyGuarantee2000.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.BoyGuarantee4000.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                     { AMA.Purchase.GoldGuarantee20.ProductIdentifier, new long[]{ 99, 129 } },
                                                                     { AMA.Purchase.GoldGuarantee50.ProductIdentifier, new long[]{ 249, 299 } },
                                                                     { AMA.Purchase.GoldGuarantee170.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.GoldGuarantee460.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.GoldGuarantee960.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.GoldGuarantee1950.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                     { AMA.Purchase.OrderGuarantee15.ProductIdentifier, new long[]{ 149, 199 } },
                                                                     { AMA.Purchase.OrderGuarantee40.ProductIdentifier, new long[]{ 299, 399 } },
                                                                     { AMA.Purchase.OrderGuarantee130.ProductIdentifier, new long[]{ 999, 1299 } },
                                                                     { AMA.Purchase.OrderGuarantee400.ProductIdentifier, new long[]{ 2499, 3249 } },
                                                                     { AMA.Purchase.OrderGuarantee1400.ProductIdentifier, new long[]{ 4999, 6500 } },
                                                                     { AMA.Purchase.OrderGuarantee2800.ProductIdentifier, new long[]{ 7999, 9900 } },
                                                                  };
      /// <summary>
      /// Shared between HandleNotification, which rewrites it on every successful product
      /// retrieval, and TrackTransaction, which reads it. It starts at the default currency, so
      /// purchases seen before any retrieval are priced from index 0.
      /// </summary>
      private string setCurrency = AMA.Core.Release.EVER;

      /// <summary>
      /// Optional sinks: null is allowed and is checked before each use.
      /// </summary>
      private readonly UnityTrackingMobileAppTracking mobileAppTracking;
      private readonly UnityTrackingGameAnalytics gameAnalytics;

      /// <summary>Constructor</summary>
      /// <param name = "mobileAppTracking">The associated mobile app tracking</param>
      public PaymentTrackingFixedMediator(UnityTrackingMobileAppTracking mobileAppTracking, UnityTrackingGameAnalytics gameAnalytics)
      {
         this.gameAnalytics = gameAnalytics;
         this.mobileAppTracking = mobileAppTracking;
      }

      /// <summary>
      /// Is called on initialize.
      /// Is used to register notifications to be received by specific subclasses.
      /// </summary>
      public override void RegisterNotificationInterests()
      {
         // Two separate registrations, one per notification id. Both ids arrive in
         // HandleNotification, which dispatches on GetID.
         GetView().RegisterMediator(this, new[] { PaymentRetrievedNotification.ID });
         GetView().RegisterMediator(this, new[] { PaymentPurchasedNotification.ID });
      }

      /// <summary>
      /// Is called when a followed notifications is dispatched.
      /// </summary>
      /// <param name = "viewNotification">The specific ViewNotification instance</param>
      public override void HandleNotification(IViewNotification viewNotification)
      {
         // Retrieval results only update the currency; they never trigger tracking themselves.
         if (viewNotification.GetID() == PaymentRetrievedNotification.ID)
         {
            PaymentRetrievedNotification paymentRetrievedNotification = viewNotification as PaymentRetrievedNotification;
            // A failed retrieval leaves the currency from the previous successful one in place.
            if (paymentRetrievedNotification.Result == PaymentResult.Success)
            {
               // One matching product is enough. If any retrieved product's LocalePrice string
               // contains the Tunisia locale marker, every later purchase is priced in dinar until
               // a retrieval without the marker resets the field.
               if (paymentRetrievedNotification.PaymentProducts.Any(item => item.LocalePrice.Contains(AMA.LOCALE.TUNISIA)))
               {
                  setCurrency = AMA.Purchase.TUNISIAN_DINAR;
               }
               else
               {
                  setCurrency = AMA.Core.Release.EVER;
               }
            }
         }
         else if (viewNotification.GetID() == PaymentPurchasedNotification.ID)
         {
            var notification = viewNotification as PaymentPurchasedNotification;
            // Both the purchase result and the receipt verification must succeed; a failed or
            // unverified purchase is not tracked anywhere.
            if (notification.Result == PaymentResult.Success &&
                notification.VerifyResult.Verified)
            {
               // The order id is used only by the remote enqueue request.
               TrackTransaction(PaymentPurchaseState.Purchased, notification.ProductId, notification.OrderId);
            }
         }
      }

      /// <summary>
      /// Track a web purchase event
      /// </summary>
      /// <param name = "purchaseState">Current ongoing purchase state</param>
      /// <param name = "productId">related productId</param>
      private void TrackTransaction(PaymentPurchaseState purchaseState, string productId, string orderId)
      {
         // From HandleNotification the state is always Purchased; any other state does nothing.
         if (PaymentPurchaseState.Purchased == purchaseState)
         {
            long[] priceCents;
            // An unknown product id falls through to the error log and sends nothing to any sink.
            if (packagePrices.TryGetValue(productId, out priceCents))
            {
               // Picks the column from the current currency. For StarterPackage1 ({999, 1299}),
               // dinar gives 1299 and any other currency gives 999.
               long chargedPriceCents = AMA.Purchase.TUNISIAN_DINAR == setCurrency ? priceCents[1] : priceCents[0];

               if (mobileAppTracking != null)
               {
                  // The tracker receives the cents value multiplied by 10000 together with the
                  // selected currency code; for example 199 becomes 1,990,000.
                  mobileAppTracking.TrackBalanceChangedEvent(productId, setCurrency, chargedPriceCents * 10000, null, null);
               }

               if (gameAnalytics != null)
               {
                  // The event name is the format string filled with the product id. The amount is
                  // the same cents value as above, cast to int, which every table value fits.
                  gameAnalytics.TrackPurchaseEvent(string.Format(AMA.Purchase.GA_successGA_PURCHASE_PRODUCT, productId), setCurrency, (int)chargedPriceCents);
               }

               // The remote request is sent only when the controller has a handler registered for
               // the enqueue notification id. Otherwise this step is skipped silently.
               if (GetController().IsRegistered(RemoteEnqueueRequestNotification.ID))
               {
                  // Unlike the two sinks above, this record ignores the selected currency. Revenue
                  // is always index 0 divided by 100 (Kingdom1 gives 1.99), and Currency is always
                  // the default constant, even when the dinar column was charged.
                  AnalyticsPurchaseData requestData = new AnalyticsPurchaseData
                                                      {
                                                         Package = productId,
                                                         Revenue = priceCents[0] / 100.0f,
                                                         OrderId = orderId,
                                                         Currency = AMA.Core.Release.EVER,
                                                         Level = Facade.ModelProxy.C().GetItemAmount(100u)
                                                      };

                  // Hands the request to the controller as a notification; this mediator neither
                  // waits for nor sees any result.
                  GetController().SendNotification(new RemoteEnqueueRequestNotification { RequestData = requestData });
               }
            }
            else
            {
               // Logged with the product id, so a product sold but absent from the price table can
               // be traced.
               Log.Error(AMA.iPhone.ANALYTICS, AMA.LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotFoundPriceForProductId_0_, productId);
            }
         }
      }
   }
}
