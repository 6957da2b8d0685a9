// constant holder
namespace CastleLife.View
{
    public static class UnityQuest
    {
        /// <summary>
        /// The nested class makes the key read as UnityQuest.ID.Fallback.
        /// </summary>
        public static class ID
        {
            public const string Fallback = "Fallback";
        }
    }
}
