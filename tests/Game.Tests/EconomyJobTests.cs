using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Xunit;

namespace Game.Tests
{
    // The economy's jobs from the start: real-money purchase, trading post, the fortune wheel's prize,
    // campaign offers and the one-time campaign promotion.
    [Collection( "Engine" )]
    public class EconomyJobTests
    {
        // The store stand-in answers only here: one of its manager's events raised, as the store's callback would.
        static void Store( string name, params object[] args )
        {
            var manager = UnityEngine.Object.FindObjectOfType<GoogleIABManager>();
            ( (System.Delegate)typeof( GoogleIABManager ).GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( manager ) ).DynamicInvoke( args );
        }

        // The shop's product button (UIShopBehaviourBase): the store reports billing, the purchase and its
        // completion; the backend's verification refuses it, so the purchase fails and the cash pack stays unpaid.
        [Fact]
        public void RealMoneyPurchaseTheBackendDoesNotVerifyStaysUnpaid()
        {
            GameStart.Run( host =>
            {
                var coins = JobTests.Amount( host, 12 );
                Store( "OnBillingSupportedEvent" );
                var results = new List<PaymentResult>();
                var store = (IPaymentImplementor)typeof( PaymentProxy ).GetField( "paymentImplementor", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( host.Game.Mvc.Proxy<PaymentProxy>() );
                store.PurchaseResult += ( result, verifyData ) => results.Add( result );
                Store( "QueryInventorySucceededEvent", new List<GooglePurchase>(), new List<GoogleSkuInfo>() );
                JobTests.Send( host, new PaymentPurchaseNotification { PaymentProduct = new PaymentProduct { PaymentIdentifier = "cashpack", ProductId = "cashpack" } } );
                Store( "PurchaseCompleteAwaitingVerificationEvent", "{}", "signature" );
                Store( "PurchaseSucceededEvent", new GooglePurchase() );
                Assert.Equal( new[] { PaymentResult.Failure }, results );
                Assert.Equal( coins, JobTests.Amount( host, 12 ) );
            } );
        }

        // The trading post's Help on an offer, then Accept (TradingPostMediator.OnUIHandler): the demand's
        // offer executed, then the demand finished and its upfront reward (10 coins) booked.
        [Fact]
        public void TradingPostDemandExecutedGivesItsReward()
        {
            GameStart.Run( host =>
            {
                var post = JobTests.Player( host ).ItemManager.m().Single( d => d.Definition.Id == 800 );
                var offer = post.Offers.Single();
                var wheat = JobTests.Amount( host, 103 );
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = post, BehaviourTreeEvent = new ExecuteEvent { Item = offer } } );
                JobTests.Frames( 5 );
                Assert.True( offer.Executed );
                Assert.Equal( wheat - 2, JobTests.Amount( host, 103 ) );
                var coins = JobTests.Amount( host, 12 );
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = post, BehaviourTreeEvent = new ApplyEvent() } );
                JobTests.Frames( 5 );
                Assert.Equal( coins + 10, JobTests.Amount( host, 12 ) );
            } );
        }

        // The wheel UI's Apply (FortuneWheelMediator.OnViewEvent), once the start's notifications are through: the
        // spin offer of the wheel's bridge executed, then the prize waiting on the wheel demand handed out.
        [Fact]
        public void FortuneWheelSpinHandsOutThePrize()
        {
            GameStart.Run( host =>
            {
                JobTests.Frames( 30 );
                var wheel = host.Game.Mvc.GetView().GetMediators( "Load" ).OfType<FortuneWheelMediator>().Single();
                var demand = JobTests.Player( host ).ItemManager.m().C( 9594 );
                var prize = JobTests.Player( host ).ItemManager.d().Single( r => r.RewardSourceItemId == demand.Id );
                var (resource, amount) = ( prize.Definition.b().Id, JobTests.Amount( host, prize.Definition.b().Id ) + prize.GainedAmount );
                typeof( FortuneWheelMediator ).GetMethod( "OnViewEvent", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( wheel, new object[] { null, new ViewEventArguments( ViewEventAction.Apply ) } );
                JobTests.Frames( 10 );
                Assert.Equal( 2, JobTests.Amount( host, 9583 ) );
                Assert.Equal( amount, JobTests.Amount( host, resource ) );
            } );
        }

        // A campaign booked (as a promo booking grants it) opens its offer; buying it (10 coins for 5 gold) ends
        // the one-time campaign 9122 (PromotionOneTimeCampaign on OfferExecutedNotification).
        [Fact]
        public void CampaignOfferBoughtEndsTheOneTimeCampaign()
        {
            GameStart.Run( host =>
            {
                var campaigns = JobTests.Player( host ).ItemManager.L();
                Assert.NotEqual( OfferState.OK, JobTests.Offer( host, 750 ).State );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 9122 } );
                Assert.True( campaigns.Single().Definition.IsActive( JobTests.Player( host ).ItemManager ) );
                var gold = JobTests.Amount( host, 13 );
                JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 750 ) } );
                JobTests.Frames( 5 );
                Assert.Equal( gold + 5, JobTests.Amount( host, 13 ) );
                Assert.Empty( campaigns );
            } );
        }
    }
}
