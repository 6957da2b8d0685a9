using System.Linq;
using Xunit;

namespace Game.Tests
{
    [Collection( "Engine" )]
    public class RunTests
    {
        // After loading, the game keeps running: the loader does not fall into Hold (IsActive), the view update
        // keeps the player's clock going, and the quest trees stop no quest that has no result yet.
        [Fact]
        public void GameKeepsRunningAfterLoading()
        {
            GameStart.Run( host =>
            {
                var items = JobTests.Player( host ).ItemManager;
                var start = items.TimeStamp;
                JobTests.Frames( 300 );
                Assert.True( host.Game.IsActive() );
                Assert.True( items.TimeStamp > start );
                Assert.DoesNotContain( items.Quests.GetIndexedArchiveItems(), q => q.QuestTimeFinished != 0 && !q.QuestResult.HasValue );
            } );
        }
    }
}
