// constant holder
namespace CastleLife.Model.Behaviour
{
    /// <summary>
    /// ComingSoon is the only prompt type, a string equal to its name.
    /// </summary>
    public static class PromptTypes
    {
        public const string ComingSoon = "ComingSoon";
    }
}
