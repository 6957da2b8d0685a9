// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// NameOpenMarketPlace is the only action name, equal to its identifier.
    /// </summary>
    public static class ActionNames
    {
        public static class Names
        {
            public const string NameOpenMarketPlace = "NameOpenMarketPlace";
        }
    }
}
