using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CastleLife.View;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    [Collection( "Engine" )]
    public class RunTests
    {
        // After loading, the game keeps running: the loader does not fall into Hold (IsActive), the view update
        // keeps the player's clock going, and the quest trees stop no quest that has no result yet. The start and
        // what follows log no error (each figure's art loads, also a bundle asked for again after its release).
        [Fact]
        public void GameKeepsRunningAfterLoading()
        {
            LogsNoError( () => GameStart.Run( host =>
            {
                var items = JobTests.Player( host ).ItemManager;
                var start = items.TimeStamp;
                JobTests.Frames( 300 );
                Assert.True( host.Game.IsActive() );
                Assert.True( items.TimeStamp > start );
                Assert.DoesNotContain( items.Quests.GetIndexedArchiveItems(), q => q.QuestTimeFinished != 0 && !q.QuestResult.HasValue );
            } ) );
        }

        // Runs a game and fails on an error or exception that it logged (a window whose setup throws stops every
        // window load after it).
        internal static void LogsNoError( System.Action run )
        {
            var errors = new List<string>();
            UnityEngine.Application.LogCallback log = ( text, stack, type ) => { if ( type != UnityEngine.LogType.Log && type != UnityEngine.LogType.Warning ) errors.Add( text ); };
            UnityEngine.Application.logMessageReceived += log;
            try { run(); }
            finally { UnityEngine.Application.logMessageReceived -= log; }
            Assert.True( errors.Count == 0, string.Join( "\n", errors ) );
        }

        // Missing art is a blank placeholder, so the views go on: a building's popup opened by a tap and closed, two
        // buildings placed from the shop, one moved in the edit tool and one taken out of the inventory, one after
        // the other in one game, which is still running (not in Hold) after each.
        [Fact]
        public void ViewFlowsOneAfterTheOtherKeepTheGameRunning()
        {
            GameStart.Run( host =>
            {
                Frames( 30 );
                void Place( TileObjectItem item, int x, int z ) { Notify( host, new UnityTileObjectFireEventNotification { Item = item, BehaviourTreeEvent = new TileObjectPlaceEvent { PlayfieldItem = Playfield( host ), PositionTileX = x, PositionTileZ = z } }, 3 ); }
                void Fire( RootItem item, IBehaviourTreeEvent e ) { Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = item, BehaviourTreeEvent = e } ); Frames( 4 ); }
                Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = Offer( host, 700 ), PlayfieldItem = Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                Frames( 4 );
                var sawmill = TileObject( host, 310 );
                Fire( sawmill, new BoostEvent() );
                var popups = (IList)Field( Mediator<UnityPopupTileObjectMediator>( host ), "viewComponents" );
                Notify( host, new UnityIngameIconSelectedNotification( null, sawmill, null ), 4 );
                Assert.Single( popups );
                Assert.True( host.Game.IsActive() );
                Press( popups[0], new ViewEventArguments( ViewEventAction.Close ) );
                Assert.Empty( popups );
                Assert.True( host.Game.IsActive() );
                foreach ( var (offer, definition, x, z) in new[] { (702u, 302u, 16, 2), (701u, 301u, 33, 35) } )
                {
                    Notify( host, new UnityTileObjectPlaceOfferEnableNotification() );
                    Notify( host, new UnityTileObjectPlaceOfferSetItemNotification { OfferItem = Offer( host, offer ) }, 10 );
                    var preview = (TileObjectItem)Field( Field( Mediator<UnityTileObjectOfferMediator>( host ), "viewComponent" ), "tileObjectItem" );
                    Place( preview, x, z );
                    Assert.Contains( Playfield( host ).EnumerateStock().OfType<TileObjectItem>(), t => t.Definition.Id == definition && t.PositionTileX == x && t.PositionTileZ == z );
                    Notify( host, new UnityTileObjectPlaceOfferDisableNotification() );
                    Assert.True( host.Game.IsActive() );
                }
                var patch = Player( host ).ItemManager.G().First( t => t.Definition.Id == 302 );
                Notify( host, new UnityTileObjectEditEnableNotification() );
                Fire( patch, new EditEnterEvent() );
                Place( patch, 12, 2 );
                Fire( patch, new EditExitEvent() );
                Assert.Equal( new[] { 12, 2 }, new[] { patch.PositionTileX, patch.PositionTileZ } );
                Assert.True( host.Game.IsActive() );
                var inventory = Player( host ).ItemManager.D().Single( r => r.Definition.Id == 9120 );
                Send( host, new PlayerBookNotification { DefinitionId = 301, Amount = 1 } );
                var decoration = Player( host ).ItemManager.G().Last( t => t.Definition.Id == 301 );
                Send( host, new PlayerSwitchRepositoryNotification { Item = decoration, Target = inventory, Silent = true } );
                Notify( host, new UnityInventoryEventNotification { Event = ViewEventAction.Open } );
                Press( Field( Mediator<UnityInventoryMediator>( host ), "viewComponent" ), new ViewEventArguments( ViewEventAction.SelectItem, "TileObjectItem", decoration ) );
                Place( decoration, 5, 15 );
                Assert.True( Playfield( host ).Contains( decoration ) );
                Frames( 20 );
                Assert.True( host.Game.IsActive() );
            } );
        }

        // The factory's item array with two items of one asset and level (the start's two streets): both are
        // created and handed back, while the asset loads (its caches emptied) and again from the caches.
        [Fact]
        public void TwoItemsOfOneAssetAreBothCreated()
        {
            GameStart.Run( host =>
            {
                Frames( 30 ); // the displays loaded
                var streets = Playfield( host ).EnumerateStock().OfType<TileObjectItem>().Where( t => t.Definition.Id == 330 ).ToArray();
                Assert.Equal( 2, streets.Length );
                foreach ( var cache in new[] { "descriptionsCache", "gameObjectsCache" } )
                    ( (IDictionary)typeof( UnityTileObjectRepresentationFactory ).GetField( cache, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).GetValue( null ) ).Clear();
                for ( var pass = 0; pass < 2; pass++ )
                {
                    Dictionary<string, UnityEngine.GameObject> created = null;
                    UnityTileObjectRepresentationFactory.Create( streets, ( result, args ) => created = result, null, host.Game.Mvc.Proxy<UnityViewProxy>().ResourceManager );
                    for ( var i = 0; i < 30 && created == null; i++ ) Frames( 1 );
                    Assert.NotNull( created );
                    Assert.Equal( streets, created.Values.Select( g => Life.Unity.Utility.UnityGameObjectHelper.FindComponent<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>( g, true ).Item ) );
                }
            } );
        }

        // The factory's thumbnails for two definitions whose levels share one thumbnail file (the sawmill and its second
        // level, of one asset): the load ends and hands the shared thumbnail back, while the description and thumbnail
        // load (their caches emptied) and again from the caches.
        [Fact]
        public void TwoDefinitionsOfOneThumbnailGetIt()
        {
            GameStart.Run( host =>
            {
                Frames( 30 );
                var definitions = new[] { 310u, 313u }.Select( id => (TileObjectDefinition)Player( host ).ItemManager.Definitions.Roots[id] ).ToArray();
                foreach ( var cache in new[] { "descriptionsCache", "thumbnailsCache" } )
                    ( (IDictionary)typeof( UnityTileObjectRepresentationFactory ).GetField( cache, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).GetValue( null ) ).Clear();
                for ( var pass = 0; pass < 2; pass++ )
                {
                    Dictionary<string, UnityEngine.Texture2D> loaded = null;
                    UnityTileObjectRepresentationFactory.CreateThumbnails( definitions, ( result, args ) => loaded = result, null, host.Game.Mvc.Proxy<UnityViewProxy>().ResourceManager );
                    for ( var i = 0; i < 30 && loaded == null; i++ ) Frames( 1 );
                    Assert.NotNull( loaded );
                    Assert.Single( loaded );
                }
            } );
        }
    }
}
