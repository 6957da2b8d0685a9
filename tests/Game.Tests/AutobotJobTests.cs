using System.Linq;
using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // The autobot (AutobotMediator) from the start; its trigger is dormant (README), sent here as a view notification.
    [Collection( "Engine" )]
    public class AutobotJobTests
    {
        // Enabled, it accepts the unaccepted quest and keeps a job per open task: the construct task (1105, observing
        // ConstructTimeFinished) buys the shop's sawmill and places it once the coins allow. Disabled, an update
        // (the coins booked) no longer runs the job; enabled again, it does.
        [Fact]
        public void AutobotAcceptsQuestsAndConstructsTheTasksBuilding()
        {
            GameStart.Run( host =>
            {
                JobTests.Frames( 10 );
                while ( JobTests.Amount( host, 12 ) >= 50 ) JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 701 ) } );
                Notify( host, new AutobotEnableNotification(), 5 );
                Assert.Equal( QuestViewState.Running, JobTests.Player( host ).ItemManager.Quests.Single( q => q.Definition.Id == 1002 ).State );
                Assert.Null( JobTests.TileObject( host, 310 ) );
                Notify( host, new AutobotDisableNotification(), 5 );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 12, Amount = 100 } );
                JobTests.Frames( 5 );
                Assert.Null( JobTests.TileObject( host, 310 ) );
                Notify( host, new AutobotEnableNotification(), 5 );
                Assert.True( JobTests.Playfield( host ).Contains( JobTests.TileObject( host, 310 ) ) );
            } );
        }
    }
}
