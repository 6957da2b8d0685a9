using Common.Utility;
using Xunit;

// The game's statics (the engine stand-in, PlayerPrefs, its reflection caches) are shared: tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Game.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void StringHelperCamelCasesKeysAndFindsOccurrences()
        {
            Assert.Equal( "FooBarBaz", "foo_bar-baz".ToCamelCase() );
            Assert.Equal( 2, "a.b.c".OccurencesOf( "." ) );
            Assert.Equal( 3, "a.b.c".NthIndexOf( '.', 2 ) );
            Assert.Equal( -1, "a.b.c".NthIndexOf( '.', 3 ) );
        }
    }
}
