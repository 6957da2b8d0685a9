// constant holder
namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Each value equals its own name; these are three distinct keys with no format items.
    /// </summary>
    public static class RewardConstants
    {
        public const string PRODUCE_CANDY = "PRODUCE_CANDY";
        public const string PRODUCE_CARD = "PRODUCE_CARD";
        public const string PRODUCE_RARITY = "PRODUCE_RARITY";
    }
}
