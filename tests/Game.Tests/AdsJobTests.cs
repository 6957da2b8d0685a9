using System;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Life.Controller;
using Life.Unity.Model;
using UnityEngine;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // The ad and review jobs from the start, with the plugins the shipped settings enable (GAN video ads, the
    // SponsorPay offer wall, Google's review prompt, the polls). The ad stand-ins fire nothing: the test raises
    // each callback itself, as the native plugin would.
    [Collection( "Engine" )]
    public class AdsJobTests
    {
        // The HUD's video button, the plugin set up, then two videos watched to the end: Apply books the reward once.
        [Fact]
        public void VideoAdsWatchedBookTheRewardOnce()
        {
            GameStart.Run( host =>
            {
                var ads = Mediator( host, "VideoAdMediator" );
                Press( Field( ads, "hudViewComponent" ), new ViewEventArguments( ViewEventAction.Open ) );
                var gan = GameObject.Find( "GANSdkPlugin" ).GetComponent<GANSdkPlugin>();
                gan.OnAdvertisingSetupFinished();
                var coins = JobTests.Amount( host, 12 );
                for ( var video = 0; video < 2; video++ )
                {
                    Press( Field( ads, "viewComponent" ), new ViewEventArguments( ViewEventAction.Apply ) );
                    gan.OnAdvertisingPrefetchingDidComplete();
                    gan.OnAdvertisingWillShow();
                    gan.OnAdvertisingEventTracked( za.bhw.ji() );
                    gan.OnAdvertisingDidHide();
                }
                Press( Field( ads, "viewComponent" ), new ViewEventArguments( ViewEventAction.Apply ) );
                Assert.Equal( coins + 10, JobTests.Amount( host, 12 ) );
                Assert.Null( Field( ads, "viewComponent" ) );
                Press( Field( ads, "hudViewComponent" ), new ViewEventArguments( ViewEventAction.Open ) );
                Press( Field( ads, "viewComponent" ), new ViewEventArguments( ViewEventAction.Apply ) );
                Assert.Equal( coins + 10, JobTests.Amount( host, 12 ) );
            } );
        }

        // The offer wall's coin answer (the wrapper's event, as the native plugin's delta raises it): the rounded
        // coins booked as hard currency.
        [Fact]
        public void OfferWallCoinsAreBookedAsHardCurrency()
        {
            GameStart.Run( host =>
            {
                var wall = (UnityAdvertisementSponsorPay)Field( Mediator( host, "SponsorPayMediator" ), "plugin" );
                var gold = JobTests.Amount( host, 13 );
                ( (Delegate)Field( wall, "CoinDeltaReceived" ) ).DynamicInvoke( wall, new UnityAdvertisementSponsorPay.CoinDeltaArgs( 2.5, "t1" ) );
                JobTests.Frames( 2 );
                Assert.Equal( gold + 3, JobTests.Amount( host, 13 ) );
            } );
        }

        // The shop's offer wall entry (UIShopBehaviourBase's item selection): one opening counted, the wall launched.
        [Fact]
        public void ShopOfferWallEntryCountsTheOpening()
        {
            GameStart.Run( host =>
            {
                host.Game.Mvc.GetView().NotifyObservers( new UnityShopOfferItemSelectedNotification { OfferItem = JobTests.Offer( host, 5310 ) } );
                JobTests.Frames( 2 );
                Assert.Equal( 1, JobTests.Amount( host, 9129 ) );
            } );
        }

        // The rule the reward rests on: a video closed before any progress counts no view.
        [Fact]
        public void UnwatchedVideoCountsNoView()
        {
            GameStart.Run( host =>
            {
                var ads = Mediator( host, "VideoAdMediator" );
                Press( Field( ads, "hudViewComponent" ), new ViewEventArguments( ViewEventAction.Open ) );
                var gan = GameObject.Find( "GANSdkPlugin" ).GetComponent<GANSdkPlugin>();
                gan.OnAdvertisingSetupFinished();
                Press( Field( ads, "viewComponent" ), new ViewEventArguments( ViewEventAction.Apply ) );
                gan.OnAdvertisingPrefetchingDidComplete();
                gan.OnAdvertisingWillShow();
                gan.OnAdvertisingDidHide();
                Assert.Equal( 0, ( (VideoAdState)Field( ads, "state" ) ).ViewsSession );
            } );
        }

        // How often the Google review prompt was asked (each ask subscribes once to the plugin's remind-later event).
        private static int ReviewAsks()
        {
            var asks = (Delegate)typeof( Prime31.EtceteraAndroidManager ).GetField( "askForReviewRemindMeLaterEvent", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );
            return asks == null ? 0 : asks.GetInvocationList().Length;
        }

        // XP booked past the limits (as a quest reward books it): the review prompt asks, the feedback poll is queued
        // and the rating poll's display time stored (its window sets up without an error); more XP later opens none of
        // them again.
        [Fact]
        public void XpPastTheLimitOpensTheReviewPromptAndPollsOnce()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                var asks = ReviewAsks();
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 14, Amount = 2500 } );
                JobTests.Frames( 2 );
                var shown = PlayerPrefs.GetString( "poll_rating01_displayed", string.Empty );
                Assert.Equal( asks + 1, ReviewAsks() );
                Assert.Equal( 1, PlayerPrefs.GetInt( "poll_feedback01", 0 ) );
                Assert.NotEmpty( shown );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 14, Amount = 100 } );
                JobTests.Frames( 2 );
                Assert.Equal( asks + 1, ReviewAsks() );
                Assert.Equal( shown, PlayerPrefs.GetString( "poll_rating01_displayed", string.Empty ) );
            } ) );
        }

        // The feedback poll's answer set up while its input is empty and the label shows the input's hint: the
        // message is the input's empty value, not the hint.
        [Fact]
        public void PollFeedbackStartsFromTheInputNotItsHint()
        {
            GameStart.Run( host =>
            {
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 14, Amount = 2500 } );
                JobTests.Frames( 10 );
                var bridge = (ApplicationViewMonoBehaviour.BridgePollDataBase)Field( Field( Mediator( host, "PollMediator", "" ), "viewComponent" ), "pollBridge" );
                bridge.FeedbackLabel.label.text = "Tell us what you think";
                var data = new PollData( "PollFeedback01" );
                bridge.SetData( data );
                Assert.Equal( string.Empty, data.Message );
            } );
        }
    }
}
