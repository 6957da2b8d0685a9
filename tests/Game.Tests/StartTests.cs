using System;
using System.IO;
using System.Net;
using System.Reflection;
using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using UnityEngine;
using Resources = UnityEngine.Resources;
using Xunit;

namespace Game.Tests
{
    // The start as the Player runs it: the scene, the start component, frames until the loaded state;
    // then the body, then everything put back.
    internal static class GameStart
    {
        public static void Run( Action<LifeHostBase> body, string folder = null )
        {
            // The settings point online.analytics at port 8123; another test run may hold it for a while.
            HttpListener server = null;
            for ( var wait = 0; server == null; wait++ )
                try { server = GameServer.Program.Start( 8123 ); }
                catch ( HttpListenerException ) when ( wait < 600 ) { System.Threading.Thread.Sleep( 200 ); }
            var data = folder ?? Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            var (oldData, oldRoot) = ( Application.persistentDataPath, Resources.root );
            try
            {
                Application.persistentDataPath = data;
                Resources.root = Path.Combine( AppContext.BaseDirectory, "Resources" );
                PlayerPrefs.DeleteAll();
                // As in a fresh process: the settings not yet loaded (DataTests loads them without a context), the
                // persistent folder not yet cached.
                typeof( LifeHostBase ).Assembly.GetType( "Config" ).GetField( "config", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
                typeof( LifeHostBase ).Assembly.GetType( "Life.Unity.Application.UnityApplicationContextBase" ).GetField( "persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
                // The art a former game loaded: the tile objects' prefab copies that its quit destroyed, and the UI builder
                // with its resource manager and load queue.
                ( (System.Collections.IDictionary)typeof( LifeHostBase ).Assembly.GetType( "Life.Unity.Model.UnityTileObjectRepresentationFactory" ).GetField( "gameObjectsCache", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null ) ).Clear();
                typeof( LifeHostBase ).Assembly.GetType( "Life.Unity.Model.UnityUIBuilder" ).GetField( "staticBuilder", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
                Program.CreateScene();
                var host = new GameObject( "Game" ).AddComponent<LifeHostBase>();
                for ( var frame = 0; frame < 3000 && !( host.Game != null && host.Game.IsActive() ); frame++ ) PlayerLoop.Step();
                Assert.True( host.Game.IsActive() );
                body( host );
            }
            finally
            {
                PlayerLoop.Quit();
                PlayerPrefs.DeleteAll();
                server.Stop();
                ( Application.persistentDataPath, Resources.root ) = ( oldData, oldRoot );
                if ( folder == null ) Delete( data );
            }
        }

        // The progress observer may still be saving in the background for a moment.
        internal static void Delete( string folder )
        {
            for ( var tries = 0; Directory.Exists( folder ); tries++ )
                try { Directory.Delete( folder, true ); }
                catch ( IOException ) when ( tries < 50 ) { System.Threading.Thread.Sleep( 100 ); }
        }
    }

    [Collection( "Engine" )]
    public class StartTests
    {
        [Fact]
        public void StartReachesTheLoadedStateWithModulesAndMediatorsRegistered()
        {
            GameStart.Run( host =>
            {
                var controller = host.Game.Mvc.GetController();
                Assert.True( controller.IsRegistered( CustomNotificationBase<RemoteStartupNotification>.ID ) );
                Assert.True( controller.IsRegistered( CustomNotificationBase<PlayerChargesDebitNotification>.ID ) );
                Assert.True( controller.IsRegistered( CustomNotificationBase<PlayfieldTileObjectCreateNotification>.ID ) );
                Assert.True( controller.IsRegistered( CustomNotificationBase<QuestFinishTaskNotification>.ID ) );
                Assert.True( controller.IsRegistered( CustomNotificationBase<ProgressSaveNotification>.ID ) );
                var view = host.Game.Mvc.GetView();
                Assert.True( view.HasMediator<UnityHudMainMediator>() );
                Assert.True( view.HasMediator<UnityQuestMediator>() );
                Assert.True( view.HasMediator<UnityProgressMediator>() );
            } );
        }

        // Quitting saves the progress (Initializer.OnQuit); a second start in the same folder loads it, and does
        // not book the start's grants again.
        [Fact]
        public void SecondStartLoadsTheProgressTheFirstSaved()
        {
            var folder = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            long coins = 0, wheat = 0;
            try
            {
                GameStart.Run( host =>
                {
                    JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 720 ) } );
                    ( coins, wheat ) = ( JobTests.Amount( host, 12 ), JobTests.Amount( host, 103 ) );
                }, folder );
                GameStart.Run( host => Assert.Equal( new[] { coins, wheat }, new[] { JobTests.Amount( host, 12 ), JobTests.Amount( host, 103 ) } ), folder );
            }
            finally { GameStart.Delete( folder ); }
        }

        // The start pushes an Immediate score (Initializer.OnViewLoaded): the progress observer saves in the
        // background, with no quit.
        [Fact]
        public void ImmediateScoreSavesWithoutAQuit()
        {
            GameStart.Run( host =>
            {
                var progress = Path.Combine( Application.persistentDataPath, "progress" );
                for ( var frame = 0; frame < 1000 && !( Directory.Exists( progress ) && Directory.GetFiles( progress ).Length > 0 ); frame++ )
                {
                    PlayerLoop.Step();
                    System.Threading.Thread.Sleep( 10 );
                }
                Assert.NotEmpty( Directory.GetFiles( progress ) );
            } );
        }
    }
}
