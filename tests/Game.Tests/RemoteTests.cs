/*
 * Saves a five-byte blob through RemoteProgressIO inside a started game, then checks that
 * TryReveal gives back the same bytes and the same serialization type.
 */
using System;
using System.IO;
using Life.Model;
using Life.Model.Progress;
using Life.Model.Remote;
using Xunit;

namespace Game.Tests
{
    [Collection( "Engine" )]
    public class RemoteTests
    {
        // The remote save of the started game's account (the IO Initializer.InitModule builds), read back as uploaded:
        // the restore's read, which no sender reaches (README, ProgressRestoreRemoteNotification).
        [Fact]
        public void ProgressUploadIsReadBack()
        {
            GameStart.Run( host =>
            {
                var config = new ProgressConfig( host.Game.Version.Code );
                config.AddEncryptionPair( "key", "iv" );
                var io = new RemoteProgressIO( host.Game.Mvc.Proxy<RemoteProxy>() );
                io.Initialize( config );
                // Activator.CreateInstance with true also accepts a non-public constructor; the
                // meta fields are then set by hand.
                var meta = (ProgressMeta)Activator.CreateInstance( typeof( ProgressMeta ), true );
                meta.Id = 7;
                meta.Value = 3;
                meta.SerializationType = ProgressSerializationType.ProtoBuf;
                var blob = new byte[] { 1, 2, 3, 4, 5 };
                var saved = false;
                // saved is set only inside the callback, so the next assert holds only if Save
                // reports success before it returns.
                io.Save( new MemoryStream( blob ), meta, null, ( ok, _, _ ) => saved = ok );
                Assert.True( saved );
                Assert.True( io.TryReveal( out var file, out var type ) );
                Assert.Equal( ProgressSerializationType.ProtoBuf, type );
                var read = new MemoryStream();
                // The revealed stream is rewound so the copy starts from its first byte, whatever
                // position TryReveal left.
                file.Position = 0;
                file.CopyTo( read );
                Assert.Equal( blob, read.ToArray() );
            } );
        }
    }
}
