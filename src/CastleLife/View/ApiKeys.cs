// constant holder
namespace CastleLife.View
{
    /// <summary>
    /// Both keys are upper-case strings identical to their member names.
    /// </summary>
    public static class ApiKeys
    {
        public const string ITEM_HEADLINE = "ITEM_HEADLINE";
        public const string PERSONALSPACE_DESCRIPTION = "PERSONALSPACE_DESCRIPTION";
    }
}
