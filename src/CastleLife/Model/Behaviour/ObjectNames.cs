// constant holder
namespace CastleLife.Model.Behaviour
{
    public static class ObjectNames
    {
        public static class Names
        {
            public const string BalloonObject = "BalloonObject";
        }
        public static class Wildcards
        {
            /// <summary>
            /// A format string: string.Format with 3 yields BalloonNrMarketPlaceOffer_3, while the
            /// Names entries are used verbatim.
            /// </summary>
            public const string BalloonNrMarketPlaceOffer = "BalloonNrMarketPlaceOffer_{0}";
        }
    }
}
