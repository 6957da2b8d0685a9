using System;
using System.IO;
using System.Net;
using System.Reflection;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using UnityEngine;
using Resources = UnityEngine.Resources;
using Xunit;

// The game's statics (the engine stand-in, PlayerPrefs, its reflection caches) are shared: tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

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
                // As in a fresh process: PlayerPrefs not yet read from the folder, the settings not yet loaded,
                // the persistent folder not yet cached.
                ForgetPlayerPrefs();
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
                ForgetPlayerPrefs();
                GameServer.Program.SupportCodes.Clear();
                GameServer.Program.Promos.Clear();
                server.Stop();
                ( Application.persistentDataPath, Resources.root ) = ( oldData, oldRoot );
                if ( folder == null ) Delete( data );
            }
        }

        private static void ForgetPlayerPrefs()
        {
            typeof( PlayerPrefs ).GetField( "values", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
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
        // The start pushes an Immediate score (Initializer.OnViewLoaded): the progress observer saves in the background,
        // with no quit. Once that save is written, the market offer's trade and a setting are saved by the quit
        // (Initializer.OnQuit, PlayerPrefs); a second start in the same folder loads them, and does not book the start's
        // grants again.
        [Fact]
        public void SecondStartLoadsTheProgressTheFirstSaved()
        {
            var folder = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
            long coins = 0, wheat = 0;
            object account = null, music = null;
            try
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
                    JobTests.Frames( 10 ); // the market place quest, whose task the start's grants fulfil, rewards first
                    JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 720 ) } );
                    ( coins, wheat ) = ( JobTests.Amount( host, 12 ), JobTests.Amount( host, 103 ) );
                    var settings = host.Game.Mvc.Proxy<UnityViewProxy>().SettingManager;
                    music = (float)settings.Get( Setting.AudioMusicVolume ) / 2;
                    settings.Set( Setting.AudioMusicVolume, music );
                    account = settings.Get( Setting.AccountId );
                    Assert.NotEqual( string.Empty, account );
                    Assert.Equal( music, settings.Get( Setting.AudioMusicVolume ) );
                }, folder );
                GameStart.Run( host =>
                {
                    Assert.Equal( new[] { coins, wheat }, new[] { JobTests.Amount( host, 12 ), JobTests.Amount( host, 103 ) } );
                    var settings = host.Game.Mvc.Proxy<UnityViewProxy>().SettingManager;
                    Assert.Equal( new[] { account, music }, new[] { settings.Get( Setting.AccountId ), settings.Get( Setting.AudioMusicVolume ) } );
                }, folder );
            }
            finally { GameStart.Delete( folder ); }
        }
    }
}
