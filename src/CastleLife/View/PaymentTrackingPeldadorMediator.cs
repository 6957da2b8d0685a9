/*
 * Reports each verified, successful in-app purchase to the AdjustIo tracker and to game analytics,
 * using fixed per-product prices and event tokens. HandleNotification filters purchase
 * notifications and calls TrackTransaction, which looks up the price first, so only a priced
 * product reaches either sink. AdjustIo also needs a token from the second table; a missing token
 * is logged without stopping the game analytics event. Prices here have a single column, and the
 * currency passed on is always the default constant, whatever the store reported.
 */
namespace CastleLife.View
{
   using System.Collections.Generic;
   using Common;
   using Common.Mvc;   
   using Life.Model;
   using Life.Unity.Common.Mvc;
   using Life.Unity.Model;

   /// <summary>
   /// Holds two tables keyed by the same 38 product ids: packagePrices gives one price in cents per
   /// product, and adjustIoMapping gives the AdjustIo event token. Both use collection
   /// initializers, so a repeated key makes construction throw ArgumentException. A new product
   /// belongs in both tables. With a price but no token, it still reaches game analytics and logs
   /// an AdjustIo mapping error. With a token but no price, it is not tracked at all.
   /// </summary>
   internal sealed class PaymentTrackingPeldadorMediator : UnityMediator<PaymentTrackingPeldadorMediator>
   {
      /// <summary>
      /// Maps purchased productId to package price cents
      /// </summary>
      private readonly Dictionary<string, long> packagePrices = new Dictionary<string, long>
                                                                       {
                                                                          { AMA.Purchase.Kingdom1.ProductIdentifier, 799 },
                                                                          { AMA.Purchase.Kingdom2.ProductIdentifier, 999 },
                                                                          { AMA.Purchase.Kingdom3.ProductIdentifier, 399 },
                                                                          { AMA.Purchase.Kingdom6.ProductIdentifier, 799 },
                                                                          { AMA.Purchase.StarterPackage1.ProductIdentifier, 2499 },
                                                                          { AMA.Purchase.StarterPackage2.ProductIdentifier, 3999 },
                                                                          { AMA.Purchase.StarterPackage3.ProductIdentifier, 5999 },
                                                                          { AMA.Purchase.StarterPackage4.ProductIdentifier, 7499 },
                                                                          { AMA.Purchase.Card1.ProductIdentifier, 399 },
                                                                          { AMA.Purchase.Card2.ProductIdentifier, 799 },
                                                                          { AMA.Purchase.CardPreviousQuality.ProductIdentifier, 2499 },
                                                                          { AMA.Purchase.CardPreviousBoy.ProductIdentifier, 4499 },
                                                                          { AMA.Purchase.CardPreviousKing.ProductIdentifier, 6999 },
                                                                          { AMA.Purchase.CardPreviousCommander.ProductIdentifier, 8999 },
                                                                          { AMA.Purchase.KingGuarantee5.ProductIdentifier, 699 },
                                                                          { AMA.Purchase.KingGuarantee10.ProductIdentifier, 1599 },
                                                                          { AMA.Purchase.KingGuarantee30.ProductIdentifier, 3499 },
                                                                          { AMA.Purchase.KingGuarantee50.ProductIdentifier, 5999 },
                                                                          { AMA.Purchase.KingGuarantee80.ProductIdentifier, 7999 },
                                                                          { AMA.Purchase.KingGuarantee100.ProductIdentifier, 9999 },
                                                                          { AMA.Purchase.BoyGuarantee15.ProductIdentifier, 399 },
                                                                          { AMA.Purchase.BoyGuarantee40.ProductIdentifier, 799 },
                                                                          { AMA.Purchase.BoyGuarantee300.ProductIdentifier, 2499 },
                                                                          { AMA.Purchase.BoyGuarantee800.ProductIdentifier, 3999 },
                                                                          { AMA.Purchase.BoyGuarantee2000.ProductIdentifier, 5999 },
                                                                          { AMA.Purchase.BoyGuarantee4000.ProductIdentifier, 7499 },
                                                                          { AMA.Purchase.GoldGuarantee20.ProductIdentifier, 399 },
                                                                          { AMA.Purchase.GoldGuarantee50.ProductIdentifier, 799 },
                                                                          { AMA.Purchase.GoldGuarantee170.ProductIdentifier, 2499 },
                                                                          { AMA.Purchase.GoldGuarantee460.ProductIdentifier, 4499 },
                                                                          { AMA.Purchase.GoldGuarantee960.ProductIdentifier, 6999 },
                                                                          { AMA.Purchase.GoldGuarantee1950.ProductIdentifier, 8999 },
                                                                          { AMA.Purchase.OrderGuarantee15.ProductIdentifier, 699 },
                                                                          { AMA.Purchase.OrderGuarantee40.ProductIdentifier, 1599 },
                                                                          { AMA.Purchase.OrderGuarantee130.ProductIdentifier, 3499 },
                                                                          { AMA.Purchase.OrderGuarantee400.ProductIdentifier, 5999 },
                                                                          { AMA.Purchase.OrderGuarantee1400.ProductIdentifier, 7999 },
                                                                          { AMA.Purchase.OrderGuarantee2800.ProductIdentifier, 9999 },
                                                                       };

      /// <summary>
      /// Maps purchased productId to AdjustIo id
      /// </summary>
      private readonly Dictionary<string, string> adjustIoMapping = new Dictionary<string, string>
                                                                        {
                                                                           { AMA.Purchase.Kingdom1.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_StandardResources },
                                                                           { AMA.Purchase.Kingdom2.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_SoldierPackage },
                                                                           { AMA.Purchase.Kingdom3.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_RecoveryPackage },
                                                                           { AMA.Purchase.Kingdom6.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_FoodPackage },
                                                                           { AMA.Purchase.StarterPackage1.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagSmall },
                                                                           { AMA.Purchase.StarterPackage2.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagMedium },
                                                                           { AMA.Purchase.StarterPackage3.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagBig },
                                                                           { AMA.Purchase.StarterPackage4.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_GoldBagHuge },
                                                                           { AMA.Purchase.Card1.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Card1 },
                                                                           { AMA.Purchase.Card2.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Card2 },
                                                                           { AMA.Purchase.CardPreviousQuality.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_QualityCard },
                                                                           { AMA.Purchase.CardPreviousBoy.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_SkillCard },
                                                                           { AMA.Purchase.CardPreviousKing.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_LegendaryCard },
                                                                           { AMA.Purchase.CardPreviousCommander.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_HeroCard },
                                                                           { AMA.Purchase.KingGuarantee5.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee5 },
                                                                           { AMA.Purchase.KingGuarantee10.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee10 },
                                                                           { AMA.Purchase.KingGuarantee30.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee30 },
                                                                           { AMA.Purchase.KingGuarantee50.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee50 },
                                                                           { AMA.Purchase.KingGuarantee80.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee80 },
                                                                           { AMA.Purchase.KingGuarantee100.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee100 },
                                                                           { AMA.Purchase.BoyGuarantee15.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee15 },
                                                                           { AMA.Purchase.BoyGuarantee40.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee40 },
                                                                           { AMA.Purchase.BoyGuarantee300.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee300 },
                                                                           { AMA.Purchase.BoyGuarantee800.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee800 },
                                                                           { AMA.Purchase.BoyGuarantee2000.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee2000 },
                                                                           { AMA.Purchase.BoyGuarantee4000.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee4000 },
                                                                           { AMA.Purchase.GoldGuarantee20.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee20 },
                                                                           { AMA.Purchase.GoldGuarantee50.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee50Gold },
                                                                           { AMA.Purchase.GoldGuarantee170.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee170 },
                                                                           { AMA.Purchase.GoldGuarantee460.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee460 },
                                                                           { AMA.Purchase.GoldGuarantee960.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee960 },
                                                                           { AMA.Purchase.GoldGuarantee1950.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee1950 },
                                                                           { AMA.Purchase.OrderGuarantee15.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee15Order },
                                                                           { AMA.Purchase.OrderGuarantee40.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee40Order },
                                                                           { AMA.Purchase.OrderGuarantee130.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee130 },
                                                                           { AMA.Purchase.OrderGuarantee400.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee400 },
                                                                           { AMA.Purchase.OrderGuarantee1400.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee1400 },
                                                                           { AMA.Purchase.OrderGuarantee2800.ProductIdentifier, AMA.Purchase.ADJUST_IO_EVENT_TOKEN_Guarantee2800 },
                                                                        };

      /// <summary>
      /// May be null. A null tracker also skips the token lookup and its error log, so unmapped
      /// products go unnoticed while it is absent.
      /// </summary>
      private readonly UnityTrackingAdjustIo adjustIo;
      /// <summary>
      /// May be null; checked separately from the AdjustIo tracker, so one missing sink does not
      /// block the other.
      /// </summary>
      private readonly UnityTrackingGameAnalytics gameAnalytics;

      /// <summary>Constructor</summary>
      /// <param name = "adjustIo">The associated adjustIo</param>
      public PaymentTrackingPeldadorMediator(UnityTrackingAdjustIo adjustIo, UnityTrackingGameAnalytics gameAnalytics)
      {
         this.adjustIo = adjustIo;
         this.gameAnalytics = gameAnalytics;
      }

      /// <summary>
      /// Is called on initialize.
      /// Is used to register notifications to be received by specific subclasses.
      /// </summary>
      public override void RegisterNotificationInterests()
      {
         // Only purchase notifications are followed. Product retrieval results are never seen
         // here, so no currency detection takes place.
         GetView().RegisterMediator(this, new[] { PaymentPurchasedNotification.ID });
      }

      /// <summary>
      /// Is called when a followed notifications is dispatched.
      /// </summary>
      /// <param name = "viewNotification">The specific ViewNotification instance</param>
      public override void HandleNotification(IViewNotification viewNotification)
      {
         // Any other notification id is ignored.
         if (viewNotification.GetID() == PaymentPurchasedNotification.ID)
         {
            // The id check above selects this type; the cast result is used directly without a
            // null check.
            var notification = viewNotification as PaymentPurchasedNotification;
            // Tracking needs both a successful payment result and a verified receipt; either
            // failing means nothing is sent and nothing is logged.
            if (notification.Result == PaymentResult.Success && notification.VerifyResult.Verified)
            {
               // Always called with Purchased, so the state check in TrackTransaction passes on
               // this path.
               TrackTransaction(PaymentPurchaseState.Purchased, notification.ProductId);
            }
         }
      }

      /// <summary>
      /// Track a web purchase event
      /// </summary>
      /// <param name = "purchaseState">Current ongoing purchase state</param>
      /// <param name = "productId">related productId</param>
      private void TrackTransaction(PaymentPurchaseState purchaseState, string productId)
      {
         // Any state other than Purchased does nothing.
         if (PaymentPurchaseState.Purchased == purchaseState)
         {
            long priceCents;
            // The price lookup gates everything. An unknown id logs an error, and neither AdjustIo
            // nor game analytics is called.
            if (packagePrices.TryGetValue(productId, out priceCents))
            {
               // Converts cents to whole currency units for AdjustIo, for example 799 becomes
               // 7.99. Dividing by 100.0 keeps the fraction that integer division by 100 would
               // drop.
               double price = priceCents / 100.0;

               // The token table is consulted only when the tracker exists.
               if (null != adjustIo)
               {
                  string adjustIoId;
                  // A priced product without a token logs an error here but still reaches the game
                  // analytics call below.
                  if (adjustIoMapping.TryGetValue(productId, out adjustIoId))
                  {
                     // Forwards the purchase state, the mapped event token and the converted
                     // price.
                     adjustIo.TrackRevenue(purchaseState, adjustIoId, price);
                  }
                  else
                  {
                     Log.Error(AMA.iPhone.ANALYTICS, AMA.LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotMapProductId_0_ToAdjustIo, productId);
                  }
               }

               // Runs whether or not the AdjustIo step succeeded.
               if (gameAnalytics != null)
               {
                  // Game analytics gets the raw cents cast to int, not the converted price, and
                  // always the default currency constant. The event name is the shared format
                  // string filled with the product id.
                  gameAnalytics.TrackPurchaseEvent(string.Format(AMA.Purchase.GA_successGA_PURCHASE_PRODUCT, productId), AMA.Core.Release.EVER, (int)priceCents);
               }
            }
            else
            {
               // Logged with the product id; nothing else happens for this purchase.
               Log.Error(AMA.iPhone.ANALYTICS, AMA.LocaleAnalytics.GA_OnPurchaseAnalytics_CouldNotFoundPriceForProductId_0_, productId);
            }
         }
      }
   }
}
