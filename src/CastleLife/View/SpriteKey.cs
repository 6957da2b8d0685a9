// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// String constant whose value is the same as the constant's own name.
    /// </summary>
    public static class SpriteKey
    {
        public const string Close = "Close";
    }
}
