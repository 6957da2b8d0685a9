using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CastleLife.View;
using Common.Mvc;
using Common.Serialization;
using Life.Controller;
using Life.Model;
using Life.Model.Remote;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // The service jobs (cloud save, settings, support code and hotfix, promotions, backup, account, friends, reminders,
    // web view, prompts, analytics) from the start, each through its trigger as its sender sends it; the result read
    // from the model, the settings or what the game server stand-in received.
    [Collection( "Engine" )]
    public class ServiceJobTests
    {
        private const string Grant = "[{\"DefinitionId\":13,\"TransactionAmount\":5}]";

        // Records the view notifications of one kind that reach the view.
        private sealed class Probe<T> : UnityMediator<Probe<T>> where T : IViewNotification
        {
            public readonly List<T> Seen = new List<T>();
            public override void RegisterNotificationInterests() { GetView().RegisterMediator( this, new[] { CustomNotificationBase<T>.ID } ); }
            public override void HandleNotification( IViewNotification notification ) { lock ( Seen ) Seen.Add( (T)notification ); }
        }

        private static Probe<T> Listen<T>( LifeHostBase host ) where T : IViewNotification
        {
            var probe = new Probe<T>();
            host.Game.Mvc.GetView().RegisterMediator( probe, "Probe" );
            return probe;
        }

        internal static SettingManager Settings( LifeHostBase host ) { return host.Game.Mvc.Proxy<UnityViewProxy>().SettingManager; }



        // Frames (and the server stand-in's thread) until the condition holds.
        internal static void Until( Func<bool> done )
        {
            for ( var i = 0; i < 2000 && !done(); i++ ) { PlayerLoop.Step(); Thread.Sleep( 5 ); }
            Assert.True( done() );
        }

        // The HUD's save button (UnityHudMainMediator.OnSave) the first time: the cloud-save hint, whose OK marks the hint shown
        // and saves to the cloud. With no cloud service (storage off in the settings) the save goes Pending, then
        // Completed, and no cloud copy is kept.
        [Fact]
        public void HudSaveWithoutCloudCompletesAndKeepsNoCloudCopy()
        {
            GameStart.Run( host =>
            {
                JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 720 ) } ); // progress to save
                var statuses = Listen<ProgressSaveStatusChangedNotification>( host );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.ActionSave );
                Press( ( (IDictionary)Field( Mediator<UnityPromptMediator>( host ), "viewComponents" ) ).Keys.Cast<object>().Single(), new ViewEventArguments( ViewEventAction.Open ) );
                Assert.True( (bool)Settings( host ).Get( Setting.GoogleCloudSaveHintDisplayed ) );
                Func<ProgressStatus[]> cloud = () => { lock ( statuses.Seen ) return statuses.Seen.Where( s => ProgressSource.Cloud == s.Source ).Select( s => s.SaveStatus ).ToArray(); }; // the start's local autosave reports too
                Until( () => cloud().Length == 2 );
                Assert.Equal( new[] { ProgressStatus.Pending, ProgressStatus.Completed }, cloud() );
                Assert.Null( host.Game.Mvc.Proxy<ProgressProxy>().c().GetMeta( ProgressSource.Cloud ) );
            } );
        }

        // HUD's settings button, then the code entry's selection: the support code sent to the server stand-in, its
        // grant booked, the settings dialog told.
        [Fact]
        public void SettingsSupportCodeBooksTheGrant()
        {
            GameStart.Run( host =>
            {
                GameServer.Program.SupportCodes["SUPPORT1"] = Grant;
                var gold = JobTests.Amount( host, 13 );
                var answers = Listen<RemoteSupportRequestedNotification>( host );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenOptions );
                var settings = Mediator<UnityPopupSettingMediator>( host );
                Press( Field( settings, "viewComponent" ), new ViewEventArguments( ViewEventAction.SelectItem, string.Empty, "support1" ) );
                Until( () => answers.Seen.Count == 1 );
                Assert.Equal( RemoteResult.OK, answers.Seen[0].Result );
                Until( () => JobTests.Amount( host, 13 ) == gold + 5 );
                Assert.False( (bool)Field( settings, "codeRequestRunning" ) );
            } );
        }

        // RemoteModule.SupportRequest's rules: a code under 8 characters is not sent; a code already granted in this
        // session is not booked twice.
        [Fact]
        public void SupportCodeShortOrRepeatedGrantsNothing()
        {
            GameStart.Run( host =>
            {
                GameServer.Program.SupportCodes["SHORT"] = Grant;
                GameServer.Program.SupportCodes["SUPPORT2"] = Grant;
                var gold = JobTests.Amount( host, 13 );
                var answers = Listen<RemoteSupportRequestedNotification>( host );
                foreach ( var code in new[] { "short", "support2", "support2" } )
                {
                    var count = answers.Seen.Count;
                    JobTests.Send( host, new RemoteSupportCodeRequestNotification { Code = code } );
                    Until( () => answers.Seen.Count == count + 1 );
                }
                Assert.Equal( new[] { RemoteResult.Error, RemoteResult.OK, RemoteResult.Error }, answers.Seen.Select( a => a.Result ) );
                Until( () => JobTests.Amount( host, 13 ) == gold + 5 );
                JobTests.Frames( 10 );
                Assert.Equal( gold + 5, JobTests.Amount( host, 13 ) );
            } );
        }

        // A support code that grants the hotfix campaign item 9353: SupportHotfixMediator sees the new entry and ends
        // the timers of the freshly placed sawmill, whose construction then finishes.
        [Fact]
        public void SupportHotfixEndsTheConstruction()
        {
            GameStart.Run( host =>
            {
                GameServer.Program.SupportCodes["HOTFIX01"] = "[{\"DefinitionId\":9353,\"TransactionAmount\":1}]";
                JobTests.Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = JobTests.Offer( host, 700 ), PlayfieldItem = JobTests.Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                var sawmill = JobTests.TileObject( host, 310 );
                Assert.Equal( TileObjectViewState.Constructing, sawmill.ViewState() );
                JobTests.Send( host, new RemoteSupportCodeRequestNotification { Code = "hotfix01" } );
                Until( () => sawmill.ViewState() == TileObjectViewState.Idle );
            } );
        }

        // The promotion poll (Initializer.OnViewLoaded's RemotePromoRequestNotification, here asked once at once): a
        // promotion the server stand-in booked lands in the model, once.
        [Fact]
        public void ServerPromotionIsBookedOnce()
        {
            GameStart.Run( host =>
            {
                GameServer.Program.Promos[4711] = Grant;
                try
                {
                    var gold = JobTests.Amount( host, 13 );
                    JobTests.Send( host, new RemotePromoRequestNotification() );
                    Until( () => JobTests.Amount( host, 13 ) == gold + 5 );
                    JobTests.Send( host, new RemotePromoRequestNotification() );
                    JobTests.Frames( 10 );
                    Assert.Equal( gold + 5, JobTests.Amount( host, 13 ) );
                }
                finally { GameServer.Program.Promos.Clear(); }
            } );
        }

        // The backup dialog's Open, then its backup button: the progress uploaded to the server stand-in, then an
        // account code requested for sharing. The upload's time is kept, so a view start at level 10 right after
        // (BackupMediator's automatic backup, every two days) uploads nothing again.
        [Fact]
        public void BackupUploadsTheProgressAndGetsAnAccountCode()
        {
            GameStart.Run( host =>
            {
                var key = Settings( host ).Get( Setting.AccountId ) + "/recent_progress";
                var saved = (long)Settings( host ).Get( Setting.LastProgressSavedRemote );
                Notify( host, new UnityDefaultCustomEventNotification { Event = ViewEventAction.Open, Parameter = Constants.ButtonOpen } );
                var backup = Mediator<BackupMediator>( host );
                Press( Field( backup, "viewComponent" ), new ViewEventArguments( ViewEventAction.Open, Constants.ButtonBackup ) );
                Until( () => GameServer.Program.Resources.ContainsKey( key ) );
                Until( () => Field( backup, "code" ) != null );
                Until( () => (long)Settings( host ).Get( Setting.LastProgressSavedRemote ) > saved );
                Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 10 - Amount( host, 100 ) } );
                GameServer.Program.Resources.TryRemove( key, out _ );
                Notify( host, new ViewStartedNotification() );
                for ( var i = 0; i < 200; i++ ) { PlayerLoop.Step(); Thread.Sleep( 5 ); }
                Assert.False( GameServer.Program.Resources.ContainsKey( key ) );
            } );
        }

        // The settings dialog's Facebook entry: the disconnect sent to the server stand-in, the setting cleared, then
        // the Facebook logout run by the social queue, once the player has cancelled the start's IxdeRix code prompt
        // (the newest listener of the prompt's event: earlier starts in this process left theirs).
        [Fact]
        public void SettingsFacebookEntryDisconnectsTheAccount()
        {
            GameStart.Run( host =>
            {
                var jobs = (ICollection)Field( ( (IEnumerable)Field( host.Game, "modules" ) ).OfType<Life.Controller.Module.SocialModule>().Single(), "jobs" );
                var answers = Listen<RemoteAccountConnectedNotification>( host );
                // The login is sent when the mediators load, so its prompt opens a few frames after the start.
                for ( var i = 0; i < 100; i++ ) { PlayerLoop.Step(); Thread.Sleep( 5 ); }
                ( (Action)typeof( Prime31.EtceteraAndroidManager ).GetField( "promptCancelledEvent", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null ) ).GetInvocationList().Last().DynamicInvoke();
                Until( () => answers.Seen.Count == 1 && jobs.Count == 0 );
                Settings( host ).Set( Setting.SocialFacebookConnected, true );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenOptions );
                Press( Field( Mediator<UnityPopupSettingMediator>( host ), "viewComponent" ), new ViewEventArguments( ViewEventAction.Open, Res.Aiz ) );
                Until( () => answers.Seen.Count == 2 );
                Assert.Equal( RemoteResult.AccountDisconnected, answers.Seen[1].Result );
                Assert.False( (bool)Settings( host ).Get( Setting.SocialFacebookConnected ) );
                Until( () => jobs.Count == 0 );
                Assert.True( host.Game.IsActive() );
            } );
        }

        // The HUD's friends button (CDE "FriendsList") with Facebook connected: the list asked from the server stand-in.
        [Fact]
        public void FriendsListRequestsTheFriends()
        {
            GameStart.Run( host =>
            {
                Settings( host ).Set( Setting.SocialFacebookConnected, true );
                var answers = Listen<RemoteFriendListRequestedNotification>( host );
                Notify( host, new UnityDefaultCustomEventNotification { Event = ViewEventAction.Open, Parameter = "FriendsList" } );
                Until( () => answers.Seen.Count == 1 );
                Assert.Equal( RemoteResult.OK, answers.Seen[0].Result );
            } );
        }

        // A session answer with a newer code version: the update prompt opens; its Open goes to the store and shuts
        // the game down.
        [Fact]
        public void UpdateReminderPromptShutsDownForTheStore()
        {
            GameStart.Run( host =>
            {
                var session = new JsonHandler( null ).Deserialize<SessionAsset>( "{\"cvc\":" + ( host.Game.Version.Code + 1 ) + "}" );
                Notify( host, new RemoteSessionRequestedNotification { Result = RemoteResult.OK, Session = session } );
                var prompts = (IDictionary)Field( Mediator<UnityPromptMediator>( host ), "viewComponents" );
                Assert.Equal( 1, prompts.Count );
                Press( prompts.Keys.Cast<object>().Single(), new ViewEventArguments( ViewEventAction.Open ) );
                Assert.Equal( 0, prompts.Count );
                Assert.False( host.Game.IsActive() );
            } );
        }

        // The HUD's web button (UnityHudMainMediator.OnOpenPopupWeb), with no page of its own, opens the homepage (blank in
        // the settings), then its help button opens the web view with no page: the news reward booked once.
        [Fact]
        public void NewsPageRewardsOnce()
        {
            GameStart.Run( host =>
            {
                var urls = Listen<UnityWebViewOpenAddressNotification>( host );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenWeb );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenHelp );
                Assert.Equal( new[] { "", null }, urls.Seen.Select( n => n.Url ) );
                Assert.Equal( 1, JobTests.Amount( host, 7954 ) );
            } );
        }

        // A view start on a device not yet tracked (AnalyticEventsMediator.TrackDevice): the device information is
        // sent once and the device marked tracked.
        [Fact]
        public void ViewStartMarksTheDeviceTracked()
        {
            GameStart.Run( host =>
            {
                Settings( host ).Set( Setting.DeviceTracked, false );
                Notify( host, new ViewStartedNotification() );
                Assert.True( Settings( host ).Is( Setting.DeviceTracked ) );
            } );
        }
    }
}
