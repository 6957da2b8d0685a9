using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Mvc;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Progress;
using Life.Model.Remote;
using Life.Unity.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection( "Engine" )]
    public class RemoteTests
    {
        private sealed class SessionMediator : CustomMediator<SessionMediator>
        {
            public readonly ManualResetEventSlim Answered = new ManualResetEventSlim();
            public RemoteSessionRequestedNotification Received;

            public override void RegisterNotificationInterests()
            {
                GetView().RegisterMediator( this, new[] { RemoteSessionRequestedNotification.ID } );
            }

            public override void HandleNotification( IViewNotification notification )
            {
                this.Received = (RemoteSessionRequestedNotification)notification;
                this.Answered.Set();
            }
        }

        // The module as Initializer.InitModule builds it, against the game server stand-in.
        [Fact]
        public void StartupCreatesAnAccountThenASessionAndAProgressUploadReadBack()
        {
            var probe = new TcpListener( IPAddress.Loopback, 0 );
            probe.Start();
            var port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
            probe.Stop();
            var server = GameServer.Program.Start( port );
            try
            {
                var mvc = new MvcHandler( null, null, null );
                PlayerPrefs.DeleteAll();
                var settings = new SettingManager( new UnityPlayerPrefsSettingIO() );
                var version = new VersionInfo { Name = "1.0", Code = 48, Hash = "hash" };
                using ( new RemoteModule( mvc, PlayerProxy.ID, new UpdateHandler(), settings, new Uri( "http://127.0.0.1:" + port ), "key", version, "en", "device" ) )
                {
                    var started = false;
                    mvc.GetController().SendNotification( new RemoteStartupNotification { Callback = result => started = result } );
                    settings.ProcessQueue();
                    Assert.True( started );
                    Assert.NotEqual( string.Empty, settings.Get( Setting.AccountId ) );

                    var mediator = new SessionMediator();
                    mvc.GetView().RegisterMediator( mediator, "Load" );
                    mvc.GetController().SendNotification( new RemoteSessionRequestNotification { SessionData = new SessionData() } );
                    Assert.True( mediator.Answered.Wait( 10000 ) );
                    Assert.Equal( RemoteResult.OK, mediator.Received.Result );
                    Assert.Equal( version.Code, mediator.Received.Session.BuildVersion );

                    var config = new ProgressConfig( version.Code );
                    config.AddEncryptionPair( "key", "iv" );
                    var io = new RemoteProgressIO( mvc.Proxy<RemoteProxy>() );
                    io.Initialize( config );
                    var meta = (ProgressMeta)Activator.CreateInstance( typeof( ProgressMeta ), true );
                    meta.Id = 7;
                    meta.Value = 3;
                    meta.SerializationType = ProgressSerializationType.ProtoBuf;
                    var blob = new byte[] { 1, 2, 3, 4, 5 };
                    var saved = false;
                    io.Save( new MemoryStream( blob ), meta, null, ( ok, _, _ ) => saved = ok );
                    Assert.True( saved );
                    Assert.True( io.TryReveal( out var file, out var type ) );
                    Assert.Equal( ProgressSerializationType.ProtoBuf, type );
                    var read = new MemoryStream();
                    file.Position = 0;
                    file.CopyTo( read );
                    Assert.Equal( blob, read.ToArray() );
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
