// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// ParentOffer is the only path segment, a string equal to its name.
    /// </summary>
    public static class NestedObjectPath
    {
        public const string ParentOffer = "ParentOffer";
    }
}
