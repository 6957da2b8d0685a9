using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Collision;
using Life.Unity.Controller;
using Life.Unity.Model;
using Xunit;

namespace Game.Tests
{
    // The economy's jobs from the start: real-money purchase, trading post, the fortune wheel's prize,
    // campaign offers and the one-time campaign promotion.
    [Collection( "Engine" )]
    public class EconomyJobTests
    {
        // The store reports billing (its manager's event, as the native store's callback raises it); the HUD's shop
        // button with a category asks the store for its paid offers and hands the view the store's products; the cash
        // pack's product button, paid in the store on the test's call: the backend's verification refuses it, so the
        // purchase fails and the cash pack stays unpaid; the shop reopened, the button reaches the store again.
        [Fact]
        public void RealMoneyPurchaseTheBackendDoesNotVerifyStaysUnpaid()
        {
            GameStart.Run( host =>
            {
                var manager = UnityEngine.Object.FindObjectOfType<GoogleIABManager>();
                ( (System.Delegate)typeof( GoogleIABManager ).GetField( "OnBillingSupportedEvent", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( manager ) ).DynamicInvoke();
                var results = new List<PaymentResult>();
                var store = (IPaymentImplementor)typeof( PaymentProxy ).GetField( "paymentImplementor", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( host.Game.Mvc.Proxy<PaymentProxy>() );
                store.PurchaseResult += ( result, verifyData ) => results.Add( result );
                // Once paid and refused, then again after the shop is reopened: the store reports the unconsumed
                // purchase, whose refused verification releases the store's lock, so the press reaches the store.
                foreach ( var pay in new[] { true, false } )
                {
                    JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenShopPopupCategory );
                    JobTests.Frames( 3 );
                    var view = ( (IDictionary)JobTests.Field( JobTests.Mediator<UnityShopMediator>( host ), "stacks" ) ).Values.Cast<IEnumerable>().Single().Cast<UnityPopupShopCategoryViewComponent>().Single();
                    var products = (IEnumerable<PaymentProduct>)JobTests.Field( JobTests.Field( view, "paymentProductsProcessor" ), "paymentProducts" );
                    Assert.Equal( new[] { "bundle", "cashpack" }, products.Select( p => p.ProductId ).OrderBy( p => p ) );
                    results.Clear();
                    var coins = JobTests.Amount( host, 12 );
                    if ( pay ) GoogleIAB.PayNextPurchase();
                    JobTests.Press( view, new ViewEventArguments( ViewEventAction.SelectItem, string.Empty, products.Single( p => p.ProductId == "cashpack" ) ) );
                    Assert.Equal( new[] { PaymentResult.Failure }, results );
                    Assert.Equal( coins, JobTests.Amount( host, 12 ) );
                    JobTests.Press( view, new ViewEventArguments( ViewEventAction.Close ) );
                }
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
                // Renewed, the demand waits for its next start; a boost (TryBoostOffer's event) brings that start forward.
                var start = post.DemandTimeStart;
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = post, BehaviourTreeEvent = new BoostEvent { BoostFactor = 0.5f } } );
                JobTests.Frames( 5 );
                Assert.True( post.DemandTimeStart < start );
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
                var (resource, amount) = ( prize.Definition.GainDefinition.Id, JobTests.Amount( host, prize.Definition.GainDefinition.Id ) + prize.GainedAmount );
                var wheelCoins = JobTests.Amount( host, 9583 );
                typeof( FortuneWheelMediator ).GetMethod( "OnViewEvent", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( wheel, new object[] { null, new ViewEventArguments( ViewEventAction.Apply ) } );
                JobTests.Frames( 10 );
                Assert.Equal( wheelCoins - 1, JobTests.Amount( host, 9583 ) );
                Assert.Equal( amount, JobTests.Amount( host, resource ) );
            } );
        }

        // A campaign booked (as a promo booking grants it) opens its offer; its window opens, closes and opens again
        // (from the window cache) with no error; buying the offer (10 coins for 5 gold) ends the one-time campaign
        // 9122 (PromotionOneTimeCampaign on OfferExecutedNotification).
        [Fact]
        public void CampaignOfferBoughtEndsTheOneTimeCampaign()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                var campaigns = JobTests.Player( host ).ItemManager.L();
                Assert.NotEqual( OfferState.OK, JobTests.Offer( host, 750 ).State );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 9122 } );
                Assert.True( campaigns.Single().Definition.IsActive( JobTests.Player( host ).ItemManager ) );
                var mediator = JobTests.Mediator( host, "CampaignMediator" );
                for ( var i = 0; i < 2; i++ )
                {
                    JobTests.Notify( host, new CampaignOpenNotification { Campaign = campaigns.Single() }, 3 );
                    mediator.GetType().GetMethod( "HandleEvent", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( mediator, new object[] { null, new ViewEventArguments( ViewEventAction.Close ) } );
                }
                Assert.True( host.Game.IsActive() );
                var gold = JobTests.Amount( host, 13 );
                JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 750 ) } );
                JobTests.Frames( 5 );
                Assert.Equal( gold + 5, JobTests.Amount( host, 13 ) );
                Assert.Empty( campaigns );
            } ) );
        }

        class AdvancedOffer : ApplicationViewMonoBehaviour.DialogueAdvancedOfferItemContainerBase { }

        // The advanced offer row set up without a reward list (its parameter's null default): the offer is stored.
        [Fact]
        public void AdvancedOfferRowTakesAnOfferWithoutRewards()
        {
            GameStart.Run( host =>
            {
                var offer = JobTests.Offer( host, 700 );
                var row = new UnityEngine.GameObject( "offer" ).AddComponent<AdvancedOffer>();
                row.SetOfferItem( offer, null );
                Assert.Same( offer, JobTests.Field( row, "offerItem" ) );
            } );
        }

        class Hit : IUnityCollider
        {
            public bool TestRaycast( UnityEngine.Ray ray, out UnityRaycastHit hit, int layerMask ) { hit = new UnityRaycastHit { Collider = this, Transform = new UnityEngine.GameObject( "hit" ).transform }; return true; }
            public UnityEngine.Bounds bounds { get { return default( UnityEngine.Bounds ); } }
        }

        // A trading post mediator whose ambassador is still loading (asked for at its registration): the view's start
        // and a tap on the world that hits a collider pass the figure over; it loads frames later and waves.
        [Fact]
        public void TradingPostViewStartAndTapBeforeTheAmbassadorHasLoaded()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                var input = new UnityInputHandler();
                typeof( UnityInputHandler ).GetProperty( "ClickTarget" ).SetValue( input, UnityInputHandler.EventTarget.World );
                var post = new TradingPostMediator( (IUnityScene)JobTests.Field( JobTests.Mediator<TradingPostMediator>( host ), "scene" ), input );
                post.Register( host.Game.Mvc, "Load" );
                Assert.Null( JobTests.Field( post, "ambassadorBehaviour" ) );
                post.HandleNotification( new ViewStartedNotification() );  // NullReferenceException without the mend
                var hit = new Hit();
                UnityCollision.Add( hit );
                try { typeof( TradingPostMediator ).GetMethod( "OnUpdate", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( post, new object[] { input, 0f } ); }  // NullReferenceException without the mend
                finally { UnityCollision.Remove( hit ); }
                JobTests.Frames( 10 );
                Assert.NotNull( JobTests.Field( post, "ambassadorBehaviour" ) );
            } ) );
        }
    }
}
