using System.Collections;
using System.Linq;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.View;
using UnityEngine;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // The jobs whose end is on the device (camera, local reminders): the trigger as its sender sends it, checked as far
    // as the receiver's own state goes; the camera and the Android alarms themselves are not rendered by the stand-ins.
    [Collection( "Engine" )]
    public class DeviceJobTests
    {
        // The quest book's "take me there" (QuestBookBehaviourBase) focuses a building: UnityCameraFocusMediator queues
        // a focus task on it in its view component (the camera moves once the building has a display object, i.e. art).
        [Fact]
        public void CameraFocusQueuesATaskOnTheTileObject()
        {
            GameStart.Run( host =>
            {
                var patch = JobTests.TileObject( host, 302 );
                host.Game.Mvc.GetView().NotifyObservers( new UnityCameraFocusTileObjectNotification { TileObjectItem = patch, Duration = 0.75f } );
                JobTests.Frames( 2 );
                var task = ( (IList)Field( Field( Mediator( host, "UnityCameraFocusMediator" ), "cameraFocusViewComponent" ), "focusTasks" ) ).Cast<object>().Single();
                Assert.Same( patch, Field( task, "TileObjectItem" ) );
                Assert.Equal( 0.75f, Field( task, "Duration" ) );
            } );
        }

        // Focus lost (the engine's OnApplicationFocus(false) through UnityLoader) while a building produces for longer
        // than 14 minutes (the upgraded sawmill, an hour): SystemReminderMediator schedules the harvest reminder at the
        // production's end.
        [Fact]
        public void FocusLostSchedulesTheHarvestReminderAtTheProductionsEnd()
        {
            GameStart.Run( host =>
            {
                JobTests.Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = JobTests.Offer( host, 700 ), PlayfieldItem = JobTests.Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                JobTests.Send( host, new PlayfieldTileObjectReplaceOfferNotification { OfferItem = JobTests.Offer( host, 714 ), PlayfieldItem = JobTests.Playfield( host ), ReplaceTileObjectItem = JobTests.TileObject( host, 310 ) } );
                var sawmill = (HarvestBuildingItem)JobTests.TileObject( host, 313 );
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = sawmill, BehaviourTreeEvent = new BoostEvent() } );
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = sawmill } );
                JobTests.Frames( 2 );
                Assert.Equal( TileObjectViewState.Producing, sawmill.ViewState() );
                var reminders = Mediator( host, "SystemReminderMediator" );
                Assert.Equal( 0L, Field( reminders, "eventProduceTimeFull" ) );
                PlayerLoop.Focus( false );
                JobTests.Frames( 2 );
                Assert.Equal( sawmill.D(), Field( reminders, "eventProduceTimeFull" ) );
            } );
        }
    }
}
