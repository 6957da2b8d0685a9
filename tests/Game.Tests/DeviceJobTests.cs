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
        // than 14 minutes (the workbench crafts a plank in an hour): SystemReminderMediator schedules the harvest
        // reminder at the production's end.
        [Fact]
        public void FocusLostSchedulesTheHarvestReminderAtTheProductionsEnd()
        {
            GameStart.Run( host =>
            {
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 100, Amount = 1 } );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 104, Amount = 2 } );
                JobTests.Send( host, new PlayfieldTileObjectPlaceOfferNotification { OfferItem = JobTests.Offer( host, 703 ), PlayfieldItem = JobTests.Playfield( host ), PositionTileX = 14, PositionTileZ = 14 } );
                var workbench = (HarvestBuildingItem)JobTests.TileObject( host, 312 );
                JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = workbench, BehaviourTreeEvent = new BoostEvent() } );
                var offer = JobTests.Offer( host, 711 );
                JobTests.Send( host, new PlayfieldHarvestBuildingExecuteProduceOfferNotification { OfferItem = offer, ParentHarvestBuildingItem = workbench, OfferHarvestBuildingItem = workbench.A( offer.Definition ) } );
                JobTests.Frames( 2 );
                var reminders = Mediator( host, "SystemReminderMediator" );
                Assert.Equal( 0L, Field( reminders, "eventProduceTimeFull" ) );
                PlayerLoop.Focus( false );
                JobTests.Frames( 2 );
                Assert.Equal( workbench.D(), Field( reminders, "eventProduceTimeFull" ) );
            } );
        }
    }
}
