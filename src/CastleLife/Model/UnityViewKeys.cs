// constant holder
namespace CastleLife.Model
{
    /// <summary>
    /// Item and Task are defined as UnityConstants.QuestItem and UnityConstants.Task, so they
    /// always equal those constants.
    /// </summary>
    public static class UnityViewKeys
    {
        public const string Item = global::CastleLife.View.UnityConstants.QuestItem;
        public const string Task = global::CastleLife.View.UnityConstants.Task;
    }
}
