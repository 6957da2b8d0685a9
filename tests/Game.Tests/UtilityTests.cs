using Common.Utility;
using Xunit;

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
